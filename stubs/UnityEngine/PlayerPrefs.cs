// Stand-in for UnityEngine.PlayerPrefs: keys and values kept in a file under persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
		}

		// One entry a line: kind (i, f, s), tab, key, tab, value; key and string value escaped.
		static Dictionary<string, object> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, object>();
					if (File.Exists(FilePath))
					{
						foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
						{
							string[] parts = line.Split('\t');
							if (parts.Length != 3)
							{
								continue;
							}
							string key = Unescape(parts[1]);
							switch (parts[0])
							{
								case "i":
									values[key] = int.Parse(parts[2], CultureInfo.InvariantCulture);
									break;
								case "f":
									values[key] = float.Parse(parts[2], CultureInfo.InvariantCulture);
									break;
								default:
									values[key] = Unescape(parts[2]);
									break;
							}
						}
					}
				}
				return values;
			}
		}

		static string Escape(string text)
		{
			return text.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		static string Unescape(string text)
		{
			StringBuilder result = new StringBuilder();
			for (int i = 0; i < text.Length; i++)
			{
				if (text[i] == '\\' && i + 1 < text.Length)
				{
					i++;
					result.Append(text[i] == 't' ? '\t' : text[i] == 'n' ? '\n' : text[i] == 'r' ? '\r' : text[i]);
				}
				else
				{
					result.Append(text[i]);
				}
			}
			return result.ToString();
		}

		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, object> entry in Values)
			{
				string kind = entry.Value is int ? "i" : entry.Value is float ? "f" : "s";
				string value = entry.Value is string ? Escape((string)entry.Value) : Convert.ToString(entry.Value, CultureInfo.InvariantCulture);
				lines.Add(kind + "\t" + Escape(entry.Key) + "\t" + value);
			}
			File.WriteAllLines(FilePath, lines, Encoding.UTF8);
		}

		static void Set(string key, object value)
		{
			Values[key] = value;
			// Every set rewrites the whole file at once, while Unity keeps changes in memory until
			// Save or the application quits, so here each change is on disk as soon as the call
			// returns.
			Save();
		}

		static T Get<T>(string key, T defaultValue)
		{
			object value;
			return Values.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Set(key, value);
		}

		public static int GetInt(string key)
		{
			return Get(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			return Get(key, defaultValue);
		}

		public static void SetFloat(string key, float value)
		{
			Set(key, value);
		}

		public static float GetFloat(string key)
		{
			return Get(key, 0f);
		}

		public static float GetFloat(string key, float defaultValue)
		{
			return Get(key, defaultValue);
		}

		public static void SetString(string key, string value)
		{
			Set(key, value);
		}

		public static string GetString(string key)
		{
			return Get(key, string.Empty);
		}

		public static string GetString(string key, string defaultValue)
		{
			return Get(key, defaultValue);
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			// A removal is also written to the file at once, unlike Unity; a key that is not there
			// writes nothing.
			if (Values.Remove(key))
			{
				Save();
			}
		}

		public static void DeleteAll()
		{
			Values.Clear();
			Save();
		}

		// Forgets what was read, so the next call reads the file again (after the data folder changed).
		internal static void Reload()
		{
			values = null;
		}
	}
}
