using UnityEngine;
using System;

/// <summary>
/// The common message dialog: a body text and an OK button, or Yes and No buttons. The buttons'
/// UIButtonMessage call OnButtonOK / OnButtonYes / OnButtonNo.
/// </summary>
public class Dialog : MonoBehaviour
{
	public enum Type
	{
		OK,			//!< OK のみ
		YesNo,		//!< はい/いいえ
		Confirm,	//!< 確認 (OK のみ)
	}

	public enum Result
	{
		None,
		Yes,		//!< OK もこちら
		No,
	}

	[SerializeField] private UILabel m_LabelTitle;
	[SerializeField] private UILabel m_LabelBody;
	[SerializeField] private GameObject m_ButtonOK;
	[SerializeField] private GameObject m_ButtonYes;
	[SerializeField] private GameObject m_ButtonNo;

	private Action<Result> m_OnComplete;
	private bool m_IsTimeStopped;

	public bool IsEnable()
	{
		return gameObject.activeInHierarchy;
	}

	/// <summary>
	/// Shows the dialog; onComplete gets the pressed button. With timeStop the 3D time stands
	/// still while it is open (unless something else already stopped it).
	/// </summary>
	public void Open(Type type, string title, string message, Action<Result> onComplete, bool timeStop)
	{
		m_OnComplete = onComplete;
		if (m_LabelTitle != null)
		{
			m_LabelTitle.text = title ?? string.Empty;
		}
		m_LabelBody.text = message ?? string.Empty;
		bool yesNo = type == Type.YesNo;
		m_ButtonOK.SetActive(!yesNo);
		m_ButtonYes.SetActive(yesNo);
		m_ButtonNo.SetActive(yesNo);
		m_IsTimeStopped = false;
		if (timeStop && Singleton<TimeManager>.IsValid() && Singleton<TimeManager>.I.TimeScale > 0f)
		{
			Singleton<TimeManager>.I.StopTimeScale();
			m_IsTimeStopped = true;
		}
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Closes without calling back.
	/// </summary>
	public void Close()
	{
		m_OnComplete = null;
		Close(Result.None);
	}

	private void Close(Result result)
	{
		gameObject.SetActive(false);
		if (m_IsTimeStopped)
		{
			m_IsTimeStopped = false;
			Singleton<TimeManager>.I.ResetTimeScaleFromStop();
		}
		// Cleared first: the callback may open the dialog again.
		Action<Result> onComplete = m_OnComplete;
		m_OnComplete = null;
		if (onComplete != null)
		{
			onComplete(result);
		}
	}

	void OnButtonOK()
	{
		Close(Result.Yes);
	}

	void OnButtonYes()
	{
		Close(Result.Yes);
	}

	void OnButtonNo()
	{
		Close(Result.No);
	}
}
