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

	static List<UI_WeaponEditListItem> Page(UI_WeaponEditList list)
	{
		return list.transform.Find("Anchor List/Weapon List/List 0").GetComponentsInChildren<UI_WeaponEditListItem>().ToList();
	}

	static void Tap(UI_WeaponEditList list, string uwId)
	{
		Page(list).First(i => i.m_Weapon.uwId == uwId).gameObject.SendMessage("OnClick");
	}

	// A weapon is marked favourite in the inn's list; leaving the list sends every mark and takes the
	// server's stock.
	[Fact]
	public void AFavouriteIsSentWhenTheListClosesAndTheReplyIsApplied()
	{
		using var h = new GameHarness();
		PlayerModel.Param player = Stock();
		UI_WeaponEditList list = Inn("Enhance");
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
		ItemsPlayer.Press(list, "Anchor Bottom/Button Cancel");
		Assert.True(GameHarness.RunUntil(() => !list.gameObject.activeSelf));
		Assert.Equal("{\"favoriteUwIds\":[\"103\"],\"unFavoriteUwIds\":[\"11\",\"101\",\"102\",\"104\",\"105\"]}", h.Server.Received.Single(r => r.Key == "ajax/weapon/updatefavorite").Value);
		Assert.Equal(new[] { "11", "103" }, player.stockWeapons.Select(w => w.uwId));
		Assert.Same(player.stockWeapons[0], player.decks[0].units[0].Weapon);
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
		UI_WeaponEditList list = Inn("Enhance");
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

	// The inn's evolution needs the weapon at its level cap, an evolved form, the gold and the
	// materials (a favourite weapon is not counted as one); OK sends it and the forge shows the result.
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
		UI_WeaponEditList list = Inn("Evolution");
		Tap(list, "5");
		ItemsPlayer.Press(list, "Anchor Bottom/Button Decide");
		UI_WeaponDetail detail = Screen<UI_WeaponDetail>();
		Assert.Equal(canEvolve, detail.mEnoughCost);
		Assert.Equal(canEvolve, detail.transform.Find("Button OK").gameObject.activeSelf);
		Assert.Equal(favouriteMaterial ? "1" : "2", ItemsPlayer.Text(detail, "Costs/Cost 1/Label Own"));
		Assert.Equal("W+", ItemsPlayer.Text(detail, "Info/Label Evolution Name"));

		// OK evolves (the server takes the gold and the materials); a refused one sends nothing.
		h.Reply("ajax/weapon/evolution", new { result = new { gold = gold - 500, weapons = new[] { new { uwId = "5", wId = 10002, name = "W+", level = 1, levelMax = 20, agi = 7 } } } });
		ItemsPlayer.Press(detail, canEvolve ? "Button OK" : "Button OK Disable");
		if (!canEvolve)
		{
			OutGameSetup.Answer("OnButtonOK");
			Assert.False(h.Sent("ajax/weapon/evolution"));
			return;
		}
		Assert.Equal("W+", ItemsPlayer.Text(Screen<UI_WeaponEvolutionResult>(), "View/Label Name"));
		Assert.Equal("7", ItemsPlayer.Text(Screen<UI_WeaponEvolutionResult>(), "View/Label Agi"));
		Assert.Equal("{\"uwId\":\"5\"}", h.Server.Received.Single(r => r.Key == "ajax/weapon/evolution").Value);
		Assert.Equal(0, player.status.gold);
		Assert.Equal(10002, player.stockWeapons.Single().wId);
		ItemsPlayer.Press(Screen<UI_WeaponEvolutionResult>(), "Button OK");
		Assert.Single(Page(InnList()), i => i.gameObject.activeSelf);
		Assert.Empty(EngineLoop.exceptions);
	}

	// The inn's sale: an equipped, favourite or traded weapon cannot be chosen, a chosen one can be
	// taken back, and a rare one asks before the list closes; the price is confirmed, the sale sent,
	// and the reply's weapons and gold are the player's.
	[Fact]
	public void TheInnSellsOnlyWeaponsThatMayGo()
	{
		using var h = new GameHarness();
		PlayerModel.Param player = Stock();
		player.stockWeapons[1].favorite = true;
		player.stockWeapons[5].tradeType = (int)WeaponModel.Param.TradeType.IsExchanged;
		UI_WeaponEditList list = Inn("Sell");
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
		Tap(list, "104");
		Tap(list, "105");
		OutGameSetup.Answer("OnButtonOK");	// one given in a trade cannot go
		Assert.Equal(new[] { "102", "104" }, list.m_SelectWeapons.Select(w => w.uwId));
		ok.SendMessage("OnClick");
		OutGameSetup.Answer("OnButtonNo");	// W102 has rarity 4
		GameHarness.RunUntil(() => false, 30);
		Assert.True(list.gameObject.activeSelf);

		h.Reply("ajax/weapon/sell", new { result = new { gold = 1010, weapons = new[] { new { uwId = "11", wId = 20001 }, new { uwId = "101", wId = 10001 } } } });
		ok.SendMessage("OnClick");
		OutGameSetup.Answer("OnButtonYes");
		Assert.True(GameHarness.RunUntil(() => !list.gameObject.activeSelf));
		OutGameSetup.Answer("OnButtonYes");	// the price
		Assert.True(GameHarness.RunUntil(() => player.status.gold == 1010));
		Assert.Equal("{\"uwIds\":[\"102\",\"104\"]}", h.Server.Received.Single(r => r.Key == "ajax/weapon/sell").Value);
		Assert.Equal(2, Page(InnList()).Count(i => i.gameObject.activeSelf));
		Assert.Empty(EngineLoop.exceptions);
	}

	// The inn's trade: the server's prizes are listed; for the one chosen, exactly the number asked of
	// the player's weapons (not an excluded one) is given; the trade screen's OK sends the trade and
	// the reply's weapons are the player's.
	[Fact]
	public void TheInnTradesWeaponsForAPrize()
	{
		using var h = new GameHarness();
		PlayerModel.Param player = Stock();
		player.status.isWeaponTradeOpen = true;
		player.stockWeapons[3].tradeType = (int)WeaponModel.Param.TradeType.Excluded;
		h.Reply("ajax/weapon/tradelist", new { result = new { num = 2, weapons = new[] { new { wId = 30001, name = "Spear" } } } });
		UI_WeaponEditList list = Inn("Trade");
		Tap(list, "0");
		ItemsPlayer.Press(list, "Anchor Bottom/Button Decide");
		Assert.True(GameHarness.RunUntil(() => list.mMode == UI_WeaponEditList.MODE.TRADE_MATERIAL));
		GameObject ok = list.transform.Find("Anchor Bottom/Button Decide").gameObject;
		Tap(list, "103");
		OutGameSetup.Answer("OnButtonOK");
		Tap(list, "104");
		Assert.False(ok.GetComponent<Collider>().enabled);
		Tap(list, "105");
		Assert.True(ok.GetComponent<Collider>().enabled);
		ok.SendMessage("OnClick");
		UI_WeaponTradeDetail detail = Screen<UI_WeaponTradeDetail>();
		Assert.Equal("Spear", ItemsPlayer.Text(detail, "Info/Label Name"));
		Assert.Equal("W105", ItemsPlayer.Text(detail, "Info/Material 2/Label Name"));

		h.Reply("ajax/weapon/trade", new { result = new { weapons = new[] { new { uwId = "11", wId = 20001 }, new { uwId = "106", wId = 30001 } } } });
		ItemsPlayer.Press(detail, "Button OK");
		Assert.True(GameHarness.RunUntil(() => player.stockWeapons.Count == 2));
		Assert.Equal("{\"wId\":30001,\"uwIds\":[\"104\",\"105\"]}", h.Server.Received.Single(r => r.Key == "ajax/weapon/trade").Value);
		Assert.Equal(1000, player.status.gold);
		Assert.Empty(EngineLoop.exceptions);
	}
}
