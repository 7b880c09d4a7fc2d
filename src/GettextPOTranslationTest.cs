using NUnit.Framework;
using System.Linq;
using System.Text;
using TranslationInterface = SecondLanguage.Translation;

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
			var data = ((TranslationInterface) mo).Save();

			var mo2 = new GettextPOTranslation();
			((TranslationInterface) mo2).Load(data);

			Assert.AreEqual(mo.ToString(), mo2.ToString());
		}

		[Test]
		public void SaveLoadContexts() {
			var mo = new GettextPOTranslation();
			((TranslationInterface) mo).SetString("A", "B", "C");
			((TranslationInterface) mo).SetString("A", "D");

			var data = ((TranslationInterface) mo).Save();
			var mo2 = new GettextPOTranslation();
			((TranslationInterface) mo2).Load(data);

			Assert.AreEqual("B", ((TranslationInterface) mo).GetString("A", "C"));
			Assert.AreEqual("D", ((TranslationInterface) mo).GetString("A"));
		}

		[Test]
		public void SaveLoadPlural() {
			GettextPOTranslation mo = new GettextPOTranslation();
			((GettextTranslation) mo).SetPluralString("A", "B", new string[] { "X", "Y" }, "C");

			var data = ((TranslationInterface) mo).Save();
			var mo2 = new GettextPOTranslation();
			((TranslationInterface) mo2).Load(data);

			Assert.AreEqual("X", ((TranslationInterface) mo).GetPluralString("A", "B", 1, "C"));
			Assert.AreEqual("Y", ((TranslationInterface) mo).GetPluralString("A", "B", 0, "C"));
			Assert.AreEqual(null, ((TranslationInterface) mo).GetPluralString("A", "B", 1));
			Assert.AreEqual(null, ((TranslationInterface) mo).GetPluralString("A", "B", 0));

			((GettextTranslation) mo2).SetPluralString("A", "B", new string[] { "U", "V" }, "C");
			Assert.AreEqual("U", ((TranslationInterface) mo2).GetPluralString("A", "B", 1, "C"));
			Assert.AreEqual("V", ((TranslationInterface) mo2).GetPluralString("A", "B", 0, "C"));
		}

		[Test]
		public void LossyASCII() {
			var mo = new GettextPOTranslation();
			((TranslationInterface) mo).SetString("T", "θ");

			((GettextTranslation) mo).Encoding = Encoding.ASCII;

			var data = ((TranslationInterface) mo).Save();
			var mo2 = new GettextPOTranslation();
			((TranslationInterface) mo2).Load(data);

			Assert.AreEqual("?", ((TranslationInterface) mo2).GetString("T"));
		}

		[Test]
		public void GettextKeysAreKeptInAddOrderInPOFormat() {
			GettextPOTranslation mo = new GettextPOTranslation();
			((TranslationInterface) mo).SetString("F", "Z");
			((TranslationInterface) mo).SetString("E", "Y");
			((TranslationInterface) mo).SetString("D", "X");
			((TranslationInterface) mo).SetString("C", "W");
			((TranslationInterface) mo).SetString("B", "V");
			((TranslationInterface) mo).SetString("A", "U");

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
			((TranslationInterface) po).Load(Encoding.Latin1.GetBytes(Text));
			var po2 = new GettextPOTranslation();
			((TranslationInterface) po2).Load(((TranslationInterface) po).Save());

			foreach (var Translation in new TranslationInterface[] { po, po2 }) {
				Assert.AreEqual("Öffnen \"\t\\\n", Translation.GetString("Open", "menu"));
				Assert.AreEqual(null, Translation.GetString("Old"));
				Assert.AreEqual("C", Translation.GetPluralString("%d file", "%d files", 5));
			}
			Assert.AreEqual(Encoding.Latin1, po2.Encoding);
			Assert.Throws<System.FormatException>(() => po.Load(Encoding.UTF8.GetBytes("msgstr B")));
		}
	}
}
