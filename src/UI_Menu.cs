using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The out-game menu, made once and kept across scenes: the top menu (the player's rank, money,
/// crystals and presents), the bottom menu (the scene buttons), the side buttons (items, guild,
/// presents, menu, achievements, chat; closed during tutorials), and the windows opened from
/// anywhere: unit detail, weapon skill detail, brigade info, town missions, the opinion box, the
/// achievements, the talk read reward and the new board message notice.
/// </summary>
public class UI_Menu : UIController
{
	[SerializeField] private GameObject m_TopMenu;
	[SerializeField] private GameObject m_BottomMenu;
	[SerializeField] private UILabel m_LabelRank;
	[SerializeField] private UILabel m_LabelMoney;
	[SerializeField] private UILabel m_LabelCrystal;
	[SerializeField] private UILabel m_LabelPresentNum;
	[SerializeField] private GameObject m_PresentBadge;

	[SerializeField] private GameObject m_ButtonButtomGacha;
	[SerializeField] private GameObject m_ButtonItem;
	[SerializeField] private GameObject m_ButtonGuild;
	[SerializeField] private GameObject m_ButtonPresent;
	[SerializeField] private GameObject m_ButtonMenu;
	[SerializeField] private GameObject m_ButtonAchievement;
	[SerializeField] private GameObject m_ButtonChat;

	[SerializeField] private GameObject m_GuildWindow;
	[SerializeField] private GameObject m_OpinionWindow;
	[SerializeField] private GameObject m_MenuWindow;		//!< メニュー: the options and the login stamp
	[SerializeField] private UIInput m_InputOpinion;
	[SerializeField] private GameObject m_BoardNotify;
	[SerializeField] private UILabel m_LabelBoardNotify;
	[SerializeField] private UI_TalkReadReward m_AreaTalkReadReward;

	//!< How far the menus slide out of the screen (up for the top, down for the bottom).
	[SerializeField] private float m_ScreenOutDistance = 200f;
	[SerializeField] private float m_ScreenTime = 0.3f;

	private Vector3 m_TopMenuPos;
	private Vector3 m_BottomMenuPos;
	private UI_UnitMenu m_UnitDetail;
	private UI_WeaponSkillDetail m_WeaponSkillDetail;

	//!< ギルドを閉じた時
	public Action m_GuildCloseCallBack;

	public bool isInScreenTopMenu { get; private set; }
	public bool IsUnitDetailOpen { get { return m_UnitDetail != null; } }
	public GameObject ButtonButtomGacha { get { return m_ButtonButtomGacha; } }
	public GameObject GuildButton { get { return m_ButtonGuild; } }
	public UI_TalkReadReward AreaTalkReadReward { get { return m_AreaTalkReadReward; } }

	void Awake()
	{
		m_TopMenuPos = m_TopMenu.transform.localPosition;
		m_BottomMenuPos = m_BottomMenu.transform.localPosition;
		isInScreenTopMenu = true;
	}

	void Start()
	{
		RefreshTopMenu();
		if (Singleton<NotifyBoardManager>.IsValid())
		{
			Singleton<NotifyBoardManager>.I.StartReceiveMessage(this);
		}
	}

	void OnDestroy()
	{
		if (Singleton<NotifyBoardManager>.IsValid())
		{
			Singleton<NotifyBoardManager>.I.StopReceiveMessage();
		}
	}

	#region Top and bottom menus

	public void OpenTopMenu()
	{
		m_TopMenu.SetActive(true);
		RefreshTopMenu();
	}

	public void CloseTopMenu()
	{
		m_TopMenu.SetActive(false);
	}

	public void OpenBottomMenu()
	{
		m_BottomMenu.SetActive(true);
	}

	public void CloseBottomMenu()
	{
		m_BottomMenu.SetActive(false);
	}

	/// <summary>
	/// The player's status as it is now.
	/// </summary>
	public void RefreshTopMenu()
	{
		UserStatusModel.Param status = Singleton<GlobalDataManager>.I.m_Player.status;
		m_LabelRank.text = status.level.ToString();
		m_LabelMoney.text = status.money.ToString("#,0");
		m_LabelCrystal.text = status.crystal.ToString("#,0");
		m_LabelPresentNum.text = status.presentNum.ToString();
		m_PresentBadge.SetActive(status.presentNum > 0);
	}

	public void ScreenInTopMenu(float time = -1f)
	{
		isInScreenTopMenu = true;
		Slide(m_TopMenu, m_TopMenuPos, time);
	}

	public void ScreenOutTopMenu(float time = -1f)
	{
		isInScreenTopMenu = false;
		Slide(m_TopMenu, m_TopMenuPos + Vector3.up * m_ScreenOutDistance, time);
	}

	public void ScreenInBottomMenu(float time = -1f)
	{
		Slide(m_BottomMenu, m_BottomMenuPos, time);
	}

	public void ScreenOutBottomMenu(float time = -1f)
	{
		Slide(m_BottomMenu, m_BottomMenuPos + Vector3.down * m_ScreenOutDistance, time);
	}

	// A negative time takes the menu's own; 0 moves at once.
	private void Slide(GameObject menu, Vector3 position, float time)
	{
		iTween.Stop(menu);
		if (time < 0f)
		{
			time = m_ScreenTime;
		}
		if (time <= 0f)
		{
			menu.transform.localPosition = position;
			return;
		}
		iTween.MoveTo(menu, iTween.Hash("position", position, "time", time, "islocal", true));
	}

	#endregion

	#region Side buttons

	public void CloseItemMenu() { m_ButtonItem.SetActive(false); }
	public void CloseGuildMenu() { m_ButtonGuild.SetActive(false); }
	public void ClosePresentMenu() { m_ButtonPresent.SetActive(false); }
	public void CloseMenu() { m_ButtonMenu.SetActive(false); }
	public void CloseAchievementMenu() { m_ButtonAchievement.SetActive(false); }
	public void CloseChat() { m_ButtonChat.SetActive(false); }
	public void ActiveGuildMenu() { m_ButtonGuild.SetActive(true); }
	public void ActivePresentMenu() { m_ButtonPresent.SetActive(true); }
	public void ActiveMenu() { m_ButtonMenu.SetActive(true); }
	public void ActiveAchievementMenu() { m_ButtonAchievement.SetActive(true); }
	public void ActiveChat() { m_ButtonChat.SetActive(true); }

	public void GuildButtonStatusChange(bool isEnable)
	{
		m_ButtonGuild.GetComponent<UIButton>().isEnabled = isEnable;
	}

	void OnButtonGuild()
	{
		m_GuildWindow.SetActive(true);
	}

	void OnButtonGuildClose()
	{
		m_GuildWindow.SetActive(false);
		if (m_GuildCloseCallBack != null)
		{
			Action callBack = m_GuildCloseCallBack;
			m_GuildCloseCallBack = null;
			callBack();
		}
	}

	#endregion

	#region Windows

	/// <summary>
	/// Closes every window opened from the menu (a scene change or the fatal screen).
	/// </summary>
	public void CloseAll()
	{
		CloseUnitDetail();
		if (m_WeaponSkillDetail != null)
		{
			Destroy(m_WeaponSkillDetail.gameObject);
			m_WeaponSkillDetail = null;
		}
		m_GuildWindow.SetActive(false);
		m_OpinionWindow.SetActive(false);
		m_BoardNotify.SetActive(false);
		m_AreaTalkReadReward.Close(false);
		DestroyFinger(true);
	}

	/// <summary>
	/// The unit menu. A unit of the player's decks may change its weapon (the equipment list for
	/// it), and with onEditParty join or leave the party (onEditParty opens the party edit); others'
	/// units only show. The skill tree is not here: its button stays off.
	/// </summary>
	public void OpenUnitDetail(UnitModel.Param unit, Action onClose = null, Action onEditParty = null)
	{
		CloseUnitDetail();
		GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_UnitMenu")) as GameObject;
		obj.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;
		m_UnitDetail = obj.GetComponent<UI_UnitMenu>();
		bool own = Singleton<GlobalDataManager>.I.m_Player.decks.Exists(d => d.units.Contains(unit));
		bool party = own && onEditParty != null;
		m_UnitDetail.Open(unit, party && unit.order < 0, party && unit.order >= 0, true, own);
		if (own)
		{
			m_UnitDetail.m_OnClickWeaponChange = (menu) =>
			{
				CloseUnitDetail();
				OpenWeaponEquip(unit, onClose);
			};
		}
		if (party)
		{
			m_UnitDetail.m_OnClickButtonJoin = m_UnitDetail.m_OnClickButtonLeave = (menu) => onEditParty();
		}
		m_UnitDetail.m_OnClose = (menu) =>
		{
			CloseUnitDetail();
			if (onClose != null)
			{
				onClose();
			}
		};
	}

	public void CloseUnitDetail()
	{
		if (m_UnitDetail != null)
		{
			Destroy(m_UnitDetail.gameObject);
			m_UnitDetail = null;
		}
	}

	/// <summary>
	/// The equipment list for unit: the stock weapons of its weapon type, the default one first. A
	/// weapon changed is sent (ajax/weapon/equip) and the server's decks become the player's;
	/// onClose runs at the end.
	/// </summary>
	private void OpenWeaponEquip(UnitModel.Param unit, Action onClose)
	{
		PlayerModel.Param player = Singleton<GlobalDataManager>.I.m_Player;
		GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_WeaponEditListEq_v2")) as GameObject;
		obj.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;
		UI_WeaponEditList list = obj.GetComponent<UI_WeaponEditList>();
		list.mMode = UI_WeaponEditList.MODE.EQUIPMENT;
		List<WeaponModel.Param> weapons = player.stockWeapons.Where(w => w.WeaponType == unit.Card.WeaponType).ToList();
		WeaponModel.Param defaultWeapon = Singleton<GlobalDataManager>.I.m_Environment.defaultWeapons.weapons.FirstOrDefault(w => w.WeaponType == unit.Card.WeaponType);
		if (defaultWeapon != null)
		{
			weapons.Insert(0, defaultWeapon);
		}
		list.m_OnClose = (weapon) =>
		{
			Destroy(obj);
			if (weapon == null || weapon.uwId == unit.Weapon.uwId)
			{
				if (onClose != null) onClose();
				return;
			}
			var param = new WeaponEquipSendParam();
			param.ueId = unit.ueId;
			param.uwId = weapon.uwId;
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
			Singleton<NetworkManager>.I.Request<WeaponEquipSendParam, WeaponEquipModel>(WeaponEquipModel.URL, param, (ret) =>
			{
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				if (ret.Error != App.Network.Error.None)
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
				}
				else
				{
					player.decks = ret.result.decks;
					player.RefreshDecks();
				}
				if (onClose != null) onClose();
			});
		};
		list.Open(weapons, Vector3.zero, player.decks.First(d => d.units.Contains(unit)).units, unit);
	}

	public void OpenWeaponSkillDetail(WeaponModel.Param weapon, UnitModel.Param unit)
	{
		GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_WeaponSkillDetail")) as GameObject;
		obj.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;
		m_WeaponSkillDetail = obj.GetComponent<UI_WeaponSkillDetail>();
		m_WeaponSkillDetail.Open(weapon, unit, false, () =>
		{
			Destroy(obj);
			m_WeaponSkillDetail = null;
		});
	}

	/// <summary>
	/// 旅団情報: the player's brigade (BP) rank and points.
	/// </summary>
	public void OpenBrigadeInfo(PlayerModel.Param player)
	{
		string msg = player.status.bpName + "\nBP " + player.status.bp.ToString("#,0");
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, null, false);
	}

	/// <summary>
	/// The town missions (ajax/citymission/list), asked for from a building's balloon.
	/// </summary>
	public void OpenTownMission(Building targetBuilding)
	{
		var param = new TownMissionListSendParam();
		param.page = 1;
		Singleton<NetworkManager>.I.Request<TownMissionListSendParam, TownMissionListModel>(TownMissionListModel.URL, param, (ret) =>
		{
			if (ret.Error != App.Network.Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null, false);
				return;
			}
			List<string> lines = new List<string>();
			ret.result.townMissions.ForEach(m => lines.Add(m.name + " " + m.status));
			string body = lines.Count > 0 ? string.Join("\n", lines.ToArray()) : Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_MISSION_NOT_FOUND);
			Singleton<UIManager>.I.CommonUI.OpenScrollDialog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_MISSION_TITLE_NORMAL), body, null);
		});
	}

	/// <summary>
	/// ご意見箱: the typed opinion is posted (ajax/opinion/post).
	/// </summary>
	public void OpenOpinionPage()
	{
		m_InputOpinion.value = string.Empty;
		m_OpinionWindow.SetActive(true);
	}

	void OnButtonOpinionSend()
	{
		if (string.IsNullOrEmpty(m_InputOpinion.value))
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_OPINION_EMPTY_MSG), null, false);
			return;
		}
		var param = new OpinionPostModel.Request();
		param.msg = m_InputOpinion.value;
		Singleton<NetworkManager>.I.Request<OpinionPostModel.Request, OpinionPostModel>(OpinionPostModel.Request.URL, param, (ret) =>
		{
			if (ret.Error != App.Network.Error.None || ret.result.success == 0)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_OPINION_CREATE), null, false);
				return;
			}
			m_OpinionWindow.SetActive(false);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_OPINION_COMPLETE), null, false);
		});
	}

	void OnButtonOpinionClose()
	{
		m_OpinionWindow.SetActive(false);
	}

	/// <summary>
	/// The achievements (ajax/achievement/list), those reached and those still open.
	/// </summary>
	public void createAchievement()
	{
		Singleton<NetworkManager>.I.Request<AchievementListModel>(AchievementListModel.URL, (ret) =>
		{
			if (ret.Error != App.Network.Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null, false);
				return;
			}
			List<string> lines = new List<string>();
			ret.result.uploaded.ForEach(a => lines.Add(a.key));
			ret.result.notUploaded.ForEach(a => lines.Add(a.key));
			Singleton<UIManager>.I.CommonUI.OpenScrollDialog(string.Empty, string.Join("\n", lines.ToArray()), null);
		});
	}

	/// <summary>
	/// New messages on the board: the newest is shown in the notice.
	/// </summary>
	public void CreateBoardNotify(List<BoardMessageModel.Param> messages)
	{
		if (messages == null || messages.Count == 0)
		{
			return;
		}
		BoardMessageModel.Param last = messages[messages.Count - 1];
		m_LabelBoardNotify.text = last.userInfo.GetMaskedName() + ": " + last.message;
		m_BoardNotify.SetActive(true);
	}

	void OnButtonBoardNotifyClose()
	{
		m_BoardNotify.SetActive(false);
	}

	#endregion

	#region Fingers

	public UI_Finger UIFingerCreateFinger(GameObject target, bool w_r = true, bool down = true, bool is_anim = true, float offset_x = 0f, float offset_y = 0f, string name = "")
	{
		return CreateFinger(target, w_r, down, is_anim, offset_x, offset_y, name);
	}

	public void UIFingerDestroyFinger()
	{
		DestroyFinger(true);
	}

	#endregion

	#region Scene buttons

	void OnButtonWorld() { Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.World); }
	void OnButtonArea() { Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Area); }
	void OnButtonInn() { Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Inn); }
	void OnButtonGacha() { Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Gacha); }
	void OnButtonTown() { Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Town); }

	#endregion

	#region Menu window

	void OnButtonMenu() { m_MenuWindow.SetActive(!m_MenuWindow.activeSelf); }

	//!< The options out of battle: with the account, cache, stopper and parental lock controls.
	void OnButtonOption()
	{
		m_MenuWindow.SetActive(false);
		GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_Option")) as GameObject;
		obj.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
		obj.transform.localScale = Vector3.one;
		obj.GetComponent<UI_Option>().Open(false, () => Destroy(obj));
	}

	//!< The login stamp calendar, fetched from the server; shown once it is in.
	void OnButtonLoginStamp()
	{
		m_MenuWindow.SetActive(false);
		GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_LoginStamp")) as GameObject;
		obj.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
		obj.transform.localScale = Vector3.one;
		obj.SetActive(false);
		obj.GetComponent<UI_LoginStamp>().Open(null, UI_LoginStamp.Type.Menu, () => Destroy(obj));
	}

	#endregion
}
