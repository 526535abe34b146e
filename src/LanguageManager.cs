/*
 * Keeps a static snippet table for one language, loaded from comma-separated resource files under
 * "language/": the file named after the language, or English if that is missing, followed by the
 * shared "languages" file. Entries alternate key then value, keys have line breaks trimmed, and a
 * later duplicate key overwrites an earlier one. After each new load the registered callbacks run
 * in order, and GetSnippet reads the table, turning '|' back into commas.
 */
using UnityEngine;
using System.Collections.Generic;

public class LanguageManager {

	private static string languageCode;
	private static Dictionary<string, string> lookup;

	private static List<LanguageLoadCallback> listeners;
	private static SystemLanguage currentLanguage;
	/// <summary>
	/// Loading the language already loaded returns at once, so listeners are not called again.
	/// </summary>
	public static void Load(SystemLanguage language)
	{
		if (lookup != null && currentLanguage == language)
		{
			return;
		}
		
		TextAsset text = Resources.Load("language/" + language.ToString()) as TextAsset;
		if (text == null)
		{
			text = Resources.Load("language/" + SystemLanguage.English.ToString()) as TextAsset;
		}
		
		List<string> dictionary = new List<string>(text.text.Split(','));
		text = Resources.Load("language/languages") as TextAsset;
		dictionary.AddRange(text.text.Split(','));
		string language_key = string.Empty;
		// Alternation example: "a,1,b,2" gives a to 1 and b to 2; a trailing key without a value
		// adds nothing.
		bool getKey = true;
		Dictionary<string, string> newLookup = new Dictionary<string, string>();
		char[] trimIt = new char[]{ '\r', '\n'};
		for (int i=0; i < dictionary.Count; i++)
		{
			if (getKey)
			{
				language_key = dictionary[i];
				language_key = language_key.Trim(trimIt);
				getKey = false;
			}
			else
			{
				newLookup[language_key] = dictionary[i];
				Debug.Log("added snippet " + language_key + " == " + dictionary[i]);
				getKey = true;
			}
		}
		lookup = newLookup;
		currentLanguage = language;
		
		if (listeners != null)
		{
			foreach (LanguageLoadCallback cb in listeners)
			{
				cb();
			}
		}
	}
	
	private static void TryCreateList()
	{
		// The list is created on first use by either listener method.
		listeners = listeners ?? new List<LanguageLoadCallback>();
	}
	
	public static void AddListener(LanguageLoadCallback cb)
	{
		TryCreateList ();
		// Removing first keeps a callback registered at most once.
		RemoveListener(cb);
		listeners.Add (cb);
	}
	
	public static void RemoveListener(LanguageLoadCallback cb)
	{
		TryCreateList ();
		listeners.Remove (cb);
	}
	
	public static string GetSnippet(string id)
	{
		// An unknown id, or no loaded table, yields an empty string.
		string snippet = string.Empty;
		if (lookup != null && lookup.ContainsKey (id))
		{
			snippet = lookup[id];
			snippet = snippet.Replace('|', ',');
		}
		return snippet;
	}
	
	public static SystemLanguage GetLoadedLanguage()
	{
		return currentLanguage;	
	}
}
