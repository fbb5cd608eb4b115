using UnityEngine;

/// <summary>
/// The window background of the area's lists (locations, friends, events): its height, the height
/// of the location image inside it, the crusade frame, and a news link (tapping the background
/// opens LinkUrl when it is set).
/// </summary>
public class UI_CommonBG : MonoBehaviour
{
	[SerializeField] private UISprite m_SpriteBG;
	[SerializeField] private UIWidget m_LocationImg;
	[SerializeField] private GameObject m_CrusadeFrame;
	[SerializeField] private GameObject m_LinkMark;		//!< shown while a link is set

	private string m_LinkUrl = string.Empty;

	public float Height
	{
		get { return m_SpriteBG.height; }
		set { m_SpriteBG.height = (int)value; }
	}

	public float HeightLocationImg
	{
		get { return m_LocationImg.height; }
		set { m_LocationImg.height = (int)value; }
	}

	public string LinkUrl
	{
		get { return m_LinkUrl; }
		set
		{
			m_LinkUrl = value ?? string.Empty;
			m_LinkMark.SetActive(m_LinkUrl.Length > 0);
		}
	}

	public void Init()
	{
		Height = 0f;
		HeightLocationImg = 0f;
	}

	public void SetCommonBGMode(bool is_crusade)
	{
		m_CrusadeFrame.SetActive(is_crusade);
	}

	void OnClick()
	{
		if (m_LinkUrl.Length > 0)
		{
			Singleton<NotificationManager>.I.Open(m_LinkUrl);
		}
	}
}
