/*
 * Exercises GettextMOTranslation, an in-memory gettext catalogue that reads and writes binary MO
 * data. Each test builds a fresh instance and fills it through SetString, SetPluralString or
 * SetHeader. It then either queries the instance directly or round-trips it through Save and Load,
 * in memory or through a test.mo file in the working directory, and checks lookups on the reloaded
 * copy. Header text drives derived state: the Content-Type charset sets Encoding, and the
 * Plural-Forms rule drives GetPluralIndex. The last test reads a big-endian msgfmt file, rewrites
 * it, and checks that malformed input is rejected.
 */
using NUnit.Framework;
using System;
using System.Collections.Generic;
using System.Text;

namespace SecondLanguage.Tests {
	[TestFixture]
	internal sealed class GettextMOTranslationTest {
		[Test]
		public void Headers() {
			GettextMOTranslation Translation = new GettextMOTranslation();
			Assert.AreEqual("8bit", Translation.GetHeader("Content-Transfer-Encoding"));
			Assert.AreEqual("text/plain; charset=utf-8", Translation.GetHeader("Content-Type"));
			// Encoding is not stored separately; it follows the charset in the default
			// Content-Type header, so rewriting that header below switches it to ASCII.
			Assert.AreEqual(Encoding.UTF8, Translation.Encoding);

			Translation.SetHeader("Content-Type", "text/plain; charset=ascii");
			Assert.AreEqual(Encoding.ASCII, Translation.Encoding);
		}

		[Test]
		public void Simple() {
			GettextMOTranslation Translation = new GettextMOTranslation();
			Translation.SetString("A", "B");

			Assert.AreEqual("B", Translation.GetString("A"));
		}

		[Test]
		public void ReadOnly() {
			GettextMOTranslation Translation = new GettextMOTranslation();
			Translation.SetString("A", "B");
			Translation.MakeReadOnly();

			// After MakeReadOnly, every mutator throws InvalidOperationException, including the
			// IsLittleEndian setter, while the entry already added stays in place.
			Assert.Throws<InvalidOperationException>(() => Translation.Clear());
			Assert.Throws<InvalidOperationException>(() => Translation.SetHeader("Q", "R"));
			Assert.Throws<InvalidOperationException>(() => Translation.SetPluralString("A", "B", new string[] { "C", "D" }));
			Assert.Throws<InvalidOperationException>(() => Translation.SetString("A", "B"));
			Assert.Throws<InvalidOperationException>(() => Translation.IsLittleEndian = true);
		}

		[Test]
		public void SaveLoadContextToDisk() {
			GettextMOTranslation mo = new GettextMOTranslation();
			// The third argument is a context, so "A" under "Hello", under "Goodbye" and with no
			// context are three separate entries that must all survive the round trip.
			mo.SetString("A", "B", "Hello");
			mo.SetString("A", "C", "Goodbye");
			mo.SetString("A", "D");

			// Writes test.mo to the working directory; SaveLoadPluralToDisk reuses the same name
			// and overwrites it.
			mo.Save("test.mo");

			var mo2 = new GettextMOTranslation();
			mo2.Load("test.mo");

			Assert.AreEqual("B", mo2.GetString("A", "Hello"));
			Assert.AreEqual("C", mo2.GetString("A", "Goodbye"));
			Assert.AreEqual("D", mo2.GetString("A"));
		}

		[Test]
		public void Plural() {
			GettextMOTranslation Translation = new GettextMOTranslation();
			Translation.SetPluralString("Singular", "Plural", new string[] { "One", "Not One" });

			Assert.AreEqual("One", Translation.GetPluralStringByIndex("Singular", "Plural", 0));
			Assert.AreEqual("Not One", Translation.GetPluralStringByIndex("Singular", "Plural", 1));

			// With no Plural-Forms header the default rule maps 1 to index 0 and both 0 and 2 to
			// index 1, so only a count of one picks "One".
			Assert.AreEqual("Not One", Translation.GetPluralStringByIndex("Singular", "Plural", Translation.GetPluralIndex(0)));
			Assert.AreEqual("One", Translation.GetPluralStringByIndex("Singular", "Plural", Translation.GetPluralIndex(1)));
			Assert.AreEqual("Not One", Translation.GetPluralStringByIndex("Singular", "Plural", Translation.GetPluralIndex(2)));
		}

		[Test]
		public void SaveLoadPlural() {
			GettextMOTranslation mo = new GettextMOTranslation();
			mo.SetPluralString("A", "B", new string[] { "X", "Y" });

			// Save with no path returns the MO data directly, and Load accepts those bytes back.
			var data = mo.Save();
			var mo2 = new GettextMOTranslation();
			mo2.Load(data);

			Assert.AreEqual("X", mo2.GetPluralStringByIndex("A", "B", 0));
			Assert.AreEqual("Y", mo2.GetPluralStringByIndex("A", "B", 1));
		}

		[Test]
		public void SaveLoadPluralToDisk() {
			GettextMOTranslation mo = new GettextMOTranslation();
			mo.SetPluralString("A", "B", new string[] { "X", "Y" });

			mo.Save("test.mo");
			var mo2 = new GettextMOTranslation();
			mo2.Load("test.mo");

			Assert.AreEqual("X", mo2.GetPluralStringByIndex("A", "B", 0));
			Assert.AreEqual("Y", mo2.GetPluralStringByIndex("A", "B", 1));
		}

		[Test]
		public void PluralForms() {
			GettextMOTranslation Translation = new GettextMOTranslation();
			// Tracing the rule: 21 has n%10 of 1, so it gets 2; 14 has n%10 of 4 but n%100 of 14,
			// so it gets 2; 24 has n%100 of 24, so it gets 1; 112 has n%100 of 12, so it gets 2;
			// 132 has n%100 of 32, so it gets 1.
			Translation.SetHeader("Plural-Forms", "nplurals=3; plural=n==1 ? 0 : n%10>=2 && n%10<=4 && (n%100<10 || n%100>=20) ? 1 : 2");

			Assert.AreEqual(0, Translation.GetPluralIndex(1));
			Assert.AreEqual(1, Translation.GetPluralIndex(2));
			Assert.AreEqual(2, Translation.GetPluralIndex(21));
			Assert.AreEqual(2, Translation.GetPluralIndex(14));
			Assert.AreEqual(1, Translation.GetPluralIndex(24));
			Assert.AreEqual(2, Translation.GetPluralIndex(15));
			Assert.AreEqual(1, Translation.GetPluralIndex(132));
			Assert.AreEqual(2, Translation.GetPluralIndex(112));
		}

		[Test]
		public void GetGettextKeys() {
			GettextMOTranslation mo = new GettextMOTranslation();
			mo.SetString("A", "X");
			mo.SetString("B", "Y");
			mo.SetString("C", "Z");
			Dictionary<GettextKey, string[]> d = new Dictionary<GettextKey, string[]>();
			foreach (KeyValuePair<GettextKey, string[]> kvp in mo.GetGettextKeys()) {
				d[kvp.Key] = kvp.Value;
			}
			// Only three strings were added; the fourth key is the header entry that every
			// catalogue carries under the empty ID.
			Assert.AreEqual(4, d.Count);
			// Indexing with a plain string relies on an implicit conversion from string to
			// GettextKey.
			Assert.AreEqual("X", d["A"][0]);
			Assert.AreEqual("Y", d["B"][0]);
			Assert.AreEqual("Z", d["C"][0]);
		}

		[Test]
		public void LoadSaveMsgfmtBigEndian() {
			// msgfmt --endianness=big of a Latin-1 .po with a context and a plural, then the same --no-hash.
			byte[] Msgfmt = Convert.FromBase64String("lQQS3gAAAAAAAAADAAAAHAAAADQAAAAFAAAATAAAAAAAAABgAAAAAwAAAGEAAAAEAAAAZQAAAFMAAABqAAAAAQAAAL4AAAAEAAAAwAAAAAEAAAADAAAAAAAAAAIAAAAAAGMEQQB4AHhzAENvbnRlbnQtVHlwZTogdGV4dC9wbGFpbjsgY2hhcnNldD1JU08tODg1OS0xClBsdXJhbC1Gb3JtczogbnBsdXJhbHM9MjsgcGx1cmFsPW4+MTsKAOkAeQB5cwA=");
			// Save must reproduce this exactly, so the loaded file keeps its big-endian byte order
			// and Latin-1 charset on output.
			string NoHash = "lQQS3gAAAAAAAAADAAAAHAAAADQAAAAAAAAATAAAAAAAAABMAAAAAwAAAE0AAAAEAAAAUQAAAFMAAABWAAAAAQAAAKoAAAAEAAAArABjBEEAeAB4cwBDb250ZW50LVR5cGU6IHRleHQvcGxhaW47IGNoYXJzZXQ9SVNPLTg4NTktMQpQbHVyYWwtRm9ybXM6IG5wbHVyYWxzPTI7IHBsdXJhbD1uPjE7CgDpAHkAeXMA";
			GettextMOTranslation mo = new GettextMOTranslation();
			mo.Load(Msgfmt);

			Assert.IsFalse(mo.IsLittleEndian);
			Assert.AreEqual("\u00e9", mo.GetString("A", "c"));
			Assert.AreEqual("y", mo.GetPluralString("x", "xs", 1));
			Assert.AreEqual("ys", mo.GetPluralString("x", "xs", 2));
			Assert.AreEqual(NoHash, Convert.ToBase64String(mo.Save()));

			// Four bytes are too short to be an MO file, and the second case cuts two bytes off a
			// valid file; both must raise FormatException rather than load partially.
			Assert.Throws<FormatException>(() => mo.Load(new byte[] { 1, 2, 3, 4 }));
			Assert.Throws<FormatException>(() => mo.Load(new ArraySegment<byte>(Msgfmt, 0, Msgfmt.Length - 2).ToArray()));
		}
	}
}
