using System;
using System.Collections.Generic;
using System.Linq;
using App.Network;
using UnityEngine;
using Xunit;

public class WorldAreaTests
{
	static void Boot(GameHarness h)
	{
		Host.Boot();
		Assert.True(GameHarness.RunUntil(() => Host.IsTitleShown()));
		GlobalDataManager data = Singleton<GlobalDataManager>.I;
		UnitModel.Param unit = new UnitModel.Param { order = 0, Card = new CardModel.Param { cardId = 10100000, modelId = 10100000, level = 1 }, Weapon = new WeaponModel.Param { weaponId = 1000001 } };
		data.m_Player.decks = new List<DeckModel.Param> { new DeckModel.Param { units = new List<UnitModel.Param> { unit } } };
		h.Reply("ajax/assetbundle/version", new { result = new { }, tutorial = 21 });
		h.Reply("ajax/world/list", new { result = new { worlds = new[] { new { worldId = 1 } } } });
		h.Reply("ajax/area/list", new { result = new { worldId = 1, areas = new object[] {
			new { areaId = 1, name = "A1", areaStatus = 3, normalPercent = 100, hardPercent = 50, posX = 10, posY = 20 },
			new { areaId = 2, name = "A2", areaStatus = 2, posX = 30, posY = 40 },
			new { areaId = 3, name = "A3", areaStatus = 0 },
			new { areaId = 4, name = "A4", areaStatus = 10 } } } });
		h.Reply("ajax/quest/list", new { result = new {
			locations = new object[] { new { locationId = 201, name = "Forest", posX = 0, posY = 0 }, new { locationId = 202, name = "Cave", posX = 100, posY = 50, prevLocationId = 201 } },
			quests = new object[] { new { questId = 11, name = "Q1", locationId = 201, questStatus = 4 }, new { questId = 12, name = "Q2", locationId = 201, questStatus = 1 }, new { questId = 13, name = "Q3", locationId = 202, questStatus = 1 } } } });
		h.Reply("ajax/crusade/info", new { result = new { eventId = 0 } });
		h.Reply("ajax/user/dailybonus", new { result = new { } });
		h.Reply("ajax/elite/rankingreward", new { result = new { receiveReward = true, presentNum = 7 } });
	}

	[Fact]
	public void Scratch()
	{
		using var h = new GameHarness();
		Boot(h);
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.World);
		Assert.True(GameHarness.RunUntil(() => UnityEngine.Object.FindObjectsOfType<UI_WorldArea>().Length > 0, 600));
		UI_WorldArea area2 = UnityEngine.Object.FindObjectsOfType<UI_WorldArea>().First(a => a.m_Area.areaId == 2);
		area2.transform.Find("Area").gameObject.SendMessage("OnClick");
		GameHarness.RunUntil(() => UnityEngine.Object.FindObjectsOfType<UI_AreaLocation>().Length > 0, 900);
		GameHarness.RunUntil(() => false, 200);
		foreach (var e in EngineLoop.exceptions) Console.WriteLine(e);
		Console.WriteLine(string.Join("\n", h.Server.Received.Select(r => r.Key + " " + r.Value)));
	}
}
