/*
 * Turns a Plural-Forms header into a number of forms and a function from n to a form index. The
 * expression is tokenized, and a recursive-descent parser then builds nested lambdas: Conditional
 * handles ?:, Binary walks the precedence levels from loosest to tightest, and Unary handles n,
 * numbers, parentheses, ! and unary minus. Comparisons and logical operators yield 1 or 0 as in C,
 * and evaluation runs in 64-bit integers before the result is cast to int.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace SecondLanguage {
	public delegate int GettextPluralConverterFunc(long N);

	// Parses a Plural-Forms header value, "nplurals=N; plural=EXPR;", with EXPR in C.
	public static class GettextPluralParser {
		public static void Parse(string PluralForms, out int NumPlurals, out GettextPluralConverterFunc PluralConverter) {
			// The lazy expression group leaves an optional trailing semicolon and spaces outside
			// it, and nplurals is capped at nine digits so int.Parse cannot overflow.
			Match Match = Regex.Match(PluralForms, @"^\s*nplurals\s*=\s*(\d{1,9})\s*;\s*plural\s*=(.*?);?\s*$", RegexOptions.Singleline);
			if (!Match.Success) {
				throw new FormatException("Plural-Forms must be 'nplurals=N; plural=EXPR;': " + PluralForms);
			}
			NumPlurals = int.Parse(Match.Groups[1].Value);
			Func<long, long> Expression = new Parser(Match.Groups[2].Value).Parse();
			// For "plural=(n != 1);", n = 1 gives index 0 and n = 5 gives index 1.
			PluralConverter = delegate(long N) { return (int) Expression(N); };
		}

		sealed class Parser {
			// The binary operators by C's precedence, loosest first.
			static readonly string[][] Levels = { new[] { "||" }, new[] { "&&" }, new[] { "==", "!=" }, new[] { "<", "<=", ">", ">=" }, new[] { "+", "-" }, new[] { "*", "/", "%" } };
			readonly List<string> Tokens = new List<string>();
			int Position;

			public Parser(string Expression) {
				// Numbers of up to 18 digits always fit a long, and the two-character operators
				// are listed before \S so that "<=" stays one token.
				foreach (Match Token in Regex.Matches(Expression, @"\d{1,18}|n|&&|\|\||[<>=!]=|\S")) {
					Tokens.Add(Token.Value);
				}
			}

			public Func<long, long> Parse() {
				Func<long, long> Expression = Conditional();
				// Expect(null) requires that every token was consumed, so trailing tokens are
				// rejected.
				Expect(null);
				return Expression;
			}

			string Peek() {
				return Position < Tokens.Count ? Tokens[Position] : null;
			}

			string Next() {
				string Token = Peek();
				Position++;
				return Token;
			}

			static FormatException Unexpected(string Token) {
				return new FormatException("Unexpected " + (Token ?? "end") + " in plural expression");
			}

			void Expect(string Token) {
				string Found = Next();
				if (Found != Token) {
					throw Unexpected(Found);
				}
			}

			Func<long, long> Conditional() {
				Func<long, long> Condition = Binary(0);
				if (Peek() != "?") {
					return Condition;
				}
				Position++;
				// The else-branch recursion makes ?: right-associative: a ? b : c ? d : e groups
				// as a ? b : (c ? d : e).
				Func<long, long> Then = Conditional();
				Expect(":");
				Func<long, long> Else = Conditional();
				return N => Condition(N) != 0 ? Then(N) : Else(N);
			}

			Func<long, long> Binary(int Level) {
				if (Level == Levels.Length) {
					return Unary();
				}
				Func<long, long> Left = Binary(Level + 1);
				// Folding into Left makes operators on one level left-associative, so n - 1 - 2 is
				// (n - 1) - 2.
				while (Array.IndexOf(Levels[Level], Peek()) >= 0) {
					Left = Combine(Next(), Left, Binary(Level + 1));
				}
				return Left;
			}

			static Func<long, long> Combine(string Operator, Func<long, long> A, Func<long, long> B) {
				switch (Operator) {
				// C#'s || and && short-circuit as C's do, so B is not evaluated when A decides the
				// result.
				case "||": return N => A(N) != 0 || B(N) != 0 ? 1 : 0;
				case "&&": return N => A(N) != 0 && B(N) != 0 ? 1 : 0;
				case "==": return N => A(N) == B(N) ? 1 : 0;
				case "!=": return N => A(N) != B(N) ? 1 : 0;
				case "<": return N => A(N) < B(N) ? 1 : 0;
				case "<=": return N => A(N) <= B(N) ? 1 : 0;
				case ">": return N => A(N) > B(N) ? 1 : 0;
				case ">=": return N => A(N) >= B(N) ? 1 : 0;
				case "+": return N => A(N) + B(N);
				case "-": return N => A(N) - B(N);
				case "*": return N => A(N) * B(N);
				// Division or remainder by zero throws DivideByZeroException only when the rule is
				// evaluated, not when it is parsed.
				case "/": return N => A(N) / B(N);
				default: return N => A(N) % B(N);
				}
			}

			Func<long, long> Unary() {
				string Token = Next();
				if (Token == "n") {
					return N => N;
				} else if (Token == "(") {
					Func<long, long> Inner = Conditional();
					Expect(")");
					return Inner;
				} else if (Token == "!") {
					Func<long, long> Operand = Unary();
					return N => Operand(N) == 0 ? 1 : 0;
				} else if (Token == "-") {
					Func<long, long> Operand = Unary();
					return N => -Operand(N);
				}
				long Value;
				// Any token not handled above must be a number, so an operator or the end of input
				// (null) here is an error.
				if (!long.TryParse(Token, out Value)) {
					throw Unexpected(Token);
				}
				return N => Value;
			}
		}
	}
}
