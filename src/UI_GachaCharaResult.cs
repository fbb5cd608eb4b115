using UnityEngine;
using System;

/// <summary>
/// The result of a single character draw: the card drawn (a rune mark when it was already held)
/// and the crystals left; "again" reports true, back reports false.
/// </summary>
public class UI_GachaCharaResult : UI_GachaCharaResultBase
{
	[SerializeField] private UILabel m_LabelName;
	[SerializeField] private GameObject m_IconRoot;
	[SerializeField] private GameObject m_RuneMark;

	public void Open(GachaExeModel.Param result, Action<bool> onComplete)
	{
		if (result.order.Count > 0)
		{
			GachaExeModel.OrderItem item = result.order[0];
			m_LabelName.text = item.card != null ? item.card.name : string.Empty;
			m_RuneMark.SetActive(item.iId != 0);
			if (item.card != null)
			{
				AddCardIcon(m_IconRoot.transform, item.card).transform.localPosition = Vector3.zero;
			}
		}
		Show(onComplete);
	}
}
