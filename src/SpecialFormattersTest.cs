using NUnit.Framework;

namespace SecondLanguage.Tests {
	[TestFixture]
	internal sealed class SpecialFormattersTest {
		[Test]
		public void Alignment() {
			TranslatorFormatCallback Formatter = SpecialFormatters.C;

			Assert.AreEqual("Test    ", Formatter("%-8s", "Test"));
			Assert.AreEqual("    Test", Formatter("%8s", "Test"));

			Assert.AreEqual("Test    ", Formatter("%*s", -8, "Test"));
			Assert.AreEqual("    Test", Formatter("%*s", 8, "Test"));

			Assert.AreEqual("Test    ", Formatter("%-*s", 8, "Test"));
			Assert.AreEqual("    Test", Formatter("%-*s", -8, "Test"));
		}

		[Test]
		public void Flags() {
			TranslatorFormatCallback Formatter = SpecialFormatters.C;

			Assert.AreEqual("000255", Formatter("%06d", 255));
		}

		[Test]
		public void Precision() {
			TranslatorFormatCallback Formatter = SpecialFormatters.C;

			Assert.AreEqual("Te", Formatter("%.2s", "Test"));
			Assert.AreEqual("Test", Formatter("%.5s", "Test"));

			Assert.AreEqual("3.14", Formatter("%.2f", 3.1415));
			Assert.AreEqual("3.1", Formatter("%.1f", 3.1415));

			Assert.AreEqual("   3.1", Formatter("%*.*f", 6, 1, 3.1415));

			Assert.AreEqual("3.1   ", Formatter("%*.*f", -6, 1, 3.1415));

			Assert.AreEqual("4.2", Formatter("%.6g", 4.2));
			Assert.AreEqual("4.200000", Formatter("%.6f", 4.2));
		}

		[Test]
		public void PositionalArguments() {
			TranslatorFormatCallback Formatter = SpecialFormatters.C;

			Assert.AreEqual("Hello World! 1 + 1 = 2", Formatter("Hello %s! 1 + %3$d = %2$g", "World", 2, 1));
		}

		[Test]
		public void Type() {
			TranslatorFormatCallback Formatter = SpecialFormatters.C;

			Assert.AreEqual("7FFF", Formatter("%X", 32767));
			Assert.AreEqual("ff", Formatter("%x", 255));
		}
	}
}
