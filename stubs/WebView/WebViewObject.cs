// Stand-in for WebViewObject (a native web view): keeps the pages loaded; opens nothing, shows
// nothing and runs no script. A page's message to the game (its script's call to the app) comes
// from the host or a test (SendPageMessage). m_OnDestroy runs when the component is destroyed.
using System;
using System.Collections.Generic;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	public Action m_OnDestroy;

	private readonly List<string> m_History = new List<string>();
	private Action<string> m_Callback;

	//!< The page shown (the last loaded).
	public string Url { get { return m_History.Count > 0 ? m_History[m_History.Count - 1] : null; } }

	public void Init(Action<string> callback, string err, string httpErr, string loaded)
	{
		m_Callback = callback;
	}

	//!< The page sends the game a message (e.g. "goto:gacha").
	public void SendPageMessage(string msg)
	{
		if (m_Callback != null) {
			m_Callback(msg);
		}
	}

	public void LoadURL(string url)
	{
		m_History.Add(url);
	}

	public bool canGoBack()
	{
		return m_History.Count > 1;
	}

	public void EvaluateJS(string js)
	{
	}

	public void SetCookie(string host, string key, string value)
	{
	}

	public void SetVisibility(bool visible)
	{
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
	}

	void OnDestroy()
	{
		if (m_OnDestroy != null) {
			m_OnDestroy();
		}
	}
}
