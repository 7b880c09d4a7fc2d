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
				Match Match = Directive.Match(Format, I);
				if (!Match.Success) {
					throw new FormatException("Bad printf directive at " + I + " in: " + Format);
				}
				I += Match.Length - 1;
				char Conversion = Match.Groups[5].Value[0];
				if (Conversion == '%') {
					Result.Append('%');
					continue;
				}
				string Flags = Match.Groups[2].Value, WidthText = Match.Groups[3].Value, PrecisionText = Match.Groups[4].Value;
				// A negative width left-justifies, and the '-' flag flips its sign.
				int Width = WidthText == "*" ? Convert.ToInt32(Argument(Args, NextArgument++)) : WidthText == "" ? 0 : int.Parse(WidthText);
				if (Flags.Contains('-')) {
					Width = -Width;
				}
				int Precision = !Match.Groups[4].Success ? -1 : PrecisionText == "*" ? Convert.ToInt32(Argument(Args, NextArgument++)) : PrecisionText == "" ? 0 : int.Parse(PrecisionText);
				object Value = Match.Groups[1].Success ? Argument(Args, int.Parse(Match.Groups[1].Value) - 1) : Argument(Args, NextArgument++);

				bool Negative = false, Floating = "fFeEgG".Contains(Conversion);
				string Text;
				if (Conversion == 'd' || Conversion == 'i') {
					long Integer = Convert.ToInt64(Value, Invariant);
					Negative = Integer < 0;
					Text = unchecked((ulong) (Negative ? -Integer : Integer)).ToString();
				} else if ("uoxX".Contains(Conversion)) {
					ulong Unsigned = Value is ulong ? (ulong) Value : unchecked((ulong) Convert.ToInt64(Value, Invariant));
					Text = Conversion == 'o' ? Convert.ToString((long) Unsigned, 8) : Unsigned.ToString(Conversion == 'u' ? "D" : Conversion.ToString());
				} else if (Conversion == 'c') {
					Text = Convert.ToChar(Value, Invariant).ToString();
				} else if (Conversion == 's') {
					Text = Convert.ToString(Value, Invariant);
					if (Precision >= 0 && Precision < Text.Length) {
						Text = Text.Substring(0, Precision);
					}
				} else {
					double Number = Convert.ToDouble(Value, Invariant);
					Negative = double.IsNegative(Number);
					Text = Float(Math.Abs(Number), Conversion, Precision < 0 ? 6 : Precision);
				}
				// For integers the precision is the least number of digits.
				bool Integral = "diuoxX".Contains(Conversion), Signed = Floating || Conversion == 'd' || Conversion == 'i';
				if (Integral) {
					Text = Text.PadLeft(Math.Max(Precision, 0), '0');
				}
				string Sign = Negative ? "-" : !Signed ? "" : Flags.Contains('+') ? "+" : Flags.Contains(' ') ? " " : "";
				bool ZeroPad = Flags.Contains('0') && Width > 0 && (Floating || Integral && Precision < 0);
				Text = Sign + (ZeroPad ? Text.PadLeft(Width - Sign.Length, '0') : Text);
				Result.Append(Width < 0 ? Text.PadRight(-Width) : Text.PadLeft(Width));
			}
			return Result.ToString();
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
			if (!double.IsFinite(Number)) {
				return Lower == Conversion ? (double.IsNaN(Number) ? "nan" : "inf") : (double.IsNaN(Number) ? "NAN" : "INF");
			}
			if (Lower == 'g') {
				Precision = Math.Max(Precision, 1) - 1;
			}
			string Scientific = Number.ToString("E" + Precision, Invariant);
			int At = Scientific.IndexOf('E'), Exponent = int.Parse(Scientific.Substring(At + 1), Invariant);
			// %g is %f where the exponent is from -4 up to the precision, and drops trailing zeros.
			bool Fixed = Lower == 'f' || Lower == 'g' && Exponent >= -4 && Exponent <= Precision;
			string Text = Fixed ? Number.ToString("F" + (Lower == 'f' ? Precision : Precision - Exponent), Invariant) : Scientific.Substring(0, At);
			if (Lower == 'g' && Text.Contains('.')) {
				Text = Text.TrimEnd('0').TrimEnd('.');
			}
			return Fixed ? Text : Text + (Lower == Conversion ? "e" : "E") + (Exponent < 0 ? "-" : "+") + Math.Abs(Exponent).ToString("00");
		}
	}
}
