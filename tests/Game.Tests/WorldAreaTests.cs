/*
 * Drives the world and area maps end to end through a GameHarness: each test boots to the title,
 * registers canned replies keyed by request path, changes the out-game scene, waits frame by frame
 * with RunUntil for the expected screen, and taps objects by sending OnClick. Start seeds save
 * data and the player, Replies registers the answers, and OpenArea and ToDeck walk from the area
 * map through location, quest and helper to the deck list. Sent reads back the bodies posted to a
 * path so tests can compare request JSON. State lives in singletons such as GlobalDataManager and
 * OutGameManager, so save-data fields must be set before the scene change that reads them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Network;
using UnityEngine;
using Xunit;

/// <summary>
/// World and area maps, driven as the game drives them: the out-game scene changes to World or Area,
/// the screens request their lists from the server stand-in, and taps go to the buttons' objects.
/// </summary>
public class WorldAreaTests
{
	// Booted to the title with a logged-in user (tutorial over, news read, two decks) and the server
	// answering for one world of four areas; area 2 has locations 1 and 2 and a helper.
	static void Start(GameHarness h, object quests = null, object locations = null, int areaStatus = 2)
	{
		// Clearing saved data first keeps flags such as IsAreaSpawn(5) unset at the start of each
		// test; NewAreaAppearsOnceOnTheWorldMap asserts exactly that before the reveal.
		SaveData.DeleteAll();
		// A static field, so it outlives the test; BackFromQuestReturnsToItsLocation sets it back
		// to Title at its end.
		OutGameManager.m_DefaultScene = OutGameManager.Scene.Title;
		Host.Boot();
		// Waits for the title before touching player data, so the values below are written onto
		// the booted GlobalDataManager.
		Assert.True(GameHarness.RunUntil(Host.IsTitleShown));
		GlobalDataManager data = Singleton<GlobalDataManager>.I;
		data.m_CommonSaveData.read.lastNewsId = 0;
		// The user id reaches the server: WorldMapToQuestGeneration expects the ranking-reward
		// body to be {"userId":5}.
		data.m_Player.info.id = 5;
		// Deck 0 has two units and deck 1 has one; the world-map test waits for two deck list
		// items, and the restricted-deck test needs the one-unit deck to pass maxUnitNum 1.
		data.m_Player.decks = new List<DeckModel.Param> { Deck(10100000, 10300000), Deck(10100000) };
		// A later h.Reply for the same path is what later requests receive, which tests rely on
		// when they override ajax/area/list or ajax/quest/generate after Start.
		Replies(h, quests, locations, areaStatus);
	}

	/// <summary>
	/// Kept apart from Start so QuestListErrorRetriedOnYes can put the normal answers back after an
	/// error reply without booting again; null quests or locations fall back to the defaults below.
	/// </summary>
	static void Replies(GameHarness h, object quests = null, object locations = null, int areaStatus = 2)
	{
		// Unlike the other replies, this one has no result wrapper.
		h.Reply("ajax/assetbundle/version", new { tutorial = 21, st = 1500000000 });
		h.Reply("ajax/world/list", new { result = new { worlds = new[] { new { worldId = 1 } } } });
		// Area 1 is cleared with a hard clear of 50, shown as "50%"; area 2 takes the caller's
		// status, 2 by default, which HardQuestsAreAskedForOnlyInAClearedAreaPlayedOnHard raises
		// to 3; areas 3 and 4 give the locked and closed cases.
		h.Reply("ajax/area/list", new { result = new { worldId = 1, areas = new object[] {
			new { areaId = 1, areaStatus = 3, normalPercent = 100, hardPercent = 50 },
			new { areaId = 2, areaStatus = areaStatus, posX = 30, posY = 40 },
			new { areaId = 3, areaStatus = 0 },
			new { areaId = 4, areaStatus = 10 } } } });
		// Default map: location 2 follows location 1 via prevLocationId; location 1 holds quests
		// 11 and 12, so the quest list shows both. The single helper, id 77, becomes fid, fcid and
		// fwid in the quest-generate body.
		h.Reply("ajax/quest/list", new { result = new {
			locations = locations ?? new object[] { new { locationId = 1, name = "Forest" }, new { locationId = 2, name = "Cave", posX = 100, prevLocationId = 1 } },
			quests = quests ?? new object[] { new { questId = 11, locationId = 1, questStatus = 4 }, new { questId = 12, locationId = 1, questStatus = 1 }, new { questId = 13, locationId = 2, questStatus = 1 } },
			friends = new object[] { new { userInfo = new { id = 77 }, card = new { cardId = 10200000, modelId = 10200000 }, weapon = new { wId = 20001 } } } } });
		h.Reply("ajax/crusade/info", new { result = new { eventId = 0 } });
		h.Reply("ajax/user/dailybonus", new { result = new { } });
		// presentNum 7 is copied into the player's status on entering the area, as the world-map
		// test checks.
		h.Reply("ajax/elite/rankingreward", new { result = new { receiveReward = true, presentNum = 7 } });
		// One stage with stageId 1, which ends up in m_CurrentGeneratedQuest after set-out.
		h.Reply("ajax/quest/generate", new { result = new { stages = new[] { new { stageId = 1 } } } });
	}

	static DeckModel.Param Deck(params int[] cardIds)
	{
		// The unit's order is its index in cardIds, and modelId equals cardId; for example,
		// Deck(10100000, 10300000) gives orders 0 and 1, and every unit carries weapon 10001.
		return new DeckModel.Param { units = cardIds.Select((id, i) => new UnitModel.Param { order = i, Card = new CardModel.Param { cardId = id, modelId = id }, Weapon = new WeaponModel.Param { wId = 10001 } }).ToList() };
	}

	/// <summary>
	/// FindObjectsOfType returns only active objects, so a screen that is deactivated drops out of
	/// these counts just as a destroyed one does.
	/// </summary>
	static T[] All<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectsOfType<T>(); }

	/// <summary>
	/// With no path the component's own object gets the click; a path is resolved with
	/// Transform.Find under it, and a missing child throws rather than tapping nothing.
	/// </summary>
	static void Tap(Component c, string path = null) { (path == null ? c.transform : c.transform.Find(path)).gameObject.SendMessage("OnClick"); }

	// The area screen between transitions: its input blocker (OverAll) is down.
	static bool Idle(UI_Area ui) { return ui != null && !ui.transform.Find("OverAll").gameObject.activeSelf; }

	/// <summary>
	/// Null while no area screen exists; Idle treats null as not idle, so RunUntil keeps waiting
	/// through a scene change.
	/// </summary>
	static UI_Area Area() { return All<UI_Area>().FirstOrDefault(); }

	static UI_Area OpenArea()
	{
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Area);
		// Waits for both the blocker to drop and at least one location, so callers get a map whose
		// locations can be tapped at once.
		Assert.True(GameHarness.RunUntil(() => Idle(Area()) && All<UI_AreaLocation>().Length > 0));
		return Area();
	}

	/// <summary>
	/// Skips location objects with no location data; First throws if the id is not on the map.
	/// </summary>
	static void TapLocation(int locationId) { Tap(All<UI_AreaLocation>().First(l => l.m_Location != null && l.m_Location.locationId == locationId)); }

	// Area map -> location 1 -> quest -> helper -> deck select.
	static UI_Area ToDeck(int questId = 12)
	{
		// Each step waits for the blocker to drop and for the next list to fill before tapping
		// into it. The default questId 12 is the quest with status 1 at location 1 in the default
		// replies.
		UI_Area ui = OpenArea();
		TapLocation(1);
		Assert.True(GameHarness.RunUntil(() => Idle(ui) && All<UI_QuestListItem>().Length > 0));
		Tap(All<UI_QuestListItem>().First(q => q.m_Quest.questId == questId));
		Assert.True(GameHarness.RunUntil(() => Idle(ui) && All<UI_FriendListItem>().Length > 0));
		// The helper is chosen by its child named Button, not by the list item itself.
		Tap(All<UI_FriendListItem>().First(), "Button");
		Assert.True(GameHarness.RunUntil(() => Idle(ui) && All<UI_DeckListItem>().Length > 0));
		return ui;
	}

	/// <summary>
	/// Passing false leaves inactive dialogs out, so this finds only a dialog that is showing under
	/// CommonUI, or null.
	/// </summary>
	static Dialog OpenDialog() { return Singleton<UIManager>.I.CommonUI.GetComponentsInChildren<Dialog>(false).FirstOrDefault(); }

	/// <summary>
	/// Bodies come back in the order they were sent, which lets
	/// RestrictViolationRefusedStaysOnDeckAndOtherErrorsResendTheSameForm compare the second and
	/// third sends.
	/// </summary>
	static string[] Sent(GameHarness h, string path) { return h.Server.Received.Where(r => r.Key == path).Select(r => r.Value).ToArray(); }

	[Fact]
	public void WorldMapToQuestGeneration()
	{
		using var h = new GameHarness();
		Start(h);
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.World);
		Assert.True(GameHarness.RunUntil(() => All<UI_WorldArea>().Length > 0));
		// Locked area 3 is left out, closed area 4 is an unknown island.
		Assert.Equal(new[] { 1, 2 }, All<UI_WorldArea>().Select(a => a.m_Area.areaId).OrderBy(i => i));
		Assert.Single(All<UI_WorldAreaUnknown>());
		Assert.Equal("50%", All<UI_WorldArea>().Single(a => a.m_Area.areaId == 1).transform.Find("ClearStatus/HardClear").GetComponent<UILabel>().text);

		Tap(All<UI_WorldArea>().First(a => a.m_Area.areaId == 2), "Area");
		Assert.True(GameHarness.RunUntil(() => Idle(Area()) && All<UI_AreaLocation>().Length == 2));
		// hard is 0 here because area 2 has status 2; the hard-quest test shows that only status 3
		// with a last hard difficulty gives 1.
		Assert.Equal("{\"wid\":1,\"aid\":2,\"hard\":0}", Sent(h, "ajax/quest/list").Single());
		Assert.Equal("{\"userId\":5}", Sent(h, "ajax/elite/rankingreward").Single());
		Assert.Equal(7, Singleton<GlobalDataManager>.I.m_Player.status.presentNum);

		UI_Area ui = Area();
		TapLocation(1);
		Assert.True(GameHarness.RunUntil(() => Idle(ui) && All<UI_QuestListItem>().Length > 0));
		Assert.Equal(new[] { 11, 12 }, All<UI_QuestListItem>().Select(q => q.m_Quest.questId).OrderBy(i => i));
		Tap(All<UI_QuestListItem>().First(q => q.m_Quest.questId == 12));
		Assert.True(GameHarness.RunUntil(() => Idle(ui) && All<UI_FriendListItem>().Length > 0));
		Tap(All<UI_FriendListItem>().First(), "Button");
		// Two items because Start gave the player two decks.
		Assert.True(GameHarness.RunUntil(() => Idle(ui) && All<UI_DeckListItem>().Length == 2));
		Tap(ui, "Deck/Button (btn_challenge) Deck");

		Assert.True(GameHarness.RunUntil(() => Singleton<SceneManager>.I.IsTargetScene(SceneManager.Scene.InGame)));
		// qt matches any word, and did 0 is the first deck, the one centred by default. fid 77,
		// fcid 10200000 and fwid 20001 are the helper's user id, card and weapon from the
		// quest-list reply.
		Assert.Matches("^\\{\"qt\":\"\\w+\",\"qid\":12,\"did\":0,\"fid\":77,\"fcid\":10200000,\"fwid\":20001,\"hard\":0\\}$", Sent(h, "ajax/quest/generate").Single());
		Assert.Equal(1, Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.stages[0].stageId);
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void NewAreaAppearsOnceOnTheWorldMap()
	{
		using var h = new GameHarness();
		Start(h);
		// Area 5 with status 1 replaces the default areas for this test's world map.
		h.Reply("ajax/area/list", new { result = new { worldId = 1, areas = new[] { new { areaId = 1, areaStatus = 3 }, new { areaId = 5, areaStatus = 1 } } } });
		// The new area is revealed behind a blocker, then remembered as revealed.
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.World);
		// Looked up on each call, because the second scene change builds a new UI_World and the
		// blocker must be read from the current one.
		Func<GameObject> blocker = () => All<UI_World>().Single().transform.Find("FrontalCollider").gameObject;
		Assert.True(GameHarness.RunUntil(() => All<UI_World>().Length == 1 && blocker().activeSelf));
		Assert.False(Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsAreaSpawn(5));
		// The spawn flag is written only after the blocker drops, so it is false while the reveal
		// runs and true afterwards.
		Assert.True(GameHarness.RunUntil(() => !blocker().activeSelf));
		Assert.True(Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsAreaSpawn(5));

		UI_World first = All<UI_World>().Single();
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.World);
		Assert.True(GameHarness.RunUntil(() => All<UI_World>().Length == 1 && All<UI_World>()[0] != first && All<UI_WorldArea>().Length == 2));
		// The return value is ignored: the loop waits up to 60 frames for the blocker, and the
		// assertion that follows requires it never to rise on the second visit.
		GameHarness.RunUntil(() => blocker().activeSelf, 60);
		Assert.False(blocker().activeSelf);
	}

	[Theory]
	[InlineData(10, "ButtonOK")]
	[InlineData(11, "ButtonYes")]
	public void ClosedOrOutdatedAreaAnswersWithItsDialog(int areaStatus, string button)
	{
		using var h = new GameHarness();
		Start(h);
		// Area 4 alone is off the map as an unknown island; status 10 gives a dialog with
		// ButtonOK, and 11 one with ButtonYes.
		h.Reply("ajax/area/list", new { result = new { worldId = 1, areas = new[] { new { areaId = 1, areaStatus = 3 }, new { areaId = 4, areaStatus = areaStatus } } } });
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.World);
		Assert.True(GameHarness.RunUntil(() => All<UI_WorldAreaUnknown>().Length == 1));
		Tap(All<UI_WorldAreaUnknown>().Single());
		Assert.True(GameHarness.RunUntil(() => OpenDialog() != null));
		Assert.True(OpenDialog().transform.Find(button).gameObject.activeSelf);
	}

	[Theory]
	[InlineData(3, true, 1)]
	[InlineData(3, false, 0)]
	[InlineData(2, true, 0)]
	public void HardQuestsAreAskedForOnlyInAClearedAreaPlayedOnHard(int areaStatus, bool lastHard, int hard)
	{
		using var h = new GameHarness();
		Start(h, areaStatus: areaStatus);
		// Both flags must be set before OpenArea, which reads them when it requests the list. With
		// status 3 and lastHard true the body carries hard 1; status 3 without hard, or status 2
		// with hard, carry 0.
		Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastDifficultHard = lastHard;
		Singleton<GlobalDataManager>.I.m_CommonSaveData.lastAreaId = 2;
		OpenArea();
		Assert.Equal("{\"wid\":1,\"aid\":2,\"hard\":" + hard + "}", Sent(h, "ajax/quest/list").Single());
	}

	[Theory]
	[InlineData("lockBpName", "Ruins")]
	[InlineData("nextChallengeTime", 1500003600)]
	public void LockedOrRestingLocationIsNotEntered(string field, object value)
	{
		using var h = new GameHarness();
		// A dictionary so each case can name a different field; an anonymous type's member names
		// are fixed at compile time.
		Dictionary<string, object> locked = new Dictionary<string, object> { { "locationId", 1 }, { field, value } };
		Start(h, locations: new object[] { locked });
		UI_Area ui = OpenArea();
		TapLocation(1);
		Assert.True(GameHarness.RunUntil(() => OpenDialog() != null));
		// Runs 30 frames with a condition that never holds, so any transition has time to start
		// before the checks that the location panel stays hidden and no quests are listed.
		GameHarness.RunUntil(() => false, 30);
		Assert.False(ui.transform.Find("Location").gameObject.activeSelf);
		Assert.Empty(All<UI_QuestListItem>());
	}

	[Fact]
	public void EventIconListsTheEventQuests()
	{
		using var h = new GameHarness();
		Start(h);
		// eventFlag 1 on area 2 is what gives the map a location whose IsEventLocation is true.
		h.Reply("ajax/area/list", new { result = new { worldId = 1, areas = new[] { new { areaId = 2, areaStatus = 2, eventFlag = 1 } } } });
		h.Reply("ajax/quest/eventlist", new { result = new {
			events = new[] { new { locationId = 1, name = "Festival" } },
			quests = new[] { new { questId = 31, locationId = 1, questStatus = 1 } } } });
		UI_Area ui = OpenArea();
		Tap(All<UI_AreaLocation>().Single(l => l.IsEventLocation));
		Assert.True(GameHarness.RunUntil(() => Idle(ui) && All<UI_EventLocationListItem>().Length == 1));
		Tap(All<UI_EventLocationListItem>().Single());
		Assert.True(GameHarness.RunUntil(() => Idle(ui) && All<UI_QuestListItem>().Length > 0));
		Assert.Equal(31, All<UI_QuestListItem>().Single().m_Quest.questId);
		// Choosing an event location also switches the saved mode to events.
		Assert.True(Singleton<GlobalDataManager>.I.m_CommonSaveData.isEventMode);
	}

	[Fact]
	public void RestrictedDeckCannotSetOutAndAnotherDeckIsSent()
	{
		using var h = new GameHarness();
		// The restriction allows one unit; deck 0 has two, so the set-out button starts disabled.
		Start(h, quests: new[] { new { questId = 12, locationId = 1, questStatus = 1, restrict = new { text = "1 unit", maxUnitNum = 1 } } });
		UI_Area ui = ToDeck();
		UIButton ok = ui.transform.Find("Deck/Button (btn_challenge) Deck").GetComponent<UIButton>();
		Assert.False(ok.isEnabled);

		// A swipe to the second deck (one unit).
		Transform list = ui.transform.Find("Deck/DeckParts/DeckList");
		// Dragging one page width left and then recentring snaps the list onto the second deck,
		// which enables the button; the choice is saved as deckNo 1.
		list.GetComponent<UIScrollView>().MoveRelative(new Vector3(-720f, 0f, 0f));
		list.GetComponent<UICenterOnChild>().Recenter();
		Assert.True(ok.isEnabled);
		Tap(ok);
		Assert.True(GameHarness.RunUntil(() => Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest != null && Sent(h, "ajax/quest/generate").Length == 1));
		Assert.Contains("\"did\":1,", Sent(h, "ajax/quest/generate").Single());
		Assert.Equal(1, Singleton<GlobalDataManager>.I.m_CommonSaveData.deckNo);
	}

	[Fact]
	public void RestrictViolationRefusedStaysOnDeckAndOtherErrorsResendTheSameForm()
	{
		using var h = new GameHarness();
		Start(h);
		// First answer: a restriction violation. Answering No closes the dialog, removes the input
		// blocker and leaves the deck panel open.
		h.Reply("ajax/quest/generate", new { error = (int)Error.ERR_QUEST_RESTRICT_VIOLATE });
		UI_Area ui = ToDeck();
		Tap(ui, "Deck/Button (btn_challenge) Deck");
		Assert.True(GameHarness.RunUntil(() => OpenDialog() != null));
		Tap(OpenDialog(), "ButtonNo");
		Assert.False(Singleton<UIManager>.I.CommonUI.FrontalCollider);
		Assert.True(ui.transform.Find("Deck").gameObject.activeSelf);

		// Second answer: an unknown error, whose dialog offers a retry. The success reply is
		// registered before Yes is tapped so the resend gets it.
		h.Reply("ajax/quest/generate", new { error = (int)Error.Unknown });
		Tap(ui, "Deck/Button (btn_challenge) Deck");
		Assert.True(GameHarness.RunUntil(() => OpenDialog() != null));
		h.Reply("ajax/quest/generate", new { result = new { stages = new[] { new { stageId = 1 } } } });
		Tap(OpenDialog(), "ButtonYes");
		Assert.True(GameHarness.RunUntil(() => Singleton<SceneManager>.I.IsTargetScene(SceneManager.Scene.InGame)));
		string[] sent = Sent(h, "ajax/quest/generate");
		// Three sends in all: the refused one, the failed one and its retry, and the retry repeats
		// the failed body exactly.
		Assert.Equal(3, sent.Length);
		Assert.Equal(sent[1], sent[2]);
	}

	[Fact]
	public void QuestListErrorRetriedOnYes()
	{
		using var h = new GameHarness();
		Start(h);
		h.Reply("ajax/quest/list", new { error = (int)Error.Unknown });
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Area);
		Assert.True(GameHarness.RunUntil(() => OpenDialog() != null));
		// Restores the normal quest list before Yes, so the retry succeeds and loads both
		// locations; two list requests are recorded.
		Replies(h);
		Tap(OpenDialog(), "ButtonYes");
		Assert.True(GameHarness.RunUntil(() => Idle(Area()) && All<UI_AreaLocation>().Length == 2));
		Assert.Equal(2, Sent(h, "ajax/quest/list").Length);
	}

	// Set out from the area: a tap hurts the monster, the party down is continued for crystals, and
	// a retire from the pause menu goes back to the quest's location with nothing of the HUD left.
	[Fact]
	public void AFailedRequestAnsweredNoShowsTheFatalScreen()
	{
		using var h = new GameHarness();
		Start(h);
		h.Reply("ajax/quest/list", new { error = (int)Error.Unknown });
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Area);
		Assert.True(GameHarness.RunUntil(() => OpenDialog() != null));
		// No instead of Yes ends on UI_Fatal, with a dialog still shown over it.
		Tap(OpenDialog(), "ButtonNo");
		Assert.True(GameHarness.RunUntil(() => All<UI_Fatal>().Length == 1 && OpenDialog() != null));
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void ALockedLocationsYesOpensThePortal()
	{
		using var h = new GameHarness();
		Start(h, locations: new object[] { new { locationId = 1, lockBpName = "Ruins" } });
		OpenArea();
		TapLocation(1);
		Assert.True(GameHarness.RunUntil(() => OpenDialog() != null));
		// Yes on a locked location's dialog opens the portal screen instead of entering the
		// location.
		Tap(OpenDialog(), "ButtonYes");
		Assert.True(GameHarness.RunUntil(() => All<UIController>().Any(c => c.name == "UI_Portal(Clone)")));
		Assert.Empty(EngineLoop.exceptions);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void TheLoginBonusShowsOnTheAreaMapUntilOK(bool checkedYesterdayAtThisHour)
	{
		using var h = new GameHarness();
		Start(h);
		if (checkedYesterdayAtThisHour)
			Singleton<GlobalDataManager>.I.m_CommonSaveData.lastCheckLoginBonusClock = DateTime.Now.AddDays(-1).ToString();
		h.Reply("ajax/user/dailybonus", new { result = new { loginBonus = new[] { new { bonusType = 2, num = 500 } } } });
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Area);
		Assert.True(GameHarness.RunUntil(() => All<UI_DailyBonus>().Any(b => b.gameObject.activeInHierarchy)));
		UI_DailyBonus bonus = All<UI_DailyBonus>().Single();
		// The label is built from the reply's bonusType 2 and num 500.
		Assert.Equal("Gold x500", bonus.transform.Find("Label Bonus").GetComponent<UILabel>().text);
		Tap(bonus, "Button OK");
		Assert.True(GameHarness.RunUntil(() => All<UI_DailyBonus>().Length == 0 && Idle(Area())));
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void AnAreaClearTalkWithoutACardGivesTheMapBack()
	{
		using var h = new GameHarness();
		Start(h);
		h.Reply("ajax/quest/list", new { result = new { locations = new[] { new { locationId = 1, name = "Forest" } },
			quests = new[] { new { questId = 11, locationId = 1, questStatus = 4, areaEndFlag = 1 } }, areaClear = new { areaTalkEventName = "00000001" } } });
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Area);
		Assert.True(GameHarness.RunUntil(() => All<UI_Talk>().Length == 1));
		Tap(All<UI_Talk>().Single());
		// Two taps step the talk through to its end; the map then shows its single location again.
		Tap(All<UI_Talk>().Single());
		Assert.True(GameHarness.RunUntil(() => Idle(Area()) && All<UI_AreaLocation>().Length == 1));
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void AfterTheNameIsSetTheTalkLeadsToTheAchievements()
	{
		using var h = new GameHarness();
		Start(h);
		// The default system name makes the area open the name input. Once the name is accepted, a
		// short talk plays, and closing it requests the achievement list.
		Singleton<GlobalDataManager>.I.m_Player.info.name = UserInfoModel.SYS_DEFAULT_NAME;
		h.Reply("ajax/user/updatename", new { result = new { userInfo = new { id = 5, name = "Alice" } } });
		h.Reply("ajax/achievement/list", new { result = new { uploaded = new[] { new { key = "first_quest" } } } });
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Area);
		Assert.True(GameHarness.RunUntil(() => All<UI_InputUserName>().Length == 1));
		UI_InputUserName input = All<UI_InputUserName>().Single();
		input.transform.Find("Input Name").GetComponent<UIInput>().value = "Alice";
		Tap(input, "Button OK");
		OutGameSetup.Answer("OnButtonYes");
		Assert.True(GameHarness.RunUntil(() => All<UI_SimpleTalk>().Length == 1));
		Tap(All<UI_SimpleTalk>().Single());
		Assert.True(GameHarness.RunUntil(() => h.Sent("ajax/achievement/list") && All<UI_SimpleTalk>().Length == 0));
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void BackFromQuestReturnsToItsLocation()
	{
		using var h = new GameHarness();
		Start(h);
		// Continuing after a party down costs 5 crystals here, so the crystal count of 20 set
		// below ends at 15.
		h.Reply("ajax/quest/generate", new { result = new { continueCostList = new { one = 5 }, stages = new[] { new { stageId = 1,
			enemies = new[] { new { id = 1, spawnId = 1, smonId = 1, appear = 0 } },
			enemyParams = new[] { new { smonId = 1, monsterId = InGameSetup.MonsterId, hp = 500, atk = 80, def = 20, hit = 100, agi = 50, level = 1, ai = 0 } } } } } });
		h.Reply("ajax/quest/retire", new { result = new { } });
		// A party and a helper whose model ships (src/Resources/Character/Prefabs/Player).
		Singleton<GlobalDataManager>.I.m_Player.decks = new List<DeckModel.Param> { new DeckModel.Param { units = new List<UnitModel.Param> { InGameSetup.Unit(InGameSetup.SwordCardId, 0) } } };
		h.Reply("ajax/quest/list", new { result = new { locations = new[] { new { locationId = 1, name = "Forest" } }, quests = new[] { new { questId = 12, locationId = 1, questStatus = 1 } },
			friends = new[] { new { userInfo = new { id = 77 }, card = new { cardId = 10100000, modelId = 10100000 }, weapon = new { wId = 10001 } } } } });
		Singleton<GlobalDataManager>.I.m_Player.status.crystal = 20;
		UI_Area ui = ToDeck();
		Tap(ui, "Deck/Button (btn_challenge) Deck");
		Assert.True(GameHarness.RunUntil(() => Singleton<StageManager>.IsValid() && Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying, 600));
		Player player = (Player)Singleton<CharacterManager>.I.myChara;
		Character monster = Singleton<CharacterManager>.I.GetEnemies().Single();
		// Waits up to 300 frames for the monster to come within 2 units, so that the tap lands an
		// attack.
		Assert.True(GameHarness.RunUntil(() => Vector3.Distance(monster.myTransform.position, player.myTransform.position) < 2f, 300));
		InGameSetup.Tap();
		Assert.True(GameHarness.RunUntil(() => monster.Hp < monster.MaxHp, 60));

		// Setting HP to 0 brings up the continue dialog; Yes restores full HP and returns the
		// stage to its playing state.
		player.Hp = 0;
		OutGameSetup.Answer("OnButtonYes");
		Assert.True(GameHarness.RunUntil(() => Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying, 60));
		Assert.Equal(player.MaxHp, player.Hp);
		Assert.Equal(15, Singleton<GlobalDataManager>.I.m_Player.status.crystal);

		// Kept so that after the retire Unity's overloaded equality can show the HUD destroyed: a
		// destroyed object compares equal to null.
		UI_InGame hud = Singleton<InGameManager>.I.InGameUI;
		InGameSetup.Click(hud.pauseButton.transform.Find("Button (btn_pause)").gameObject);
		InGameSetup.Click(All<UI_InGamePauseMenu>().Single().transform.Find("RetireButton").gameObject);
		OutGameSetup.Answer("OnButtonYes");
		Assert.True(GameHarness.RunUntil(() => Idle(Area()) && All<UI_QuestListItem>().Length > 0));
		Assert.True(hud == null && All<VirtualStick>().Length == 0);
		EngineLoop.RunFrames(10);
		Assert.Empty(EngineLoop.exceptions);
		Assert.True(Area().transform.Find("Location").gameObject.activeSelf);
		Assert.Equal(1, Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId);
		// Sets the static default scene back so that the following tests boot to the title.
		OutGameManager.m_DefaultScene = OutGameManager.Scene.Title;
	}

	// A quest set out from the area whose reply names the monsters with a class of their own
	// (Data/MonsterTable; 10000230 is the head of 10000220, 20000300's reinforcement waits in its group):
	// each is popped with its class and the AI file of its type, and they fight the party.
	[Fact]
	public void AQuestFromTheAreaMeetsTheMonstersWithAClassOfTheirOwn()
	{
		using var h = new GameHarness();
		Start(h);
		// Every monster spawns in group id / 10 % 1000 (10000220 gives 22, 140 gives 14) unless
		// set otherwise. InGameSetup.MonsterId has appear 1, group 30 and val1 1, so it is absent
		// when the stage starts and is left out of the comparison below.
		int[] ids = { 140, 150, 160, 170, 180, 190, 10000180, 10000220, 10000230, 10000240, 20000300, 20000310, InGameSetup.MonsterId };
		h.Reply("ajax/quest/generate", new { result = new { stages = new[] { new { stageId = 1,
			enemies = ids.Select((id, i) => new { id = i + 1, spawnId = 1, smonId = i + 1, appear = id == InGameSetup.MonsterId ? 1 : 0,
				group = id == 10000230 ? 22 : id == InGameSetup.MonsterId ? 30 : id / 10 % 1000, clusterId = id == 10000230 ? 1 : 0, val1 = id == InGameSetup.MonsterId ? 1 : 0 }),
			enemyParams = ids.Select((id, i) => new { smonId = i + 1, monsterId = id, hp = 5000, atk = 10, def = 20, hit = 100, agi = 50, level = 1, ai = 0 }) } } } });
		h.Reply("ajax/quest/list", new { result = new { locations = new[] { new { locationId = 1, name = "Forest" } }, quests = new[] { new { questId = 12, locationId = 1, questStatus = 1 } },
			friends = new[] { new { userInfo = new { id = 77 }, card = new { cardId = 10100000, modelId = 10100000 }, weapon = new { wId = 10001 } } } } });
		// The large HP keeps the player alive through the 600 frames of fighting and the 300
		// frames that follow.
		Singleton<GlobalDataManager>.I.m_Player.decks = new List<DeckModel.Param> { new DeckModel.Param { units = new List<UnitModel.Param> { InGameSetup.Unit(InGameSetup.SwordCardId, 0, hp: 100000) } } };
		Tap(ToDeck(), "Deck/Button (btn_challenge) Deck");
		Assert.True(GameHarness.RunUntil(() => Singleton<StageManager>.IsValid() && Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying, 600));
		Monster[] monsters = Singleton<CharacterManager>.I.GetEnemies().Cast<Monster>().OrderBy(m => m.MonsterId).ToArray();
		Assert.Equal(ids.Where(id => id != InGameSetup.MonsterId).OrderBy(id => id), monsters.Select(m => m.MonsterId));
		foreach (Monster monster in monsters)
		{
			// The class and AI names come from the id's leading digit times 1000 plus MonsterType,
			// padded to four digits; for example, id 20000300 with a type of 5 would expect
			// Monster_2005 and AI200500.
			string typeId = (monster.MonsterId / 10000000 * 1000 + monster.MonsterType).ToString("0000");
			Assert.Equal("Monster_" + typeId, monster.GetType().Name);
			Assert.Equal("AI" + typeId + "00", monster.GetComponent<EnemyAIController>().aiRuntimeController.originalController.name);
		}
		Player player = (Player)Singleton<CharacterManager>.I.myChara;
		Assert.True(GameHarness.RunUntil(() => player.Hp < player.MaxHp, 600));
		EngineLoop.RunFrames(300);
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void TheMenusTownButtonOpensTheTownAfterTheArea()
	{
		using var h = new GameHarness();
		Start(h);
		OpenArea();
		// The town's replies are registered only after the area is open, before the menu's Town
		// button is tapped.
		h.Reply("ajax/city/master", TownTests.Master);
		h.Reply("ajax/city/info", TownTests.Town());
		Tap(All<UI_Menu>().Single(), "BottomMenu/ButtonTown");
		// Waits for both the town manager and the area screen's removal, so the town replaces the
		// area instead of opening over it.
		Assert.True(GameHarness.RunUntil(() => Singleton<TownManager>.IsValid() && Area() == null));
		EngineLoop.RunFrames(10);
		Assert.Empty(EngineLoop.exceptions);
		Assert.NotNull(Singleton<TownManager>.I.MainCamera);
	}
}
