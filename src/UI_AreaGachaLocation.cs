using UnityEngine;
using System;

/// <summary>
/// A map gacha placed on the area map: m_Locator holds its model and m_EffectLocator its effect. A
/// tap on the locator hands it to the callback given to Open.
/// </summary>
public class UI_AreaGachaLocation : MonoBehaviour
{
	public Transform m_Locator;
	public Transform m_EffectLocator;

	public LocationGachaModel.Param m_Gacha;

	private Action<UI_AreaGachaLocation> m_OnClick;

	public void Open(LocationGachaModel.Param gacha, Action<UI_AreaGachaLocation> onClick)
	{
		m_Gacha = gacha;
		m_OnClick = onClick;
	}

	// The locator's collider sends the tap (UIButtonMessage).
	void OnClick()
	{
		if (m_OnClick != null)
		{
			m_OnClick(this);
		}
	}
}
