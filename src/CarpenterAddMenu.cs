/*
 * Confirmation dialog for adding a carpenter. Open fills the texts from the town's crystal cost
 * and pops the dialog in. The action handler either offers a crystal purchase or asks for
 * confirmation and then sends the add request. Close hides the dialog. The bOpen flag gates both
 * click handlers, so clicks that arrive while the dialog is closed do nothing.
 */
using UnityEngine;

public class CarpenterAddMenu : MonoBehaviour {

	[SerializeField]
	GameObject dialogObject;
	[SerializeField]
	UILabel titleLabel;
	[SerializeField]
	UILabel msgLabel;
	[SerializeField]
	UIButton actionButton;
	[SerializeField]
	UIButton closeButton;
	[SerializeField]
	UILabel cristalValueLabel;
	
	bool bOpen = false;
	
	int cristalNum = 0;
	
	
	void Start () {
	}
	
	void Update () {
	}
	
	public void Open()
	{
		titleLabel.text = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TOWN_ADD_CARPENTER);
		// Both buttons are re-enabled here, as NGUI state and as collider, because
		// RequestAddCarpenter disables them while a request is pending.
		actionButton.isEnabled = actionButton.collider.enabled = true;
		closeButton.isEnabled = closeButton.collider.enabled = true;

		gameObject.SetActive(true);
		UpdateInfo();
		bOpen = true;
		
		// The dialog scale starts at zero and grows to one over 0.1 seconds; its panels are
		// refreshed once the tween ends so their contents redraw at full size.
		dialogObject.transform.localScale = Vector3.zero;
		iTween.ScaleTo(dialogObject, iTween.Hash("scale", Vector3.one, "islocal", true, "time", 0.1f, "easetype", iTween.EaseType.linear, "oncomplete", (System.Action) (() =>
		{
			foreach (UIPanel panel in dialogObject.GetComponentsInChildren<UIPanel>())
			{
				panel.Refresh();
			}

		})));
	}
	
	public void Close()
	{
		dialogObject.transform.localScale = Vector3.one;
		gameObject.SetActive(false);
		bOpen = false;
	}
	
	public int GetNeedCristal()
	{
		return Singleton<GlobalDataManager>.I.m_Player.town.crystalForCarpenter;
	}
	
	void UpdateInfo()
	{
		cristalNum = GetNeedCristal ();
		cristalValueLabel.text = cristalNum.ToString ();
		msgLabel.text = string.Format (Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TOWN_ADD_CARPENTER_MSG), cristalNum);
	}
	
	void OnClickAction()
	{
		if (!bOpen)
		{
			return;
		}
		
		// The cost is read again here instead of taken from cristalNum. For example, a cost of 50
		// with 30 crystals takes the shortage branch, while a cost of 50 with 50 crystals goes to
		// confirmation.
		if (GetNeedCristal () > Singleton<GlobalDataManager>.I.m_Player.status.crystal)
		{
			string dialog = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, dialog, (Dialog.Result result) => {
				if (result == Dialog.Result.Yes) {
					
					// クリスタル購入
					GameObject purchaseObj = Instantiate(Resources.Load("UI/Prefabs/UI_Purchase")) as GameObject;
					purchaseObj.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
					purchaseObj.transform.localScale = Vector3.one;
					purchaseObj.transform.localPosition = Vector3.zero;
					
					UI_Purchase purchase = purchaseObj.GetComponent<UI_Purchase>();
					// The purchase screen is destroyed when it closes, whether or not anything was
					// bought; the add dialog itself is left open.
					purchase.m_OnClose = (bool bPurchased) =>
					{
						Destroy(purchase.gameObject);
					};
				}
			}, false);
		}
		else
		{
			string dialog = string.Format (Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TOWN_CONSTRUCT_CRYSTAL_CARPENTER), GetNeedCristal());
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, dialog, (Dialog.Result result) => {
				if (result == Dialog.Result.Yes) {					
					RequestAddCarpenter();
				}
			}, false);
		}
	}
	
	void RequestAddCarpenter()
	{
		// Both buttons stay locked until the town manager calls back, which then unlocks them and
		// closes the dialog.
		actionButton.isEnabled = actionButton.collider.enabled = false;
		closeButton.isEnabled = closeButton.collider.enabled = false;
		
		Singleton<TownManager>.I.RequestAddCarpenter( () => {
			actionButton.isEnabled = actionButton.collider.enabled = true;
			closeButton.isEnabled = closeButton.collider.enabled = true;
			Close ();
		});
	}
	
	void OnClickClose()
	{
		if (!bOpen)
		{
			return;
		}
		Close();
	}
}
