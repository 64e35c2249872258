// Stand-in for the Noah SDK's JSON decoder (NewJSON): objects come back as Hashtable, arrays as
// ArrayList, numbers as double, and text, true/false and null as themselves. The text is parsed by
// the game's own MiniJSON.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace NoahUnity
{
	public static class NewJSON
	{
		/// <summary>
		/// Decodes one JSON value; text that is not JSON gives null.
		/// </summary>
		public static object JsonDecode(string json)
		{
			return json == null ? null : Convert(MiniJSON.Json.Deserialize(json));
		}

		static object Convert(object value)
		{
			if (value is Dictionary<string, object> dictionary)
			{
				Hashtable table = new Hashtable();
				foreach (KeyValuePair<string, object> pair in dictionary)
				{
					table[pair.Key] = Convert(pair.Value);
				}
				return table;
			}
			if (value is List<object> list)
			{
				ArrayList array = new ArrayList();
				foreach (object item in list)
				{
					array.Add(Convert(item));
				}
				return array;
			}
			if (value is float single)
			{
				return double.Parse(single.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
			}
			if (value is int || value is long)
			{
				return System.Convert.ToDouble(value);
			}
			return value;
		}
	}
}
