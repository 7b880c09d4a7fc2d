/*
 * Writes and reads gettext's binary catalog: a 28-byte header, a table of originals and a table of
 * translations with one 8-byte length-and-offset pair per entry, then the string bytes. Save
 * flattens each entry's key and forms into bytes with the base class's Encoding, sorts them and
 * lays them out. Load finds the byte order from the magic number and rebuilds the entries through
 * the base class's Set. Load overwrites IsLittleEndian from the data, so setting that property
 * only affects later saves.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;

namespace SecondLanguage {
	// The binary .mo form that GNU msgfmt writes.
	public sealed class GettextMOTranslation : GettextTranslation {
		const uint Magic = 0x950412de;
		bool LittleEndian = true;

		public bool IsLittleEndian {
			get { return LittleEndian; }
			set {
				CheckWritable();
				LittleEndian = value;
			}
		}

		// A context is stored as "context\u0004id", a plural as "id\0idPlural" with its forms joined by '\0'.
		public override byte[] Save() {
			List<byte[][]> Strings = new List<byte[][]>();
			foreach (KeyValuePair<GettextKey, string[]> Entry in GetGettextKeys()) {
				string Original = (Entry.Key.Context == null ? "" : Entry.Key.Context + "\u0004") + Entry.Key.ID + (Entry.Key.IDPlural == null ? "" : "\0" + Entry.Key.IDPlural);
				Strings.Add(new byte[][] { Encoding.GetBytes(Original), Encoding.GetBytes(string.Join("\0", Entry.Value)) });
			}
			// gettext looks originals up by binary search over their bytes.
			Strings.Sort((A, B) => A[0].AsSpan().SequenceCompareTo(B[0]));

			// The header words are magic, revision 0, count, originals table at 28, translations
			// table at 28 + 8·Count, hash size 0 and hash offset; string data starts after both
			// tables, e.g. at 28 + 48 = 76 for three entries.
			int Count = Strings.Count, Offset = 28 + 16 * Count;
			MemoryStream Stream = new MemoryStream();
			BinaryWriter Writer = new BinaryWriter(Stream);
			Write(Writer, Magic);
			foreach (int Value in new int[] { 0, Count, 28, 28 + 8 * Count, 0, Offset }) {
				Write(Writer, (uint) Value);
			}
			// A table entry stores the length without the NUL, but Offset advances one byte more
			// for the terminator, so a 5-byte original at 76 puts the next string at 82.
			for (int Table = 0; Table < 2; Table++) {
				foreach (byte[][] Pair in Strings) {
					Write(Writer, (uint) Pair[Table].Length);
					Write(Writer, (uint) Offset);
					Offset += Pair[Table].Length + 1;
				}
			}
			// The bytes go out in the same order as the table entries above, originals first, so
			// the computed offsets line up.
			for (int Table = 0; Table < 2; Table++) {
				foreach (byte[][] Pair in Strings) {
					Writer.Write(Pair[Table]);
					Writer.Write((byte) 0);
				}
			}
			return Stream.ToArray();
		}

		void Write(BinaryWriter Writer, uint Value) {
			Writer.Write(LittleEndian ? Value : BinaryPrimitives.ReverseEndianness(Value));
		}

		static void CheckLength(byte[] Data, long End) {
			if (End > Data.Length) {
				throw new FormatException("The .mo data is cut short.");
			}
		}

		uint Read(byte[] Data, long Offset) {
			CheckLength(Data, Offset + 4);
			Span<byte> Bytes = Data.AsSpan((int) Offset);
			return LittleEndian ? BinaryPrimitives.ReadUInt32LittleEndian(Bytes) : BinaryPrimitives.ReadUInt32BigEndian(Bytes);
		}

		string ReadString(byte[] Data, long Table, long Index) {
			// Each slot is 8 bytes, length then offset, and the string is decoded without its NUL.
			long Length = Read(Data, Table + 8 * Index), Offset = Read(Data, Table + 8 * Index + 4);
			CheckLength(Data, Offset + Length);
			return Encoding.GetString(Data, (int) Offset, (int) Length);
		}

		// The header sorts first, so its charset decodes the entries after it.
		public override void Load(byte[] Data) {
			Clear();
			// The magic reads as itself only in the file's own byte order, so little-endian is
			// tried first and big-endian second.
			LittleEndian = true;
			if (Read(Data, 0) != Magic) {
				LittleEndian = false;
				if (Read(Data, 0) != Magic) {
					throw new FormatException("This is not a .mo file.");
				}
			}
			long Count = Read(Data, 8), Originals = Read(Data, 12), Translations = Read(Data, 16);
			for (long I = 0; I < Count; I++) {
				// Splitting on U+0004 gives [context, rest] or just [rest]; the rest splits on NUL
				// into the ID and, for a plural, the plural ID.
				string[] Original = ReadString(Data, Originals, I).Split('\u0004');
				string[] IDs = Original[Original.Length - 1].Split('\0');
				Set(new GettextKey(IDs[0], IDs.Length > 1 ? IDs[1] : null, Original.Length > 1 ? Original[0] : null), ReadString(Data, Translations, I).Split('\0'));
			}
		}
	}
}
