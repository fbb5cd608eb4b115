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
	static void TapUnit(Component list, string name)
	{
		GameObject item = list.GetComponentsInChildren<UI_UnitListItem>().First(i => i.m_Unit.Name == name).gameObject;
		item.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		item.SendMessage("OnClick");
	}

	// The area's deck page from the title, with taps: map -> location -> quest -> helper -> decks.
	static void DeckPage(GameHarness h)
	{
		ItemsPlayer.AreaReplies(h);
		h.Reply("ajax/quest/list", new { result = new { locations = new[] { new { locationId = 1, name = "Forest" } }, quests = new[] { new { questId = 11, locationId = 1, questStatus = 1 } },
			friends = new[] { new { userInfo = new { id = 77 }, card = new { cardId = 10200000, modelId = 10200000 }, weapon = new { wId = 20001 } } } } });
		OutGameSetup.HelperList();
		ItemsPlayer.Press(ItemsPlayer.Find<UI_FriendListItem>(), "Button");
		Assert.True(GameHarness.RunUntil(() => OutGameSetup.AreaIdle() && ItemsPlayer.Find<UI_DeckListItem>() != null));
	}

	// A tap on a unit of the deck page opens its unit menu.
	static UI_UnitMenu UnitMenu(string name)
	{
		GameHarness.RunUntil(() => false, 2);
		TapUnit(ItemsPlayer.Find<UI_DeckListItem>(), name);
		return ItemsPlayer.Find<UI_UnitMenu>();
	}

	// Leave in a party unit's menu opens the party editor: taking a unit out and putting one in sends
	// the new party, and the server's decks show on the page. Closing without a change sends nothing.
	[Fact]
	public void APartyChangeIsSentAndTheDecksAreReplaced()
	{
		using var h = new GameHarness();
		PlayerModel.Param player = ThreeUnits();
		DeckPage(h);
		UI_UnitMenu menu = UnitMenu("Ann");
		Assert.False(menu.m_ButtonJoin.isEnabled);
		ItemsPlayer.Press(menu, "Button Leave");
		UI_UnitEditList list = ItemsPlayer.Find<UI_UnitEditList>();
		Assert.Equal(3, list.GetComponentsInChildren<UI_UnitListItem>().Length);
		ItemsPlayer.Press(list, "Button OK");
		Assert.DoesNotContain(h.Server.Received, r => r.Key == "ajax/deck/updatedeck");

		ItemsPlayer.Press(UnitMenu("Ann"), "Button Leave");
		GameHarness.RunUntil(() => false, 2);
		list = ItemsPlayer.Find<UI_UnitEditList>();
		TapUnit(list, "Ann");
		TapUnit(list, "Cid");
		Assert.True(list.GetComponentsInChildren<UI_UnitListItem>().First(i => i.m_Unit.Name == "Cid").transform.Find("Mark Equip").gameObject.activeSelf);
		h.Reply("ajax/deck/updatedeck", new { result = new { cards = player.stockCards.Select(c => new { c.ucId, c.cId, c.name }), decks = new[] { new { units = new[] {
			new { ueId = "101", order = 0, ucId = "1", uwId = "11" }, new { ueId = "103", order = 1, ucId = "3", uwId = "0" } } } } } });
		ItemsPlayer.Press(list, "Button OK");
		Assert.True(GameHarness.RunUntil(() => ItemsPlayer.Find<UI_UnitEditList>() == null));
		Assert.Equal("{\"dn\":0,\"ueids\":[\"101\",\"103\"]}", h.Server.Received.Single(r => r.Key == "ajax/deck/updatedeck").Value);
		Assert.Equal(new[] { "Bea", "Cid" }, player.CurrentDeck.HandUnits.Select(u => u.Name));
		Assert.Equal(new[] { "Bea", "Cid" }, ItemsPlayer.Find<UI_DeckListItem>().GetComponentsInChildren<UI_UnitListItem>().Select(i => i.m_Unit.Name).Take(2));
		Assert.Empty(EngineLoop.exceptions);
	}

	// Weapon change in a deck unit's menu opens the equipment list for the unit: a weapon kept for
	// another card is refused, leaving with a changed weapon asks whether to keep it; the change is
	// sent and the server's decks show on the page. The skill tree stays off.
	[Fact]
	public void TheUnitMenuChangesTheUnitsWeapon()
	{
		using var h = new GameHarness();
		PlayerModel.Param player = ThreeUnits();
		player.stockWeapons.Add(new WeaponModel.Param { uwId = "21", wId = 20002, name = "Claw", exclusiveUseCardId = 10900000 });
		player.stockWeapons.Add(new WeaponModel.Param { uwId = "22", wId = 20003, name = "Knuckle", atk = 10 });
		DeckPage(h);
		UI_UnitMenu menu = UnitMenu("Bea");
		Assert.Equal("Fist", ItemsPlayer.Text(menu, "Label Weapon"));
		Assert.Equal("3", ItemsPlayer.Text(menu, "Label Lv"));
		Assert.False(menu.m_ButtonSoulBoard.isEnabled);
		ItemsPlayer.Press(menu, "Button Weapon Change");
		UI_WeaponEditList list = ItemsPlayer.Find<UI_WeaponEditList>();
		Assert.True(GameHarness.RunUntil(() => list.Player != null));
		Transform page = list.transform.Find("Anchor List/Weapon List/List 0");
		page.GetComponentsInChildren<UI_WeaponEditListItem>().First(i => i.m_Weapon.uwId == "21").gameObject.SendMessage("OnClick");
		ItemsPlayer.Press(list, "Anchor Bottom/Button Decide");
		OutGameSetup.Answer("OnButtonOK");
		page.GetComponentsInChildren<UI_WeaponEditListItem>().First(i => i.m_Weapon.uwId == "22").gameObject.SendMessage("OnClick");
		Assert.Equal("+10", ItemsPlayer.Text(list, "Anchor Param/Label Atk"));

		h.Reply("ajax/weapon/equip", new { result = new { decks = new[] { new { units = new[] {
			new { ueId = "101", order = 0, ucId = "1", uwId = "22" }, new { ueId = "102", order = 1, ucId = "2", uwId = "0" } } } } } });
		ItemsPlayer.Press(list, "Anchor Bottom/Button Cancel");
		OutGameSetup.Answer("OnButtonYes");
		Assert.True(GameHarness.RunUntil(() => player.decks[0].units[0].Weapon.name == "Knuckle"));
		Assert.Equal("{\"ueId\":\"101\",\"uwId\":\"22\"}", h.Server.Received.Single(r => r.Key == "ajax/weapon/equip").Value);
		Assert.Equal("Knuckle", ItemsPlayer.Text(UnitMenu("Bea"), "Label Weapon"));
		Assert.Empty(EngineLoop.exceptions);
	}

	// Each deck page's unit menu acts on its own deck: a weapon changed on the first page shows on
	// the second for the same unit, whose menu there is on; its party edit sends the second deck,
	// and the set-out from that page sends it too.
	[Fact]
	public void EachDeckPagesUnitMenuActsOnItsDeck()
	{
		using var h = new GameHarness();
		PlayerModel.Param player = ThreeUnits();
		player.stockWeapons.Add(new WeaponModel.Param { uwId = "22", wId = 20003, name = "Knuckle" });
		player.decks.Add(new DeckModel.Param { units = new List<UnitModel.Param> {
			new UnitModel.Param { ueId = "201", order = 0, ucId = "1", uwId = "11" }, new UnitModel.Param { ueId = "203", order = 1, ucId = "3", uwId = "0" } } });
		player.RefreshDecks();
		DeckPage(h);
		ItemsPlayer.Press(UnitMenu("Bea"), "Button Weapon Change");
		UI_WeaponEditList list = ItemsPlayer.Find<UI_WeaponEditList>();
		Assert.True(GameHarness.RunUntil(() => list.Player != null));
		list.transform.Find("Anchor List/Weapon List/List 0").GetComponentsInChildren<UI_WeaponEditListItem>().First(i => i.m_Weapon.uwId == "22").gameObject.SendMessage("OnClick");
		h.Reply("ajax/weapon/equip", new { result = new { decks = new[] { new { units = new[] { new { ueId = "101", order = 0, ucId = "1", uwId = "22" } } },
			new { units = new[] { new { ueId = "201", order = 0, ucId = "1", uwId = "22" }, new { ueId = "203", order = 1, ucId = "3", uwId = "0" } } } } } });
		ItemsPlayer.Press(list, "Anchor Bottom/Button Cancel");
		OutGameSetup.Answer("OnButtonYes");
		Assert.True(GameHarness.RunUntil(() => player.decks[1].units[0].Weapon.name == "Knuckle"));

		Transform decks = ItemsPlayer.Find<UI_Area>().transform.Find("Deck/DeckParts/DeckList");
		decks.GetComponent<UIScrollView>().MoveRelative(new Vector3(-720f, 0f, 0f));
		decks.GetComponent<UICenterOnChild>().Recenter();
		GameHarness.RunUntil(() => false, 2);
		TapUnit(decks.Find("UI_DeckListItem1"), "Bea");
		UI_UnitMenu menu = ItemsPlayer.Find<UI_UnitMenu>();
		Assert.Equal("Knuckle", ItemsPlayer.Text(menu, "Label Weapon"));
		Assert.True(menu.m_ButtonLeave.isEnabled);
		ItemsPlayer.Press(menu, "Button Leave");
		GameHarness.RunUntil(() => false, 2);
		UI_UnitEditList edit = ItemsPlayer.Find<UI_UnitEditList>();
		Assert.Equal(new[] { "Bea", "Cid" }, edit.GetComponentsInChildren<UI_UnitListItem>().Select(i => i.m_Unit.Name));
		TapUnit(edit, "Cid");
		h.Reply("ajax/deck/updatedeck", new { result = new { cards = player.stockCards.Select(c => new { c.ucId, c.cId, c.name }), decks = new[] {
			new { units = new[] { new { ueId = "101", order = 0, ucId = "1", uwId = "22" } } }, new { units = new[] { new { ueId = "201", order = 0, ucId = "1", uwId = "22" } } } } } });
		ItemsPlayer.Press(edit, "Button OK");
		Assert.True(GameHarness.RunUntil(() => ItemsPlayer.Find<UI_UnitEditList>() == null));
		Assert.Equal("{\"dn\":1,\"ueids\":[\"201\"]}", h.Server.Received.Single(r => r.Key == "ajax/deck/updatedeck").Value);
		Assert.Empty(EngineLoop.exceptions);
		h.Reply("ajax/assetbundle/version", new { tutorial = 21, st = 1500000000 });
		ItemsPlayer.Press(ItemsPlayer.Find<UI_Area>(), "Deck/Button (btn_challenge) Deck");
		Assert.True(GameHarness.RunUntil(() => h.Server.Received.Any(r => r.Key == "ajax/quest/generate" && r.Value.Contains("\"did\":1,"))));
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
