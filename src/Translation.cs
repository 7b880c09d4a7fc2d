using System.IO;

namespace SecondLanguage {
	// What the Translator and any caller use of a translation, whatever its file format.
	public abstract class Translation {
		/// <summary>
		/// A null result makes the Translator move on to the next translation.
		/// </summary>
		public abstract string GetString(string ID, string Context = null);
		public abstract string GetPluralString(string ID, string IDPlural, long N, string Context = null);
		public abstract void SetString(string ID, string Value, string Context = null);
		public abstract byte[] Save();
		public abstract void Load(byte[] Data);

		/// <summary>
		/// The whole file is written or read at once.
		/// </summary>
		public void Save(string Path) {
			File.WriteAllBytes(Path, Save());
		}

		public void Load(string Path) {
			Load(File.ReadAllBytes(Path));
		}
	}
}
