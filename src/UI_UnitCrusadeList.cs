using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The crusade party: its units in a list, drawn by the list's own camera. A tap on a unit opens
/// its weapon edit (m_OpenWeaponEdit), after which the list is shown again. OK closes with the
/// units' card ids and weapon ids, Back with (false, null).
/// </summary>
public class UI_UnitCrusadeList : MonoBehaviour
{
	[SerializeField] private UIGrid m_Grid;
	[SerializeField] private UICamera m_Camera;

	public Action<UnitModel.Param, Action> m_OpenWeaponEdit;
	//!< Layers the list takes touches on.
	public int m_TouchEventMask = -1;

	private List<UnitModel.Param> m_Units;
	private List<UI_UnitListItem> m_Items = new List<UI_UnitListItem>();
	private Action<List<string>, List<string>> m_OnDecide;
	private Action<bool, UnitModel.Param[]> m_OnBack;

	void Start()
	{
		m_Camera.eventReceiverMask = m_TouchEventMask;
	}

	public void SetCameraDepth(int depth)
	{
		m_Camera.camera.depth = depth;
	}

	public void Open(List<UnitModel.Param> units, Action<List<string>, List<string>> onDecide, Action<bool, UnitModel.Param[]> onBack)
	{
		m_Units = units;
		m_OnDecide = onDecide;
		m_OnBack = onBack;
		foreach (UnitModel.Param unit in units)
		{
			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
			obj.transform.parent = m_Grid.transform;
			obj.transform.localScale = Vector3.one;
			UI_UnitListItem item = obj.GetComponent<UI_UnitListItem>();
			item.m_OnClick = OnClickUnit;
			m_Items.Add(item);
		}
		Refresh();
		m_Grid.Reposition();
	}

	private void Refresh()
	{
		for (int i = 0; i < m_Units.Count; i++)
		{
			m_Items[i].Open(m_Units[i], UI_UnitListItem.ParamShowType.None, false, m_Units);
		}
	}

	private void OnClickUnit(UI_UnitListItem item)
	{
		if (m_OpenWeaponEdit == null)
		{
			return;
		}
		gameObject.SetActive(false);
		m_OpenWeaponEdit(item.m_Unit, () =>
		{
			gameObject.SetActive(true);
			Refresh();
		});
	}

	void OnButtonOK()
	{
		List<string> cardIds = new List<string>();
		List<string> weaponIds = new List<string>();
		foreach (UnitModel.Param unit in m_Units)
		{
			cardIds.Add(unit.ucId);
			weaponIds.Add(unit.UwId);
		}
		if (m_OnDecide != null)
		{
			m_OnDecide(cardIds, weaponIds);
		}
	}

	void OnButtonBack()
	{
		if (m_OnBack != null)
		{
			m_OnBack(false, null);
		}
	}
}
