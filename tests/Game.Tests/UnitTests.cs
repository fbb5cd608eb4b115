using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class UnitTests
{
	// Three units in the deck: 1 (Bea, leader) and 2 (Ann) in the party, 3 (Cid) out of it.
	static PlayerModel.Param ThreeUnits()
	{
		PlayerModel.Param player = ItemsPlayer.Boot();
		player.stockCards.Add(new CardModel.Param { ucId = "2", cardId = 10100000, modelId = 10100000, name = "Ann", level = 7 });
		player.stockCards.Add(new CardModel.Param { ucId = "3", cardId = 10300000, modelId = 10300000, name = "Cid", level = 1 });
		List<UnitModel.Param> units = player.decks[0].units;
		units[0].ueId = "101";
		units.Add(new UnitModel.Param { ueId = "102", order = 1, ucId = "2", uwId = "0" });
		units.Add(new UnitModel.Param { ueId = "103", order = -1, ucId = "3", uwId = "0" });
		player.RefreshDecks();
		return player;
	}

	// A touch on a unit: NGUI's press, then its click.
	static void TapUnit(UI_UnitEditList list, string name)
	{
		GameObject item = list.GetComponentsInChildren<UI_UnitListItem>().First(i => i.m_Unit.Name == name).gameObject;
		item.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		item.SendMessage("OnClick");
	}

	// The party editor: taking a unit out and putting one in sends the new party; the server's decks
	// become the player's. Closing without a change sends nothing.
	[Fact]
	public void APartyChangeIsSentAndTheDecksAreReplaced()
	{
		using var h = new GameHarness();
		PlayerModel.Param player = ThreeUnits();
		UI_Area area = ItemsPlayer.OpenArea(h);
		int closed = 0;
		area.OpenUnitEditList(() => closed++);
		UI_UnitEditList list = ItemsPlayer.Find<UI_UnitEditList>();
		Assert.Equal(3, list.GetComponentsInChildren<UI_UnitListItem>().Length);
		ItemsPlayer.Press(list, "Button OK");
		Assert.Equal(1, closed);
		Assert.DoesNotContain(h.Server.Received, r => r.Key == "ajax/deck/updatedeck");

		area.OpenUnitEditList(() => closed++);
		GameHarness.RunUntil(() => false, 2);
		list = ItemsPlayer.Find<UI_UnitEditList>();
		TapUnit(list, "Ann");
		TapUnit(list, "Cid");
		Assert.True(list.GetComponentsInChildren<UI_UnitListItem>().First(i => i.m_Unit.Name == "Cid").transform.Find("Mark Equip").gameObject.activeSelf);
		h.Reply("ajax/deck/updatedeck", new { result = new { cards = player.stockCards.Select(c => new { c.ucId, c.cId, c.name }), decks = new[] { new { units = new[] {
			new { ueId = "101", order = 0, ucId = "1", uwId = "11" }, new { ueId = "103", order = 1, ucId = "3", uwId = "0" } } } } } });
		ItemsPlayer.Press(list, "Button OK");
		Assert.True(GameHarness.RunUntil(() => closed == 2));
		Assert.Equal("{\"dn\":0,\"ueids\":[\"101\",\"103\"]}", h.Server.Received.Single(r => r.Key == "ajax/deck/updatedeck").Value);
		Assert.Equal(new[] { "Bea", "Cid" }, player.CurrentDeck.HandUnits.Select(u => u.Name));
		Assert.Empty(EngineLoop.exceptions);
	}

	// The unit menu opened from the menu shows the unit; its icon opens the detail again; Close shuts it.
	[Fact]
	public void TheUnitMenuShowsTheUnit()
	{
		using var h = new GameHarness();
		PlayerModel.Param player = ThreeUnits();
		UI_Menu menu = Singleton<OutGameManager>.I.Menu;
		menu.OpenUnitDetail(player.decks[0].units[0]);
		UI_UnitMenu unitMenu = ItemsPlayer.Find<UI_UnitMenu>();
		Assert.Equal("Bea", ItemsPlayer.Text(unitMenu, "Label Name"));
		Assert.Equal("Fist", ItemsPlayer.Text(unitMenu, "Label Weapon"));
		Assert.Equal("3", ItemsPlayer.Text(unitMenu, "Label Lv"));
		Assert.NotNull(unitMenu.GetComponentInChildren<UI_UnitListItem>());
		Assert.False(unitMenu.m_ButtonSoulBoard.isEnabled);
		ItemsPlayer.Press(unitMenu, "Button Close");
		Assert.False(menu.IsUnitDetailOpen);
		Assert.Empty(EngineLoop.exceptions);
	}

	// A unit's stats: the card's with the weapon's, raised by the town's rate for its weapon type, then
	// by its passive skills (a rate, then a flat amount); the list shows raised stats in their colour.
	[Fact]
	public void TownAndPassiveSkillsRaiseTheUnitsStats()
	{
		using var h = new GameHarness();
		PlayerModel.Param player = ItemsPlayer.Boot();
		player.addParameter.swordHpUp = 10;
		UnitModel.Param unit = new UnitModel.Param { order = 0,
			Card = new CardModel.Param { cardId = 10100000, hp = 1000, sp = 80, atk = 100, def = 40,
				ps1Id = 1, ps1Type = 1, ps1Num1 = 10, ps2Id = 200001, ps2Type = 0, ps2Num1 = 25 },
			Weapon = new WeaponModel.Param { wId = 10001, atk = 50, def = 5 } };
		GameObject obj = Object.Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
		UI_UnitListItem item = obj.GetComponent<UI_UnitListItem>();
		item.Open(unit, UI_UnitListItem.ParamShowType.ALL, false);
		Assert.Equal(1100, unit.HP);
		Assert.Equal("1210", ItemsPlayer.Text(item, "Label HP"));
		Assert.Equal("175", ItemsPlayer.Text(item, "Label Atk"));
		Assert.Equal("45", ItemsPlayer.Text(item, "Label Def"));
		Assert.NotEqual(Color.white, item.transform.Find("Label Atk").GetComponent<UILabel>().color);
		Assert.Equal(Color.white, item.transform.Find("Label Def").GetComponent<UILabel>().color);
		Assert.Equal((1210 + 80 + 175 + 45 + 0).ToString(), ItemsPlayer.Text(item, "Label Total"));
	}
}
