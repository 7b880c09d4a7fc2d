/*
 * Holds a catalog's entries in insertion order, keyed by ID and context; the header is the entry
 * with an empty ID and a null context. Writes go through Set, which re-reads the header whenever
 * that entry changes, so the text encoding and the plural rule follow the header's Content-Type
 * and Plural-Forms lines. Header lines are read and replaced with regular expressions over the
 * header text. Lookups return null when no usable translation exists, so callers can fall back.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace SecondLanguage {
	// The entries, header and plural rule shared by the .mo and .po forms.
	public abstract class GettextTranslation : Translation {
		const string DefaultPluralForms = "nplurals=2; plural=(n != 1);";
		const string DefaultHeader = "Content-Type: text/plain; charset=utf-8\nContent-Transfer-Encoding: 8bit\nPlural-Forms: " + DefaultPluralForms + "\n";
		readonly OrderedDictionary<GettextKey, string[]> Entries = new OrderedDictionary<GettextKey, string[]>();
		Encoding TextEncoding;
		GettextPluralConverterFunc PluralConverter;
		bool IsReadOnly;

		protected GettextTranslation() {
			// Clear installs the default header, which also sets UTF-8 and the two-form plural
			// rule before any entry is added.
			Clear();
		}

		public Encoding Encoding {
			get { return TextEncoding; }
			// The encoding changes only through the header: SetHeader rewrites Content-Type, and
			// the resulting Set re-reads it.
			set { SetHeader("Content-Type", "text/plain; charset=" + value.WebName); }
		}

		public void Clear() {
			CheckWritable();
			Entries.Clear();
			// Clear leaves the default header in place, so the Entries[""] lookup in HeaderLine
			// finds an entry.
			SetString("", DefaultHeader);
		}

		public void MakeReadOnly() {
			IsReadOnly = true;
		}

		protected void CheckWritable() {
			if (IsReadOnly) {
				throw new InvalidOperationException("The translation is read-only.");
			}
		}

		public IEnumerable<KeyValuePair<GettextKey, string[]>> GetGettextKeys() {
			return Entries;
		}

		// Setting an existing key keeps its place.
		protected void Set(GettextKey Key, string[] Values) {
			CheckWritable();
			int Index = Entries.IndexOf(Key);
			if (Index < 0) {
				Entries.Add(Key, Values);
			} else {
				Entries.SetAt(Index, Key, Values);
			}
			if (Key.ID == "" && Key.Context == null) {
				ReadHeader();
			}
		}

		void ReadHeader() {
			string ContentType = GetHeader("Content-Type") ?? "";
			int Charset = ContentType.IndexOf("charset=");
			// Without a charset the encoding is UTF-8; "text/plain; charset=ISO-8859-1" selects
			// ISO-8859-1.
			TextEncoding = Charset < 0 ? Encoding.UTF8 : Encoding.GetEncoding(ContentType.Substring(Charset + 8).Trim());
			int NumPlurals;
			// Without a Plural-Forms line the default rule applies: form 0 for n = 1, form 1
			// otherwise.
			GettextPluralParser.Parse(GetHeader("Plural-Forms") ?? DefaultPluralForms, out NumPlurals, out PluralConverter);
		}

		Match HeaderLine(string Name) {
			// Multiline lets ^ and $ match at each header line, so "Name:" is found only at the
			// start of a line.
			return Regex.Match(Entries[""][0], "^" + Regex.Escape(Name) + ":(.*)$", RegexOptions.Multiline);
		}

		public string GetHeader(string Name) {
			Match Line = HeaderLine(Name);
			return Line.Success ? Line.Groups[1].Value.Trim() : null;
		}

		public void SetHeader(string Name, string Value) {
			string Header = Entries[""][0], NewLine = Name + ": " + Value;
			Match Line = HeaderLine(Name);
			// An existing line is replaced in place, and a new one is appended after trailing
			// newlines are trimmed, e.g. "Language" and "de" turn "A: b\n" into "A: b\nLanguage:
			// de\n".
			SetString("", Line.Success ? Header.Remove(Line.Index, Line.Length).Insert(Line.Index, NewLine) : Header.TrimEnd('\n') + "\n" + NewLine + "\n");
		}

		public int GetPluralIndex(long N) {
			return PluralConverter(N);
		}

		// An empty string is no translation, as in gettext.
		string Translated(string ID, string Context, int Index) {
			string[] Values;
			// The key leaves out the plural ID, which still matches because keys compare by ID and
			// context only.
			Entries.TryGetValue(new GettextKey(ID, null, Context), out Values);
			// An index out of range, as when the rule gives more forms than are stored, yields
			// null instead of throwing.
			return Values != null && Index >= 0 && Index < Values.Length && Values[Index] != "" ? Values[Index] : null;
		}

		public override string GetString(string ID, string Context = null) {
			return Translated(ID, Context, 0);
		}

		public string GetPluralStringByIndex(string ID, string IDPlural, int Index, string Context = null) {
			return Translated(ID, Context, Index);
		}

		public override string GetPluralString(string ID, string IDPlural, long N, string Context = null) {
			return GetPluralStringByIndex(ID, IDPlural, GetPluralIndex(N), Context);
		}

		public override void SetString(string ID, string Value, string Context = null) {
			Set(new GettextKey(ID, null, Context), new string[] { Value });
		}

		public void SetPluralString(string ID, string IDPlural, string[] Values, string Context = null) {
			Set(new GettextKey(ID, IDPlural, Context), Values);
		}
	}
}
