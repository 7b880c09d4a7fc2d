/*
 * Exercises GettextPluralParser.Parse, which turns a Plural-Forms header string into a plural
 * count and a GettextPluralConverterFunc that maps a number to a plural index. The tests check its
 * rejection of malformed headers, a multi-branch rule evaluated for several numbers, and C-style
 * operator precedence.
 */
using NUnit.Framework;
using System;

namespace SecondLanguage.Tests {
	[TestFixture]
	internal sealed class GettextPluralParserTest {
		[Test]
		public void ErrorChecking() {
			// The empty string, a header with nplurals but no plural, one with plural but no
			// nplurals, and a rule with a stray token must each throw FormatException.
			foreach (string PluralForms in new string[] { "", "nplurals=3", "plural=n==1 ? 0 : n%10>=2 && n%10<=4 && (n%100<10 || n%100>=20) ? 1 : 2", "nplurals=3; plural=n==1 ? 0 : n%10>=2 && n%10<=4 && (n%100<10 || n%100>=20) ? 1 TEST : 2" }) {
				Assert.Throws<FormatException>(delegate { int NumPlurals; GettextPluralConverterFunc PluralConverter; GettextPluralParser.Parse(PluralForms, out NumPlurals, out PluralConverter); });
			}
		}

		[Test]
		public void PluralForms() {
			int NumPlurals;
			GettextPluralConverterFunc PluralConverter;

			GettextPluralParser.Parse("nplurals=3; plural=n==1 ? 0 : n%10>=2 && n%10<=4 && (n%100<10 || n%100>=20) ? 1 : 2", out NumPlurals, out PluralConverter);

			Assert.AreEqual(3, NumPlurals);
			Assert.AreEqual(0, PluralConverter(1));
			Assert.AreEqual(1, PluralConverter(2));
			Assert.AreEqual(2, PluralConverter(21));
			Assert.AreEqual(2, PluralConverter(14));
			Assert.AreEqual(1, PluralConverter(24));
			Assert.AreEqual(2, PluralConverter(15));
			Assert.AreEqual(1, PluralConverter(132));
			Assert.AreEqual(2, PluralConverter(112));
		}

		[Test]
		public void PrecedenceAndOtherErrors() {
			int NumPlurals;
			GettextPluralConverterFunc PluralConverter;

			// With n=0: 2*3=6, 1+6=7, and 7==7 gives 1; !0 is 1 and 1 - -1 is 2, so 2<3 gives 1;
			// 1&&1 gives 1, and 1||0 gives 1.
			GettextPluralParser.Parse("nplurals=2; plural=1 + 2 * 3 == 7 && !0 - -1 < 3 || 0", out NumPlurals, out PluralConverter);
			Assert.AreEqual(1, PluralConverter(0));

			// An unclosed parenthesis and a single & are both parse errors, not silently accepted.
			Assert.Throws<FormatException>(() => GettextPluralParser.Parse("nplurals=2; plural=(n != 1;", out NumPlurals, out PluralConverter));
			Assert.Throws<FormatException>(() => GettextPluralParser.Parse("nplurals=2; plural=n & 1;", out NumPlurals, out PluralConverter));
		}
	}
}
