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
		SaveData.DeleteAll();
		OutGameManager.m_DefaultScene = OutGameManager.Scene.Title;
		Host.Boot();
		Assert.True(GameHarness.RunUntil(Host.IsTitleShown));
		GlobalDataManager data = Singleton<GlobalDataManager>.I;
		data.m_CommonSaveData.read.lastNewsId = 0;
		data.m_Player.info.id = 5;
		data.m_Player.decks = new List<DeckModel.Param> { Deck(10100000, 10300000), Deck(10100000) };
		h.Reply("ajax/assetbundle/version", new { tutorial = 21 });
		h.Reply("ajax/world/list", new { result = new { worlds = new[] { new { worldId = 1 } } } });
		h.Reply("ajax/area/list", new { result = new { worldId = 1, areas = new object[] {
			new { areaId = 1, areaStatus = 3, normalPercent = 100, hardPercent = 50 },
			new { areaId = 2, areaStatus = areaStatus, posX = 30, posY = 40 },
			new { areaId = 3, areaStatus = 0 },
			new { areaId = 4, areaStatus = 10 } } } });
		h.Reply("ajax/quest/list", new { result = new {
			locations = locations ?? new object[] { new { locationId = 1, name = "Forest" }, new { locationId = 2, name = "Cave", posX = 100, prevLocationId = 1 } },
			quests = quests ?? new object[] { new { questId = 11, locationId = 1, questStatus = 4 }, new { questId = 12, locationId = 1, questStatus = 1 }, new { questId = 13, locationId = 2, questStatus = 1 } },
			friends = new object[] { new { userInfo = new { id = 77 }, card = new { cardId = 10200000, modelId = 10200000 }, weapon = new { wId = 20001 } } } } });
		h.Reply("ajax/crusade/info", new { result = new { eventId = 0 } });
		h.Reply("ajax/user/dailybonus", new { result = new { } });
		h.Reply("ajax/elite/rankingreward", new { result = new { receiveReward = true, presentNum = 7 } });
		h.Reply("ajax/quest/generate", new { result = new { stages = new[] { new { stageId = 1 } } } });
	}

	static DeckModel.Param Deck(params int[] cardIds)
	{
		return new DeckModel.Param { units = cardIds.Select((id, i) => new UnitModel.Param { order = i, Card = new CardModel.Param { cardId = id, modelId = id }, Weapon = new WeaponModel.Param { wId = 10001 } }).ToList() };
	}

	static T[] All<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectsOfType<T>(); }

	static void Tap(Component c, string path = null) { (path == null ? c.transform : c.transform.Find(path)).gameObject.SendMessage("OnClick"); }

	// The area screen between transitions: its input blocker (OverAll) is down.
	static bool Idle(UI_Area ui) { return ui != null && !ui.transform.Find("OverAll").gameObject.activeSelf; }

	static UI_Area Area() { return All<UI_Area>().FirstOrDefault(); }

	static UI_Area OpenArea()
	{
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Area);
		Assert.True(GameHarness.RunUntil(() => Idle(Area()) && All<UI_AreaLocation>().Length > 0));
		return Area();
	}

	static void TapLocation(int locationId) { Tap(All<UI_AreaLocation>().First(l => l.m_Location != null && l.m_Location.locationId == locationId)); }

	// Area map -> location 1 -> quest -> helper -> deck select.
	static UI_Area ToDeck(int questId = 12)
	{
		UI_Area ui = OpenArea();
		TapLocation(1);
		Assert.True(GameHarness.RunUntil(() => Idle(ui) && All<UI_QuestListItem>().Length > 0));
		Tap(All<UI_QuestListItem>().First(q => q.m_Quest.questId == questId));
		Assert.True(GameHarness.RunUntil(() => Idle(ui) && All<UI_FriendListItem>().Length > 0));
		Tap(All<UI_FriendListItem>().First(), "Button");
		Assert.True(GameHarness.RunUntil(() => Idle(ui) && All<UI_DeckListItem>().Length > 0));
		return ui;
	}

	static Dialog OpenDialog() { return Singleton<UIManager>.I.CommonUI.GetComponentsInChildren<Dialog>(false).FirstOrDefault(); }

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

		Tap(All<UI_WorldArea>().First(a => a.m_Area.areaId == 2), "Area");
		Assert.True(GameHarness.RunUntil(() => Idle(Area()) && All<UI_AreaLocation>().Length == 2));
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
		Assert.True(GameHarness.RunUntil(() => Idle(ui) && All<UI_DeckListItem>().Length == 2));
		Tap(ui, "Deck/Button (btn_challenge) Deck");

		Assert.True(GameHarness.RunUntil(() => Singleton<SceneManager>.I.IsTargetScene(SceneManager.Scene.InGame)));
		Assert.Matches("^\\{\"qt\":\"\\w+\",\"qid\":12,\"did\":0,\"fid\":77,\"fcid\":10200000,\"fwid\":20001,\"hard\":0\\}$", Sent(h, "ajax/quest/generate").Single());
		Assert.Equal(1, Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.stages[0].stageId);
		Assert.Empty(EngineLoop.exceptions);
	}
}
