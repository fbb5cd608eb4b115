using UnityEngine;

/// <summary>
/// The coop waiting notice: one shown at a time (under the system GUI), opened with what is being
/// waited for, switched to "waiting for the others to confirm", and closed.
/// </summary>
public class UI_WaitStatusDialog : MonoBehaviour
{
	public enum WaitStatus
	{
		CREATE_PARTY,	//!< パーティ作成中
	}

	[SerializeField] private UILabel m_LabelMessage;

	private static UI_WaitStatusDialog s_Instance;

	public static void OpenWaitStatusDialog(WaitStatus status)
	{
		if (s_Instance == null)
		{
			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_WaitStatusDialog")) as GameObject;
			obj.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			s_Instance = obj.GetComponent<UI_WaitStatusDialog>();
		}
		s_Instance.m_LabelMessage.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_WAIT_OTHER);
	}

	public static void ShowConfirmWaitingMessage()
	{
		if (s_Instance == null)
		{
			OpenWaitStatusDialog(WaitStatus.CREATE_PARTY);
		}
		s_Instance.m_LabelMessage.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOP_PROGRESS_WAIT);
	}

	public static void CloseWaitStatusDialog()
	{
		if (s_Instance != null)
		{
			Destroy(s_Instance.gameObject);
			s_Instance = null;
		}
	}
}
