// Stand-in for the NGUI library: Localization, the game's texts by key, read from Resources/Localization (a CSV "KEY,English"). Written for this project from how the game's scripts call it.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
	private static Dictionary<string, string> mDictionary;

	// The text for key, or the key itself when the file has no such key.
	public static string Get(string key)
	{
		if (key == null) return null;
		string value;
		return Entries.TryGetValue(key, out value) ? value : key;
	}

	public static bool Exists(string key)
	{
		return key != null && Entries.ContainsKey(key);
	}

	private static Dictionary<string, string> Entries
	{
		get
		{
			if (mDictionary != null) return mDictionary;
			TextAsset asset = Resources.Load<TextAsset>("Localization");
			// Without the file every key stands for itself; it is looked for again next time.
			if (asset == null) return new Dictionary<string, string>();
			mDictionary = Parse(asset.text);
			return mDictionary;
		}
	}

	// One "key,value" a line after the header; a value may be quoted ("" is a quote), and \n in it
	// is a line break.
	private static Dictionary<string, string> Parse(string csv)
	{
		Dictionary<string, string> dict = new Dictionary<string, string>();
		string[] lines = csv.TrimStart('\uFEFF').Replace("\r\n", "\n").Split('\n');
		for (int i = 1; i < lines.Length; i++)
		{
			string line = lines[i];
			int comma = line.IndexOf(',');
			if (comma <= 0) continue;
			string key = line.Substring(0, comma).Trim();
			string rest = line.Substring(comma + 1);
			string value;
			if (rest.StartsWith("\""))
			{
				StringBuilder sb = new StringBuilder();
				for (int c = 1; c < rest.Length; c++)
				{
					if (rest[c] == '"')
					{
						if (c + 1 < rest.Length && rest[c + 1] == '"') { sb.Append('"'); c++; }
						else break;
					}
					else sb.Append(rest[c]);
				}
				value = sb.ToString();
			}
			else value = rest.TrimEnd();
			dict[key] = value.Replace("\\n", "\n");
		}
		return dict;
	}
}
