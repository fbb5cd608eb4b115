using UnityEngine;
using System;

/// <summary>
/// The reward given for reading a quest's talk (shown by the menu over the area): its icon and
/// count until OK, then the callback given to SetupReward.
/// </summary>
public class UI_TalkReadReward : MonoBehaviour
{
	[SerializeField] private GameObject m_IconParent;

	private UI_PresentIcon m_Icon;
	private Action m_OnComplete;

	public void SetupReward(TalkReadModel.Param result, Action onComplete)
	{
		m_OnComplete = onComplete;
		if (m_Icon == null)
		{
			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_PresentIcon")) as GameObject;
			obj.transform.parent = m_IconParent.transform;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			m_Icon = obj.GetComponent<UI_PresentIcon>();
		}
		m_Icon.SetPresent(UI_PresentIcon.ToIconInfo(result.reward), result.reward.rewardNum);
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Forgets the callback (its screen is going).
	/// </summary>
	public void ResetDelegateFunc()
	{
		m_OnComplete = null;
	}

	/// <summary>
	/// Hides the reward; with callBack the callback is called.
	/// </summary>
	public void Close(bool callBack)
	{
		gameObject.SetActive(false);
		Action onComplete = m_OnComplete;
		m_OnComplete = null;
		if (callBack && onComplete != null)
		{
			onComplete();
		}
	}

	void OnButtonOK()
	{
		Close(true);
	}
}
