// Stand-in for WebViewObject (a native web view): keeps the pages loaded; opens nothing, shows
// nothing, runs no script and sends no message back. m_OnDestroy runs when the component is destroyed.
using System;
using System.Collections.Generic;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	public Action m_OnDestroy;

	private readonly List<string> m_History = new List<string>();

	public void Init(Action<string> callback, string err, string httpErr, string loaded)
	{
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
