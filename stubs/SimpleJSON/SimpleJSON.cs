// Small stand-in rewrite of the SimpleJSON library, written for this project from its callers
// (GameManager): JSON.Parse, a JSONNode tree read and written through indexers, .Value and the
// As* properties, and ToString giving compact JSON text that JSON.Parse reads back.
// Reading a missing key or index gives an empty node (Value "", AsInt 0, AsBool false, Count 0);
// writing to it adds it, and any missing parents, to the tree.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	public static class JSON
	{
		/// <summary>Parses JSON text; throws FormatException on malformed text.</summary>
		public static JSONNode Parse(string text)
		{
			if (text == null) throw new ArgumentNullException(nameof(text));
			int i = 0;
			JSONNode node = JSONNode.ParseValue(text, ref i);
			JSONNode.SkipSpace(text, ref i);
			if (i < text.Length) throw new FormatException("JSON: unexpected text at " + i);
			return node;
		}
	}

	public class JSONNode
	{
		enum Kind { Missing, Null, Object, Array, String, Number, Bool }

		Kind kind;
		string text;    // String: the text; Number: invariant text; Bool: "true"/"false"
		OrderedDictionary<string, JSONNode> fields;
		List<JSONNode> items;
		// A missing node remembers where it would go: key in an object parent, or the end of an
		// array parent (key null).
		JSONNode parent;
		string parentKey;

		JSONNode(Kind kind, string text = null) { SetKind(kind); this.text = text; }

		void SetKind(Kind k)
		{
			kind = k;
			fields = k == Kind.Object ? new OrderedDictionary<string, JSONNode>() : null;
			items = k == Kind.Array ? new List<JSONNode>() : null;
		}

		// Turns a missing node into a real one of kind k and links it (and missing parents) in.
		void Become(Kind k)
		{
			if (kind == Kind.Missing && parent != null)
			{
				if (parentKey != null) parent.MakeContainer(Kind.Object).fields[parentKey] = this;
				else parent.MakeContainer(Kind.Array).items.Add(this);
				parent = null;
			}
			if (kind != k) SetKind(k);
		}

		JSONNode MakeContainer(Kind k)
		{
			if (kind != k) Become(k);
			return this;
		}

		public JSONNode this[string key]
		{
			get
			{
				if (kind == Kind.Object && fields.TryGetValue(key, out JSONNode n)) return n;
				return new JSONNode(Kind.Missing) { parent = this, parentKey = key ?? "" };
			}
			set { MakeContainer(Kind.Object).fields[key] = Attach(value); }
		}

		public JSONNode this[int index]
		{
			get
			{
				if (kind == Kind.Array && index >= 0 && index < items.Count) return items[index];
				if (kind == Kind.Object && index >= 0 && index < fields.Count) return fields.GetAt(index).Value;
				return new JSONNode(Kind.Missing) { parent = this };
			}
			set
			{
				if (kind == Kind.Object && index >= 0 && index < fields.Count)
				{
					fields.SetAt(index, Attach(value));
					return;
				}
				MakeContainer(Kind.Array);
				if (index >= 0 && index < items.Count) items[index] = Attach(value);
				else items.Add(Attach(value));
			}
		}

		static JSONNode Attach(JSONNode value)
		{
			if (value == null) return new JSONNode(Kind.Null);
			if (value.kind == Kind.Missing) { value.parent = null; value.SetKind(Kind.Null); }
			return value;
		}

		/// <summary>Number of fields of an object or items of an array; 0 otherwise.</summary>
		public int Count
		{
			get { return kind == Kind.Object ? fields.Count : kind == Kind.Array ? items.Count : 0; }
		}

		/// <summary>Text of a string, number or bool; "null" for null; "" for missing, objects and arrays.
		/// Setting keeps a number or bool node's kind when the text fits it, else makes a string.</summary>
		public string Value
		{
			get { return kind == Kind.Null ? "null" : text ?? ""; }
			set
			{
				value = value ?? "";
				if (kind == Kind.Number && TryNumber(value, out double d)) { SetNumber(d); return; }
				if (kind == Kind.Bool && bool.TryParse(value, out bool b)) { AsBool = b; return; }
				Become(Kind.String);
				text = value;
			}
		}

		public double AsDouble
		{
			get
			{
				if (kind == Kind.Bool) return text == "true" ? 1 : 0;
				return TryNumber(text, out double d) ? d : 0;
			}
			set { SetNumber(value); }
		}

		public int AsInt
		{
			get { return (int)AsDouble; }
			set { SetNumber(value); }
		}

		public bool AsBool
		{
			get
			{
				if (kind == Kind.Bool || kind == Kind.String) return bool.TryParse(text, out bool b) ? b : AsDouble != 0;
				return kind == Kind.Number && AsDouble != 0;
			}
			set { Become(Kind.Bool); text = value ? "true" : "false"; }
		}

		void SetNumber(double d)
		{
			Become(Kind.Number);
			text = d.ToString("R", CultureInfo.InvariantCulture);
		}

		static bool TryNumber(string s, out double d)
		{
			d = 0;
			return s != null && double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d);
		}

		/// <summary>Compact JSON text (a missing node writes as null).</summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			Write(sb);
			return sb.ToString();
		}

		void Write(StringBuilder sb)
		{
			switch (kind)
			{
				case Kind.Object:
					sb.Append('{');
					bool first = true;
					foreach (KeyValuePair<string, JSONNode> f in fields)
					{
						if (!first) sb.Append(',');
						first = false;
						WriteString(sb, f.Key);
						sb.Append(':');
						f.Value.Write(sb);
					}
					sb.Append('}');
					break;
				case Kind.Array:
					sb.Append('[');
					for (int i = 0; i < items.Count; i++)
					{
						if (i > 0) sb.Append(',');
						items[i].Write(sb);
					}
					sb.Append(']');
					break;
				case Kind.String: WriteString(sb, text); break;
				case Kind.Number:
				case Kind.Bool: sb.Append(text); break;
				default: sb.Append("null"); break;
			}
		}

		static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					default:
						if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
						else sb.Append(c);
						break;
				}
			}
			sb.Append('"');
		}

		// ---- parsing (used by JSON.Parse) ----

		internal static void SkipSpace(string s, ref int i)
		{
			while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
		}

		static FormatException Error(string what, int i)
		{
			return new FormatException("JSON: " + what + " at " + i);
		}

		internal static JSONNode ParseValue(string s, ref int i)
		{
			SkipSpace(s, ref i);
			if (i >= s.Length) throw Error("unexpected end", i);
			char c = s[i];
			if (c == '{')
			{
				JSONNode obj = new JSONNode(Kind.Object);
				i++;
				SkipSpace(s, ref i);
				if (i < s.Length && s[i] == '}') { i++; return obj; }
				while (true)
				{
					SkipSpace(s, ref i);
					if (i >= s.Length || s[i] != '"') throw Error("expected a key", i);
					string key = ParseString(s, ref i);
					SkipSpace(s, ref i);
					if (i >= s.Length || s[i] != ':') throw Error("expected ':'", i);
					i++;
					obj.fields[key] = ParseValue(s, ref i);
					SkipSpace(s, ref i);
					if (i < s.Length && s[i] == ',') { i++; continue; }
					if (i < s.Length && s[i] == '}') { i++; return obj; }
					throw Error("expected ',' or '}'", i);
				}
			}
			if (c == '[')
			{
				JSONNode arr = new JSONNode(Kind.Array);
				i++;
				SkipSpace(s, ref i);
				if (i < s.Length && s[i] == ']') { i++; return arr; }
				while (true)
				{
					arr.items.Add(ParseValue(s, ref i));
					SkipSpace(s, ref i);
					if (i < s.Length && s[i] == ',') { i++; continue; }
					if (i < s.Length && s[i] == ']') { i++; return arr; }
					throw Error("expected ',' or ']'", i);
				}
			}
			if (c == '"') return new JSONNode(Kind.String, ParseString(s, ref i));
			if (Word(s, ref i, "true")) return new JSONNode(Kind.Bool, "true");
			if (Word(s, ref i, "false")) return new JSONNode(Kind.Bool, "false");
			if (Word(s, ref i, "null")) return new JSONNode(Kind.Null);
			int start = i;
			while (i < s.Length && "+-0123456789.eE".IndexOf(s[i]) >= 0) i++;
			if (!TryNumber(s.Substring(start, i - start), out double d) || i == start) throw Error("unexpected character", start);
			JSONNode num = new JSONNode(Kind.Number);
			num.SetNumber(d);
			return num;
		}

		static bool Word(string s, ref int i, string word)
		{
			if (string.CompareOrdinal(s, i, word, 0, word.Length) != 0) return false;
			i += word.Length;
			return true;
		}

		static string ParseString(string s, ref int i)
		{
			StringBuilder sb = new StringBuilder();
			i++; // opening quote
			while (i < s.Length)
			{
				char c = s[i++];
				if (c == '"') return sb.ToString();
				if (c != '\\') { sb.Append(c); continue; }
				if (i >= s.Length) break;
				char e = s[i++];
				switch (e)
				{
					case 'n': sb.Append('\n'); break;
					case 'r': sb.Append('\r'); break;
					case 't': sb.Append('\t'); break;
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'u':
						if (i + 4 > s.Length || !int.TryParse(s.AsSpan(i, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int code))
							throw Error("bad \\u escape", i);
						sb.Append((char)code);
						i += 4;
						break;
					default: sb.Append(e); break; // \" \\ \/
				}
			}
			throw Error("unterminated string", i);
		}
	}
}
