namespace SecondLanguage {
	// An entry's key. Entries are told apart by ID and Context; IDPlural only goes along for saving.
	public sealed class GettextKey {
		public readonly string ID, IDPlural, Context;

		public GettextKey(string ID, string IDPlural, string Context) {
			this.ID = ID;
			this.IDPlural = IDPlural;
			this.Context = Context;
		}

		public override bool Equals(object Other) {
			GettextKey Key = Other as GettextKey;
			return Key != null && Key.ID == ID && Key.Context == Context;
		}

		public override int GetHashCode() {
			return (ID + "\u0004" + Context).GetHashCode();
		}

		public static implicit operator GettextKey(string ID) {
			return new GettextKey(ID, null, null);
		}
	}
}
