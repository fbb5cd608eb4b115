using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class WeaponTests
{
	// Five stock weapons besides the equipped one (uwId 11): ids 101..105 with these atk and rarities.
	static readonly int[] Atks = { 30, 50, 10, 40, 20 };
	static readonly int[] Rars = { 1, 4, 2, 1, 3 };

	static PlayerModel.Param Stock()
	{
		PlayerModel.Param player = ItemsPlayer.Boot();
		for (int i = 0; i < Atks.Length; i++)
		{
			player.stockWeapons.Add(new WeaponModel.Param { uwId = (101 + i).ToString(), wId = 10001 + i, name = "W" + (101 + i), atk = Atks[i], rar = Rars[i], level = 1, levelMax = 10, sMoney = 5 });
		}
		return player;
	}

	// The weapon list as the game opens it (the edit list prefab, a mode, the stock and who holds what).
	static UI_WeaponEditList OpenList(PlayerModel.Param player, UI_WeaponEditList.MODE mode, Action<WeaponModel.Param> onClose = null)
	{
		GameObject obj = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_WeaponEditListEq_v2")) as GameObject;
		obj.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
		UI_WeaponEditList list = obj.GetComponent<UI_WeaponEditList>();
		list.mMode = mode;
		list.TRADE_SELECT_MAX = 2;
		list.m_OnClose = onClose;
		list.Open(player.stockWeapons, Vector3.zero, player.decks[0].units);
		GameHarness.RunUntil(() => false, 5);
		return list;
	}

	static List<UI_WeaponEditListItem> Page(UI_WeaponEditList list)
	{
		return list.transform.Find("Anchor List/Weapon List/List 0").GetComponentsInChildren<UI_WeaponEditListItem>().ToList();
	}

	static void Tap(UI_WeaponEditList list, string uwId)
	{
		Page(list).First(i => i.m_Weapon.uwId == uwId).gameObject.SendMessage("OnClick");
	}

	// A weapon is marked favourite; closing the list sends every mark and takes the server's stock.
	[Fact]
	public void AFavouriteIsSentWhenTheListClosesAndTheReplyIsApplied()
	{
		using var h = new GameHarness();
		PlayerModel.Param player = Stock();
		WeaponModel.Param chosen = null;
		UI_WeaponEditList list = OpenList(player, UI_WeaponEditList.MODE.ENHANCE, w => chosen = w);
		player.stockWeapons[3].wsType1 = 2;
		player.stockWeapons[3].wsId1 = 7;
		player.stockWeapons[3].wsName1 = "Guard";
		Tap(list, "103");
		Assert.Equal("W103", ItemsPlayer.Text(list, "Anchor WeaponName/Label Name"));
		ItemsPlayer.Press(list, "Anchor Param/Button WeaponSkillDetail");	// its skills, over the list
		Assert.Equal("Guard", ItemsPlayer.Text(ItemsPlayer.Find<UI_WeaponSkillDetail>(), "Items/Item 1/Auto/Label Name"));
		ItemsPlayer.Press(ItemsPlayer.Find<UI_WeaponSkillDetail>(), "Button Close");
		Assert.True(GameHarness.RunUntil(() => ItemsPlayer.Find<UI_WeaponSkillDetail>() == null));
		ItemsPlayer.Press(list, "Anchor WeaponName/Button Favorite");
		OutGameSetup.Answer("OnButtonOK");	// the first favourite explains itself
		Assert.True(Page(list).First(i => i.m_Weapon.uwId == "103").transform.Find("Favorite").gameObject.activeSelf);
		Assert.True(list.transform.Find("Anchor WeaponName/Button UnFavorite").gameObject.activeSelf);

		h.Reply("ajax/weapon/updatefavorite", new { result = new { weapons = new object[] { new { uwId = "11", wId = 20001, name = "Fist" }, new { uwId = "103", wId = 10003, name = "W103", favorite = true } } } });
		ItemsPlayer.Press(list, "Anchor Bottom/Button Decide");
		Assert.True(GameHarness.RunUntil(() => chosen != null));
		Assert.Equal("{\"favoriteUwIds\":[\"103\"],\"unFavoriteUwIds\":[\"11\",\"101\",\"102\",\"104\",\"105\"]}", h.Server.Received.Single(r => r.Key == "ajax/weapon/updatefavorite").Value);
		Assert.Equal(new[] { "11", "103" }, player.stockWeapons.Select(w => w.uwId));
		Assert.Same(player.stockWeapons[0], player.decks[0].units[0].Weapon);
		Assert.Equal("103", chosen.uwId);
		Assert.Empty(EngineLoop.exceptions);
	}

	// The sort list: a key and an order re-sort the list, a rarity filter hides those weapons, and
	// hiding every rarity is refused.
	[Theory]
	[InlineData("ATK", "Asc", "", "11,103,105,101,104,102")]
	[InlineData("ATK", "Desc", "", "102,104,101,105,103,11")]
	[InlineData("Rare", "Desc", "Rare1", "102,105,11,103")]
	[InlineData("Date", "Asc", "Rare1 Rare2 Rare3 Rare4 Rare5", "105,104,103,102,101,11")]
	public void TheListSortsByTheChosenKey(string key, string order, string filters, string expected)
	{
		using var h = new GameHarness();
		PlayerModel.Param player = Stock();
		player.stockWeapons[0].rar = 2;
		UI_WeaponEditList list = OpenList(player, UI_WeaponEditList.MODE.ENHANCE);
		ItemsPlayer.Press(list, "Anchor List/Button Rotation");
		UI_WeaponSortList sort = list.GetComponentInChildren<UI_WeaponSortList>();
		ItemsPlayer.Press(sort, "Button Sort " + key);
		ItemsPlayer.Press(sort, "Button Order " + order);
		foreach (string filter in filters.Split(' ', StringSplitOptions.RemoveEmptyEntries))
		{
			ItemsPlayer.Press(sort, "Button Filter " + filter);
		}
		ItemsPlayer.Press(sort, "Button OK");
		GameHarness.RunUntil(() => false, 5);
		Assert.Equal(expected, string.Join(",", Page(list).Where(i => i.gameObject.activeSelf).Select(i => i.m_Weapon.uwId)));
		Assert.Equal(filters.Split(' ').Length == 5, Singleton<UIManager>.I.CommonUI.IsOpenDialog());
		Assert.Empty(EngineLoop.exceptions);
	}

	// The inn from the title: the menu's Inn button, then a mode button of the inn; its list once filled.
	static UI_WeaponEditList Inn(string mode)
	{
		OutGameSetup.Press(Singleton<OutGameManager>.I.Menu.gameObject, "BottomMenu/ButtonInn");
		Assert.True(GameHarness.RunUntil(() => Singleton<OutGameManager>.I.Inn.gameObject.activeInHierarchy));
		ItemsPlayer.Press(Singleton<OutGameManager>.I.Inn, "Buttons/Button " + mode);
		return InnList();
	}

	static UI_WeaponEditList InnList()
	{
		UI_WeaponEditList list = null;
		Assert.True(GameHarness.RunUntil(() => (list = ItemsPlayer.Find<UI_WeaponEditList>()) != null && list.gameObject.activeInHierarchy && Page(list).Any(i => i.gameObject.activeSelf)));
		return list;
	}

	static T Screen<T>() where T : Component
	{
		T screen = null;
		Assert.True(GameHarness.RunUntil(() => (screen = ItemsPlayer.Find<T>()) != null));
		return screen;
	}

	// The inn's enhance: the weapon decided shows the server's preview and its price; more levels than
	// the gold pays for are refused; OK sends the enhance, the forge shows the weapon before and after,
	// and the list opens again with the player's weapons and gold as the reply says.
	[Fact]
	public void TheInnEnhancesAWeaponForItsPrice()
	{
		using var h = new GameHarness();
		PlayerModel.Param player = Stock();
		player.status.gold = 250;
		h.Reply("ajax/deck/getcompoweapondata", new { result = new { levels = new[] { new { level = 1, atk = 40, cMoney = 100 }, new { level = 2, atk = 45, cMoney = 200 }, new { level = 3, atk = 50, cMoney = 0 } } } });
		UI_WeaponEditList list = Inn("Enhance");
		Tap(list, "104");
		ItemsPlayer.Press(list, "Anchor Bottom/Button Decide");
		UI_WeaponEnhanceDetail detail = Screen<UI_WeaponEnhanceDetail>();
		Assert.Equal("{\"uwId\":\"104\"}", h.Server.Received.Single(r => r.Key == "ajax/deck/getcompoweapondata").Value);
		Assert.Equal("45", ItemsPlayer.Text(detail, "Info/Label Atk After"));
		Assert.Equal("100", ItemsPlayer.Text(detail, "Info/Label Cost Gold"));
		ItemsPlayer.Press(detail, "Counter/Button Count +");
		Assert.Equal("300", ItemsPlayer.Text(detail, "Info/Label Cost Gold"));
		ItemsPlayer.Press(detail, "Button OK Disable");
		OutGameSetup.Answer("OnButtonOK");	// not enough gold
		ItemsPlayer.Press(detail, "Counter/Button Count -");

		h.Reply("ajax/weapon/enhance", new { result = new { gold = 150, weapons = new object[] { new { uwId = "11", wId = 20001, name = "Fist" }, new { uwId = "104", wId = 10004, name = "W104", level = 2, levelMax = 10, atk = 45 } } } });
		ItemsPlayer.Press(detail, "Button OK");
		UI_WeaponEnhanceResult result = Screen<UI_WeaponEnhanceResult>();
		Assert.Equal("{\"uwId\":\"104\",\"num\":1}", h.Server.Received.Single(r => r.Key == "ajax/weapon/enhance").Value);
		Assert.Equal("1", ItemsPlayer.Text(result, "Before/Label Level"));
		Assert.Equal("45", ItemsPlayer.Text(result, "After/Label Atk"));
		Assert.Equal(150, player.status.gold);
		Assert.Equal(2, player.stockWeapons.Single(w => w.uwId == "104").level);
		ItemsPlayer.Press(result, "Button Back");
		list = InnList();
		Assert.Equal(2, Page(list).Count(i => i.gameObject.activeSelf));
		Assert.Equal("150", ItemsPlayer.Text(list, "Anchor Gold/Label Money"));
		Assert.Empty(EngineLoop.exceptions);
	}

	// Evolution needs the weapon at its level cap, an evolved form, the gold and the materials; a
	// favourite weapon is not counted as a material.
	[Theory]
	[InlineData(10, false, 500, true)]
	[InlineData(9, false, 500, false)]
	[InlineData(10, true, 500, false)]
	[InlineData(10, false, 499, false)]
	public void EvolutionNeedsTheCapTheGoldAndTheMaterials(int level, bool favouriteMaterial, int gold, bool canEvolve)
	{
		using var h = new GameHarness();
		PlayerModel.Param player = ItemsPlayer.Boot();
		player.status.gold = gold;
		WeaponModel.Param weapon = new WeaponModel.Param { uwId = "5", wId = 10001, level = level, levelMax = 10, evolve = 10002, evolveName = "W+", eMoney = 500,
			itemCost = new List<WeaponModel.EvolveItemParam> { new WeaponModel.EvolveItemParam { type = 6, iId = 10001, num = 2 } } };
		player.stockWeapons.Add(weapon);
		player.stockWeapons.Add(new WeaponModel.Param { uwId = "6", wId = 10001 });
		player.stockWeapons.Add(new WeaponModel.Param { uwId = "7", wId = 10001, favorite = favouriteMaterial });
		UI_WeaponDetail detail = (UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_WeaponDetail")) as GameObject).GetComponent<UI_WeaponDetail>();
		detail.m_Type = UI_WeaponDetail.Type.Evolve;
		detail.m_Weapon = weapon;
		detail.Open();
		Assert.Equal(canEvolve, detail.mEnoughCost);
		Assert.Equal(canEvolve, detail.transform.Find("Button OK").gameObject.activeSelf);
		Assert.Equal(favouriteMaterial ? "1" : "2", ItemsPlayer.Text(detail, "Costs/Cost 1/Label Own"));
		Assert.Equal("W+", ItemsPlayer.Text(detail, "Info/Label Evolution Name"));
	}

	// Selling: an equipped or favourite weapon cannot be chosen, a chosen one can be taken back, and a
	// rare one asks before the list closes. Trading: OK only with exactly the number asked for.
	[Fact]
	public void SellAndTradeChooseOnlyWeaponsThatMayGo()
	{
		using var h = new GameHarness();
		PlayerModel.Param player = Stock();
		player.stockWeapons[1].favorite = true;
		WeaponModel.Param closed = null;
		bool isClosed = false;
		UI_WeaponEditList list = OpenList(player, UI_WeaponEditList.MODE.SELL, w => { closed = w; isClosed = true; });
		GameObject ok = list.transform.Find("Anchor Bottom/Button Decide").gameObject;
		Tap(list, "11");
		OutGameSetup.Answer("OnButtonOK");
		Tap(list, "101");
		OutGameSetup.Answer("OnButtonOK");
		Assert.Empty(list.m_SelectWeapons);
		Assert.False(ok.GetComponent<Collider>().enabled);
		Tap(list, "102");
		OutGameSetup.Answer("OnButtonOK");	// a rare one is warned of
		Tap(list, "103");
		Tap(list, "103");
		Assert.Equal(new[] { "102" }, list.m_SelectWeapons.Select(w => w.uwId));
		Assert.True(ok.GetComponent<Collider>().enabled);
		ok.SendMessage("OnClick");
		OutGameSetup.Answer("OnButtonNo");	// W102 has rarity 4
		GameHarness.RunUntil(() => false, 30);
		Assert.False(isClosed);

		UnityEngine.Object.Destroy(list.gameObject);
		player.stockWeapons[3].tradeType = (int)WeaponModel.Param.TradeType.Excluded;
		list = OpenList(player, UI_WeaponEditList.MODE.TRADE_MATERIAL);
		ok = list.transform.Find("Anchor Bottom/Button Decide").gameObject;
		Tap(list, "103");
		OutGameSetup.Answer("OnButtonOK");
		Tap(list, "104");
		Assert.False(ok.GetComponent<Collider>().enabled);
		Tap(list, "105");
		Assert.True(ok.GetComponent<Collider>().enabled);
		Assert.Equal(new[] { "104", "105" }, list.m_SelectWeapons.Select(w => w.uwId));
	}

	// Equipping: the unit stands with the weapon tapped; a weapon kept for another card is refused,
	// and leaving with a changed weapon asks whether to keep it.
	[Fact]
	public void EquippingRefusesAnotherCardsWeaponAndAsksBeforeLeaving()
	{
		using var h = new GameHarness();
		PlayerModel.Param player = Stock();
		player.stockCards[0].modelId = 10100000;
		player.stockWeapons[2].exclusiveUseCardId = 10900000;
		WeaponModel.Param chosen = null;
		GameObject obj = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_WeaponEditListEq_v2")) as GameObject;
		UI_WeaponEditList list = obj.GetComponent<UI_WeaponEditList>();
		list.mMode = UI_WeaponEditList.MODE.EQUIPMENT;
		list.m_OnClose = w => chosen = w;
		list.Open(player.stockWeapons, Vector3.zero, player.decks[0].units, player.decks[0].units[0]);
		Assert.True(GameHarness.RunUntil(() => list.Player != null));
		Assert.Equal("Bea", ItemsPlayer.Text(list, "Anchor UnitName/Label Name"));
		Tap(list, "102");
		ItemsPlayer.Press(list, "Anchor Bottom/Button Decide");
		OutGameSetup.Answer("OnButtonOK");
		Tap(list, "103");
		Assert.Equal("+10", ItemsPlayer.Text(list, "Anchor Param/Label Atk"));
		Assert.True(GameHarness.RunUntil(() => list.Player.EquipWeapon.weaponId == 10003));
		ItemsPlayer.Press(list, "Anchor Bottom/Button Cancel");
		OutGameSetup.Answer("OnButtonYes");
		Assert.True(GameHarness.RunUntil(() => chosen != null));
		Assert.Equal("103", chosen.uwId);
		Assert.Empty(EngineLoop.exceptions);
	}
}
