/*
 * Finds an application message's text by asking each registered translation in turn, formatting
 * the first hit with the configured formatter, and falling back to a parent translator or to the
 * message itself. Files ending in .po load as text catalogs and all other files as binary .mo.
 * Translations registered later answer only when earlier ones have no text. After MakeReadOnly,
 * changing the settings or the list throws.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace SecondLanguage {
	public delegate string TranslatorFormatCallback(string Format, params object[] Args);

	// Looks an application's messages up in the registered translations, in the order registered.
	public class Translator {
		readonly List<Translation> Translations = new List<Translation>();
		Translator ParentTranslator;
		TranslatorFormatCallback FormatCallback = string.Format;
		bool ThrowOnFormat, IsReadOnly;

		public static Translator Default { get; } = new Translator();

		public Translator Parent {
			get { return ParentTranslator; }
			set {
				CheckWritable();
				ParentTranslator = value;
			}
		}

		// string.Format by default; SpecialFormatters.C for C-format translations.
		public TranslatorFormatCallback Formatter {
			get { return FormatCallback; }
			set {
				CheckWritable();
				FormatCallback = value;
			}
		}

		public bool ThrowOnFormatExceptions {
			get { return ThrowOnFormat; }
			set {
				CheckWritable();
				ThrowOnFormat = value;
			}
		}

		public void MakeReadOnly() {
			IsReadOnly = true;
		}

		void CheckWritable() {
			if (IsReadOnly) {
				throw new InvalidOperationException("The translator is read-only.");
			}
		}

		public void RegisterTranslation(Translation Translation) {
			CheckWritable();
			Translations.Add(Translation);
		}

		public void ClearTranslationList() {
			CheckWritable();
			Translations.Clear();
		}

		void RegisterTranslationFile(string FileName) {
			// The extension is compared case-insensitively, and anything other than .po is read as
			// binary.
			GettextTranslation Translation = Path.GetExtension(FileName).ToLowerInvariant() == ".po" ? new GettextPOTranslation() : new GettextMOTranslation();
			Translation.Load(FileName);
			RegisterTranslation(Translation);
		}

		public void RegisterTranslationsBySearchPattern(string SearchPattern, string BaseDirectory = null) {
			// Without a base directory the application's directory is searched, and the ordinal
			// sort fixes the registration order, and so the lookup priority, regardless of how the
			// file system lists the files.
			string[] FileNames = Directory.GetFiles(BaseDirectory ?? AppDomain.CurrentDomain.BaseDirectory, SearchPattern);
			Array.Sort(FileNames, StringComparer.Ordinal);
			foreach (string FileName in FileNames) {
				RegisterTranslationFile(FileName);
			}
		}

		// Each culture, then its parents up to the invariant culture: en-US's files come before en's.
		public void RegisterTranslationsByCulture(string[] FileNameFormats, CultureInfo[] Cultures, string BaseDirectory = null) {
			foreach (CultureInfo Culture in Cultures) {
				// The invariant culture's empty name ends the loop, so for de-AT with {0}/a.mo and
				// {0}/a.po the order is de-AT/a.mo, de-AT/a.po, de/a.mo, de/a.po.
				for (CultureInfo Current = Culture; Current.Name != ""; Current = Current.Parent) {
					foreach (string Format in FileNameFormats) {
						string FileName = Path.Combine(BaseDirectory ?? AppDomain.CurrentDomain.BaseDirectory, string.Format(Format, Current.Name));
						if (File.Exists(FileName)) {
							RegisterTranslationFile(FileName);
						}
					}
				}
			}
		}

		// The first translation whose string formats with Args wins; else the Parent, else the fallback itself.
		string Lookup(Func<Translation, string> Get, Func<Translator, string> FromParent, string Fallback, object[] Args) {
			foreach (Translation Translation in Translations) {
				string Text = Get(Translation);
				if (Text == null) {
					continue;
				}
				try {
					return FormatCallback(Text, Args);
				} catch (FormatException) {
					if (ThrowOnFormat) {
						throw;
					}
				}
			}
			if (ParentTranslator != null) {
				// The parent runs its own full lookup, including its own fallback, so this
				// translator's fallback is not reached.
				return FromParent(ParentTranslator);
			}
			try {
				return FormatCallback(Fallback, Args);
			} catch (FormatException) {
				// If the message cannot be formatted it is returned as it is, so this last step
				// never passes on a FormatException.
				return Fallback;
			}
		}

		public string Translate(string ID, params object[] Args) {
			return Lookup(Translation => Translation.GetString(ID), Parent => Parent.Translate(ID, Args), ID, Args);
		}

		public string this[string ID, params object[] Args] {
			get { return Translate(ID, Args); }
		}

		public string TranslatePlural(string ID, string IDPlural, long N, params object[] Args) {
			// With no translation the fallback follows the English rule: ID for n = 1 and the
			// plural ID for any other n, including 0.
			return Lookup(Translation => Translation.GetPluralString(ID, IDPlural, N), Parent => Parent.TranslatePlural(ID, IDPlural, N, Args), N == 1 ? ID : IDPlural, Args);
		}
	}
}
