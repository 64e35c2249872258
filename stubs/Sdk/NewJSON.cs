// Stand-in for the Noah SDK's JSON decoder (NewJSON): objects come back as Hashtable, arrays as
// ArrayList, numbers as double, and text, true/false and null as themselves.
using System.Collections;
using System.Globalization;
using System.Text;

namespace NoahUnity
{
	public static class NewJSON
	{
		/// <summary>
		/// Decodes one JSON value; text that is not JSON gives null.
		/// </summary>
		public static object JsonDecode(string json)
		{
			if (json == null)
			{
				return null;
			}
			int index = 0;
			bool success = true;
			object value = ParseValue(json, ref index, ref success);
			SkipWhitespace(json, ref index);
			return (success && index == json.Length) ? value : null;
		}

		static void SkipWhitespace(string json, ref int index)
		{
			while (index < json.Length && char.IsWhiteSpace(json[index]))
			{
				index++;
			}
		}

		static object ParseValue(string json, ref int index, ref bool success)
		{
			SkipWhitespace(json, ref index);
			if (index >= json.Length)
			{
				success = false;
				return null;
			}
			char c = json[index];
			if (c == '{')
			{
				return ParseObject(json, ref index, ref success);
			}
			if (c == '[')
			{
				return ParseArray(json, ref index, ref success);
			}
			if (c == '"')
			{
				return ParseString(json, ref index, ref success);
			}
			if (c == '-' || char.IsDigit(c))
			{
				return ParseNumber(json, ref index, ref success);
			}
			if (string.CompareOrdinal(json, index, "true", 0, 4) == 0)
			{
				index += 4;
				return true;
			}
			if (string.CompareOrdinal(json, index, "false", 0, 5) == 0)
			{
				index += 5;
				return false;
			}
			if (string.CompareOrdinal(json, index, "null", 0, 4) == 0)
			{
				index += 4;
				return null;
			}
			success = false;
			return null;
		}

		static Hashtable ParseObject(string json, ref int index, ref bool success)
		{
			Hashtable table = new Hashtable();
			index++;
			SkipWhitespace(json, ref index);
			if (index < json.Length && json[index] == '}')
			{
				index++;
				return table;
			}
			while (success)
			{
				SkipWhitespace(json, ref index);
				if (index >= json.Length || json[index] != '"')
				{
					success = false;
					break;
				}
				string key = ParseString(json, ref index, ref success);
				SkipWhitespace(json, ref index);
				if (!success || index >= json.Length || json[index] != ':')
				{
					success = false;
					break;
				}
				index++;
				table[key] = ParseValue(json, ref index, ref success);
				SkipWhitespace(json, ref index);
				if (index < json.Length && json[index] == ',')
				{
					index++;
				}
				else if (index < json.Length && json[index] == '}')
				{
					index++;
					break;
				}
				else
				{
					success = false;
				}
			}
			return table;
		}

		static ArrayList ParseArray(string json, ref int index, ref bool success)
		{
			ArrayList list = new ArrayList();
			index++;
			SkipWhitespace(json, ref index);
			if (index < json.Length && json[index] == ']')
			{
				index++;
				return list;
			}
			while (success)
			{
				list.Add(ParseValue(json, ref index, ref success));
				SkipWhitespace(json, ref index);
				if (index < json.Length && json[index] == ',')
				{
					index++;
				}
				else if (index < json.Length && json[index] == ']')
				{
					index++;
					break;
				}
				else
				{
					success = false;
				}
			}
			return list;
		}

		static string ParseString(string json, ref int index, ref bool success)
		{
			StringBuilder text = new StringBuilder();
			index++;
			while (index < json.Length)
			{
				char c = json[index++];
				if (c == '"')
				{
					return text.ToString();
				}
				if (c != '\\')
				{
					text.Append(c);
					continue;
				}
				if (index >= json.Length)
				{
					break;
				}
				c = json[index++];
				switch (c)
				{
				case 'b': text.Append('\b'); break;
				case 'f': text.Append('\f'); break;
				case 'n': text.Append('\n'); break;
				case 'r': text.Append('\r'); break;
				case 't': text.Append('\t'); break;
				case 'u':
					int code;
					if (index + 4 > json.Length || !int.TryParse(json.Substring(index, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
					{
						success = false;
						return null;
					}
					text.Append((char)code);
					index += 4;
					break;
				default: text.Append(c); break;
				}
			}
			success = false;
			return null;
		}

		static object ParseNumber(string json, ref int index, ref bool success)
		{
			int start = index;
			while (index < json.Length && "0123456789+-.eE".IndexOf(json[index]) >= 0)
			{
				index++;
			}
			double number;
			success = double.TryParse(json.Substring(start, index - start), NumberStyles.Float, CultureInfo.InvariantCulture, out number);
			return number;
		}
	}
}
