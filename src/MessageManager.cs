using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// メッセージ管理.
/// The common text table is a text asset of the player's language, read through the
/// ResourceManager: one message a line, the line number being the Message.Common_msg number; a
/// "\n" in a line stands for a line break.
/// </summary>
public class MessageManager : Singleton<MessageManager>
{
	//!< 共通メッセージ. Null until loaded.
	public string[] m_Common_msg = null;
	//!< 未読み込みのまま GetMessage された時に一度読みに行ったか.
	bool m_IsImmediateLoadTried = false;

	//!< 共通メッセージのアセットパス ({0}: language id).
	const string CommonMessagePath = "Message/{0}/msg.Common.txt";

	/// <summary>
	/// 共通メッセージ読み込み. Loads when not loaded yet, or always with isForce; onComplete
	/// gets whether the table is there.
	/// </summary>
	public void Load(Action<bool> onComplete, bool isForce)
	{
		if (m_Common_msg != null && !isForce)
		{
			if (onComplete != null)
			{
				onComplete(true);
			}
			return;
		}
		StartCoroutine(LoadImpl(onComplete));
	}

	IEnumerator LoadImpl(Action<bool> onComplete)
	{
		m_IsImmediateLoadTried = false;
		string path = GetCommonMessagePath();
		bool succeeded = false;
		yield return Singleton<ResourceManager>.I.LoadAsync(path, this, (asset) =>
		{
			succeeded = SetCommonMessage(asset.asset as TextAsset);
		}, true, true, false);
		if (onComplete != null)
		{
			onComplete(succeeded);
		}
	}

	/// <summary>
	/// 共通メッセージ取得. Empty when the table or the entry is missing.
	/// </summary>
	public string GetMessage(Message.Common_msg id)
	{
		if (m_Common_msg == null && !m_IsImmediateLoadTried && Singleton<ResourceManager>.IsValid())
		{
			// First use before any Load: the table is read at once.
			m_IsImmediateLoadTried = true;
			string path = GetCommonMessagePath();
			SetCommonMessage(Singleton<ResourceManager>.I.Load(path) as TextAsset);
			Singleton<ResourceManager>.I.Unload(path, null);
		}
		int index = (int)id;
		if (m_Common_msg == null || index < 0 || index >= m_Common_msg.Length)
		{
			return string.Empty;
		}
		return m_Common_msg[index];
	}

	string GetCommonMessagePath()
	{
		int languageId = Singleton<GlobalDataManager>.IsValid() ? Singleton<GlobalDataManager>.I.PlayerLanguageId : 1;
		return string.Format(CommonMessagePath, languageId);
	}

	bool SetCommonMessage(TextAsset textAsset)
	{
		if (textAsset == null)
		{
			return false;
		}
		string[] lines = textAsset.text.Replace("\r", string.Empty).Split('\n');
		for (int i = 0; i < lines.Length; i++)
		{
			lines[i] = lines[i].Replace("\\n", "\n");
		}
		m_Common_msg = lines;
		return true;
	}
}
