using UnityEngine;
using System;

/// <summary>
/// The result of a single character draw: the card drawn (a rune mark when it was already held)
/// and the crystals left; "again" reports true, back reports false.
/// </summary>
public class UI_GachaCharaResult : MonoBehaviour
{
	[SerializeField] private UILabel m_LabelName;
	[SerializeField] private GameObject m_IconRoot;
	[SerializeField] private GameObject m_RuneMark;
	[SerializeField] private UILabel m_LabelCrystalNum;

	private Action<bool> completeCallback;

	public UI_Gacha Owner { get; set; }

	public void Open(GachaExeModel.Param result, Action<bool> onComplete)
	{
		completeCallback = onComplete;
		if (result.order.Count > 0)
		{
			GachaExeModel.OrderItem item = result.order[0];
			m_LabelName.text = item.card != null ? item.card.name : string.Empty;
			m_RuneMark.SetActive(item.iId != 0);
			if (item.card != null)
			{
				GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
				obj.transform.parent = m_IconRoot.transform;
				obj.transform.localPosition = Vector3.zero;
				obj.transform.localScale = Vector3.one;
				obj.GetComponent<UI_UnitListItem>().Open(item.card, UI_UnitListItem.ParamShowType.None, false);
			}
		}
		RefreshCrystalNum();
		// The draw's effect ended on a faded-out screen with input blocked; the result shows itself.
		Singleton<TransitionManager>.I.FadeIn(0f, 0.3f);
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
	}

	public void RefreshCrystalNum()
	{
		m_LabelCrystalNum.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GACHA_HOLD_CRYSTAL), Singleton<GlobalDataManager>.I.m_Player.status.crystal);
	}

	private void OnButtonGacha()
	{
		if (completeCallback != null)
		{
			completeCallback(true);
		}
	}

	private void OnButtonBack()
	{
		if (completeCallback != null)
		{
			completeCallback(false);
		}
	}
}
