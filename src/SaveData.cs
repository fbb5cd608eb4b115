/*
 * Provides a static key-value store, keyed by the names of the Key enum, that caches ints, floats
 * and strings in memory on top of CryptoPrefs. Getters check the cache first; on a miss they load
 * from CryptoPrefs and cache the result, including the default. Setters change only the cache, so
 * nothing reaches storage until Save writes every cached entry and calls CryptoPrefs.Save. SetData
 * and GetData store objects as JSON strings through the string cache.
 */
using UnityEngine;
using System.Collections.Generic;

public static class SaveData
{
	public enum Key
	{
		Language,
		RegisterLanguage,
		Sound,

		// デバッグ用
		Test,
		Test_PlayerParam,
		Test_Environment,
		Test_UID,

		Account,        // アカウントデータセーブ

		Config,         // コンフィグ保存データセーブ

		CommonSaveData,
		DevelopSaveData,

		InGame,			// インゲーム保存データセーブ
	}

	/// <summary>
	/// Keys are Key.ToString(), so renaming an enum member changes the stored key name and orphans
	/// the data saved under the old name.
	/// </summary>
	static Dictionary<string, int> m_SaveDataInt = new Dictionary<string, int>();
	static Dictionary<string, float> m_SaveDataFloat = new Dictionary<string, float>();
	static Dictionary<string, string> m_SaveDataString = new Dictionary<string, string>();

	public static void SetInt(Key key, int val)
	{
		m_SaveDataInt[key.ToString()] = val;
	}

	public static int GetInt(Key key, int defaultValue = 0)
	{
		if(m_SaveDataInt.ContainsKey(key.ToString()))
		{
			return m_SaveDataInt[key.ToString()];
		}
		// When the key is missing, the default value is cached as well, and a later Save persists
		// it.
		int value = CryptoPrefs.GetInt(key.ToString(), defaultValue);
		m_SaveDataInt[key.ToString()] = value;
		return value;
	}

	static void SetFloat(Key key, float val)
	{
		m_SaveDataFloat[key.ToString()] = val;
	}

	static float GetFloat(Key key, float defaultValue = 0.0f)
	{
		if(m_SaveDataFloat.ContainsKey(key.ToString()))
		{
			return m_SaveDataFloat[key.ToString()];
		}
		float value = CryptoPrefs.GetFloat(key.ToString(), defaultValue);
		m_SaveDataFloat[key.ToString()] = value;
		return value;
	}

	static void SetString(Key key, string val)
	{
		m_SaveDataString[key.ToString()] = val;
	}

	static string GetString(Key key, string defaultValue = "")
	{
		if(m_SaveDataString.ContainsKey(key.ToString()))
		{
			return m_SaveDataString[key.ToString()];
		}
		string value = CryptoPrefs.GetString(key.ToString(), defaultValue);
		m_SaveDataString[key.ToString()] = value;
		return value;
	}

	public static void SetData<T>(Key key, T data)
	{
		// クラスを直接保存できないためJSON型で保存・取得するように変更
		string str = JSONSerializer.Serialize<T>(data);
		// The value is held in memory only until Save is called.
		SetString(key, str);
	}
	public static T GetData<T>(Key key) where T : new()
	{
		// クラスを直接保存できないためJSON型で保存・取得するように変更
		try
		{
			// A missing key, or any exception during load or deserialization, yields default(T)
			// for value types and new T() for reference types. For example, an int gives 0 and a
			// class gives a fresh instance.
			if(!HasKey(key))
			{
                return (default(T) != null) ? default(T) : new T();
			}
			string str = GetString(key, string.Empty);
			return JSONSerializer.Deserialize<T>(str);
		}
		catch
		{
			return (default(T) != null) ? default(T) : new T();
		}
	}

	public static bool HasKey(Key key)
	{
		// Plain PlayerPrefs is also checked, so a key found only there counts as present.
		return 
			m_SaveDataInt.ContainsKey(key.ToString()) ||
			m_SaveDataFloat.ContainsKey(key.ToString()) ||
			m_SaveDataString.ContainsKey(key.ToString()) ||
			CryptoPrefs.HasKey(key.ToString()) ||
			PlayerPrefs.HasKey(key.ToString());
	}

	public static void DeleteKey( Key key )
	{
		// The key is removed from every cache and from both CryptoPrefs and PlayerPrefs.
		m_SaveDataInt.Remove(key.ToString());
		m_SaveDataFloat.Remove(key.ToString());
		m_SaveDataString.Remove(key.ToString());

		CryptoPrefs.DeleteKey(key.ToString());
		PlayerPrefs.DeleteKey(key.ToString());
	}

	public static void DeleteAll()
	{
		// Only the caches and CryptoPrefs are cleared; PlayerPrefs keys remain.
		m_SaveDataInt.Clear();
		m_SaveDataFloat.Clear();
		m_SaveDataString.Clear();

		CryptoPrefs.DeleteAll();
	}

	public static void Save()
	{
		// Every cached entry is written, including values that were only read and never changed.
		foreach(KeyValuePair<string,int> pair in m_SaveDataInt)
		{
			CryptoPrefs.SetInt(pair.Key,pair.Value);
		}
		foreach(KeyValuePair<string,float> pair in m_SaveDataFloat)
		{
			CryptoPrefs.SetFloat(pair.Key,pair.Value);
		}
		foreach(KeyValuePair<string,string> pair in m_SaveDataString)
		{
			CryptoPrefs.SetString(pair.Key,pair.Value);
		}
		// 追記したデータを確実に保存
		CryptoPrefs.Save();
	}
}
