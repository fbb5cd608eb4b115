using UnityEngine;
using System;

/// <summary>
/// The result of a multiple character draw: one icon per card drawn, in draw order, and the
/// crystals left; "again" reports true, back reports false.
/// </summary>
public class UI_GachaCharaResultMulti : UI_GachaCharaResultBase
{
	[SerializeField] private UIGrid m_Grid;

	public void Open(GachaExeModel.Param result, Action<bool> onComplete)
	{
		foreach (GachaExeModel.OrderItem item in result.order)
		{
			if (item.card == null)
			{
				continue;
			}
			AddCardIcon(m_Grid.transform, item.card);
		}
		m_Grid.Reposition();
		Show(onComplete);
	}
}
