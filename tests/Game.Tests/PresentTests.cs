/*
 * Tests the login stamp calendar, the present list and serial code entry through the game's own
 * screens and requests. Each test registers canned server replies with h.Reply before the tap or
 * request that fetches them, then runs frames until the expected state appears. Calendar builds
 * the nine-day reply shared by the calendar tests, and MenuLoginStamp opens that calendar through
 * the out-game menu. Unity's overloaded == makes a destroyed screen compare equal to null, so
 * waiting on stamp == null waits for the screen to be destroyed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Network;
using UnityEngine;
using Xunit;

public class PresentTests
{
	// Nine days: gold, crystal, a card (rarity 4), a weapon, an item, then gold again.
	static LoginStampModel.Param Calendar(int stamped)
	{
		LoginStampModel.Param param = new LoginStampModel.Param { totalStampCount = stamped };
		// Entry i is the bonus type of day i + 1, and each day's num is 100 times its day, so day
		// 3 (types[2] = 1, a card) holds 300; with stamped = 3, the tests treat days[2] as today.
		int[] types = { 2, 5, 1, 6, 8, 2, 2, 2, 2 };
		for (int i = 0; i < types.Length; i++)
		{
			param.loginStampList.Add(new LoginStampModel.LoginStampInfo { number = i + 1, bonusType = types[i], num = 100 * (i + 1), cId = 10100000, cRarity = 4, wId = 1001, iId = 5 });
		}
		return param;
	}

	// The calendar from the menu's Menu button, then Login Stamp (hidden until it is fetched).
	static UI_LoginStamp MenuLoginStamp(GameHarness h)
	{
		OutGameSetup.PressMenu(h, "Button LoginStamp");
		// Passing true also finds an inactive calendar, and Single asserts there is exactly one.
		return Singleton<UIManager>.I.SystemGUIParent.GetComponentsInChildren<UI_LoginStamp>(true).Single();
	}

	static List<Transform> Days(UI_LoginStamp stamp)
	{
		// The children of StampList in order, one transform per day, so index 0 is day 1.
		return stamp.transform.Find("StampList").Cast<Transform>().ToList();
	}

	[Fact]
	public void TheLoginStampMarksTodayOnTheCalendar()
	{
		using var h = new GameHarness();
		ItemsPlayer.Boot();
		// the first visit of the day to the area map: the day's bonus brings the calendar
		ItemsPlayer.AreaReplies(h);
		// Registered before the Area tap so that the daily bonus request sent on the way to the
		// map gets this calendar.
		h.Reply("ajax/user/dailybonus", new { result = new { loginStamp = Calendar(3) } });
		OutGameSetup.Press(Singleton<OutGameManager>.I.Menu.gameObject, "BottomMenu/ButtonArea");
		// Waiting for nine children, not just the screen, makes sure the days are built from
		// Calendar(3) before they are read.
		Assert.True(GameHarness.RunUntil(() => ItemsPlayer.Find<UI_LoginStamp>() != null && Days(ItemsPlayer.Find<UI_LoginStamp>()).Count == 9));
		UI_LoginStamp stamp = ItemsPlayer.Find<UI_LoginStamp>();
		List<Transform> days = Days(stamp);

		// two rows of seven; the last of a row is the big one
		Assert.Equal(Vector3.one * 1.3f, days[6].localScale);
		// Index 7 (day 8) starts the second row, 90 units below day 1.
		Assert.Equal(days[0].localPosition.y - 90f, days[7].localPosition.y);
		// days before today are stamped, today's stamp lands (sound and particles), later days are open
		Assert.True(days[1].Find("Stamp").gameObject.activeSelf);
		Assert.True(GameHarness.RunUntil(() => days[2].Find("Particle").gameObject.activeSelf));
		Assert.False(days[3].Find("Stamp").gameObject.activeSelf);
		// the rewards: gold by its sprite, the card's picture with its rarity, the count in digits
		Assert.Equal("icn_money", days[0].Find("Sprite Icon").GetComponent<UISprite>().spriteName);
		Assert.True(days[2].Find("Texture Icon").gameObject.activeSelf);
		// The card has cRarity 4 in Calendar, and the day shows "Rarity 3" rather than "Rarity 4".
		Assert.True(days[2].Find("Rarity 3").gameObject.activeSelf && !days[2].Find("Rarity 4").gameObject.activeSelf);
		// The Count 2 sprite of day 3 is read, and day 3's count is 300.
		Assert.Equal("login_nanber_3", days[2].Find("Count 2").GetComponent<UISprite>().spriteName);

		OutGameSetup.Press(stamp.gameObject, "Button Close");
		Assert.True(GameHarness.RunUntil(() => stamp == null));
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void FromTheMenuTheCalendarIsFetchedAndCannotCloseWhileLoading()
	{
		using var h = new GameHarness();
		OutGameSetup.Managers();
		h.Reply("ajax/loginstamp/info", new { result = Calendar(3) });
		UI_LoginStamp stamp = MenuLoginStamp(h);
		OutGameSetup.Press(stamp.gameObject, "Button Close");
		// The condition never holds, so this simply runs two frames and its result is ignored.
		GameHarness.RunUntil(() => false, 2);
		// Close pressed while the fetch is still running must not destroy the screen.
		Assert.True(stamp != null);
		Assert.True(GameHarness.RunUntil(() => Days(stamp).Count == 9));
		Assert.True(stamp.gameObject.activeSelf);
		// today was stamped at login already
		Assert.True(Days(stamp)[2].Find("Stamp").gameObject.activeSelf);
		// Opened from the menu, the day is shown already stamped, without the landing particle
		// seen on the daily bonus path.
		Assert.False(Days(stamp)[2].Find("Particle").gameObject.activeSelf);
		OutGameSetup.Press(stamp.gameObject, "Button Close");
		Assert.True(GameHarness.RunUntil(() => stamp == null));
	}

	[Fact]
	public void ACalendarTheServerRefusesCanBeLeft()
	{
		using var h = new GameHarness();
		OutGameSetup.Managers();
		// An error reply makes the game open a dialog instead of showing the days.
		h.Reply("ajax/loginstamp/info", new { error = 1 });
		UI_LoginStamp stamp = MenuLoginStamp(h);
		OutGameSetup.Answer("OnButtonYes");		// retried: asked again
		Assert.True(OutGameSetup.DialogOpen());
		// The Yes answer sends the same request again, so the server has seen it twice.
		Assert.Equal(2, h.Server.Received.Count(r => r.Key == "ajax/loginstamp/info"));
		OutGameSetup.Answer("OnButtonNo");
		Assert.True(GameHarness.RunUntil(() => stamp == null));
	}

	[Fact]
	public void PresentsAreListedWithWhatTheyHold()
	{
		using var h = new GameHarness();
		OutGameSetup.Managers();
		// val is split by commas, and its fields depend on type, as the next assertions read them.
		h.Reply("ajax/present/list", new { result = new { userPresentNum = 3, pageNumMax = 1, userPresents = new[] {
			new { id = "11", type = 8, val = "5,3" },			// 3 of item 5
			new { id = "12", type = 6, val = "1001,20,4" },		// weapon 1001, level 20, rarity 4
			new { id = "13", type = 7, val = "1,house_01" } } } });
		PresentListModel list = OutGameSetup.Send<PresentListSendParam, PresentListModel>(PresentListModel.URL, new PresentListSendParam { page = 1 });
		Assert.Contains("\"page\":1", h.Server.Received.Last().Value);
		PresentModel.Param item = list.result.presents[0], weapon = list.result.presents[1], building = list.result.presents[2];
		// The string id "11" comes back as the unsigned number 11.
		Assert.Equal(11UL, item.Id);
		Assert.Equal((5, 3), (item.iId, item.Num));
		// A weapon counts as one even though its val has three fields, and its iId is -1 because
		// it is not an item.
		Assert.Equal((1001, 20, 4, 1), (weapon.wId, weapon.Level, weapon.Rarity, weapon.Num));
		Assert.Equal(-1, weapon.iId);
		Assert.Equal("house_01", building.buildingModelId);
	}

	[Theory]
	[InlineData(2, "500", 500)]		// gold: the whole value
	[InlineData(8, "5", 1)]			// an item without its count
	[InlineData(1, "10100000,4", 1)]	// a card is one
	public void APresentCountsAsItsTypeSays(int type, string val, int num)
	{
		Assert.Equal(num, new PresentModel.Param { type = type, val = val }.Num);
	}

	[Fact]
	public void ASerialCodeIsEnteredForAListedSerial()
	{
		using var h = new GameHarness();
		OutGameSetup.Managers();
		h.Reply("ajax/serial/list", new { result = new { serials = new[] { new { id = 4, name = "Campaign", endDate = new { date = "2030-01-01 00:00:00", timezone_type = 3, timezone = "Asia/Tokyo" } } } } });
		SerialListModel serials = null;
		Singleton<NetworkManager>.I.Request<SerialListModel>(SerialListModel.URL, r => serials = r);
		Assert.True(GameHarness.RunUntil(() => serials != null));
		SerialListModel.Serial serial = Assert.Single(serials.result.serials);
		Assert.Equal("2030-01-01 00:00:00", serial.endDate.date);

		h.Reply("ajax/serial/input", new { result = new { message = "Received" } });
		// The id taken from the serial list is sent back along with the typed code.
		SerialInputModel input = OutGameSetup.Send<SerialInputModel.Request, SerialInputModel>(SerialInputModel.Request.URL, new SerialInputModel.Request { id = serial.id, code = "ABCD-1234" });
		Assert.Equal("Received", input.result.message);
		Assert.Contains("\"code\":\"ABCD-1234\"", h.Server.Received.Last().Value);
	}
}
