using UnityEngine;
using System;

/// <summary>
/// User name entry: the typed name is confirmed and sent (ajax/user/updatename); on success the
/// player's info is replaced by the reply's and m_OnClose is called. An empty name or the reserved
/// default name is refused.
/// </summary>
public class UI_InputUserName : MonoBehaviour
{
	[SerializeField] private UIInput m_InputName;

	public Action m_OnClose;

	void OnButtonOK()
	{
		string name = m_InputName.value;
		if (string.IsNullOrEmpty(name) || name == UserInfoModel.SYS_DEFAULT_NAME)
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_REGISTER_EMPTY_NAME), null);
			return;
		}
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_NAME_CONFIRM), name), (sel) =>
		{
			if (sel != Dialog.Result.Yes)
			{
				return;
			}
			var param = new UserUpdateNameSendParam();
			param.name = name;
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
			Singleton<NetworkManager>.I.Request<UserUpdateNameSendParam, UserUpdateNameModel>(UserUpdateNameModel.URL, param, (ret) =>
			{
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				if (ret.Error != App.Network.Error.None)
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
					return;
				}
				Singleton<GlobalDataManager>.I.m_Player.info = ret.result.userInfo;
				if (m_OnClose != null)
				{
					m_OnClose();
				}
			});
		});
	}
}
