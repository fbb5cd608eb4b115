/*
 * Extension methods that look a key up in a Dictionary. On a miss, the first two methods create a
 * value, store it and return it, while GetValueOrDefault returns the type's default without adding
 * anything.
 */
using System;
using System.Collections.Generic;

public static class DictionaryUtils
{
	public static TValue GetValueOrAddDefault<TKey, TValue>(
		this Dictionary<TKey, TValue> dict,
		TKey key,
		Func<TKey, TValue> defaultValue)
	{
		TValue result;
		if (dict.TryGetValue(key, out result))
		{
			return result;
		}

		// The factory runs only on a miss and is passed the key, so the stored value can depend on
		// it.
		result = defaultValue(key);
		dict.Add(key, result);
		return result;
	}

	public static TValue GetValueOrAddNew<TKey, TValue>(
		this Dictionary<TKey, TValue> dict,
		TKey key) where TValue : new()
	{
		return dict.GetValueOrAddDefault(key, k => new TValue());
	}

	public static TValue GetValueOrDefault<TKey, TValue>(
		this Dictionary<TKey, TValue> dict,
		TKey key)
	{
		TValue result;
		if (dict.TryGetValue(key, out result))
		{
			return result;
		}

		return default(TValue);
	}
}
