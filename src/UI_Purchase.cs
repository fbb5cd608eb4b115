using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The crystal shop: the purchasable products (PurchaseListManager), one row each. Nothing can be
/// bought through the store here, so closing reports that nothing was purchased.
/// </summary>
public class UI_Purchase : MonoBehaviour
{
	[SerializeField] private UIGrid m_Grid;
	[SerializeField] private GameObject m_ItemPrefab;		//!< row: "Label Name" and "Label Price" labels

	public Action<bool> m_OnClose;

	void Start()
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<PurchaseListManager>.I.RequestUserPurchaseItemList((list) =>
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			if (list == null)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, App.Network.Error.Unknown, (r) => Close(false));
				return;
			}
			foreach (UserPurchaseItemListModel.Param.Info info in list.shopList)
			{
				GameObject obj = Instantiate(m_ItemPrefab) as GameObject;
				obj.transform.parent = m_Grid.transform;
				obj.transform.localScale = Vector3.one;
				obj.SetActive(true);
				obj.transform.Find("Label Name").GetComponent<UILabel>().text = info.name;
				obj.transform.Find("Label Price").GetComponent<UILabel>().text = info.priceText;
			}
			m_Grid.Reposition();
		});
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
