/*
 * Exercises the gacha screens of a booted game. ItemsPlayer boots to the title and fills in a
 * player with known crystals, gold, one stock card, one stock weapon and a one-unit deck. It also
 * offers the area replies and lookup helpers that other test classes reuse. Each GachaTests test
 * queues the gacha info and draw replies, opens the Gacha scene, presses draw and confirm, and
 * taps through the reveal page. It then checks the recorded request bodies, the player's crystals
 * and stocks, and the result screens.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The out-game player the item jobs start from: booted to the title with the tutorial done, 100
/// crystals, 1000 gold and one unit (card ucId 1 with weapon uwId 11) in one deck.
/// </summary>
static class ItemsPlayer
{
	public static PlayerModel.Param Boot()
	{
		// Deleting all saved data first keeps values saved by an earlier test out of this boot.
		SaveData.DeleteAll();
		Host.Boot();
		Assert.True(GameHarness.RunUntil(Host.IsTitleShown));
		GlobalDataManager data = Singleton<GlobalDataManager>.I;
		// The tests treat step GuildQuestEnd as the tutorial being finished.
		data.m_Tutorial.step = (int)Tutorial.Step.GuildQuestEnd;
		PlayerModel.Param player = data.m_Player;
		// Starting from 100 crystals, a draw that costs 5 should leave 95.
		player.status.crystal = 100;
		player.status.gold = 1000;
		player.stockCards = new List<CardModel.Param> { new CardModel.Param { ucId = "1", cardId = 10200000, modelId = 10200000, name = "Bea", level = 3, rarity = 2 } };
		player.stockWeapons = new List<WeaponModel.Param> { new WeaponModel.Param { uwId = "11", wId = 20001, name = "Fist" } };
		// The unit points at the stock card and weapon by ucId "1" and uwId "11". RefreshDecks is
		// therefore called last, once both stocks exist.
		player.decks = new List<DeckModel.Param> { new DeckModel.Param { units = new List<UnitModel.Param> { new UnitModel.Param { order = 0, ucId = "1", uwId = "11" } } } };
		player.RefreshDecks();
		return player;
	}

	/// <summary>The server's answers for the area screen (one area with one location and quest).</summary>
	public static void AreaReplies(GameHarness h)
	{
		h.Reply("ajax/world/list", new { result = new { worlds = new[] { new { worldId = 1 } } } });
		h.Reply("ajax/area/list", new { result = new { worldId = 1, areas = new[] { new { areaId = 2, areaStatus = 2 } } } });
		h.Reply("ajax/quest/list", new { result = new { locations = new[] { new { locationId = 1, name = "Forest" } }, quests = new[] { new { questId = 11, locationId = 1, questStatus = 1 } } } });
		h.Reply("ajax/crusade/info", new { result = new { eventId = 0 } });
		h.Reply("ajax/user/dailybonus", new { result = new { } });
		h.Reply("ajax/elite/rankingreward", new { result = new { } });
		// Reset here so the area opens with the same news state every time.
		Singleton<GlobalDataManager>.I.m_CommonSaveData.read.lastNewsId = 0;
	}

	public static UI_Area OpenArea(GameHarness h)
	{
		AreaReplies(h);
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Area);
		// The wait covers both the area screen and its location list, so callers get an area that
		// has finished filling in.
		Assert.True(GameHarness.RunUntil(() => Find<UI_Area>() != null && Find<UI_AreaLocation>() != null));
		return Find<UI_Area>();
	}

	public static void Press(Component screen, string path)
	{
		OutGameSetup.Press(screen.gameObject, path);
	}

	/// <summary>
	/// FindObjectsOfType returns only active objects. FirstOrDefault gives null when there is none,
	/// which the RunUntil conditions rely on to detect a screen closing.
	/// </summary>
	public static T Find<T>() where T : Component
	{
		return Object.FindObjectsOfType<T>().FirstOrDefault();
	}

	public static string Text(Component screen, string path)
	{
		// Throws if the path or its UILabel is missing, rather than returning an empty text.
		return screen.transform.Find(path).GetComponent<UILabel>().text;
	}
}

public class GachaTests
{
	/// <summary>
	/// This one object is reused as the card in userCards, units and order, so stock, deck and
	/// reveal all describe the same card with ucId "2".
	/// </summary>
	static readonly object Ann = new { ucId = "2", cardId = 10100000, modelId = 10100000, name = "Ann", rarity = 3, level = 1 };

	/// <summary>
	/// crystalNum is the price of one draw and num the number of draws. Both the character and
	/// weapon info replies are queued so either tab can open; the method waits for the character
	/// draw panel.
	/// </summary>
	static UI_Gacha OpenGacha(GameHarness h, int crystalNum, int num = 1)
	{
		h.Reply("ajax/gacha/info", new { result = new { gachaMasterList = new[] {
			new { id = 2, num, crystalNum, cardAds = new[] { new { cId = 10100000, name = "Ann", rar = 3 } } } } } });
		h.Reply("ajax/gacha/weaponinfo", new { result = new { gachaMasterList = new[] {
			new { id = 7, num, crystalNum, weaponAds = new[] { new { wId = 30001 } } } } } });
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Gacha);
		Assert.True(GameHarness.RunUntil(() => ItemsPlayer.Find<UI_GachaCharaCrystal>() != null));
		return ItemsPlayer.Find<UI_Gacha>();
	}

	static void ReplyAnnDrawn(GameHarness h)
	{
		// The reply's crystal 95 is the player's 100 minus the price of 5 that OpenGacha sets up.
		h.Reply("ajax/gacha/exe", new { result = new { crystal = 95, userCards = new[] { Ann },
			units = new[] { new { order = 1, ucId = "2", Card = Ann, Weapon = new { uwId = "0", wId = 10001 } } },
			order = new[] { new { cId = 10100000, card = Ann } } } });
	}

	// Taps through the reveal until the drawn card's result page shows.
	static UI_GachaCharaResult TapThroughReveal(UI_Gacha gacha)
	{
		GameObject acting = gacha.transform.Find("Page Acting").gameObject;
		// At most three taps. The loop stops as soon as the result page exists, and each pass
		// waits for the acting page before tapping.
		for (int i = 0; i < 3 && ItemsPlayer.Find<UI_GachaCharaResult>() == null; i++)
		{
			Assert.True(GameHarness.RunUntil(() => acting.activeSelf));
			acting.SendMessage("OnClick");
			// No Assert here: a timeout just lets the loop tap again. The method returns null if
			// the result never shows, so callers check it.
			GameHarness.RunUntil(() => ItemsPlayer.Find<UI_GachaCharaResult>() != null, 120);
		}
		return ItemsPlayer.Find<UI_GachaCharaResult>();
	}

	// A story banner plays its talk over the gacha; after the last page the gacha page is back.
	[Fact]
	public void AStoryBannerPlaysItsTalk()
	{
		using var h = new GameHarness();
		ItemsPlayer.Boot();
		h.Reply("ajax/gacha/info", new { result = new { gachaMasterList = new[] {
			new { id = 2, num = 1, crystalNum = 5, bannerImg = "story", linkType = 3, linkUrl = "00000001", cardAds = new[] { new { cId = 10100000, name = "Ann", rar = 3 } } } } } });
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Gacha);
		Assert.True(GameHarness.RunUntil(() => ItemsPlayer.Find<UI_GachaEventBanner>() != null));
		ItemsPlayer.Find<UI_GachaEventBanner>().gameObject.SendMessage("OnClick");
		UI_Talk talk = ItemsPlayer.Find<UI_Talk>();
		Assert.Equal("Hello.", ItemsPlayer.Text(talk, "Label Body"));
		talk.gameObject.SendMessage("OnClick");
		// Two taps go through the talk's pages; after that the talk closes and the banner is back.
		talk.gameObject.SendMessage("OnClick");
		Assert.True(GameHarness.RunUntil(() => ItemsPlayer.Find<UI_Talk>() == null && ItemsPlayer.Find<UI_GachaEventBanner>() != null));
		Assert.Empty(EngineLoop.exceptions);
	}

	// Draw, confirm, watch the reveal, tap through: the new card is shown and is the player's.
	[Fact]
	public void ACharacterDrawIsSentShownAndStored()
	{
		using var h = new GameHarness();
		PlayerModel.Param player = ItemsPlayer.Boot();
		UI_Gacha gacha = OpenGacha(h, 5);
		ReplyAnnDrawn(h);

		ItemsPlayer.Press(ItemsPlayer.Find<UI_GachaCharaCrystal>(), "Button Root/Button Exec");
		OutGameSetup.Answer("OnButtonYes");
		Assert.True(GameHarness.RunUntil(() => player.status.crystal == 95));
		// nowCrystal is the count held before the draw (100), not the count the reply sets.
		Assert.Equal("{\"id\":2,\"nowCrystal\":100}", h.Server.Received.Last(r => r.Key == "ajax/gacha/exe").Value);
		UI_GachaCharaResult result = TapThroughReveal(gacha);
		Assert.NotNull(result);
		Assert.Equal("Ann", ItemsPlayer.Text(result, "Label Name"));
		// The drawn card comes after the stock card already held, so the ucIds read "1" then "2".
		Assert.Equal(new[] { "1", "2" }, player.stockCards.Select(c => c.ucId));
		Assert.Contains(player.decks[0].units, u => u.Card != null && u.Card.name == "Ann");
		// Once the result shows, the frontal collider is released so the screen takes input again.
		Assert.False(Singleton<UIManager>.I.CommonUI.FrontalCollider);
		ItemsPlayer.Press(result, "Button Back");
		Assert.True(GameHarness.RunUntil(() => ItemsPlayer.Find<UI_GachaCharaResult>() == null && gacha.transform.Find("Page Top").gameObject.activeSelf));
		Assert.Empty(EngineLoop.exceptions);
	}

	// A draw started from an event banner, then drawn again from its result page: both reach the server.
	[Fact]
	public void ADrawFromABannerCanBeDrawnAgain()
	{
		using var h = new GameHarness();
		ItemsPlayer.Boot();
		h.Reply("ajax/gacha/info", new { result = new { gachaMasterList = new[] {
			new { id = 2, num = 1, crystalNum = 5, bannerImg = "story", linkType = 2, cardAds = new[] { new { cId = 10100000, name = "Ann", rar = 3 } } } } } });
		ReplyAnnDrawn(h);
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Gacha);
		Assert.True(GameHarness.RunUntil(() => ItemsPlayer.Find<UI_GachaEventBanner>() != null));
		ItemsPlayer.Find<UI_GachaEventBanner>().gameObject.SendMessage("OnClick");
		OutGameSetup.Answer("OnButtonYes");
		// The result page's gacha button draws again, and goes through a confirmation of its own.
		ItemsPlayer.Press(TapThroughReveal(ItemsPlayer.Find<UI_Gacha>()), "Button Gacha");
		OutGameSetup.Answer("OnButtonYes");
		Assert.True(GameHarness.RunUntil(() => h.Server.Received.Count(r => r.Key == "ajax/gacha/exe") == 2));
		Assert.Empty(EngineLoop.exceptions);
	}

	// A banner linking to a news page opens it on the game server's full address.
	[Fact]
	public void ANewsBannerOpensItsPage()
	{
		using var h = new GameHarness();
		ItemsPlayer.Boot();
		h.Reply("ajax/gacha/info", new { result = new { gachaMasterList = new[] {
			new { id = 2, num = 1, crystalNum = 5, bannerImg = "story", linkType = 1, linkUrl = "news/1", cardAds = new[] { new { cId = 10100000, name = "Ann", rar = 3 } } } } } });
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Gacha);
		Assert.True(GameHarness.RunUntil(() => ItemsPlayer.Find<UI_GachaEventBanner>() != null));
		ItemsPlayer.Find<UI_GachaEventBanner>().gameObject.SendMessage("OnClick");
		// StartsWith allows the address to carry more text after the host and link path.
		Assert.StartsWith(App.Network.NetworkManager.APP_HOST + "news/1", Singleton<NotificationManager>.I.GetComponent<WebViewObject>().Url);
		Assert.Empty(EngineLoop.exceptions);
	}

	// A weapon draw: the reveal ends on the weapon's result; with a full stock (presentCnt) the weapon
	// goes to the presents, not the stock, and the result says so.
	[Theory]
	[InlineData(0, 2)]
	[InlineData(1, 1)]
	public void AWeaponDrawIsShownAndGoesToStockOrPresents(int presentCnt, int stock)
	{
		using var h = new GameHarness();
		PlayerModel.Param player = ItemsPlayer.Boot();
		UI_Gacha gacha = OpenGacha(h, 5);
		ItemsPlayer.Press(gacha, "Page Top/Button Switch Weapon Gacha");
		Assert.True(GameHarness.RunUntil(() => ItemsPlayer.Find<UI_GachaWeaponCrystal>() != null));
		// presentCnt is fed into both presentNum and presentCnt of the reply.
		h.Reply("ajax/gacha/weaponexe", new { result = new { crystal = 95, presentNum = presentCnt, presentCnt,
			weapons = new[] { new { uwId = "77", wId = 30001, name = "Spear", rar = 4 } } } });

		ItemsPlayer.Press(ItemsPlayer.Find<UI_GachaWeaponCrystal>(), "Button Exec");
		OutGameSetup.Answer("OnButtonYes");
		Assert.True(GameHarness.RunUntil(() => player.status.crystal == 95));
		// The weapon draw sends the weapon gacha's id (7 from weaponinfo) as gId.
		Assert.Equal("{\"gId\":7,\"nowCrystal\":100}", h.Server.Received.Last(r => r.Key == "ajax/gacha/weaponexe").Value);
		GameObject acting = gacha.transform.Find("Page Acting").gameObject;
		Assert.True(GameHarness.RunUntil(() => acting.activeSelf));
		acting.SendMessage("OnClick");
		Assert.True(GameHarness.RunUntil(() => ItemsPlayer.Find<UI_GachaWeaponResult>() != null));

		UI_GachaWeaponResult result = ItemsPlayer.Find<UI_GachaWeaponResult>();
		Assert.True(GameHarness.RunUntil(() => ItemsPlayer.Text(result, "Weapon Panel/Weapon 1/Label Name") == "Spear"));
		// Case 0: the weapon joins the stock, giving 1 + 1 = 2. Case 1: it goes to the presents
		// and the stock stays at 1.
		Assert.Equal(stock, player.stockWeapons.Count);
		Assert.Equal(presentCnt, player.status.presentNum);
		// A dialog appears only when presents were added. Otherwise RunUntil times out after 60
		// frames and returns false, which matches presentCnt > 0 being false.
		Assert.Equal(presentCnt > 0, GameHarness.RunUntil(() => Singleton<UIManager>.I.CommonUI.IsOpenDialog(), 60));
		Assert.Empty(EngineLoop.exceptions);
	}

	// The crystal checks: a draw dearer than the crystals held never reaches the server (the shop is
	// offered instead), and a server that still finds them short leaves everything as it was.
	[Fact]
	public void ADrawWithTooFewCrystalsIsNotMade()
	{
		using var h = new GameHarness();
		PlayerModel.Param player = ItemsPlayer.Boot();
		// The price of 150 is more than the 100 crystals held, so the draw must not be sent.
		OpenGacha(h, 150);
		// The shop that opens instead asks for its item list.
		h.Reply("ajax/gold/purchaseitemlist", new { result = new { } });
		ItemsPlayer.Press(ItemsPlayer.Find<UI_GachaCharaCrystal>(), "Button Root/Button Exec");
		OutGameSetup.Answer("OnButtonYes");
		Assert.True(GameHarness.RunUntil(() => ItemsPlayer.Find<UI_Purchase>() != null));
		GameHarness.RunUntil(() => false, 10);
		ItemsPlayer.Press(ItemsPlayer.Find<UI_Purchase>(), "Button Close");
		Assert.True(GameHarness.RunUntil(() => ItemsPlayer.Find<UI_Purchase>() == null));
		Assert.False(h.Sent("ajax/gacha/exe"));

		player.status.crystal = 200;
		// The reply carries crystal 0 alongside the error; the 200 below shows that a result
		// inside an error reply is not applied.
		h.Reply("ajax/gacha/exe", new { error = (int)App.Network.Error.ERR_CRYSTAL_NOT_ENOUGH, result = new { crystal = 0 } });
		ItemsPlayer.Press(ItemsPlayer.Find<UI_GachaCharaCrystal>(), "Button Root/Button Exec");
		OutGameSetup.Answer("OnButtonYes");
		Assert.True(GameHarness.RunUntil(() => h.Sent("ajax/gacha/exe")));
		// OnButtonNo answers the dialog shown for the error.
		OutGameSetup.Answer("OnButtonNo");
		GameHarness.RunUntil(() => false, 30);
		Assert.Equal(200, player.status.crystal);
		Assert.Single(player.stockCards);
		Assert.Null(ItemsPlayer.Find<UI_GachaCharaResult>());
	}

	// Eleven at once: the reveal runs through every draw (a card already held comes as a rune) and the
	// results list all eleven; the same for weapons.
	[Fact]
	public void ElevenDrawsAreAllShown()
	{
		using var h = new GameHarness();
		PlayerModel.Param player = ItemsPlayer.Boot();
		// num 11 makes the panel draw eleven at once.
		UI_Gacha gacha = OpenGacha(h, 5, 11);
		// Ten new cards with ucIds "20" to "29" and rarity cycling through 1 to 4.
		var cards = Enumerable.Range(0, 10).Select(i => new { ucId = (20 + i).ToString(), cardId = 10100000 + i, modelId = 10100000, name = "N" + i, rarity = 1 + i % 4 }).ToArray();
		// The order lists eleven reveals. The ten new cards come first, then the already-held card
		// 10200000, which arrives as item 5 of presentItems.
		h.Reply("ajax/gacha/exe", new { result = new { crystal = 95, userCards = cards,
			units = cards.Select(c => new { order = -1, c.ucId, Card = c, Weapon = new { uwId = "0", wId = 10001 } }),
			order = cards.Select(c => (object)new { cId = c.cardId, card = c }).Append(new { cId = 10200000, iId = 5, card = new { cardId = 10200000, modelId = 10100000, name = "Bea" } }),
			presentItems = new[] { new { iId = 5, rar = 2 } } } });
		ItemsPlayer.Press(ItemsPlayer.Find<UI_GachaCharaCrystal>(), "Button Root/Button Exec");
		OutGameSetup.Answer("OnButtonYes");
		// Up to 3000 frames, because the reveal plays through all eleven draws.
		Assert.True(GameHarness.RunUntil(() => ItemsPlayer.Find<UI_GachaCharaResultMulti>() != null, 3000));
		Assert.Equal(11, ItemsPlayer.Find<UI_GachaCharaResultMulti>().GetComponentsInChildren<UI_UnitListItem>().Length);
		// The 1 held card plus the 10 new ones makes 11; the repeat card adds none.
		Assert.Equal(11, player.stockCards.Count);

		ItemsPlayer.Press(ItemsPlayer.Find<UI_GachaCharaResultMulti>(), "Button Back");
		Assert.True(GameHarness.RunUntil(() => ItemsPlayer.Find<UI_GachaCharaResultMulti>() == null));
		ItemsPlayer.Press(gacha, "Page Top/Button Switch Weapon Gacha");
		Assert.True(GameHarness.RunUntil(() => ItemsPlayer.Find<UI_GachaWeaponCrystal>() != null));
		// Eleven weapons with uwIds "300" to "310".
		h.Reply("ajax/gacha/weaponexe", new { result = new { crystal = 90, weapons = Enumerable.Range(0, 11).Select(i => new { uwId = (300 + i).ToString(), wId = 30001 + i, rar = 1 + i % 5 }) } });
		ItemsPlayer.Press(ItemsPlayer.Find<UI_GachaWeaponCrystal>(), "Button Exec");
		OutGameSetup.Answer("OnButtonYes");
		Assert.True(GameHarness.RunUntil(() => ItemsPlayer.Find<UI_GachaWeaponResultMulti>() != null, 3000));
		UI_WeaponEditListItem[] icons = ItemsPlayer.Find<UI_GachaWeaponResultMulti>().GetComponentsInChildren<UI_WeaponEditListItem>();
		Assert.Equal(Enumerable.Range(300, 11).Select(i => i.ToString()), icons.Select(i => i.m_Weapon.uwId));
		// The 1 held weapon plus 11 drawn weapons makes 12.
		Assert.Equal(12, player.stockWeapons.Count);
		// Tapping one icon in the multi result opens that weapon's single result.
		icons[4].gameObject.SendMessage("OnClick");
		Assert.NotNull(ItemsPlayer.Find<UI_GachaWeaponResult>());
		Assert.Empty(EngineLoop.exceptions);
	}

	// A weapon gacha found on the area map is drawn as soon as the gacha screen opens (no list, no
	// confirmation); leaving its result goes back to the area and forgets the map gacha.
	[Fact]
	public void AMapWeaponGachaIsDrawnAtOnceAndLeadsBackToTheArea()
	{
		using var h = new GameHarness();
		PlayerModel.Param player = ItemsPlayer.Boot();
		GlobalDataManager.Environment env = Singleton<GlobalDataManager>.I.m_Environment;
		env.autoPullMapWeaponGacha = true;
		// The map gacha id 9 is what the request sends as locationGachaId.
		env.autoPullMapGachaNum = 9;
		// The reply's crystal equals the 100 held, so crystals stay as they were.
		h.Reply("ajax/gacha/mapweaponexe", new { result = new { crystal = 100, weapons = new[] { new { uwId = "77", wId = 30001, name = "Spear", rar = 2 } } } });
		h.Reply("ajax/gacha/weaponinfo", new { result = new { } });
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Gacha);
		// The weapon reaches the stock without any press: the draw runs as the scene opens.
		Assert.True(GameHarness.RunUntil(() => player.stockWeapons.Count == 2));
		Assert.Equal("{\"locationGachaId\":9,\"isHard\":false,\"nowCrystal\":100}", h.Server.Received.Single(r => r.Key == "ajax/gacha/mapweaponexe").Value);
		UI_Gacha gacha = ItemsPlayer.Find<UI_Gacha>();
		Assert.True(GameHarness.RunUntil(() => gacha.transform.Find("Page Acting").gameObject.activeSelf));
		gacha.transform.Find("Page Acting").gameObject.SendMessage("OnClick");
		Assert.True(GameHarness.RunUntil(() => ItemsPlayer.Find<UI_GachaWeaponResult>() != null));
		UI_GachaWeaponResult result = ItemsPlayer.Find<UI_GachaWeaponResult>();
		// A map draw's result hides the draw-again button.
		Assert.False(result.transform.Find("Button Gacha").gameObject.activeSelf);

		// Leaving the result returns to the area, which needs its replies queued first.
		ItemsPlayer.AreaReplies(h);
		ItemsPlayer.Press(result, "Button Back");
		Assert.True(GameHarness.RunUntil(() => Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Area && ItemsPlayer.Find<UI_Area>() != null));
		Assert.False(env.autoPullMapWeaponGacha);
		// Leaving resets the map gacha: the flag becomes false and the id becomes -1.
		Assert.Equal(-1, env.autoPullMapGachaNum);
		Assert.Empty(EngineLoop.exceptions);
	}
}
