// Replacement for NGUI: Localization, the game's texts by key in the language chosen, read from the text asset named after the language.
using System.Collections.Generic;
using UnityEngine;

public static class Localization
{
	static string mLanguage;
	static Dictionary<string, string> mDictionary = new Dictionary<string, string>();
	static bool mLoaded = false;

	// Choosing a language reads its texts from the text asset of that name (Resources), one
	// "KEY = text" a line ("\n" in a text is a line break, lines starting with "//" are comments).
	public static string language
	{
		get { return mLanguage; }
		set
		{
			mLanguage = value;
			Load();
		}
	}

	// The text of the key in the current language; the key itself where there is none.
	public static string Get(string key)
	{
		if (!mLoaded)
			Load();
		string text;
		if (key != null && mDictionary.TryGetValue(key, out text))
			return text;
		return key;
	}

	// Forgets the texts read; the next Get reads the language's asset again (after a patch, say).
	public static void Clear()
	{
		mDictionary.Clear();
		mLoaded = false;
	}

	static void Load()
	{
		mDictionary.Clear();
		mLoaded = true;
		if (string.IsNullOrEmpty(mLanguage))
			return;
		TextAsset asset = Resources.Load<TextAsset>(mLanguage);
		if (asset == null)
			return;
		ByteReader reader = new ByteReader(asset);
		string line;
		while ((line = reader.ReadLine()) != null)
		{
			if (line.StartsWith("//"))
				continue;
			int eq = line.IndexOf('=');
			if (eq <= 0)
				continue;
			string key = line.Substring(0, eq).Trim();
			string text = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
			if (key.Length > 0)
				mDictionary[key] = text;
		}
	}
}
