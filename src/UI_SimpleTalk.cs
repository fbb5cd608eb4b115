using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A short talk over the screen: pages of text, each with the speaking character's bust, in a
/// window at the page's position over a coloured background. A tap turns the page; after the last
/// page the callback given to Open is called.
/// </summary>
public class UI_SimpleTalk : MonoBehaviour
{
	public class OpenInfo
	{
		public List<PageInfo> m_PageInfos = new List<PageInfo>();
		public Color m_ColorBG = new Color(0f, 0f, 0f, 0.5f);		//!< 背景色
	}

	public class PageInfo
	{
		public string m_Body = string.Empty;
		public int m_CardId;										//!< 話し手 (0: なし)
		public Vector3 m_WindowPos = new Vector3(0f, -200f, 0f);	//!< ウィンドウ位置
		public Action m_OnStart;									//!< ページ開始時

		public void SetCharacter(int cardId)
		{
			m_CardId = cardId;
		}
	}

	[SerializeField] private UISprite m_SpriteBG;
	[SerializeField] private GameObject m_Window;
	[SerializeField] private UILabel m_LabelBody;
	[SerializeField] private UITexture m_TextureChara;

	private OpenInfo m_OpenInfo;
	private int m_Page;
	private Action m_OnComplete;

	public void Open(OpenInfo info, Action onComplete)
	{
		m_OpenInfo = info;
		m_OnComplete = onComplete;
		m_SpriteBG.color = info.m_ColorBG;
		gameObject.SetActive(true);
		ShowPage(0);
	}

	private void ShowPage(int page)
	{
		m_Page = page;
		if (page >= m_OpenInfo.m_PageInfos.Count)
		{
			Action onComplete = m_OnComplete;
			m_OnComplete = null;
			if (onComplete != null)
			{
				onComplete();
			}
			return;
		}
		PageInfo info = m_OpenInfo.m_PageInfos[page];
		m_Window.transform.localPosition = info.m_WindowPos;
		m_LabelBody.text = info.m_Body;
		m_TextureChara.gameObject.SetActive(info.m_CardId != 0);
		if (info.m_CardId != 0)
		{
			m_TextureChara.mainTexture = Singleton<ResourceManager>.I.Load(CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Bust, info.m_CardId)) as Texture2D;
		}
		if (info.m_OnStart != null)
		{
			info.m_OnStart();
		}
	}

	void OnClick()
	{
		if (m_OnComplete != null)
		{
			ShowPage(m_Page + 1);
		}
	}
}
