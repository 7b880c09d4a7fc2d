/*
 * Exercises SpecialFormatters.C, a TranslatorFormatCallback that formats arguments with
 * printf-style directives. The tests cover alignment, zero padding, precision on strings and
 * floats, width and precision taken from arguments, positional arguments, hex, exponent and
 * general conversions, and FormatException on missing arguments or unknown conversions.
 */
using NUnit.Framework;

namespace SecondLanguage.Tests {
	[TestFixture]
	internal sealed class SpecialFormattersTest {
		[Test]
		public void Alignment() {
			TranslatorFormatCallback Formatter = SpecialFormatters.C;

			Assert.AreEqual("Test    ", Formatter("%-8s", "Test"));
			Assert.AreEqual("    Test", Formatter("%8s", "Test"));

			// A width given through * is read from the argument list, and a negative value
			// left-aligns just as the - flag does.
			Assert.AreEqual("Test    ", Formatter("%*s", -8, "Test"));
			Assert.AreEqual("    Test", Formatter("%*s", 8, "Test"));

			Assert.AreEqual("Test    ", Formatter("%-*s", 8, "Test"));
			// When the - flag is combined with a negative * width, the two cancel and the text is
			// right-aligned.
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

			// On strings, precision truncates, and a precision beyond the length adds no padding.
			Assert.AreEqual("Te", Formatter("%.2s", "Test"));
			Assert.AreEqual("Test", Formatter("%.5s", "Test"));

			Assert.AreEqual("3.14", Formatter("%.2f", 3.1415));
			Assert.AreEqual("3.1", Formatter("%.1f", 3.1415));

			// Arguments are consumed in order: width 6, then precision 1, then the value.
			Assert.AreEqual("   3.1", Formatter("%*.*f", 6, 1, 3.1415));

			Assert.AreEqual("3.1   ", Formatter("%*.*f", -6, 1, 3.1415));

			// %g drops trailing zeros, while %f always prints the full six decimals.
			Assert.AreEqual("4.2", Formatter("%.6g", 4.2));
			Assert.AreEqual("4.200000", Formatter("%.6f", 4.2));
		}

		[Test]
		public void PositionalArguments() {
			TranslatorFormatCallback Formatter = SpecialFormatters.C;

			// %s takes the first argument, %3$d takes the third (1) and %2$g takes the second (2).
			Assert.AreEqual("Hello World! 1 + 1 = 2", Formatter("Hello %s! 1 + %3$d = %2$g", "World", 2, 1));
		}

		[Test]
		public void Type() {
			TranslatorFormatCallback Formatter = SpecialFormatters.C;

			Assert.AreEqual("7FFF", Formatter("%X", 32767));
			Assert.AreEqual("ff", Formatter("%x", 255));
		}

		[Test]
		public void ConversionsAndErrors() {
			TranslatorFormatCallback Formatter = SpecialFormatters.C;

			// %g switches to exponent form for 0.00001 and for 123456789.0, which is rounded to
			// six significant digits, while %% prints a literal percent sign and the l length
			// modifier is accepted.
			Assert.AreEqual("1.234568e+04 1e-05 1.23457e+08 100% 7 files +5 z", Formatter("%e %g %g %d%% %ld files %+d %c", 12345.678, 0.00001, 123456789.0, 100, 7L, 5, 'z'));
			Assert.Throws<System.FormatException>(() => Formatter("%d"));
			Assert.Throws<System.FormatException>(() => Formatter("%y", 1));
		}
	}
}
