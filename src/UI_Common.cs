using UnityEngine;
using System;
using App.Network;

/// <summary>
/// The UI shared by every scene: the message dialog, the scroll dialog, talks, the line dialog,
/// the tutorial dialog, the input blocker (frontal collider), the touch effect, the loading hint
/// and the background download info. m_ObjectLayer are the layers other UI is parented to
/// (UIManager.ObjectLayerIndex), back to front.
/// </summary>
public class UI_Common : MonoBehaviour
{
	public GameObject[] m_ObjectLayer;

	[SerializeField] private Dialog m_Dialog;
	[SerializeField] private Dialog m_ScrollDialog;
	[SerializeField] private UI_LineDialog m_LineDialog;
	[SerializeField] private UI_LineDialog m_TutorialDialog;
	[SerializeField] private GameObject m_FrontalCollider;		//!< 全画面の入力止め
	[SerializeField] private GameObject m_TouchEffect;
	[SerializeField] private GameObject m_Hint;
	[SerializeField] private UILabel m_HintLabel;
	[SerializeField] private GameObject m_HintImage;
	[SerializeField] private GameObject m_DownloadingInfo;

	private UI_Talk m_Talk;
	private bool m_IsNextNoImageHint;

	public Dialog CurrentDialog { get { return m_Dialog; } }
	public UI_LineDialog TutorialDialog { get { return m_TutorialDialog; } }

	/// <summary>
	/// While true, a collider in front of every screen takes all touches.
	/// </summary>
	public bool FrontalCollider
	{
		get { return m_FrontalCollider.activeSelf; }
		set { m_FrontalCollider.SetActive(value); }
	}

	/// <summary>
	/// Shows a hint (one of the HINT_ texts, chosen at random) while loading, or hides it.
	/// </summary>
	public bool Hint
	{
		get { return m_Hint.activeSelf; }
		set
		{
			if (value)
			{
				int n = UnityEngine.Random.Range(0, 65);
				m_HintLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HINT_00 + n);
				if (m_HintImage != null)
				{
					m_HintImage.SetActive(!m_IsNextNoImageHint);
				}
				m_IsNextNoImageHint = false;
			}
			m_Hint.SetActive(value);
		}
	}

	/// <summary>
	/// The next hint shown has no image.
	/// </summary>
	public void SetNextNoImageHint()
	{
		m_IsNextNoImageHint = true;
	}

	public void OpenDialog(Dialog.Type type, string message, Action<Dialog.Result> onComplete = null, bool timeStop = true)
	{
		m_Dialog.Open(type, string.Empty, message, onComplete, timeStop);
	}

	/// <summary>
	/// A request's error: its text is the message of the same name (ERR_UNKNOWN for the client's
	/// own codes).
	/// </summary>
	public void OpenDialog(Dialog.Type type, Error error, Action<Dialog.Result> onComplete = null, bool timeStop = true)
	{
		OpenDialog(type, GetErrorMessage(error), onComplete, timeStop);
	}

	public static string GetErrorMessage(Error error)
	{
		Message.Common_msg id;
		if (!Enum.TryParse(error.ToString(), out id))
		{
			id = Message.Common_msg.ERR_UNKNOWN;
		}
		return Singleton<MessageManager>.I.GetMessage(id);
	}

	public bool IsOpenDialog()
	{
		return m_Dialog.IsEnable() || m_ScrollDialog.IsEnable();
	}

	/// <summary>
	/// A long text with a title, in a scrolling OK dialog.
	/// </summary>
	public void OpenScrollDialog(string title, string message, Action onComplete)
	{
		m_ScrollDialog.Open(Dialog.Type.OK, title, message, (r) =>
		{
			if (onComplete != null)
			{
				onComplete();
			}
		}, true);
	}

	/// <summary>
	/// Plays the talk event talkName under parent; onComplete when its last page is closed.
	/// </summary>
	public void OpenTalk(string talkName, GameObject parent, Action onComplete)
	{
		GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_Talk")) as GameObject;
		obj.transform.parent = parent.transform;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;
		m_Talk = obj.GetComponent<UI_Talk>();
		UI_Talk talk = m_Talk;
		talk.Open(talkName, () =>
		{
			if (m_Talk == talk)
			{
				m_Talk = null;
			}
			Destroy(talk.gameObject);
			if (onComplete != null)
			{
				onComplete();
			}
		});
	}

	/// <summary>
	/// Shows or hides the line dialog (the in-game talk line).
	/// </summary>
	public void SetActiveLineDialog(bool active)
	{
		m_LineDialog.gameObject.SetActive(active);
	}

	public void OpenTouchEffect()
	{
		m_TouchEffect.SetActive(true);
	}

	/// <summary>
	/// The background download info is no longer shown.
	/// </summary>
	public void downloadingInfoStopFlagSetTrue()
	{
		if (m_DownloadingInfo != null)
		{
			m_DownloadingInfo.SetActive(false);
		}
	}

	/// <summary>
	/// Closes every dialog and talk without calling back (the fatal screen comes to the front).
	/// </summary>
	public void CloseAll()
	{
		m_Dialog.Close();
		m_ScrollDialog.Close();
		m_LineDialog.gameObject.SetActive(false);
		m_TutorialDialog.gameObject.SetActive(false);
		if (m_Talk != null)
		{
			Destroy(m_Talk.gameObject);
			m_Talk = null;
		}
		m_FrontalCollider.SetActive(false);
	}
}
