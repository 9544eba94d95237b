/*
 * Keeps a shared table of translated strings loaded from a language resource file. On first access
 * it creates a persistent TextManager object and loads the language saved in PlayerPrefs,
 * defaulting to "en", and GetText then looks keys up in that table.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class TextManager : MonoBehaviour
{
	private static Hashtable textTable;
	private static TextManager instance = null;
	public static string loadedLang;

	private TextManager()
	{
	}

	private static TextManager Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject obj = new GameObject("Default TextManager");
				instance = (TextManager) obj.AddComponent (typeof(TextManager));
				LoadLanguage(PlayerPrefs.GetString("loadedLanguage", "en"));
			}
			return instance;
		}
	}

	public static TextManager GetInstance()
	{
		return Instance;
	}
	
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}
	
	public static bool LoadLanguage(string filename)
	{
		loadedLang=filename;
		// A null name empties the table, so every lookup returns an empty string.
		if (filename == null)
		{
			Debug.Log("[TextManager] loading default language.");
			textTable = null;
			return false;
		}
		var textFile = "Languages/"+filename;
		
		TextAsset asset = (TextAsset) Resources.Load(textFile, typeof(TextAsset));
		// A missing file keeps the previous table and the saved choice.
		if (asset == null)
		{
			Debug.LogError("[TextManager] " + textFile + " file not found.");
			return false;
		}
		
		if (textTable == null)
		{
			textTable = new Hashtable();
		}
		else
		{
			textTable.Clear();
		}
		
		StringReader tr = new StringReader(asset.text);
		string key = null;
		string value = null;
		string line;
		while ((line = tr.ReadLine()) != null)
		{
			if (line.StartsWith("msgid \""))
			{
				// Strips the prefix and the closing quote: msgid "HELLO" (13 chars) gives
				// Substring(7, 5), which is HELLO; a pair is stored at the next other line, and
				// Hashtable.Add throws on a duplicate key.
				key = line.Substring(7, line.Length - 8);
			}
			else if (line.StartsWith("msgstr \""))
			{
				value = line.Substring(8, line.Length - 9);
			}
			else if (key != null && value != null)
			{
				textTable.Add(key, value);
				value = null;
				key = null;
			}
		}
		// The last pair, when no line follows it.
		if (key != null && value != null)
		{
			textTable.Add(key, value);
		}
		tr.Close();

		PlayerPrefs.SetString ("loadedLanguage", filename);
		
		return true;
	}
	
	public static string GetText(string key)
	{
		GetInstance();
		string text = null;
		if (key != null && textTable != null && textTable.ContainsKey(key))  // key가 null 현상이 있어서 예외처리
		{
			text = (string) textTable[key];
			if (text.Length > 0)
			{
				key = text;
			}
		}
		if (text == null)
		{
			text = "";
		}
		key = null;
		string[] temp;
		// Each $ becomes a line break: "A$B" returns "A\nB\n", text without $ is returned
		// unchanged, and a missing key returns "".
		temp=text.Split('$');
		for(int i=0;i<temp.Length;i++)
		{
			if(temp.Length>1)
			{
				key = string.Concat(key,temp[i],"\n");
			}
			else
			{
				key = temp[i];
			}
		}
		return key;
	}
}
