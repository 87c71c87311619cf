// Stand-in for PreviewLabs.PlayerPrefs: typed key/value preferences kept in one text file under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace PreviewLabs
{
	/// <summary>
	/// Only int and bool values are kept, where PreviewLabs' class also stores strings and floats.
	/// </summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> prefs = new Dictionary<string, object>();

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "prefs.txt"); } }

		// one key a line: key TAB type (i or b) TAB value
		public static void ReadPrefs()
		{
			prefs.Clear();
			if(!File.Exists(FilePath))
				return;
			foreach(string line in File.ReadAllLines(FilePath))
			{
				string[] parts = line.Split('\t');
				if(parts[1] == "b")
					prefs[parts[0]] = parts[2] == "1";
				else
					prefs[parts[0]] = int.Parse(parts[2]);
			}
		}

		public static void Flush()
		{
			StringBuilder sb = new StringBuilder();
			foreach(KeyValuePair<string, object> kv in prefs)
			{
				if(kv.Value is bool)
					sb.Append(kv.Key).Append("\tb\t").Append((bool)kv.Value ? "1" : "0").Append('\n');
				else
					sb.Append(kv.Key).Append("\ti\t").Append((int)kv.Value).Append('\n');
			}
			File.WriteAllText(FilePath, sb.ToString());
		}

		public static int GetInt(string key, int def = 0)
		{
			object v;
			return prefs.TryGetValue(key, out v) && v is int ? (int)v : def;
		}

		public static bool GetBool(string key, bool def = false)
		{
			object v;
			return prefs.TryGetValue(key, out v) && v is bool ? (bool)v : def;
		}

		public static void SetInt(string key, int value) { prefs[key] = value; }
		public static void SetBool(string key, bool value) { prefs[key] = value; }
	}
}
