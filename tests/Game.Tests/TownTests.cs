using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class TownTests
{
	[Fact]
	public void Scratch()
	{
		using var h = new GameHarness();
		Host.Boot();
		Assert.True(GameHarness.RunUntil(() => Host.IsTitleShown()));
		h.Reply("ajax/assetbundle/version", new { result = new { } });
		h.Reply("ajax/city/master", new { result = new {
			carpenterNumMax = 3, skipCrystalPerSecond = 60,
			cityBuildableMasterArr = new[] { new { level = 1, bId = 1, bLevel = 1, bNum = 2 } },
			cityBuildingMasterArr = new[] { new { bId = 1, category = 0, shop = 1, name = "House", description = "d",
				cityBuildlingLevelMasterArr = new[] { new { bId = 1, bLevel = 1, modelId = "house1", money = 100, buildTime = 2, productionValue = 10, productionTime = 1, productionMax = 50 } } } },
			cityRegionMasterArr = new[] { new { id = 1, carpenterNum = 1, carpenter1PosX = 0, carpenter1PosZ = 0 } },
			cityPosMasterArr = new[] { new { regionId = 1, posX = 2, posZ = 2, status = 0 }, new { regionId = 1, posX = 3, posZ = 2, status = 0 }, new { regionId = 1, posX = 4, posZ = 2, status = 1 } } } });
		h.Reply("ajax/city/info", new { result = new { regionId = 1, carpenterNum = 1, crystalForCarpenter = 100, hasTownMission = 1,
			userCityBuildingArr = new[] { new { ubId = 5, bId = 1, bLevel = 1, posX = 3, posZ = 2, status = 0, buildRestTime = "0", spendTime = "30" } },
			walkCardArr = new[] { new { ucId = "77", card = new { ucId = "77", cardId = 10100000, name = "Cit", love = 3 }, greetFlag = 1 } } } });
		Singleton<GlobalDataManager>.I.m_Player.status.level = 5;
		Singleton<GlobalDataManager>.I.m_Player.status.money = 1000;
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Town);
		GameHarness.RunUntil(() => Singleton<TownManager>.IsValid() && Singleton<CharacterManager>.I.characters.Count > 0, 900);
		EngineLoop.RunFrames(20);
		var town = Singleton<TownManager>.I;
		Console.WriteLine("chars " + Singleton<CharacterManager>.I.characters.Count + " cam " + town.MainCamera.LookPoint + " buildings " + town.Buildings.Count);
		var icon = UnityEngine.Object.FindObjectsOfType<ProductionValueIcon>();
		Console.WriteLine("icons " + icon.Length + " balloon " + town.transform.Find("TownPanel/MissionBalloon").gameObject.activeSelf);
		h.Reply("ajax/city/money", new { result = new { userStatus = new { level = 5, money = 1050 }, addMoney = 50 } });
		icon[0].gameObject.SendMessage("OnClick");
		GameHarness.RunUntil(() => Singleton<GlobalDataManager>.I.m_Player.status.money == 1050, 300);
		Console.WriteLine("money " + Singleton<GlobalDataManager>.I.m_Player.status.money);
		h.Reply("ajax/citymission/list", new { result = new { userTownMissions = new[] { new { id = "1", name = "Build", status = "1/2" } } } });
		town.transform.Find("TownPanel/MissionBalloon").gameObject.SendMessage("OnClick");
		GameHarness.RunUntil(() => Singleton<UIManager>.I.CommonUI.IsOpenDialog(), 300);
		Console.WriteLine("dialog " + Singleton<UIManager>.I.CommonUI.IsOpenDialog());
		foreach (var e in EngineLoop.exceptions) Console.WriteLine(e);
		Console.WriteLine(string.Join("\n", h.Server.Received.Select(r => r.Key + " " + r.Value)));
	}
}
