/*
 * Shows the friend list one server page at a time: each successful reply rebuilds the rows under
 * the grid, and a row press or a close reports once through the stored callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The friend list for a trip (odekake) to a friend's town: one TravelListItem row per friend, a
/// page at a time (ajax/city/friendlist). Choosing a row reports (true, friend), closing reports
/// (false, null).
/// </summary>
public class TravelListMenu : MonoBehaviour
{
	[SerializeField] private UIGrid		m_Grid;
	[SerializeField] private UILabel	m_LabelPage;
	[SerializeField] private GameObject	m_ButtonPrev;
	[SerializeField] private GameObject	m_ButtonNext;

	private Action<bool, FriendInfo>	m_OnComplete;
	private List<TravelListItem>		m_Items = new List<TravelListItem>();
	private int							m_Page = 1;
	private int							m_PageNumMax = 1;

	public void Open(Action<bool, FriendInfo> onComplete)
	{
		m_OnComplete = onComplete;
		RequestPage(1);
	}

	private void RequestPage(int page)
	{
		var param = new TownFriendModel.RequestFriendList();
		param.page = page;
		Singleton<NetworkManager>.I.Request<TownFriendModel.RequestFriendList, TownFriendModel>(TownFriendModel.RequestFriendList.path, param, (ret) =>
		{
			if (ret.Error != App.Network.Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (r) => Complete(false, null));
				return;
			}
			// The page only changes after a successful reply, so a failed request leaves m_Page
			// and the buttons as they were.
			m_Page = page;
			// A reported maximum of 0 becomes 1, so the label reads 1/1 and Next stays hidden.
			m_PageNumMax = Mathf.Max(1, ret.result.pageNumMax);
			SetupList(ret.result.friendInfoList);
		});
	}

	private void SetupList(List<FriendInfo> friends)
	{
		// Rows from the previous page are disposed and destroyed before the new page's rows are
		// built.
		foreach (TravelListItem item in m_Items)
		{
			item.DisposeItemParts();
			Destroy(item.gameObject);
		}
		m_Items.Clear();
		foreach (FriendInfo friend in friends)
		{
			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/Town/TravelListItem")) as GameObject;
			obj.transform.parent = m_Grid.transform;
			obj.transform.localScale = Vector3.one;
			TravelListItem item = obj.GetComponent<TravelListItem>();
			item.CreateItem(friend);
			item.m_OnButtonBG = (i) => Complete(true, i.m_FriendInfo);
			m_Items.Add(item);
		}
		m_Grid.Reposition();
		m_LabelPage.text = m_Page + "/" + m_PageNumMax;
		// Prev shows from page 2 on, and Next only below the maximum, so page 3 of 3 hides Next.
		m_ButtonPrev.SetActive(m_Page > 1);
		m_ButtonNext.SetActive(m_Page < m_PageNumMax);
	}

	private void Complete(bool result, FriendInfo info)
	{
		// The callback is cleared before it runs, so later presses, closes or error dialogs report
		// nothing more.
		Action<bool, FriendInfo> onComplete = m_OnComplete;
		m_OnComplete = null;
		if (onComplete != null)
		{
			onComplete(result, info);
		}
	}

	// ボタンイベント
	void OnButtonClose()
	{
		Complete(false, null);
	}

	void OnButtonPrev()
	{
		RequestPage(m_Page - 1);
	}

	void OnButtonNext()
	{
		RequestPage(m_Page + 1);
	}
}
