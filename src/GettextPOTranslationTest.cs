using NUnit.Framework;
using System.Linq;
using System.Text;

namespace SecondLanguage.Tests {
	[TestFixture]
	internal sealed class GettextPOTranslationTest {
		[Test]
		public void Headers() {
			var Translation = new GettextPOTranslation();
			Assert.AreEqual("8bit", Translation.GetHeader("Content-Transfer-Encoding"));
			Assert.AreEqual("text/plain; charset=utf-8", Translation.GetHeader("Content-Type"));
			Assert.AreEqual(Encoding.UTF8, Translation.Encoding);

			Translation.SetHeader("Content-Type", "text/plain; charset=ascii");
			Assert.AreEqual(Encoding.ASCII, Translation.Encoding);
		}

		[Test]
		public void SaveLoadDefaults() {
			var mo = new GettextPOTranslation();
			var data = mo.Save();

			var mo2 = new GettextPOTranslation();
			mo2.Load(data);

			Assert.AreEqual(mo.ToString(), mo2.ToString());
		}

		[Test]
		public void SaveLoadContexts() {
			var mo = new GettextPOTranslation();
			mo.SetString("A", "B", "C");
			mo.SetString("A", "D");

			var data = mo.Save();
			var mo2 = new GettextPOTranslation();
			mo2.Load(data);

			Assert.AreEqual("B", mo.GetString("A", "C"));
			Assert.AreEqual("D", mo.GetString("A"));
		}

		[Test]
		public void SaveLoadPlural() {
			GettextPOTranslation mo = new GettextPOTranslation();
			mo.SetPluralString("A", "B", new string[] { "X", "Y" }, "C");

			var data = mo.Save();
			var mo2 = new GettextPOTranslation();
			mo2.Load(data);

			Assert.AreEqual("X", mo.GetPluralString("A", "B", 1, "C"));
			Assert.AreEqual("Y", mo.GetPluralString("A", "B", 0, "C"));
			Assert.AreEqual(null, mo.GetPluralString("A", "B", 1));
			Assert.AreEqual(null, mo.GetPluralString("A", "B", 0));

			mo2.SetPluralString("A", "B", new string[] { "U", "V" }, "C");
			Assert.AreEqual("U", mo2.GetPluralString("A", "B", 1, "C"));
			Assert.AreEqual("V", mo2.GetPluralString("A", "B", 0, "C"));
		}

		[Test]
		public void LossyASCII() {
			var mo = new GettextPOTranslation();
			mo.SetString("T", "θ");

			mo.Encoding = Encoding.ASCII;

			var data = mo.Save();
			var mo2 = new GettextPOTranslation();
			mo2.Load(data);

			Assert.AreEqual("?", mo2.GetString("T"));
		}

		[Test]
		public void GettextKeysAreKeptInAddOrderInPOFormat() {
			GettextPOTranslation mo = new GettextPOTranslation();
			mo.SetString("F", "Z");
			mo.SetString("E", "Y");
			mo.SetString("D", "X");
			mo.SetString("C", "W");
			mo.SetString("B", "V");
			mo.SetString("A", "U");

			var ExpectedHeaders = new string[] {
				"",
				"F",
				"E",
				"D",
				"C",
				"B",
				"A"
			};
			Assert.AreEqual(ExpectedHeaders, mo.GetGettextKeys().Select(x => x.Key.ID).ToArray()); // Headers + keys in order with no duplicates

			var Expected = new string[] {
				"Z",
				"Y",
				"X",
				"W",
				"V",
				"U"
			};
			Assert.AreEqual(Expected, mo.GetGettextKeys().Where(x => x.Key.ID != "").Select(x => x.Value[0]).ToArray()); // All the items in order with no duplicates
		}

		[Test]
		public void LoadGnuText() {
			string Text = @"# Comment
				#, fuzzy
				msgid """"
				msgstr """"
				""Content-Type: text/plain; charset=ISO-8859-1\n""
				""Plural-Forms: nplurals=3; plural=n==1 ? 0 : n==2 ? 1 : 2;\n""

				msgctxt ""menu""
				msgid ""Open""
				msgstr ""Öff""
				""nen \""\t\\\n""

				#: a.c:1
				msgid ""Old""
				msgstr """"

				msgid ""%d file""
				msgid_plural ""%d files""
				msgstr[0] ""A""
				msgstr[1] ""B""
				msgstr[2] ""C""
				#~ msgid ""Gone""";
			var po = new GettextPOTranslation();
			po.Load(Encoding.Latin1.GetBytes(Text));
			var po2 = new GettextPOTranslation();
			po2.Load(po.Save());

			foreach (var Translation in new[] { po, po2 }) {
				Assert.AreEqual("Öffnen \"\t\\\n", Translation.GetString("Open", "menu"));
				Assert.AreEqual(null, Translation.GetString("Old"));
				Assert.AreEqual("C", Translation.GetPluralString("%d file", "%d files", 5));
			}
			Assert.AreEqual(Encoding.Latin1, po2.Encoding);
			Assert.Throws<System.FormatException>(() => po.Load(Encoding.UTF8.GetBytes("msgstr B")));
		}
	}
}
