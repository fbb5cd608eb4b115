using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Dialog listing buildings (ornaments) that became available, one UI_ResultOpenBuildingListItem a
/// row; its OK button closes it and calls onClose.
/// </summary>
public class UI_ResultOpenBuildingDialog : MonoBehaviour
{
	[SerializeField] private UIGrid m_Grid;

	private Action m_OnClose;

	public void Open(List<UI_ResultOpenBuildingListItem.OpenBuildingInfo> infos, Action onClose)
	{
		m_OnClose = onClose;
		foreach (UI_ResultOpenBuildingListItem.OpenBuildingInfo info in infos)
		{
			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_ResultOpenBuildingListItem")) as GameObject;
			obj.transform.parent = m_Grid.transform;
			obj.transform.localScale = Vector3.one;
			obj.GetComponent<UI_ResultOpenBuildingListItem>().SetItem(info);
		}
		m_Grid.Reposition();
		gameObject.SetActive(true);
	}

	void OnButtonOK()
	{
		Destroy(gameObject);
		if (m_OnClose != null)
		{
			m_OnClose();
		}
	}
}
