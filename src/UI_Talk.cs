using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A talk event: its pages come from the text asset "Talk/&lt;name&gt;", one page a line written
/// "cardId&lt;TAB&gt;text" (cardId 0: no speaker; "\n" in the text is a line break). Next (or a
/// tap) turns the page; after the last page the callback given to Open is called.
/// </summary>
public class UI_Talk : MonoBehaviour
{
	[SerializeField] private UILabel m_LabelBody;
	[SerializeField] private UITexture m_TextureChara;

	private List<KeyValuePair<int, string>> m_Pages = new List<KeyValuePair<int, string>>();
	private int m_Page = -1;
	private Action m_OnComplete;

	public void Open(string talkName, Action onComplete)
	{
		m_OnComplete = onComplete;
		m_Pages.Clear();
		TextAsset text = Resources.Load("Talk/" + talkName) as TextAsset;
		if (text != null)
		{
			foreach (string line in text.text.Replace("\r", string.Empty).Split('\n'))
			{
				if (line.Length == 0)
				{
					continue;
				}
				int tab = line.IndexOf('\t');
				int cardId = 0;
				if (tab < 0 || !int.TryParse(line.Substring(0, tab), out cardId))
				{
					tab = -1;
				}
				m_Pages.Add(new KeyValuePair<int, string>(cardId, line.Substring(tab + 1).Replace("\\n", "\n")));
			}
		}
		m_Page = -1;
		gameObject.SetActive(true);
		Next();
	}

	public void Next()
	{
		m_Page++;
		if (m_Page >= m_Pages.Count)
		{
			Action onComplete = m_OnComplete;
			m_OnComplete = null;
			if (onComplete != null)
			{
				onComplete();
			}
			return;
		}
		int cardId = m_Pages[m_Page].Key;
		m_LabelBody.text = m_Pages[m_Page].Value;
		m_TextureChara.gameObject.SetActive(cardId != 0);
		if (cardId != 0)
		{
			m_TextureChara.mainTexture = Singleton<ResourceManager>.I.Load(CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Bust, cardId)) as Texture2D;
		}
	}

	void OnClick()
	{
		if (m_OnComplete != null)
		{
			Next();
		}
	}
}
