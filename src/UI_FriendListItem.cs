using UnityEngine;
using System;

/// <summary>
/// One helper row of the quest's friend list: the friend's name, rank, comment and unit icon, with
/// the unit's stats and skills on further views cycled by ChangeInfoType (the view chosen last is
/// kept, as in the travel list). DispType picks the row's button: join a coop room, (not) choose
/// a helper, an NPC or four-star helper, or go without one. The button calls m_OnButton, the
/// background m_OnButtonBG.
/// </summary>
public class UI_FriendListItem : MonoBehaviour
{
	public enum DispType
	{
		COOP,				//!< 協力募集中
		DISABLE_COOP,		//!< 協力募集中 (選べない)
		SELECT,				//!< 助っ人
		SELECT_FOURSTAR,	//!< 4スター計画の助っ人
		SELECT_NPC,			//!< NPC の助っ人
		NOBODY,				//!< 助っ人なし
	}

	[SerializeField] private UILabel		m_LabelName;
	[SerializeField] private UILabel		m_LabelRank;
	[SerializeField] private UILabel		m_LabelComment;
	[SerializeField] private UILabel		m_LabelParam;		//!< Lv/HP/SP/ATK/DEF/HIT
	[SerializeField] private UILabel		m_LabelSkill;		//!< leader and action skills
	[SerializeField] private GameObject		m_PageComment;
	[SerializeField] private GameObject		m_PageParam;
	[SerializeField] private GameObject		m_PageSkill;
	[SerializeField] private GameObject		m_UnitIconParent;
	[SerializeField] private UISprite		m_SpriteButton;
	[SerializeField] private UIButton		m_ButtonRoot;

	private UI_UnitListItem m_UnitListItem;
	private TravelListItem.InfoType m_InfoType = TravelListItem.InfoType.DEFAULT;

	public FriendInfo m_FriendInfo;
	public DispType m_DispType;
	public Action<UI_FriendListItem> m_OnButton;
	public Action<UI_FriendListItem> m_OnButtonBG;

	public UI_UnitListItem Icon { get { return m_UnitListItem; } }
	public UIButton ButtonRoot { get { return m_ButtonRoot; } }

	/// <summary>
	/// Fills the row for friendInfo (null for the "no helper" row).
	/// </summary>
	public void CreateItem(FriendInfo friendInfo, DispType type)
	{
		m_FriendInfo = friendInfo;
		m_DispType = type;
		m_SpriteButton.spriteName = "btn_friend_" + type.ToString().ToLower();
		m_ButtonRoot.isEnabled = type != DispType.DISABLE_COOP;
		if (friendInfo == null)
		{
			m_LabelName.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HUD_NOHELPER);
			m_LabelRank.text = string.Empty;
			m_LabelComment.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DESC_NOHELPER);
			m_PageParam.SetActive(false);
			m_PageSkill.SetActive(false);
			return;
		}
		try
		{
			m_InfoType = (TravelListItem.InfoType)Enum.Parse(typeof(TravelListItem.InfoType), Singleton<GlobalDataManager>.I.m_CommonSaveData.helperInfoTypelabel);
		}
		catch (ArgumentException)
		{
			m_InfoType = TravelListItem.InfoType.DEFAULT;
		}
		m_LabelName.text = friendInfo.userInfo.GetMaskedName();
		m_LabelRank.text = friendInfo.userStatus.level.ToString();
		m_LabelComment.text = friendInfo.userInfo.comment;
		UnitModel.Param unit = friendInfo.Unit;
		m_LabelParam.text = string.Format("Lv{0}\nHP {1} SP {2}\nATK {3} DEF {4} HIT {5}", unit.Level, unit.HP, unit.SP, unit.Atk, unit.Def, unit.Hit);
		m_LabelSkill.text = unit.Card.lsName + "\n" + unit.Card.asName1 + "\n" + unit.Card.asName2;
		UpdateViewInfoType();

		GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
		obj.transform.parent = m_UnitIconParent.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;
		m_UnitListItem = obj.GetComponent<UI_UnitListItem>();
		m_UnitListItem.Open(unit, UI_UnitListItem.ParamShowType.None, false);
	}

	/// <summary>
	/// Next view (comment, stats, skills, back to comment); the choice is saved for new rows.
	/// </summary>
	public void ChangeInfoType()
	{
		if (m_FriendInfo == null)
		{
			return;
		}
		switch (m_InfoType)
		{
			case TravelListItem.InfoType.DEFAULT: m_InfoType = TravelListItem.InfoType.INGAMEPARAM; break;
			case TravelListItem.InfoType.INGAMEPARAM: m_InfoType = TravelListItem.InfoType.INGAMESKILL1; break;
			default: m_InfoType = TravelListItem.InfoType.DEFAULT; break;
		}
		Singleton<GlobalDataManager>.I.m_CommonSaveData.helperInfoTypelabel = m_InfoType.ToString();
		UpdateViewInfoType();
	}

	private void UpdateViewInfoType()
	{
		m_PageComment.SetActive(m_InfoType == TravelListItem.InfoType.DEFAULT);
		m_PageParam.SetActive(m_InfoType == TravelListItem.InfoType.INGAMEPARAM);
		m_PageSkill.SetActive(m_InfoType != TravelListItem.InfoType.DEFAULT && m_InfoType != TravelListItem.InfoType.INGAMEPARAM);
	}

	public void OnShowDetail(UI_UnitListItem item)
	{
		// The "no helper" row and entries without a user open no unit detail.
		if (m_FriendInfo == null || m_FriendInfo.userInfo.id <= 0)
		{
			return;
		}
		Singleton<OutGameManager>.I.Menu.OpenUnitDetail(item.m_Unit);
	}

	// ボタンイベントハンドラ
	public void OnButton(GameObject buttonObj)
	{
		Action<UI_FriendListItem> handler = buttonObj == m_ButtonRoot.gameObject ? m_OnButton : m_OnButtonBG;
		if (handler != null)
		{
			handler(this);
		}
	}
}
