/*
 * Loads the .mo and then the .po message files for one culture and its parent cultures from a
 * folder into the shared default translator, then prints one message or plural form.
 */
using System;
using System.Globalization;

namespace SecondLanguage.Example {
	internal static class Program {
		static int Main(string[] Args) {
			if (Args.Length != 3 && Args.Length != 5) {
				Console.Error.WriteLine("usage: dotnet run --project example -- <folder> <culture> <message> [<plural message> <n>]");
				return 1;
			}
			Translator T = Translator.Default;
			T.RegisterTranslationsByCulture(new string[] { "{0}/messages.mo", "{0}/messages.po" }, new CultureInfo[] { new CultureInfo(Args[1]) }, Args[0]);
			if (Args.Length == 3) {
				Console.WriteLine(T[Args[2]]);
			} else {
				// N picks the plural form and is also passed as the format argument, so a
				// translation can show it as {0}.
				long N = long.Parse(Args[4]);
				Console.WriteLine(T.TranslatePlural(Args[2], Args[3], N, N));
			}
			return 0;
		}
	}
}
