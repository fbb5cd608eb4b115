using UnityEngine;

/// <summary>
/// One slot of a coop party: empty (open to anyone) or the member who joined, with the name and
/// the unit's icon.
/// </summary>
public class UI_PortalPlayer : MonoBehaviour
{
	public enum Style
	{
		PublicSlot,		//!< 空き (募集中)
		Join,			//!< 参加者
	}

	[SerializeField] private GameObject m_Empty;
	[SerializeField] private GameObject m_Member;
	[SerializeField] private UILabel m_LabelName;
	[SerializeField] private GameObject m_UnitIconParent;

	private UI_UnitListItem m_UnitIcon;

	public Style StyleType { get; private set; }

	public void Open()
	{
		gameObject.SetActive(true);
	}

	public void Close()
	{
		DestroyIcon();
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Shows the slot in style; a Join slot without a member shows as empty.
	/// </summary>
	public void Setup(Style style, CoopManager.ClientInfo clientInfo)
	{
		StyleType = style;
		bool isMember = style == Style.Join && clientInfo != null;
		m_Empty.SetActive(!isMember);
		m_Member.SetActive(isMember);
		DestroyIcon();
		if (!isMember)
		{
			return;
		}
		m_LabelName.text = UserInfoModel.GetMaskedName(clientInfo.userName);
		if (clientInfo.UnitParam != null)
		{
			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
			obj.transform.parent = m_UnitIconParent.transform;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			m_UnitIcon = obj.GetComponent<UI_UnitListItem>();
			m_UnitIcon.Open(clientInfo.UnitParam, UI_UnitListItem.ParamShowType.None, false);
		}
	}

	private void DestroyIcon()
	{
		if (m_UnitIcon != null)
		{
			Destroy(m_UnitIcon.gameObject);
			m_UnitIcon = null;
		}
	}
}
