// Stand-in for the CryptoPrefs plugin (encrypted PlayerPrefs): keeps the values the game sets and
// reads; Save writes them to a file (JSON, unencrypted) that the next start reads back, as the plugin
// keeps them in the device's storage. The file: setting CRYPTO_PREFS_FILE, by default
// cryptoprefs.json in the user's local application data folder (game-scripts/).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

public static class CryptoPrefs
{
	static Dictionary<string, object> m_Values = Load();

	public static void SetInt(string key, int value) { m_Values[key] = value; }
	public static void SetFloat(string key, float value) { m_Values[key] = value; }
	public static void SetString(string key, string value) { m_Values[key] = value; }

	public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
	public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
	public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }

	public static bool HasKey(string key) { return m_Values.ContainsKey(key); }
	public static void DeleteKey(string key) { m_Values.Remove(key); }
	public static void DeleteAll() { m_Values.Clear(); }

	//!< 保存: the values as they are now go to the file.
	public static void Save()
	{
		string path = FilePath();
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, JsonConvert.SerializeObject(m_Values));
	}

	static string FilePath()
	{
		string path = Environment.GetEnvironmentVariable("CRYPTO_PREFS_FILE");
		if (!string.IsNullOrEmpty(path)) return Path.GetFullPath(path);
		return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game-scripts", "cryptoprefs.json");
	}

	//!< 起動時: the values saved last, if any. JSON gives whole numbers back as long and others as double.
	static Dictionary<string, object> Load()
	{
		Dictionary<string, object> values = new Dictionary<string, object>();
		string path = FilePath();
		if (!File.Exists(path)) return values;
		foreach (KeyValuePair<string, object> pair in JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path)))
		{
			object value = pair.Value;
			if (value is long) value = (int)(long)value;
			else if (value is double) value = (float)(double)value;
			values[pair.Key] = value;
		}
		return values;
	}

	static T Get<T>(string key, T defaultValue)
	{
		object value;
		if (m_Values.TryGetValue(key, out value) && value is T)
		{
			return (T)value;
		}
		return defaultValue;
	}
}
