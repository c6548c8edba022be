// Stand-in for the SimpleJSON library (JSON.Parse and the JSONNode tree), with the members the scripts call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON {
	// A node of the parsed tree. Values are read as text: an unquoted token (number, true, false, null) reads as
	// its own text, so JSON null reads as "null". A key or index that is not there gives an absent node, which
	// compares equal to null and converts to a null string.
	public class JSONNode {
		/// <summary>
		/// These indexers only read, so this stub cannot build or change a tree by assignment,
		/// unlike SimpleJSON, whose indexers also have setters that store a value under the key or
		/// index.
		/// </summary>
		public virtual JSONNode this[int index] { get { return new JSONAbsent(); } }
		public virtual JSONNode this[string key] { get { return new JSONAbsent(); } }
		public virtual string Value { get { return ""; } }
		public virtual int Count { get { return 0; } }

		public override string ToString() {
			return "";
		}

		public static implicit operator string(JSONNode node) {
			return IsNull(node) ? null : node.Value;
		}

		static bool IsNull(object o) {
			return o == null || o is JSONAbsent;
		}

		public static bool operator ==(JSONNode a, object b) {
			if (IsNull(a) || IsNull(b)) {
				return IsNull(a) && IsNull(b);
			}
			if (b is string) {
				return a.Value == (string) b;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(JSONNode a, object b) {
			return !(a == b);
		}

		public override bool Equals(object obj) {
			return this == obj;
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}

		internal static string Quote(string s) {
			StringBuilder sb = new StringBuilder("\"");
			foreach (char c in s) {
				switch (c) {
				case '"': sb.Append("\\\""); break;
				case '\\': sb.Append("\\\\"); break;
				case '\n': sb.Append("\\n"); break;
				case '\r': sb.Append("\\r"); break;
				case '\t': sb.Append("\\t"); break;
				case '\b': sb.Append("\\b"); break;
				case '\f': sb.Append("\\f"); break;
				default:
					if (c < ' ') {
						sb.Append("\\u").Append(((int) c).ToString("x4"));
					} else {
						sb.Append(c);
					}
					break;
				}
			}
			return sb.Append('"').ToString();
		}
	}

	// A key or index that the text does not have.
	class JSONAbsent : JSONNode {
	}

	// A string or an unquoted token.
	public class JSONData : JSONNode {
		string data;
		bool quoted;

		public JSONData(string data, bool quoted) {
			this.data = data;
			this.quoted = quoted;
		}

		public override string Value { get { return data; } }

		public override string ToString() {
			return quoted ? Quote(data) : data;
		}
	}

	public class JSONArray : JSONNode {
		internal List<JSONNode> list = new List<JSONNode>();

		public override JSONNode this[int index] {
			get { return index >= 0 && index < list.Count ? list[index] : new JSONAbsent(); }
		}

		public override int Count { get { return list.Count; } }

		public override string ToString() {
			return "[" + string.Join(",", list.ConvertAll(n => n.ToString())) + "]";
		}
	}

	// An object: its members keep the order of the text, so an int index reads the index-th member.
	public class JSONClass : JSONNode {
		internal List<KeyValuePair<string, JSONNode>> members = new List<KeyValuePair<string, JSONNode>>();

		public override JSONNode this[string key] {
			get {
				int i = members.FindIndex(m => m.Key == key);
				return i < 0 ? new JSONAbsent() : members[i].Value;
			}
		}

		public override JSONNode this[int index] {
			get { return index >= 0 && index < members.Count ? members[index].Value : new JSONAbsent(); }
		}

		public override int Count { get { return members.Count; } }

		internal void Set(string key, JSONNode value) {
			int i = members.FindIndex(m => m.Key == key);
			if (i < 0) {
				members.Add(new KeyValuePair<string, JSONNode>(key, value));
			} else {
				members[i] = new KeyValuePair<string, JSONNode>(key, value);
			}
		}

		public override string ToString() {
			return "{" + string.Join(",", members.ConvertAll(m => Quote(m.Key) + ":" + m.Value.ToString())) + "}";
		}
	}

	public static class JSON {
		// Returns the root object or array, or null when the text holds none (e.g. empty text).
		// Throws on text whose brackets or quotes do not match.
		public static JSONNode Parse(string text) {
			if (text == null) {
				return null;
			}
			int pos = 0;
			SkipSpace(text, ref pos);
			if (pos >= text.Length || (text[pos] != '{' && text[pos] != '[')) {
				return null;
			}
			JSONNode root = ReadValue(text, ref pos);
			SkipSpace(text, ref pos);
			if (pos < text.Length) {
				throw new FormatException("JSON Parse: unexpected '" + text[pos] + "' at " + pos);
			}
			return root;
		}

		static void SkipSpace(string s, ref int pos) {
			while (pos < s.Length && char.IsWhiteSpace(s[pos])) {
				pos++;
			}
		}

		static void Expect(string s, ref int pos, char c) {
			SkipSpace(s, ref pos);
			if (pos >= s.Length || s[pos] != c) {
				throw new FormatException("JSON Parse: expected '" + c + "' at " + pos);
			}
			pos++;
		}

		static JSONNode ReadValue(string s, ref int pos) {
			SkipSpace(s, ref pos);
			if (pos >= s.Length) {
				throw new FormatException("JSON Parse: unexpected end of text");
			}
			char c = s[pos];
			if (c == '{') {
				JSONClass obj = new JSONClass();
				pos++;
				SkipSpace(s, ref pos);
				if (pos < s.Length && s[pos] == '}') {
					pos++;
					return obj;
				}
				while (true) {
					SkipSpace(s, ref pos);
					if (pos >= s.Length || s[pos] != '"') {
						throw new FormatException("JSON Parse: expected a key at " + pos);
					}
					string key = ReadString(s, ref pos);
					Expect(s, ref pos, ':');
					obj.Set(key, ReadValue(s, ref pos));
					SkipSpace(s, ref pos);
					if (pos < s.Length && s[pos] == ',') {
						pos++;
						continue;
					}
					Expect(s, ref pos, '}');
					return obj;
				}
			}
			if (c == '[') {
				JSONArray arr = new JSONArray();
				pos++;
				SkipSpace(s, ref pos);
				if (pos < s.Length && s[pos] == ']') {
					pos++;
					return arr;
				}
				while (true) {
					arr.list.Add(ReadValue(s, ref pos));
					SkipSpace(s, ref pos);
					if (pos < s.Length && s[pos] == ',') {
						pos++;
						continue;
					}
					Expect(s, ref pos, ']');
					return arr;
				}
			}
			if (c == '"') {
				return new JSONData(ReadString(s, ref pos), true);
			}
			int start = pos;
			while (pos < s.Length && ",:]}[{\"".IndexOf(s[pos]) < 0 && !char.IsWhiteSpace(s[pos])) {
				pos++;
			}
			if (pos == start) {
				throw new FormatException("JSON Parse: unexpected '" + c + "' at " + pos);
			}
			return new JSONData(s.Substring(start, pos - start), false);
		}

		static string ReadString(string s, ref int pos) {
			StringBuilder sb = new StringBuilder();
			pos++;
			while (pos < s.Length) {
				char c = s[pos++];
				if (c == '"') {
					return sb.ToString();
				}
				if (c != '\\') {
					sb.Append(c);
					continue;
				}
				if (pos >= s.Length) {
					break;
				}
				char e = s[pos++];
				switch (e) {
				case 'n': sb.Append('\n'); break;
				case 'r': sb.Append('\r'); break;
				case 't': sb.Append('\t'); break;
				case 'b': sb.Append('\b'); break;
				case 'f': sb.Append('\f'); break;
				case 'u':
					if (pos + 4 > s.Length) {
						throw new FormatException("JSON Parse: bad \\u escape at " + pos);
					}
					sb.Append((char) int.Parse(s.Substring(pos, 4), NumberStyles.HexNumber));
					pos += 4;
					break;
				default: sb.Append(e); break;
				}
			}
			throw new FormatException("JSON Parse: unterminated string");
		}
	}
}
