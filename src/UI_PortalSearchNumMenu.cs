using UnityEngine;
using System;

/// <summary>
/// Joining a coop room by its party number: the number (digitNum digits) is typed and the room is
/// applied for (for questId, -1: any quest); onJoin once in the room, onBack when backing out.
/// </summary>
public class UI_PortalSearchNumMenu : MonoBehaviour
{
	[SerializeField] private UILabel m_LabelMessage;
	[SerializeField] private UIInput m_InputNumber;

	private int m_DigitNum;
	private int m_QuestId;
	private Action m_OnJoin;
	private Action m_OnBack;

	public void Open(int digitNum, int questId, string message, Action onJoin, Action onBack)
	{
		m_DigitNum = digitNum;
		m_QuestId = questId;
		m_OnJoin = onJoin;
		m_OnBack = onBack;
		m_LabelMessage.text = message;
		m_InputNumber.value = string.Empty;
		gameObject.SetActive(true);
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}

	void OnButtonSearch()
	{
		string number = m_InputNumber.value;
		int n;
		if (number.Length != m_DigitNum || !int.TryParse(number, out n))
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_NOT_FOUND_PARTY), null);
			return;
		}
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<CoopManager>.I.JoinRoom(m_QuestId, number, (error) =>
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			if (error != App.Network.Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, error, null);
				return;
			}
			if (m_OnJoin != null)
			{
				m_OnJoin();
			}
		});
	}

	void OnButtonBack()
	{
		if (m_OnBack != null)
		{
			m_OnBack();
		}
	}
}
