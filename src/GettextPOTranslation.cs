/*
 * Writes and reads the text catalog form. ToString emits each entry as msgctxt, msgid and msgstr
 * lines, or msgid_plural with numbered msgstr forms, and Save encodes that text with the base
 * class's Encoding. Load decodes the bytes, collects keyword and value pairs in a first pass, then
 * groups them into entries in a second pass and stores each through Set.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace SecondLanguage {
	// The text .po form that GNU xgettext, msginit and translators' editors write.
	public sealed class GettextPOTranslation : GettextTranslation {
		public override string ToString() {
			StringBuilder Text = new StringBuilder();
			foreach (KeyValuePair<GettextKey, string[]> Entry in GetGettextKeys()) {
				// Entries are separated by a blank line, with none before the first.
				if (Text.Length > 0) {
					Text.Append('\n');
				}
				if (Entry.Key.Context != null) {
					Append(Text, "msgctxt", Entry.Key.Context);
				}
				Append(Text, "msgid", Entry.Key.ID);
				// A key with no plural ID writes only its first form.
				if (Entry.Key.IDPlural == null) {
					Append(Text, "msgstr", Entry.Value[0]);
				} else {
					Append(Text, "msgid_plural", Entry.Key.IDPlural);
					for (int I = 0; I < Entry.Value.Length; I++) {
						Append(Text, "msgstr[" + I + "]", Entry.Value[I]);
					}
				}
			}
			return Text.ToString();
		}

		static void Append(StringBuilder Text, string Keyword, string Value) {
			// Backslashes are escaped first; otherwise the backslashes added for the other
			// characters would be doubled.
			Value = Value.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n").Replace("\t", "\\t").Replace("\r", "\\r");
			Text.Append(Keyword).Append(" \"").Append(Value).Append("\"\n");
		}

		public override byte[] Save() {
			return Encoding.GetBytes(ToString());
		}

		public override void Load(byte[] Data) {
			Clear();
			// Decode with the charset that the file's own header names.
			Match Charset = Regex.Match(Encoding.Latin1.GetString(Data), @"charset=([^\s\\"";]+)");
			string Text = (Charset.Success ? Encoding.GetEncoding(Charset.Groups[1].Value) : Encoding).GetString(Data);

			// Each keyword with its string, continuation lines joined.
			List<string> Keywords = new List<string>(), Values = new List<string>();
			foreach (string Line in Text.Split('\n')) {
				string Trimmed = Line.Trim();
				if (Trimmed == "" || Trimmed[0] == '#') {
					continue;
				}
				// A line is either a keyword with a quoted string or a bare quoted string that
				// continues the previous value; a bare string before any keyword is rejected.
				Match Match = Regex.Match(Trimmed, @"^(msgctxt|msgid|msgid_plural|msgstr(?:\[\d+\])?)?\s*""(.*)""$");
				if (!Match.Success || (!Match.Groups[1].Success && Keywords.Count == 0)) {
					throw new FormatException("Not a line of a .po file: " + Trimmed);
				}
				string Value = Regex.Replace(Match.Groups[2].Value, @"\\(.)", Escape => {
					// \n, \t and \r become control characters, and any other escaped character,
					// such as a quote or a backslash, stands for itself.
					int Index = "ntr".IndexOf(Escape.Groups[1].Value[0]);
					return Index < 0 ? Escape.Groups[1].Value : "\n\t\r".Substring(Index, 1);
				});
				if (Match.Groups[1].Success) {
					Keywords.Add(Match.Groups[1].Value);
					Values.Add(Value);
				} else {
					Values[Values.Count - 1] += Value;
				}
			}

			// An entry ends where the next one's msgctxt or msgid begins.
			string Context = null, ID = null, IDPlural = null;
			List<string> Strings = new List<string>();
			// The loop runs one extra step with a made-up msgid so the last entry gets stored,
			// e.g. msgid "a" and msgstr "b" store key a with ["b"] on that step.
			for (int I = 0; I <= Keywords.Count; I++) {
				string Keyword = I < Keywords.Count ? Keywords[I] : "msgid";
				if ((Keyword == "msgctxt" || Keyword == "msgid") && Strings.Count > 0) {
					Set(new GettextKey(ID, IDPlural, Context), Strings.ToArray());
					// Context and plural ID are cleared so they do not carry into the next entry.
					Context = IDPlural = null;
					Strings.Clear();
				}
				if (I == Keywords.Count) {
					break;
				} else if (Keyword == "msgctxt") {
					Context = Values[I];
				} else if (Keyword == "msgid") {
					ID = Values[I];
				} else if (Keyword == "msgid_plural") {
					IDPlural = Values[I];
				} else {
					Strings.Add(Values[I]);
				}
			}
		}
	}
}
