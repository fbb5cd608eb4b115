using UnityEngine;
using System;

/// <summary>
/// The result of a multiple character draw: one icon per card drawn, in draw order, and the
/// crystals left; "again" reports true, back reports false.
/// </summary>
public class UI_GachaCharaResultMulti : MonoBehaviour
{
	[SerializeField] private UIGrid m_Grid;
	[SerializeField] private UILabel m_LabelCrystalNum;

	private Action<bool> completeCallback;

	public UI_Gacha Owner { get; set; }

	public void Open(GachaExeModel.Param result, Action<bool> onComplete)
	{
		completeCallback = onComplete;
		foreach (GachaExeModel.OrderItem item in result.order)
		{
			if (item.card == null)
			{
				continue;
			}
			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
			obj.transform.parent = m_Grid.transform;
			obj.transform.localScale = Vector3.one;
			obj.GetComponent<UI_UnitListItem>().Open(item.card, UI_UnitListItem.ParamShowType.None, false);
		}
		m_Grid.Reposition();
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
