// Stand-in for the CryptoPrefs plugin (encrypted PlayerPrefs): keeps the values the game sets
// and reads, in memory for the run, unencrypted.
using System.Collections.Generic;

public static class CryptoPrefs
{
	static Dictionary<string, object> m_Values = new Dictionary<string, object>();

	public static void SetInt(string key, int value) { m_Values[key] = value; }
	public static void SetFloat(string key, float value) { m_Values[key] = value; }
	public static void SetString(string key, string value) { m_Values[key] = value; }

	public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
	public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
	public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }

	public static bool HasKey(string key) { return m_Values.ContainsKey(key); }
	public static void DeleteKey(string key) { m_Values.Remove(key); }
	public static void DeleteAll() { m_Values.Clear(); }

	//!< 保存: nothing to write, the values stay in memory.
	public static void Save() { }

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
