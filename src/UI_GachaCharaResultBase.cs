using UnityEngine;
using System;

/// <summary>
/// What the character draw results share (UI_GachaCharaResult, UI_GachaCharaResultMulti): card
/// icons, the crystals left and the buttons; "again" reports true, back reports false.
/// </summary>
public abstract class UI_GachaCharaResultBase : MonoBehaviour
{
	[SerializeField] private UILabel m_LabelCrystalNum;

	private Action<bool> completeCallback;

	public UI_Gacha Owner { get; set; }

	/// <summary>Shows the result: the crystals left, and the screen the draw's effect left faded out.</summary>
	protected void Show(Action<bool> onComplete)
	{
		completeCallback = onComplete;
		RefreshCrystalNum();
		// The draw's effect ended on a faded-out screen with input blocked; the result shows itself.
		Singleton<TransitionManager>.I.FadeIn(0f, 0.3f);
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
	}

	/// <summary>A unit list icon of card under parent.</summary>
	protected GameObject AddCardIcon(Transform parent, CardModel.Param card)
	{
		GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
		obj.transform.parent = parent;
		obj.transform.localScale = Vector3.one;
		obj.GetComponent<UI_UnitListItem>().Open(card, UI_UnitListItem.ParamShowType.None, false);
		return obj;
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
