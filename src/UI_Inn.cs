using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using App.Network;
using Message;

/// <summary>
/// 酒場: the inn screen group. It is made once and kept (hidden) across scenes; its background is
/// loaded before each out-game scene opens, and its weapon UI is refreshed after weapon changes.
/// Its buttons open the weapon list in a mode (enhance, evolve, sell, trade) over the player's
/// weapons; the weapons decided go on to the screen the mode needs, whose OK sends the request; the
/// reply's weapons and gold become the player's, and the list opens again.
/// </summary>
public class UI_Inn : UIController
{
	private const string BGPath = "OutGame/Inn/Prefabs/InnBG.prefab";

	[SerializeField] private GameObject m_BGRoot;
	[SerializeField] private GameObject m_Buttons;			//!< the mode buttons
	[SerializeField] private GameObject m_ButtonTrade;
	[SerializeField] private UI_WeaponEditList m_WeaponEditList;

	private GameObject m_BG;
	private GameObject m_Screen;		//!< the detail screen open after the list
	private UI_WeaponShop m_Shop;		//!< the forge, made at the first enhance or evolution
	private List<WeaponModel.Param> m_TradePrizes;
	private int m_TradeNum;				//!< the player's weapons one prize costs

	/// <summary>
	/// Loads the inn background once; later calls find it loaded.
	/// </summary>
	public IEnumerator LoadAsyncBG()
	{
		if (m_BG != null)
		{
			yield break;
		}
		// Run by OutGameManager's coroutine: the inn itself is hidden then and cannot run one.
		yield return Singleton<ResourceManager>.I.LoadAsync(BGPath, this, (asset) =>
		{
			GameObject prefab = asset.asset as GameObject;
			if (prefab != null)
			{
				m_BG = Instantiate(prefab) as GameObject;
				m_BG.transform.parent = m_BGRoot.transform;
				m_BG.transform.localPosition = Vector3.zero;
				m_BG.transform.localScale = Vector3.one;
			}
		});
	}

	/// <summary>
	/// Shows the player's money and the units' equipment again in the inn's weapon list.
	/// </summary>
	public void InitWeaponUI()
	{
		if (m_WeaponEditList != null && m_WeaponEditList.gameObject.activeSelf)
		{
			m_WeaponEditList.UpdateMoney();
			m_WeaponEditList.UpdateUnitEquipIcons();
		}
	}

	public override void Open(Action<bool> onComplete)
	{
		m_ButtonTrade.SetActive(Singleton<GlobalDataManager>.I.m_Player.IsEnableWeaponTrade);
		base.Open(onComplete);
	}

	/// <summary>
	/// Leaving the inn: the list and any detail go, the mode buttons are shown on the next visit.
	/// </summary>
	public override void Close()
	{
		if (m_WeaponEditList != null)
		{
			m_WeaponEditList.gameObject.SetActive(false);
		}
		ShowButtons();
		base.Close();
	}

	private void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
			case "Button Enhance":	OpenList(UI_WeaponEditList.MODE.ENHANCE, OpenEnhanceDetail); break;
			case "Button Evolution":	OpenList(UI_WeaponEditList.MODE.EVOL, OpenEvolutionDetail); break;
			case "Button Sell":		OpenList(UI_WeaponEditList.MODE.SELL, ConfirmSell); break;
			case "Button Trade":
				m_Buttons.SetActive(false);
				Send<object, WeaponTradeListModel>(WeaponTradeListModel.URL, null, (ret) =>
				{
					m_TradePrizes = ret.result.weapons;
					m_TradeNum = ret.result.num;
					OpenTradePrizeList();
				});
				break;
		}
	}

	/// <summary>
	/// The weapon list in mode over the player's weapons; a decide hands the weapon on to onDecide,
	/// a cancel goes back to the mode buttons.
	/// </summary>
	private void OpenList(UI_WeaponEditList.MODE mode, Action<WeaponModel.Param> onDecide)
	{
		OpenList(mode, Singleton<GlobalDataManager>.I.m_Player.stockWeapons, onDecide);
	}

	private void OpenList(UI_WeaponEditList.MODE mode, List<WeaponModel.Param> weapons, Action<WeaponModel.Param> onDecide)
	{
		if (m_WeaponEditList == null)
		{
			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_WeaponEditListEq_v2")) as GameObject;
			obj.transform.parent = transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			m_WeaponEditList = obj.GetComponent<UI_WeaponEditList>();
		}
		CloseScreen();
		m_Buttons.SetActive(false);
		m_WeaponEditList.gameObject.SetActive(true);
		m_WeaponEditList.mMode = mode;
		m_WeaponEditList.TRADE_SELECT_MAX = m_TradeNum;
		m_WeaponEditList.m_OnClose = (weapon) =>
		{
			m_WeaponEditList.gameObject.SetActive(false);
			if (weapon == null)
			{
				ShowButtons();
				return;
			}
			onDecide(weapon);
		};
		// Every deck's units, so that a weapon held in any deck shows (and is kept from sale) as equipped.
		m_WeaponEditList.Open(weapons, Vector3.zero, Singleton<GlobalDataManager>.I.m_Player.decks.SelectMany(d => d.units).ToList());
		m_WeaponEditList.UpdateMoney();
	}

	private void OpenEnhanceDetail(WeaponModel.Param weapon)
	{
		var param = new DeckGetCompoWeaponDataSendParam();
		param.uwId = weapon.uwId;
		Send<DeckGetCompoWeaponDataSendParam, DeckGetCompoWeaponDataModel>(DeckGetCompoWeaponDataModel.URL, param, (ret) =>
		{
			UI_WeaponEnhanceDetail detail = OpenScreen<UI_WeaponEnhanceDetail>("UI_WeaponEnhanceDetail");
			detail.mNextLevelDataList = ret.result.levels;
			detail.m_Weapon = weapon;
			detail.Open();
			detail.m_OnButton = (screen, ok) =>
			{
				if (!ok)
				{
					OpenList(UI_WeaponEditList.MODE.ENHANCE, OpenEnhanceDetail);
					return;
				}
				// The disabled OK reports too: the level is there, the gold is not.
				if (!screen.mEnoughCost)
				{
					Warn(Common_msg.WEAPON_GOLD_SHORTAGE);
					return;
				}
				var send = new WeaponEnhanceSendParam();
				send.uwId = weapon.uwId;
				send.num = screen.m_LevelUpCount;
				Send<WeaponEnhanceSendParam, WeaponEnhanceModel>(WeaponEnhanceModel.URL, send, (reply) =>
				{
					CloseScreen();
					WeaponModel.Param after = Apply(reply.result.gold, reply.result.weapons, weapon.uwId);
					Forge().PlayEnhance(weapon, after, () => OpenList(UI_WeaponEditList.MODE.ENHANCE, OpenEnhanceDetail));
				});
			};
		});
	}

	private void OpenEvolutionDetail(WeaponModel.Param weapon)
	{
		UI_WeaponDetail detail = OpenScreen<UI_WeaponDetail>("UI_WeaponDetail");
		detail.m_Type = UI_WeaponDetail.Type.Evolve;
		detail.m_Weapon = weapon;
		detail.Open();
		detail.m_OnButton = (screen, ok) =>
		{
			if (!ok)
			{
				OpenList(UI_WeaponEditList.MODE.EVOL, OpenEvolutionDetail);
				return;
			}
			if (!screen.mHasEvolution || !screen.mEnoughCost)
			{
				Warn(!screen.mHasEvolution ? Common_msg.WEAPON_EVOL_WARN_LIMIT : !screen.mEnoughLevel ? Common_msg.WEAPON_EVOL_WARN_LESS_LV
					: !screen.mEnoughGold ? Common_msg.WEAPON_GOLD_SHORTAGE : Common_msg.WEAPON_EVOL_WARN_LESS_RUNE);
				return;
			}
			var send = new WeaponEvolutionSendParam();
			send.uwId = weapon.uwId;
			Send<WeaponEvolutionSendParam, WeaponEvolutionModel>(WeaponEvolutionModel.URL, send, (reply) =>
			{
				CloseScreen();
				WeaponModel.Param after = Apply(reply.result.gold, reply.result.weapons, weapon.uwId);
				Forge().PlayEvolution(weapon, after, () => OpenList(UI_WeaponEditList.MODE.EVOL, OpenEvolutionDetail));
			});
		};
	}

	/// <summary>
	/// The weapons chosen in the list are sold once the player confirms the price.
	/// </summary>
	private void ConfirmSell(WeaponModel.Param weapon)
	{
		List<WeaponModel.Param> weapons = new List<WeaponModel.Param>(m_WeaponEditList.m_SelectWeapons);
		string msg = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.WEAPON_SELL_CONFIRM_MULTI), weapons.Count, weapons.Sum(w => w.sMoney));
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, msg, (sel) =>
		{
			if (sel == Dialog.Result.Yes)
			{
				var send = new WeaponSellSendParam();
				send.uwIds = weapons.Select(w => w.uwId).ToList();
				Send<WeaponSellSendParam, WeaponSellModel>(WeaponSellModel.URL, send, (reply) =>
				{
					Apply(reply.result.gold, reply.result.weapons, null);
					OpenList(UI_WeaponEditList.MODE.SELL, ConfirmSell);
				});
				return;
			}
			OpenList(UI_WeaponEditList.MODE.SELL, ConfirmSell);
		});
	}

	/// <summary>
	/// Trade: a prize from the offered weapons, then the player's weapons given for it, then the
	/// trade screen whose OK sends the trade.
	/// </summary>
	private void OpenTradePrizeList()
	{
		OpenList(UI_WeaponEditList.MODE.TRADE_PRIZE, m_TradePrizes, (prize) =>
		{
			OpenList(UI_WeaponEditList.MODE.TRADE_MATERIAL, (weapon) => OpenTradeDetail(prize));
		});
	}

	private void OpenTradeDetail(WeaponModel.Param prize)
	{
		List<WeaponModel.Param> materials = new List<WeaponModel.Param>(m_WeaponEditList.m_SelectWeapons);
		UI_WeaponTradeDetail detail = OpenScreen<UI_WeaponTradeDetail>("UI_WeaponTradeDetail");
		detail.Open(prize, materials);
		detail.m_OnButton = (screen, ok) =>
		{
			if (!ok)
			{
				OpenList(UI_WeaponEditList.MODE.TRADE_MATERIAL, (weapon) => OpenTradeDetail(prize));
				return;
			}
			var send = new WeaponTradeSendParam();
			send.wId = prize.wId;
			send.uwIds = materials.Select(w => w.uwId).ToList();
			Send<WeaponTradeSendParam, WeaponTradeModel>(WeaponTradeModel.URL, send, (reply) =>
			{
				Apply(Singleton<GlobalDataManager>.I.m_Player.status.gold, reply.result.weapons, null);
				ShowButtons();
			});
		};
	}

	/// <summary>
	/// The reply's gold and weapons become the player's; returns the weapon uwId as it now is.
	/// </summary>
	private WeaponModel.Param Apply(int gold, List<WeaponModel.Param> weapons, string uwId)
	{
		PlayerModel.Param player = Singleton<GlobalDataManager>.I.m_Player;
		player.status.gold = gold;
		player.stockWeapons = weapons;
		player.RefreshDecks();
		Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
		return weapons.Find(w => w.uwId == uwId);
	}

	/// <summary>
	/// Sends a request (with no param, one that only asks) with input blocked; an error is shown and
	/// the inn goes back to its buttons.
	/// </summary>
	private void Send<TParam, T>(string url, TParam param, Action<T> onReply) where T : BaseModel, new()
	{
		Action<T> onComplete = (ret) =>
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			if (ret.Error != Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (sel) => ShowButtons());
				return;
			}
			onReply(ret);
		};
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		if (param == null)
		{
			Singleton<NetworkManager>.I.Request<T>(url, onComplete);
		}
		else
		{
			Singleton<NetworkManager>.I.Request<TParam, T>(url, param, onComplete);
		}
	}

	private void Warn(Common_msg msg)
	{
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(msg), null);
	}

	private T OpenScreen<T>(string prefab) where T : Component
	{
		CloseScreen();
		m_Screen = Instantiate(Resources.Load("UI/Prefabs/" + prefab)) as GameObject;
		m_Screen.transform.parent = transform;
		m_Screen.transform.localScale = Vector3.one;
		m_Screen.transform.localPosition = Vector3.zero;
		return m_Screen.GetComponent<T>();
	}

	private void CloseScreen()
	{
		if (m_Screen != null)
		{
			Destroy(m_Screen);
			m_Screen = null;
		}
	}

	private void ShowButtons()
	{
		CloseScreen();
		m_Buttons.SetActive(true);
	}

	private UI_WeaponShop Forge()
	{
		if (m_Shop == null)
		{
			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_WeaponShop")) as GameObject;
			obj.transform.parent = transform;
			m_Shop = obj.GetComponent<UI_WeaponShop>();
		}
		return m_Shop;
	}
}
