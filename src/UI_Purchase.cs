using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The crystal shop: the purchasable products (PurchaseListManager), one row each. A tapped product
/// is asked about on the server (ajax/gold/canpurchase), then bought through the store; when the store
/// answers that nothing was bought the user is told and the crystals stay.
/// </summary>
public class UI_Purchase : MonoBehaviour
{
	[SerializeField] private UIGrid m_Grid;
	[SerializeField] private GameObject m_ItemPrefab;		//!< row: "Label Name" and "Label Price" labels; a tap sends OnButtonProduct

	public Action<bool> m_OnClose;

	void Start()
	{
		// Blocks input until the product list arrives, whether it loads or fails.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<PurchaseListManager>.I.RequestUserPurchaseItemList((list) =>
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			if (list == null)
			{
				// Without a list the shop reports an error and closes.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, App.Network.Error.Unknown, (r) => Close(false));
				return;
			}
			foreach (UserPurchaseItemListModel.Param.Info info in list.shopList)
			{
				GameObject obj = Instantiate(m_ItemPrefab) as GameObject;
				obj.transform.parent = m_Grid.transform;
				obj.transform.localScale = Vector3.one;
				obj.SetActive(true);
				// OnButtonProduct reads the product id back from the row name, so renaming rows
				// breaks purchase.
				obj.name = info.productId;
				obj.transform.Find("Label Name").GetComponent<UILabel>().text = info.name;
				obj.transform.Find("Label Price").GetComponent<UILabel>().text = info.priceText;
			}
			m_Grid.Reposition();
		});
	}

	void OnButtonProduct(GameObject row)
	{
		var param = new UserCanPurchaseSendParam();
		param.productId = row.name;
		// Input stays blocked through the store purchase. It is released only on a server error or
		// in OnReceivePurchaseResult.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<UserCanPurchaseSendParam, UserCanPurchaseModel>(UserCanPurchaseModel.URL, param, (ret) =>
		{
			if (ret.Error != App.Network.Error.None)
			{
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
				return;
			}
			// Subscribed only after the server allows the purchase. The handler unsubscribes on
			// its first result, so each purchase is handled once.
			Singleton<NativeReceiver>.I.OnReceivePurchaseResult += OnReceivePurchaseResult;
			Native.Purchase(param.productId);
		});
	}

	void OnReceivePurchaseResult(string receipt)
	{
		Singleton<NativeReceiver>.I.OnReceivePurchaseResult -= OnReceivePurchaseResult;
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
		// A null or empty receipt means nothing was bought. A receipt with content gets no further
		// handling here.
		if (string.IsNullOrEmpty(receipt))
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.JUEL_BUY_CANCEL), null);
		}
	}

	void OnButtonClose()
	{
		Close(false);
	}

	private void Close(bool bPurchased)
	{
		if (m_OnClose != null)
		{
			m_OnClose(bPurchased);
		}
	}
}
