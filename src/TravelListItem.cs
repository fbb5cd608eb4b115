/*
 * Fills one row of a friend travel list from a FriendInfo: name, rank, comment, last login, unit
 * stats and skill names, plus a unit icon instantiated under m_UnitIconParent. The row shows one
 * of four info pages chosen by m_InfoType. ChangeInfoType cycles it and writes its name to common
 * save data, and CreateItem reads that name back, so new rows open on the last page chosen. Clicks
 * on the row background go to m_OnButtonBG; clicks on the icon go to the unit detail view.
 */
using UnityEngine;
using System;


public class TravelListItem : MonoBehaviour
{
	/// <summary>
	/// Declaration order matches the ChangeInfoType cycle; COUNT is not a page and falls to the
	/// default case in UpdateViewInfoType.
	/// </summary>
	public enum InfoType {
		DEFAULT,
		INGAMEPARAM,
		INGAMESKILL1,
		INGAMESKILL2,

		COUNT,
	}
	[SerializeField] private UILabel		m_LabelName;
	[SerializeField] private UILabel		m_LabelRank;
	[SerializeField] private UILabel		m_LabelComment;
	[SerializeField] private UISprite		m_SpriteFooter;
	[SerializeField] private UILabel		m_LabelDate;
	[SerializeField] private UILabel		m_LabelBP;
	[SerializeField] private UISprite		m_SpriteFollowing;
	[SerializeField] private UISprite		m_SpriteFollower;
	[SerializeField] private UISprite		m_SpriteMutually;

	[SerializeField] private GameObject		m_UnitIconParent;

	[SerializeField] private UILabel		m_LabelLevel;
	[SerializeField] private GameObject		m_LabelDateObject;
	[SerializeField] private GameObject		m_LabelBPObject;

	[SerializeField] private GameObject		m_PageName;
	[SerializeField] private GameObject		m_PageComment;

	[SerializeField] private GameObject		m_PageParam1;
	[SerializeField] private UILabel		m_LabelLV;
	[SerializeField] private UILabel		m_LabelHP;
	[SerializeField] private UILabel		m_LabelSP;
	[SerializeField] private UILabel		m_LabelAtk;
	[SerializeField] private UILabel		m_LabelDef;
	[SerializeField] private UILabel		m_LabelHit;

	[SerializeField] private GameObject		m_PageSkill1;
	[SerializeField] private UILabel		m_LabelLS1;
	[SerializeField] private UILabel		m_LabelAS1;
	[SerializeField] private UILabel		m_LabelAS2;

	[SerializeField] private GameObject		m_PageSkill2;
	[SerializeField] private UILabel		m_LabelAuto1;
	[SerializeField] private UILabel		m_LabelAuto2;
	[SerializeField] private UILabel		m_LabelAuto3;

	[SerializeField] private UIController.UIBadge m_BadgeNoRead;

	private					UI_UnitListItem	m_UnitListItem;

	public FriendInfo		m_FriendInfo;
	public UnitModel.Param	m_Unit;
	public InfoType			m_InfoType	= InfoType.DEFAULT;

	/// <summary>
	/// Called with this row when the root or name frame is clicked; nothing happens while it is
	/// null.
	/// </summary>
	public Action<TravelListItem>			m_OnButtonBG		= null;
	public Action<int, int, bool>			m_OpenMessageDetailPage	= null;

	// ItemIcon
	public UI_UnitListItem Icon {
		get { return m_UnitListItem; }
	}

	//=========================================================================
	// UI

	// Item生成
	public void CreateItem(FriendInfo friendInfo) {
		m_FriendInfo = friendInfo;

		// An empty saved label, or one that Enum.Parse rejects, gives DEFAULT; a label such as
		// "INGAMESKILL1" restores that page. A numeric string outside the enum parses without
		// error and then displays as DEFAULT.
		if( string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_CommonSaveData.helperInfoTypelabel) ){
			m_InfoType = InfoType.DEFAULT;
		}else{
			try{
				m_InfoType = (InfoType)Enum.Parse(typeof(InfoType), Singleton<GlobalDataManager>.I.m_CommonSaveData.helperInfoTypelabel );				
			}catch (ArgumentException){
				m_InfoType = InfoType.DEFAULT;
			}
		}

		m_LabelName.text	= friendInfo.userInfo.GetMaskedName();
		m_LabelRank.text    = friendInfo.userStatus.level.ToString();
		m_LabelComment.text	= friendInfo.userInfo.comment;
		m_LabelDate.text	= friendInfo.userInfo.lastLogin;
		// The localized level prefix with the unit level appended directly, with no separator.
		m_LabelLevel.text	= String.Format("{0}{1}",Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV),m_FriendInfo.Unit.Level);

		// Stat and skill labels are null-checked, so prefabs lacking those pages still fill what
		// they have.
		if( m_LabelLV != null ){
			m_LabelLV.text		= friendInfo.Unit.Level.ToString();
		}
		if( m_LabelAtk != null ){
			m_LabelAtk.text		= friendInfo.Unit.Atk.ToString();
		}
		if( m_LabelDef != null ){
			m_LabelDef.text		= friendInfo.Unit.Def.ToString();
		}
		if( m_LabelHit != null ){
			m_LabelHit.text		= friendInfo.Unit.Hit.ToString();
		}
		if( m_LabelHP != null ){
			m_LabelHP.text		= friendInfo.Unit.HP.ToString();
		}
		if( m_LabelSP != null ){
			m_LabelSP.text		= friendInfo.Unit.SP.ToString();
		}

		// Each empty or null skill name is replaced by the same no-skill message.
		string hudNoSkill = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HUD_NOSKILL);

		if( m_LabelLS1 != null ){
			m_LabelLS1.text		= !String.IsNullOrEmpty(friendInfo.Unit.Card.lsName) ? friendInfo.Unit.Card.lsName : hudNoSkill;
		}
		if( m_LabelAS1 != null ){
			m_LabelAS1.text = !String.IsNullOrEmpty( friendInfo.Unit.Card.asName1) ? friendInfo.Unit.Card.asName1 : hudNoSkill;
		}
		if( m_LabelAS2 != null ){
			m_LabelAS2.text		= !String.IsNullOrEmpty(friendInfo.Unit.Card.asName2) ? friendInfo.Unit.Card.asName2 : hudNoSkill;
		}
		if( m_LabelAuto1 != null ){
			m_LabelAuto1.text	= !String.IsNullOrEmpty(friendInfo.Unit.Card.ps1Name) ? friendInfo.Unit.Card.ps1Name : hudNoSkill;
		}
		if( m_LabelAuto2 != null ){
			m_LabelAuto2.text	= !String.IsNullOrEmpty(friendInfo.Unit.Card.ps2Name) ? friendInfo.Unit.Card.ps2Name : hudNoSkill;
		}
		if( m_LabelAuto3 != null ){
			m_LabelAuto3.text	= !String.IsNullOrEmpty(friendInfo.Unit.Card.ps3Name) ? friendInfo.Unit.Card.ps3Name : hudNoSkill;
		}

		// Pages are laid out before the icon exists; UpdateView does not touch the icon.
		UpdateView();

		// The icon belongs to this row until DisposeItemParts destroys it.
		GameObject obj = GameObject.Instantiate (Resources.Load ("UI/Prefabs/UI_UnitListItem")) as GameObject;
		obj.transform.parent = m_UnitIconParent.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;
		m_UnitListItem = obj.GetComponent<UI_UnitListItem>();
		// The icon is shown without parameter text, and its click is routed to OnShowDetail.
		m_UnitListItem.Open (m_FriendInfo.Unit, UI_UnitListItem.ParamShowType.None, false);
		m_UnitListItem.m_OnClick = OnShowDetail;
	}

	public void ChangeInfoType() {

		// Example: INGAMESKILL2 wraps to DEFAULT, and any value outside the four pages also resets
		// to DEFAULT.
		switch( m_InfoType ){
		case InfoType.DEFAULT:		m_InfoType			= InfoType.INGAMEPARAM;	break;
		case InfoType.INGAMEPARAM:	m_InfoType			= InfoType.INGAMESKILL1;	break;
		case InfoType.INGAMESKILL1:	m_InfoType			= InfoType.INGAMESKILL2;	break;
		case InfoType.INGAMESKILL2:	m_InfoType			= InfoType.DEFAULT;	break;
		default:					m_InfoType			= InfoType.DEFAULT;	break;
		}

		string str = m_InfoType.ToString();
		// Saved by name so later CreateItem calls start on this page; rows already built keep
		// their own m_InfoType until their own ChangeInfoType runs.
		Singleton<GlobalDataManager>.I.m_CommonSaveData.helperInfoTypelabel = str;

		UpdateViewInfoType();
	}

	private void UpdateViewInfoType() {

		// The name page is always on, and exactly one of comment, params, skill 1 or skill 2 is
		// shown with it.
		switch(m_InfoType){
		case InfoType.DEFAULT:
		default:
			m_PageName.SetActive(true);
			m_PageComment.SetActive(true);
			m_PageParam1.SetActive(false);
			m_PageSkill1.SetActive(false);
			m_PageSkill2.SetActive(false);
			break;

		case InfoType.INGAMEPARAM:
			m_PageName.SetActive(true);
			m_PageComment.SetActive(false);
			m_PageParam1.SetActive(true);
			m_PageSkill1.SetActive(false);
			m_PageSkill2.SetActive(false);
			break;

		case InfoType.INGAMESKILL1:
			m_PageName.SetActive(true);
			m_PageComment.SetActive(false);
			m_PageParam1.SetActive(false);
			m_PageSkill1.SetActive(true);
			m_PageSkill2.SetActive(false);
			break;

		case InfoType.INGAMESKILL2:
			m_PageName.SetActive(true);
			m_PageComment.SetActive(false);
			m_PageParam1.SetActive(false);
			m_PageSkill1.SetActive(false);
			m_PageSkill2.SetActive(true);
			break;
		}
	}
	public void DisposeItemParts(){
		if (m_UnitListItem != null) {
			Destroy (m_UnitListItem.gameObject);
			m_UnitListItem = null;
		}
	}
	public void OnShowDetail (UI_UnitListItem item){
		// A friend with a user id of 0 or below gets no detail view; a null m_FriendInfo skips the
		// check and the view opens.
		if ( (m_FriendInfo != null) && (m_FriendInfo.userInfo.id <= 0) ) {
			return;
		}
		Singleton<OutGameManager>.I.Menu.OpenUnitDetail (item.m_Unit);
	}

	// ボタンイベントハンドラ
	public void OnButton( GameObject buttonObj ) {

		// Only the root and the name frame forward to m_OnButtonBG.
		switch(buttonObj.name){
		case "Root":
		case "Sprite Name Frame":
			if(m_OnButtonBG!=null){
				m_OnButtonBG(this );
			}
			break;

		}
	}

	//フレンド状況に応じてダイアログのデータを更新する
	public void UpdateView() {

		m_SpriteFooter.gameObject.SetActive(true);	// Unit本体

		m_SpriteFollowing.gameObject.SetActive(false);
		m_SpriteFollower.gameObject.SetActive(false);
		m_SpriteMutually.gameObject.SetActive((m_FriendInfo.following==true && m_FriendInfo.follower==true));

		// The BP label stays hidden in this list.
		m_LabelBPObject.SetActive(		false		);
		// 状態表示
		m_SpriteFollowing.gameObject.SetActive((m_FriendInfo.following==true && m_FriendInfo.follower==false));
		m_SpriteFollower.gameObject.SetActive( (m_FriendInfo.following==false && m_FriendInfo.follower==true));
		m_SpriteMutually.gameObject.SetActive( (m_FriendInfo.following==true && m_FriendInfo.follower==true));

		UpdateViewInfoType();
	}
}
