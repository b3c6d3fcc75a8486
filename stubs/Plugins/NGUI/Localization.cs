// Stands in for the NGUI kit: Localization, which turns text keys into the current language's text.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each language is a text asset "Localization/&lt;language&gt;" of lines "key = value" (lines
/// starting with // are comments, \n in a value is a line break). A key that the language does
/// not hold is returned as it is.
/// </summary>
public class Localization : MonoBehaviour
{
	const string folder = "Localization";

	static Localization mInstance;

	/// <summary>The one Localization; made (and loaded with the starting language) on first use.</summary>
	public static Localization instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = Object.FindObjectOfType<Localization>();
				if (mInstance == null)
				{
					GameObject go = new GameObject("_Localization");
					Object.DontDestroyOnLoad(go);
					// Kept by the end of a battle, as the managers are.
					go.tag = "Singleton";
					go.AddComponent<Localization>();
				}
			}
			return mInstance;
		}
	}

	public string startingLanguage = "English";

	/// <summary>Text of the current language by key.</summary>
	public Dictionary<string, string> mDictionary = new Dictionary<string, string>();

	Dictionary<string, TextAsset> mLanguages;
	string mLanguage;

	/// <summary>The languages that ship with the game, by name.</summary>
	public Dictionary<string, TextAsset> languages
	{
		get
		{
			if (mLanguages == null)
			{
				mLanguages = new Dictionary<string, TextAsset>();
				TextAsset[] assets = Resources.LoadAll<TextAsset>(folder);
				if (assets != null)
				{
					for (int i = 0; i < assets.Length; ++i)
						if (assets[i] != null) mLanguages[assets[i].name] = assets[i];
				}
			}
			return mLanguages;
		}
	}

	/// <summary>
	/// Name of the language in use. Setting it loads that language and tells every UI root
	/// (message OnLocalize); a language that does not ship leaves the current one in use.
	/// </summary>
	public string currentLanguage
	{
		get { return mLanguage; }
		set
		{
			if (string.IsNullOrEmpty(value) || mLanguage == value) return;
			TextAsset asset;
			if (!languages.TryGetValue(value, out asset) || asset == null)
			{
				asset = Resources.Load<TextAsset>(folder + "/" + value);
				if (asset == null) return;
				languages[value] = asset;
			}
			Load(asset.text);
			mLanguage = value;
			UIRoot.Broadcast("OnLocalize", this);
		}
	}

	void Awake()
	{
		if (mInstance == null)
		{
			mInstance = this;
			currentLanguage = startingLanguage;
		}
		else if (mInstance != this)
		{
			Destroy(this);
		}
	}

	void OnDestroy()
	{
		if (mInstance == this) mInstance = null;
	}

	void Load(string content)
	{
		mDictionary.Clear();
		if (content == null) return;
		string[] lines = content.Split('\n');
		for (int i = 0; i < lines.Length; ++i)
		{
			string line = lines[i].Trim();
			if (line.Length == 0 || line.StartsWith("//")) continue;
			int eq = line.IndexOf('=');
			if (eq <= 0) continue;
			string key = line.Substring(0, eq).Trim();
			string val = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
			mDictionary[key] = val;
		}
	}

	/// <summary>Text for the key in the current language, or the key itself when there is none.</summary>
	public string Get(string key)
	{
		if (key == null) return null;
		string val;
		return mDictionary.TryGetValue(key, out val) ? val : key;
	}

	/// <summary>Text for the key in the current language, or the key itself when there is none.</summary>
	public static string Localize(string key)
	{
		return instance.Get(key);
	}

	/// <summary>Text for a numbered key "key_number", e.g. ("unit", 12) gives the text of "unit_12".</summary>
	public static string LocalizeNumber(string key, int number)
	{
		return Localize(key + "_" + number);
	}
}
