// Stand-in for UnityEngine's PlayerPrefs: int, float and string values in a text file under Application.persistentDataPath, written on each change.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private static Dictionary<string, object> values;
		private static string loadedPath;

		private static string FilePath
		{
			// Unity keeps PlayerPrefs in a platform store, which on Windows is the registry, and
			// not in a text file under persistentDataPath.
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
		}

		// One "type<TAB>key<TAB>value" line per key (type i, f or s), with \\, \t, \n and \r escaped.
		private static Dictionary<string, object> Values
		{
			get
			{
				string path = FilePath;
				if (values != null && path == loadedPath)
				{
					return values;
				}
				values = new Dictionary<string, object>();
				loadedPath = path;
				if (File.Exists(path))
				{
					foreach (string line in File.ReadAllLines(path))
					{
						string[] parts = line.Split('\t');
						if (parts.Length != 3)
						{
							continue;
						}
						string key = Unescape(parts[1]), text = Unescape(parts[2]);
						int int_value;
						float float_value;
						if (parts[0] == "i" && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int_value))
						{
							values[key] = int_value;
						}
						else if (parts[0] == "f" && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float_value))
						{
							values[key] = float_value;
						}
						else if (parts[0] == "s")
						{
							values[key] = text;
						}
					}
				}
				return values;
			}
		}

		internal static void Unload()
		{
			values = null;
		}

		public static void Save()
		{
			StringBuilder text = new StringBuilder();
			foreach (KeyValuePair<string, object> entry in Values)
			{
				string type = entry.Value is int ? "i" : entry.Value is float ? "f" : "s";
				string value = entry.Value is float ? ((float)entry.Value).ToString("R", CultureInfo.InvariantCulture) : System.Convert.ToString(entry.Value, CultureInfo.InvariantCulture);
				text.Append(type).Append('\t').Append(Escape(entry.Key)).Append('\t').Append(Escape(value)).Append('\n');
			}
			string path = FilePath;
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path + ".tmp", text.ToString());
			File.Move(path + ".tmp", path, true);
		}

		private static void Set(string key, object value)
		{
			Values[key] = value;
			// Every change rewrites the whole file at once. Unity keeps changes in memory until
			// Save is called or the application quits.
			Save();
		}

		public static void SetInt(string key, int value)
		{
			Set(key, value);
		}

		public static void SetFloat(string key, float value)
		{
			Set(key, value);
		}

		public static void SetString(string key, string value)
		{
			Set(key, value ?? "");
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			object value;
			return Values.TryGetValue(key, out value) && value is int ? (int)value : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			object value;
			return Values.TryGetValue(key, out value) && value is float ? (float)value : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			object value;
			return Values.TryGetValue(key, out value) && value is string ? (string)value : defaultValue;
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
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

		private static string Escape(string text)
		{
			return text.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		private static string Unescape(string text)
		{
			StringBuilder result = new StringBuilder(text.Length);
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (c == '\\' && i + 1 < text.Length)
				{
					c = text[++i];
					c = c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c;
				}
				result.Append(c);
			}
			return result.ToString();
		}
	}
}
