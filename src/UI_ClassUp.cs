using UnityEngine;
using System;

/// <summary>
/// 階級昇進演出: the new class (BP rank) is shown until a tap; m_OnComplete then.
/// </summary>
public class UI_ClassUp : MonoBehaviour
{
	[SerializeField] private UILabel m_LabelClass;

	public Action m_OnComplete;

	public void Open()
	{
		m_LabelClass.text = Singleton<GlobalDataManager>.I.m_Player.status.bpName;
		gameObject.SetActive(true);
	}

	void OnClick()
	{
		if (m_OnComplete != null)
		{
			m_OnComplete();
		}
	}
}
