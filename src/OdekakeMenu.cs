/*
 * Panel for viewing a friend's town. Open shows the friend's name, level and comment, rebuilds a
 * single unit icon that opens the unit detail, and shows the walk button. From this panel the
 * player can go back home or toggle walking mode. The icon is destroyed and recreated on each Open
 * and destroyed on Close, so at most one icon exists.
 */
using UnityEngine;

public class OdekakeMenu : MonoBehaviour {
	[SerializeField]
	GameObject iconParentObject;
	
	[SerializeField]
	UILabel townNameLabel;
	
	[SerializeField]
	UILabel townLevelLabel;
	
	[SerializeField]
	UILabel townCommentLabel;
		
	[SerializeField]
	GameObject walkObject;
	
	[SerializeField]
	GameObject walkItemObject;
	
	[SerializeField]
	GameObject viewItemObject;
	
	FriendInfo friendInfo;
	
	UI_UnitListItem unitListItem;

	public void Open(FriendInfo info)
	{
		friendInfo = info;
		
		townNameLabel.text = info.userInfo.name + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_FRIEND_NAME);
		townLevelLabel.text = info.userStatus.level.ToString();
		townCommentLabel.text = info.userInfo.comment;
		
		// Removes the icon left by a previous Open before a new one is made.
		if (null != unitListItem)
		{
			Destroy (unitListItem.gameObject);
			unitListItem = null;
		}
		
		GameObject unitItemObj = Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
		unitItemObj.transform.parent = iconParentObject.transform;
		unitItemObj.transform.localScale = Vector3.one;
		unitItemObj.transform.localPosition = Vector3.zero;
		unitListItem = unitItemObj.GetComponent<UI_UnitListItem>();
		unitListItem.Open(info.Unit, UI_UnitListItem.ParamShowType.None, false, 0);
		unitListItem.m_OnClick = OnShowDetail;
		
		gameObject.SetActive(true);
		
		ShowWalkButton (true, true);	
	}
	
	public void Close()
	{
		if (null != unitListItem)
		{
			Destroy (unitListItem.gameObject);
			unitListItem = null;
		}
		
		gameObject.SetActive(false);
	}
	
	public void OnShowDetail(UI_UnitListItem item)
	{
		// A friend with a user id of zero or less gets no detail screen; when friendInfo is null
		// the detail still opens.
		if (friendInfo != null && 0 >= friendInfo.userInfo.id)
		{
			return;
		}
		
		Singleton<OutGameManager>.I.Menu.OpenUnitDetail(item.m_Unit, null);
	}
	
	public void ShowWalkButton(bool bShow, bool bWalk)
	{
		// When the button is shown, exactly one of the walk and view items is active, chosen by
		// bWalk.
		if (bShow)
		{
			walkObject.SetActive (true);
			
			walkItemObject.SetActive (bWalk);
			viewItemObject.SetActive (!bWalk);
		}
		else
		{
			walkObject.SetActive (false);
		}
	}
		
	void OnClickGoHome()
	{
		Singleton<TownManager>.I.ChangeScene (TownManager.NextScene.ResetSaveData);
	}
	
	void OnClickWalk()
	{
		// Walking mode is toggled by whether the player character exists: if there is none it is
		// set up, otherwise it is cleaned up.
		if (null == Singleton<CharacterManager>.I.myChara)
		{
			Singleton<TownManager>.I.SetupWalkingMode();
		}
		else
		{
			Singleton<TownManager>.I.CleanupWalkingMode();
		}
	}
}
