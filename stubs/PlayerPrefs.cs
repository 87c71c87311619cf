// Stand-in for PreviewLabs.PlayerPrefs: typed key/value preferences kept in one text file under Application.persistentDataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

namespace PreviewLabs
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> prefs = new Dictionary<string, object>();

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "prefs.txt"); } }

		// one key a line: key TAB type TAB value, with \ tab and line breaks escaped
		public static void ReadPrefs()
		{
			prefs.Clear();
			if(!File.Exists(FilePath))
				return;
			foreach(string line in File.ReadAllLines(FilePath))
			{
				string[] parts = line.Split('\t');
				string key = Unescape(parts[0]);
				string v = Unescape(parts[2]);
				switch(parts[1])
				{
				case "i": prefs[key] = int.Parse(v, CultureInfo.InvariantCulture); break;
				case "f": prefs[key] = float.Parse(v, CultureInfo.InvariantCulture); break;
				case "b": prefs[key] = v == "1"; break;
				default: prefs[key] = v; break;
				}
			}
		}

		public static void Flush()
		{
			StringBuilder sb = new StringBuilder();
			foreach(KeyValuePair<string, object> kv in prefs)
			{
				string type, v;
				if(kv.Value is int)
				{
					type = "i";
					v = ((int)kv.Value).ToString(CultureInfo.InvariantCulture);
				}
				else if(kv.Value is float)
				{
					type = "f";
					v = ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture);
				}
				else if(kv.Value is bool)
				{
					type = "b";
					v = (bool)kv.Value ? "1" : "0";
				}
				else
				{
					type = "s";
					v = (string)kv.Value;
				}
				sb.Append(Escape(kv.Key)).Append('\t').Append(type).Append('\t').Append(Escape(v)).Append('\n');
			}
			File.WriteAllText(FilePath, sb.ToString());
		}

		public static bool HasKey(string key) { return prefs.ContainsKey(key); }

		public static int GetInt(string key, int def = 0)
		{
			object v;
			return prefs.TryGetValue(key, out v) && v is int ? (int)v : def;
		}

		public static float GetFloat(string key, float def = 0f)
		{
			object v;
			return prefs.TryGetValue(key, out v) && v is float ? (float)v : def;
		}

		public static string GetString(string key, string def = "")
		{
			object v;
			return prefs.TryGetValue(key, out v) && v is string ? (string)v : def;
		}

		public static bool GetBool(string key, bool def = false)
		{
			object v;
			return prefs.TryGetValue(key, out v) && v is bool ? (bool)v : def;
		}

		public static void SetInt(string key, int value) { prefs[key] = value; }
		public static void SetFloat(string key, float value) { prefs[key] = value; }
		public static void SetString(string key, string value) { prefs[key] = value; }
		public static void SetBool(string key, bool value) { prefs[key] = value; }

		static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for(int i = 0; i < s.Length; i++)
			{
				if(s[i] != '\\' || i + 1 == s.Length)
				{
					sb.Append(s[i]);
					continue;
				}
				char c = s[++i];
				sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return sb.ToString();
		}
	}
}
