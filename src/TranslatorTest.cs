/*
 * Exercises Translator, which looks a string up in its registered translations and formats the
 * result with arguments. The first registered translation wins, lookups reflect entries added
 * after registration, and an empty or missing entry falls through to later translations, then the
 * Parent translator, then the untranslated input. The tests also cover read-only mode, fallback or
 * throwing on format errors, and loading catalogue files by search pattern or by culture
 * directory.
 */
using NUnit.Framework;
using System;
using System.Globalization;
using System.IO;

namespace SecondLanguage.Tests {
	[TestFixture]
	internal class TranslatorTest {
		[Test]
		public void Default() {
			Assert.AreEqual(Translator.Default.Translate("Test"), "Test");
		}

		[Test]
		public void NoFiles() {
			Translator T = new Translator();
			Assert.AreEqual(T.Translate("Test"), "Test");
			// With nothing registered, the singular form is chosen only for a count of 1, so 0 and
			// 2 both give the plural.
			Assert.AreEqual(T.TranslatePlural("Singular", "Plural", 0), "Plural");
			Assert.AreEqual(T.TranslatePlural("Singular", "Plural", 1), "Singular");
			Assert.AreEqual(T.TranslatePlural("Singular", "Plural", 2), "Plural");
			Assert.AreEqual(T.TranslatePlural("Singular {0}", "Plural {0}", 2, 42), "Plural 42");
		}

		[Test]
		public void Fallbacks() {
			GettextMOTranslation mo1 = new GettextMOTranslation();
			GettextMOTranslation mo2 = new GettextMOTranslation();
			Translator T = new Translator();

			T.RegisterTranslation(mo1);
			T.RegisterTranslation(mo2);
			mo1.SetString("Test", "Hello");

			// mo1 was filled after registration, so lookups read the live catalogue rather than a
			// copy taken when it was registered.
			Assert.AreEqual("Hello", T["Test"]);
			Assert.AreEqual("Toast", T["Toast"]);

			mo2.SetString("Toast", "Tasty");
			Assert.AreEqual("Tasty", T["Toast"]);

			mo1.SetString("Toast", "Burnt");
			// mo1 was registered first, so its entry overrides mo2 once both have "Toast".
			Assert.AreEqual("Burnt", T["Toast"]);
		}

		[Test]
		public void ReadOnly() {
			Translator T = new Translator();

			T.MakeReadOnly();

			Assert.Throws<InvalidOperationException>(() => T.Parent = null);
			Assert.Throws<InvalidOperationException>(() => T.RegisterTranslation(new GettextMOTranslation()));
		}

		[Test]
		public void ThrowOnFormatExceptions() {
			GettextMOTranslation Translation = new GettextMOTranslation();
			GettextMOTranslation Translation2 = new GettextMOTranslation();
			Translator T = new Translator();

			T.RegisterTranslation(Translation);
			T.RegisterTranslation(Translation2);

			Translation2.SetString("Test {1}", "Hello {2}");
			// With one argument, both "Hello {2}" and "Test {1}" fail to format, so the
			// unformatted source comes back; with two arguments, only the translation fails, so
			// the formatted source is used.
			Assert.AreEqual("Test {1}", T["Test {1}", 42]);
			Assert.AreEqual("Test 43", T["Test {1}", 42, 43]);
			Assert.AreEqual("Hello 44", T["Test {1}", 42, 43, 44]);

			Translation.SetString("Test {1}", "Goodbye {2}");
			Assert.AreEqual("Goodbye 44", T.Translate("Test {1}", 42, 43, 44));

			T.ThrowOnFormatExceptions = true;
			// Once ThrowOnFormatExceptions is set, a format failure propagates instead of falling
			// back to the source string.
			Assert.Throws<FormatException>(() => T.Translate("Test {1}", 42, 43));
			Assert.AreEqual("Goodbye 44", T.Translate("Test {1}", 42, 43, 44));
		}

		[Test]
		public void RegisterTranslationsBySearchPatternDefaultDirectory() {
			GettextPOTranslation po = new GettextPOTranslation();
			po.SetString("A", "B");
			// The file goes into the application base directory, which is where
			// RegisterTranslationsBySearchPattern looks when given only a pattern.
			po.Save(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "hello.po"));

			Translator T = new Translator();
			T.RegisterTranslationsBySearchPattern("*.po");
			Assert.AreEqual("B", T["A"]);
		}

		[Test]
		public void RegisterTranslationsByCulture() {
			// Use temp directory so we don't leave junk around
			string Tmp = Path.Combine(Path.GetTempPath(), "test-locale");
			Translator T = new Translator();

			// Creation errors are ignored so the test can run again with directories left from an
			// earlier run.
			try {
				Directory.CreateDirectory(Path.Combine(Tmp, "en"));
			} catch {
			}

			try {
				Directory.CreateDirectory(Path.Combine(Tmp, "en-US"));
			} catch {
			}

			try {
				Directory.CreateDirectory(Path.Combine(Tmp, "ja"));
			} catch {
			}

			// Leftover files from a previous run are removed so each step sees only the files it
			// writes.
			File.Delete(Path.Combine(Tmp, @"en\test.mo"));
			File.Delete(Path.Combine(Tmp, @"en-US\test.mo"));
			File.Delete(Path.Combine(Tmp, @"ja\test.mo"));

			//
			// Basic fallback test
			//
			GettextMOTranslation mo3 = new GettextMOTranslation();
			mo3.SetString("A", "B");
			mo3.Save(Path.Combine(Tmp, @"ja\test.mo"));

			// Registrations accumulate, so the list is cleared each time; otherwise the earlier ja
			// catalogue would still be first and would shadow en-US.
			T.ClearTranslationList();
			// {0} is filled with culture names, and cultures are tried in the given order; only
			// the ja directory exists, so ja-JP is matched through its parent culture ja.
			T.RegisterTranslationsByCulture(new string[] { @"{0}\test.mo" }, new CultureInfo[] { new CultureInfo("en-US"), new CultureInfo("ja-JP") }, Tmp);

			Assert.AreEqual("B", T.Translate("A"));

			//
			// Find US English translation first
			//

			GettextMOTranslation mo2 = new GettextMOTranslation();
			mo2.SetString("A", "C");
			mo2.Save(Path.Combine(Tmp, @"en-US\test.mo"));

			T.ClearTranslationList();
			T.RegisterTranslationsByCulture(new string[] { @"{0}\test.mo" }, new CultureInfo[] { new CultureInfo("en-US"), new CultureInfo("ja-JP") }, Tmp);

			Assert.AreEqual("C", T.Translate("A"));

			//
			// Match a less-specific translation before a more-specific one that isn't found
			//

			GettextMOTranslation mo = new GettextMOTranslation();
			mo.SetString("A", "D");
			mo.Save(Path.Combine(Tmp, @"en\test.mo"));

			T.ClearTranslationList();
			T.RegisterTranslationsByCulture(new string[] { @"{0}\test.mo" }, new CultureInfo[] { new CultureInfo("en-US"), new CultureInfo("ja-JP") }, Tmp);

			// With en, en-US and ja all present, the exact en-US catalogue still answers ahead of
			// the broader en.
			Assert.AreEqual("C", T["A"]);
		}

		[Test]
		public void ParentPluralsAndFormatter() {
			GettextPOTranslation po = new GettextPOTranslation();
			// An empty translation counts as untranslated, so "A" falls through to the parent
			// translator's "B".
			po.SetString("A", "");
			po.SetPluralString("%d file", "%d files", new string[] { "%d Datei", "%d Dateien" });
			GettextPOTranslation po2 = new GettextPOTranslation();
			po2.SetString("A", "B");

			Translator T = new Translator();
			T.Parent = new Translator();
			T.Parent.RegisterTranslation(po2);
			T.RegisterTranslation(po);
			// The C formatter makes %d placeholders work; the count picks the plural form, and the
			// trailing argument fills %d.
			T.Formatter = SpecialFormatters.C;

			Assert.AreEqual("B", T["A"]);
			Assert.AreEqual("1 Datei", T.TranslatePlural("%d file", "%d files", 1, 1));
			Assert.AreEqual("5 Dateien", T.TranslatePlural("%d file", "%d files", 5, 5));
		}
	}
}
