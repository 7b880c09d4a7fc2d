/*
 * Implements a subset of C's printf over .NET arguments with invariant-culture output. The format
 * is scanned character by character, and at each '%' a regex anchored with \G parses one
 * directive. Width, precision and value are taken from the argument list in order, including '*'
 * and n$ positions. Integers, floating-point values, characters and strings are first turned into
 * digits or text, and then a sign, zero padding and width padding are applied in that order.
 */
using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace SecondLanguage {
	public static class SpecialFormatters {
		// %[n$][flags][width][.precision][length]conversion; length modifiers are taken and ignored.
		static readonly Regex Directive = new Regex(@"\G%(?:(\d+)\$)?([-+ 0]*)(\*|\d+)?(?:\.(\*|\d*))?(?:hh|h|ll|l|L|z|j|t)?([diuoxXfFeEgGcs%])");
		static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

		// Formats as C's printf does.
		public static string C(string Format, params object[] Args) {
			StringBuilder Result = new StringBuilder();
			int NextArgument = 0;
			for (int I = 0; I < Format.Length; I++) {
				if (Format[I] != '%') {
					Result.Append(Format[I]);
					continue;
				}
				// \G pins the match to position I, so the directive must begin at this '%'.
				Match Match = Directive.Match(Format, I);
				if (!Match.Success) {
					throw new FormatException("Bad printf directive in: " + Format);
				}
				// The loop's I++ then lands on the first character after the directive.
				I += Match.Length - 1;
				char Conversion = Match.Groups[5].Value[0];
				if (Conversion == '%') {
					Result.Append('%');
					continue;
				}
				string Flags = Match.Groups[2].Value;
				// A negative width left-justifies, and the '-' flag flips its sign.
				int Width = Amount(Match.Groups[3].Value, Args, ref NextArgument) * (Flags.Contains('-') ? -1 : 1);
				int Precision = Match.Groups[4].Success ? Amount(Match.Groups[4].Value, Args, ref NextArgument) : -1;
				// n$ counts from 1, so "%2$s" reads Args[1], and a positional value leaves
				// NextArgument unchanged.
				object Value = Argument(Args, Match.Groups[1].Success ? int.Parse(Match.Groups[1].Value) - 1 : NextArgument++);

				bool Integral = "diuoxX".Contains(Conversion), Floating = "fFeEgG".Contains(Conversion), Signed = !"uoxXcs".Contains(Conversion), Negative = false;
				string Text;
				if (Integral) {
					// Values other than ulong go through Int64 and keep their two's-complement
					// bits, so -1 with %x gives "ffffffffffffffff".
					ulong Integer = Value is ulong ? (ulong) Value : unchecked((ulong) Convert.ToInt64(Value, Invariant));
					Negative = Signed && (long) Integer < 0;
					// Unchecked 0 - Integer negates, so long.MinValue becomes 9223372036854775808
					// without overflow.
					Integer = Negative ? unchecked(0 - Integer) : Integer;
					// For integers the precision is the least number of digits.
					Text = (Conversion == 'o' ? Convert.ToString((long) Integer, 8) : Integer.ToString("xX".Contains(Conversion) ? Conversion.ToString() : "D")).PadLeft(Math.Max(Precision, 0), '0');
				} else if (Floating) {
					double Number = Convert.ToDouble(Value, Invariant);
					// IsNegative is also true for -0.0, so that value keeps its minus sign.
					Negative = double.IsNegative(Number);
					Text = Float(Math.Abs(Number), Conversion, Precision < 0 ? 6 : Precision);
				} else if (Conversion == 'c') {
					Text = Convert.ToChar(Value, Invariant).ToString();
				} else {
					Text = Convert.ToString(Value, Invariant);
					// For %s the precision is the largest number of characters kept.
					Text = Precision >= 0 && Precision < Text.Length ? Text.Substring(0, Precision) : Text;
				}
				string Sign = Negative ? "-" : !Signed ? "" : Flags.Contains('+') ? "+" : Flags.Contains(' ') ? " " : "";
				// The '0' flag has no effect with '-' (a negative width) or with an integer
				// precision; otherwise zeros go between the sign and the digits, so "%05d" of -42
				// gives "-0042".
				bool ZeroPad = Flags.Contains('0') && Width > 0 && (Floating || Integral && Precision < 0);
				Text = Sign + (ZeroPad ? Text.PadLeft(Width - Sign.Length, '0') : Text);
				Result.Append(Width < 0 ? Text.PadRight(-Width) : Text.PadLeft(Width));
			}
			return Result.ToString();
		}

		// Digits, or '*' for the next argument.
		static int Amount(string Text, object[] Args, ref int NextArgument) {
			return Text == "*" ? Convert.ToInt32(Argument(Args, NextArgument++)) : Text == "" ? 0 : int.Parse(Text);
		}

		static object Argument(object[] Args, int Index) {
			if (Index < 0 || Index >= Args.Length) {
				throw new FormatException("The format has no argument " + (Index + 1) + ".");
			}
			return Args[Index];
		}

		// %f, %e or %g of a number that is not negative.
		static string Float(double Number, char Conversion, int Precision) {
			char Lower = char.ToLowerInvariant(Conversion);
			if (Lower == 'g') {
				// %g counts significant digits, so its precision becomes the number of digits
				// after the point in E notation, with 0 treated as 1.
				Precision = Math.Max(Precision, 1) - 1;
			}
			string Scientific = Number.ToString("E" + Precision, Invariant);
			int At = Scientific.IndexOf('E'), Exponent = int.Parse(Scientific.Substring(At + 1), Invariant);
			// %g is %f where the exponent is from -4 up to the precision, and drops trailing zeros.
			bool Fixed = Lower == 'f' || Lower == 'g' && Exponent >= -4 && Exponent <= Precision;
			// Fixed %g keeps Precision - Exponent decimals: 1234.5 has exponent 3 and precision 5,
			// so it prints as "1234.50" and is then trimmed to "1234.5".
			string Text = Fixed ? Number.ToString("F" + (Lower == 'f' ? Precision : Precision - Exponent), Invariant) : Scientific.Substring(0, At);
			if (Lower == 'g' && Text.Contains('.')) {
				Text = Text.TrimEnd('0').TrimEnd('.');
			}
			// The exponent gets an explicit sign and at least two digits, so 12345.678 with %e
			// gives "1.234568e+04".
			return Fixed ? Text : Text + (Lower == Conversion ? "e" : "E") + (Exponent < 0 ? "-" : "+") + Math.Abs(Exponent).ToString("00");
		}
	}
}
