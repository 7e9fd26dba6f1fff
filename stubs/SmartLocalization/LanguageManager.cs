// Stand-in for SmartLocalization's LanguageManager: loads Localization/<identifier>.txt (KEY=value lines, "\n" for a line break) beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace SmartLocalization
{
	public class LanguageManager
	{
		private static LanguageManager instance;

		private readonly Dictionary<string, string> texts = new Dictionary<string, string>();

		static LanguageManager()
		{
			EngineLoop.OnReset += () => instance = null;
		}

		public static LanguageManager Instance
		{
			get { return instance ?? (instance = new LanguageManager()); }
		}

		public void ChangeLanguage(string language_code)
		{
			// This reads a plain text file from the program's folder, whereas SmartLocalization
			// loads its languages as Unity resources.
			string path = Path.Combine(AppContext.BaseDirectory, "Localization", language_code + ".txt");
			if (!File.Exists(path))
			{
				Debug.LogError("LanguageManager: no language file " + path);
				return;
			}
			texts.Clear();
			foreach (string line in File.ReadAllLines(path))
			{
				int separator = line.IndexOf('=');
				if (separator > 0)
				{
					texts[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Replace("\\n", "\n");
				}
			}
		}

		public string GetTextValue(string key)
		{
			string value;
			return texts.TryGetValue(key, out value) ? value : null;
		}
	}
}
