// Stand-in: the simulator host's file library (DrasaRia.PLFile), a small text format of ids,
// numbers, quoted strings, literal characters and { } blocks. What is written reads back the same.
using System;
using System.IO;
using System.Text;

namespace DrasaRia.PLFile {
	public class plfile_save : IDisposable {
		class output { public TextWriter w; public bool lineStart = true; }

		readonly output o;
		readonly int depth;

		public plfile_save(TextWriter writer) : this(new output { w = writer }, 0) { }
		plfile_save(output O, int Depth) { o = O; depth = Depth; }

		void token(string s) {
			if (o.lineStart) o.w.Write(new string('\t', depth));
			o.w.Write(s);
			o.lineStart = s.EndsWith("\n");
		}

		public void writeId(string id) { token(id + " "); }
		public void writeUI32(uint v) { token(v + " "); }
		public void writeLiterally(string s) { token(s); }

		public void writeString(string s) {
			token("\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\" ");
		}

		/// <summary>
		/// Opens a nested block; disposing the returned writer closes it.
		/// </summary>
		public plfile_save startBlock() {
			token("{\n");
			return new plfile_save(o, depth + 1);
		}

		public void Dispose() {
			if (depth == 0) return;
			o.w.Write((o.lineStart ? "" : "\n") + new string('\t', depth - 1) + "}\n");
			o.lineStart = true;
		}
	}

	public class plfile_load : IDisposable {
		class input { public string text; public int pos; }

		readonly input i;
		readonly bool block, skipRest;

		/// <summary>
		/// Bit 0 is set once the text is loaded; the parts wait for it.
		/// </summary>
		public int status;

		public plfile_load(string text) : this(new input { text = text }, false, false) { }
		plfile_load(input I, bool Block, bool SkipRest) { i = I; block = Block; skipRest = SkipRest; status = 1; }

		void skipWhite() {
			while (i.pos < i.text.Length && char.IsWhiteSpace(i.text[i.pos])) i.pos++;
		}

		/// <summary>
		/// Throws with the position in the text.
		/// </summary>
		public void error(string message) {
			int line = 1, col = 1;
			for (int p = 0; p < i.pos && p < i.text.Length; p++)
				if (i.text[p] == '\n') { line++; col = 1; } else col++;
			throw new InvalidDataException(string.Format("{0} (line {1}, column {2})", message, line, col));
		}

		/// <summary>
		/// True while there is more to read in this block.
		/// </summary>
		public bool findNext() {
			char c = findNextChar();
			return c != '\0' && c != '}';
		}

		public char findNextChar() {
			skipWhite();
			return i.pos < i.text.Length ? i.text[i.pos] : '\0';
		}

		public char readCharacter() {
			char c = findNextChar();
			if (c == '\0') error("Unexpected end of file");
			i.pos++;
			return c;
		}

		public string readId() {
			skipWhite();
			int start = i.pos;
			while (i.pos < i.text.Length && (char.IsLetterOrDigit(i.text[i.pos]) || i.text[i.pos] == '_')) i.pos++;
			if (start == i.pos) error("Identifier expected");
			return i.text.Substring(start, i.pos - start);
		}

		public uint readUI32() {
			skipWhite();
			int start = i.pos;
			while (i.pos < i.text.Length && char.IsDigit(i.text[i.pos])) i.pos++;
			uint v;
			if (!uint.TryParse(i.text.Substring(start, i.pos - start), out v)) { i.pos = start; error("Number expected"); }
			return v;
		}

		public byte readUI8() {
			int start = i.pos;
			uint v = readUI32();
			if (v > 255) { i.pos = start; error("Number 0..255 expected"); }
			return (byte)v;
		}

		public string readString() {
			if (readCharacter() != '"') { i.pos--; error("String expected"); }
			StringBuilder sb = new StringBuilder();
			for (;;) {
				if (i.pos >= i.text.Length) error("Unterminated string");
				char c = i.text[i.pos++];
				if (c == '"') return sb.ToString();
				if (c == '\\' && i.pos < i.text.Length) c = i.text[i.pos++];
				sb.Append(c);
			}
		}

		/// <summary>
		/// Enters a { } block. With skipRest, disposing skips whatever the reader left unread in
		/// it; otherwise the block must be read to its end.
		/// </summary>
		public plfile_load startBlock(bool skipRest) {
			if (findNextChar() != '{') error("'{' expected");
			i.pos++;
			return new plfile_load(i, true, skipRest);
		}

		public void Dispose() {
			if (!block) return;
			if (skipRest) {
				int level = 0;
				while (i.pos < i.text.Length && (level > 0 || i.text[i.pos] != '}')) {
					char c = i.text[i.pos];
					if (c == '"') { readString(); continue; }
					if (c == '{') level++;
					if (c == '}') level--;
					i.pos++;
				}
			}
			if (readCharacter() != '}') { i.pos--; error("'}' expected"); }
		}
	}
}
