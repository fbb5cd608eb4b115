/*
 * Takes a password in a dialog and talks to the server in the mode set by Open. OnButtonOK checks
 * the input locally first. Register sends the password straight to ResetParentPass. Unregister
 * verifies it with a check request, then resets with an empty string. Network errors open a common
 * dialog and keep this one open; only a reset reply or cancel reaches Close.
 */
using UnityEngine;
using System;

/// <summary>
/// Parental lock password: Register sets a password (typed twice), Unregister clears it once the
/// password typed is found correct (ajax/user/checkpassword), through ajax/user/resetparentpass,
/// which sets the password sent, empty for none.
/// m_OnClose gets whether it succeeded and the password typed; the dialog then goes away.
/// </summary>
public class UI_ParentalLock : MonoBehaviour
{
	public enum Type
	{
		Register,
		Unregister,
	}

	[SerializeField] private UIInput m_InputPassword;
	[SerializeField] private UIInput m_InputConfirm;		//!< Register only
	[SerializeField] private UILabel m_LabelError;

	public Action<bool, string> m_OnClose;

	private Type m_Type;

	public void Open(Type type)
	{
		m_Type = type;
		// Clears any earlier error, so a reopened dialog starts without a stale message.
		m_InputConfirm.gameObject.SetActive(type == Type.Register);
		m_LabelError.text = string.Empty;
		gameObject.SetActive(true);
	}

	void OnButtonOK()
	{
		string password = m_InputPassword.value;
		if (string.IsNullOrEmpty(password))
		{
			m_LabelError.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_ADVANCED_PARAMETER_PASSWORD_NULL);
			return;
		}
		if (m_Type == Type.Register && password != m_InputConfirm.value)
		{
			m_LabelError.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_ADVANCED_PARAMETER_PASSWORD_NOT_CONFIRM);
			return;
		}
		if (m_Type == Type.Register)
		{
			ResetParentPass(password);
			return;
		}
		var check = new UserCheckPasswordSendParam();
		check.password = password;
		Singleton<NetworkManager>.I.Request<UserCheckPasswordSendParam, UserCheckPasswordModel>(UserCheckPasswordModel.URL, check, (ret) =>
		{
			if (ret.Error != App.Network.Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
				return;
			}
			if (!ret.result.bCorrect)
			{
				m_LabelError.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_PASSWORD_MISMATCH);
				return;
			}
			// The reset is sent only after the server confirms the password.
			ResetParentPass(string.Empty);
		});
	}

	private void ResetParentPass(string newPassword)
	{
		var param = new UserResetParentPassSendParam();
		param.password = newPassword;
		Singleton<NetworkManager>.I.Request<UserResetParentPassSendParam, UserResetParentPassModel>(UserResetParentPassModel.URL, param, (ret) =>
		{
			if (ret.Error != App.Network.Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
				return;
			}
			// The typed field is read again here, so in Unregister the caller gets the typed
			// password, not the empty one sent.
			Close(ret.result.success != 0, m_InputPassword.value);
		});
	}

	void OnButtonCancel()
	{
		Close(false, string.Empty);
	}

	private void Close(bool success, string password)
	{
		if (m_OnClose != null)
		{
			m_OnClose(success, password);
		}
		// The object is destroyed, not hidden, so each use needs a new instance.
		Destroy(gameObject);
	}
}
