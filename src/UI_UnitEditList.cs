using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Party editor: every unit of the deck in a list; a tap puts a unit into the party (up to
/// PartyMax, in the order tapped) or takes it out. OK closes with (true, party), Back with
/// (false, null).
/// </summary>
public class UI_UnitEditList : MonoBehaviour
{
	private const int PartyMax = 4;

	[SerializeField] private UIGrid m_Grid;

	private List<UI_UnitListItem> m_Items = new List<UI_UnitListItem>();
	private List<UnitModel.Param> m_Party = new List<UnitModel.Param>();
	private bool m_IsShowMark;
	private Action<bool, UnitModel.Param[]> m_OnClose;

	public void Open(List<UnitModel.Param> units, bool isShowMark, Action<bool, UnitModel.Param[]> onClose)
	{
		m_IsShowMark = isShowMark;
		m_OnClose = onClose;
		m_Party = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits;
		foreach (UnitModel.Param unit in units)
		{
			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
			obj.transform.parent = m_Grid.transform;
			obj.transform.localScale = Vector3.one;
			UI_UnitListItem item = obj.GetComponent<UI_UnitListItem>();
			item.m_OnClick = OnClickUnit;
			m_Items.Add(item);
		}
		for (int i = 0; i < units.Count; i++)
		{
			m_Items[i].Open(units[i], UI_UnitListItem.ParamShowType.None, m_IsShowMark, m_Party);
		}
		m_Grid.Reposition();
	}

	private void OnClickUnit(UI_UnitListItem item)
	{
		if (m_Party.Contains(item.m_Unit))
		{
			m_Party.Remove(item.m_Unit);
		}
		else if (m_Party.Count < PartyMax)
		{
			m_Party.Add(item.m_Unit);
		}
		foreach (UI_UnitListItem i in m_Items)
		{
			i.Open(i.m_Unit, UI_UnitListItem.ParamShowType.None, m_IsShowMark, m_Party);
		}
	}

	void OnButtonOK()
	{
		Close(true, m_Party.ToArray());
	}

	void OnButtonBack()
	{
		Close(false, null);
	}

	private void Close(bool isDecide, UnitModel.Param[] units)
	{
		Action<bool, UnitModel.Param[]> onClose = m_OnClose;
		m_OnClose = null;
		if (onClose != null)
		{
			onClose(isDecide, units);
		}
	}
}
