using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The town: entered through OutGameManager (prefab Town/TownManager), the town master and the
/// player's town from the server stand-in; its shop, carpenters, production and missions.
/// </summary>
public class TownTests
{
	// House (bId 1, two levels) and an aether well (bId 2); region 1 has cells (2,2) and (3,2) and a
	// street at (4,2), region 2 adds (5,2).
	internal static readonly object Master = new { result = new {
		carpenterNumMax = 3, skipCrystalPerSecond = 60,
		cityBuildableMasterArr = new[] { new { level = 1, bId = 1, bLevel = 1, bNum = 2 }, new { level = 1, bId = 2, bLevel = 1, bNum = 1 } },
		cityBuildingMasterArr = new object[] {
			new { bId = 1, category = 0, shop = 1, name = "House", cityBuildlingLevelMasterArr = new[] {
				new { bId = 1, bLevel = 1, modelId = "house1", money = 100, buildTime = 1, productionValue = 10, productionTime = 1, productionMax = 50 },
				new { bId = 1, bLevel = 2, modelId = "house2", money = 200, buildTime = 100, productionValue = 20, productionTime = 1, productionMax = 90 } } },
			new { bId = 2, category = 3, shop = 1, name = "Well", cityBuildlingLevelMasterArr = new[] {
				new { bId = 2, bLevel = 1, modelId = "well1", money = 100, buildTime = 1, productionValue = 5, productionTime = 1, productionMax = 20 } } } },
		cityRegionMasterArr = new[] { new { id = 1, carpenter2PosX = 1 }, new { id = 2, carpenter2PosX = 1 } },
		cityPosMasterArr = new[] { new { regionId = 1, posX = 2, posZ = 2, status = 0 }, new { regionId = 1, posX = 3, posZ = 2, status = 0 },
			new { regionId = 1, posX = 4, posZ = 2, status = 1 }, new { regionId = 2, posX = 5, posZ = 2, status = 0 } } } };

	/// <summary>
	/// One building record at row z 2. Status 0 with no time left is a finished building, and
	/// status 1 with a positive buildRestTime is one under construction. spendTime is the number of
	/// produced seconds, 30 by default. rest and spend are passed as strings. level selects the
	/// bLevel.
	/// </summary>
	static object House(int ubId, int x, int status = 0, string rest = "0", string spend = "30", int bId = 1, int level = 1)
	{
		return new { ubId, bId, bLevel = level, posX = x, posZ = 2, status, buildRestTime = rest, spendTime = spend };
	}

	/// <summary>
	/// Town info for region 1 with one carpenter, a price of 100 crystals for the next carpenter,
	/// and the town mission flag on. The buildings are listed as given.
	/// </summary>
	internal static object Town(params object[] buildings)
	{
		return new { result = new { regionId = 1, carpenterNum = 1, crystalForCarpenter = 100, hasTownMission = 1, userCityBuildingArr = buildings } };
	}

	/// <summary>Boots to the title, then enters the town the server stand-in describes.</summary>
	static TownManager Enter(GameHarness h, object town)
	{
		Host.Boot();
		Assert.True(GameHarness.RunUntil(Host.IsTitleShown));
		h.Reply("ajax/assetbundle/version", new { result = new { } });
		h.Reply("ajax/city/master", Master);
		h.Reply("ajax/city/info", town);
		// Set after the title is shown: level 5, 1000 gold and 10 crystals. The tests' expected
		// bodies and figures start from these values.
		UserStatusModel.Param status = Singleton<GlobalDataManager>.I.m_Player.status;
		status.level = 5;
		status.money = 1000;
		status.crystal = 10;
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Town);
		// The town counts as entered once the TownManager singleton exists and at least one
		// carpenter has spawned. Five more frames follow before it is returned.
		Assert.True(GameHarness.RunUntil(() => Singleton<TownManager>.IsValid() && Carpenters().Length > 0));
		EngineLoop.RunFrames(5);
		return Singleton<TownManager>.I;
	}

	static TownCarpenterController[] Carpenters()
	{
		return UnityEngine.Object.FindObjectsOfType<TownCarpenterController>();
	}

	/// <summary>
	/// Presses the button found at this path under the town manager's object, then runs three
	/// frames for its handler and any request.
	/// </summary>
	static void Press(string path)
	{
		OutGameSetup.Press(Singleton<TownManager>.I.gameObject, path);
		EngineLoop.RunFrames(3);
	}

	// The top menu's figure of the player's status.
	static string TopMenu(string label)
	{
		return ItemsPlayer.Text(Singleton<OutGameManager>.I.Menu, "TopMenu/" + label);
	}

	static string CarpenterLabel()
	{
		// Reads free carpenters over all carpenters as the tests use it: "0/1" while the one
		// carpenter builds, "1/1" once it is back.
		return Singleton<TownManager>.I.transform.Find("TownPanel/CarpenterMenu/Carpenter/Value").GetComponent<UILabel>().text;
	}

	// A finger (the engine's mouse) put down at one point, moved over frames to another and lifted.
	static void Touch(Vector3 from, Vector3 to)
	{
		Input.mousePosition = from;
		Input.SetMouseButton(0, true);
		EngineLoop.RunFrame();
		// Four moves at 1/4, 1/2, 3/4 and the whole way, one frame each, so the pointer drags
		// through. Passing the same point twice makes a tap.
		for (int i = 1; i <= 4; i++)
		{
			Input.mousePosition = Vector3.Lerp(from, to, i / 4f);
			EngineLoop.RunFrame();
		}
		Input.SetMouseButton(0, false);
		// Thirty frames after the finger lifts let the tap or drop be handled.
		EngineLoop.RunFrames(30);
	}

	[Fact]
	public void ATapSelectsABuildingADragMovesItAPinchZooms()
	{
		using var h = new GameHarness();
		// One house at cell (3, 2). Its screen point under the 3D camera is where the tap lands,
		// and the tap selects the house and opens its menu.
		TownManager town = Enter(h, Town(House(5, 3)));
		h.Reply("ajax/city/move", new { result = new { userStatus = new { level = 5, money = 1000 } } });
		Building house = town.Buildings.Single();
		Camera camera = Singleton<CameraManager>.I.root3D;
		Vector3 at = camera.WorldToScreenPoint(house.transform.position);
		Touch(at, at);
		Assert.Same(house, town.GetTargetBuilding());
		Assert.True(town.transform.Find("TownPanel/BuildingMenu").gameObject.activeSelf);

		Press("TownPanel/BuildingMenu/Button Move");
		EngineLoop.RunFrames(30);
		Assert.Equal(Building.MOVE_STATE.MOVING, house.MoveStateMode);
		// Dragging from the house to the world point of cell (2, 2) moves it to grid x 2. Decide
		// then sends the move and returns the house to STANDBY.
		Touch(camera.WorldToScreenPoint(house.transform.position), camera.WorldToScreenPoint(town.GetGridPosition(2, 2)));
		Assert.Equal(2, house.GridX);
		Press("TownPanel/BuildingMoveMenu/Button Decide");
		Assert.True(GameHarness.RunUntil(() => house.MoveStateMode == Building.MOVE_STATE.STANDBY));
		Assert.Equal("{\"ubId\":5,\"posX\":2,\"posZ\":2}", h.Server.Received.Single(r => r.Key == "ajax/city/move").Value);

		// two fingers moving apart bring the camera closer
		Polar polar = camera.GetComponent<TownCamera>().normalPolar;
		float distance = polar.d;
		// The finger spread grows from 100 px to 300 px, an increase of 200 px. At 0.05 per pixel,
		// the camera distance must drop by 10.
		Input.SetTouches(new Vector2(400f, 300f), new Vector2(500f, 300f));
		EngineLoop.RunFrame();
		Input.SetTouches(new Vector2(300f, 300f), new Vector2(600f, 300f));
		EngineLoop.RunFrame();
		Assert.Equal(distance - 200f * 0.05f, polar.d, 3);
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void AShopBuildingIsBuiltByACarpenterAndCompletes()
	{
		using var h = new GameHarness();
		TownManager town = Enter(h, Town());
		// The build reply returns ubId 11 under construction with 1 s left, and money falls to
		// 900.
		h.Reply("ajax/city/build", new { result = new { userStatus = new { level = 5, money = 900 }, building = House(11, 2, 1, "1", "0") } });
		h.Reply("ajax/city/complete", new { result = new { regionId = 1, userStatus = new { level = 5, money = 900 } } });

		Press("TownPanel/TownMainMenu/Button Shop");
		Press("TownPanel/ShopMenu/Category/Button House");
		UnityEngine.Object.FindObjectsOfType<ShopBuildingListItem>().Single().transform.Find("Button Build").gameObject.SendMessage("OnClick");
		Press("TownPanel/BuildingConfirm/Button OK");
		Building building = town.GetTargetBuilding();
		Assert.Equal(Building.MOVE_STATE.MOVING, building.MoveStateMode);
		Press("TownPanel/BuildingMoveMenu/Button Decide");

		TownCarpenterController carpenter = Carpenters().Single();
		// After Decide sends the build, the one carpenter takes the new building as its target, so
		// the label reads 0/1.
		Assert.True(GameHarness.RunUntil(() => carpenter.targetHouse == building));
		Assert.Equal("0/1", CarpenterLabel());
		Assert.True(building.IsConstructing);
		Assert.Equal(900, Singleton<GlobalDataManager>.I.m_Player.status.money);
		// the time runs out: the completion is sent, the carpenter goes home
		Assert.True(GameHarness.RunUntil(() => !building.IsConstructing, 3000));
		Assert.True(carpenter.IsFree);
		Assert.Equal("1/1", CarpenterLabel());
		Assert.Contains(building.Info, Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr);
		// The build body carries the master bId, the cell the building stood on when decided, and
		// rotation 0.
		Assert.Equal("{\"bId\":1,\"posX\":3,\"posZ\":2,\"rotation\":0}", h.Server.Received.Single(r => r.Key == "ajax/city/build").Value);
		Assert.Empty(EngineLoop.exceptions);
	}

	[Theory]
	[InlineData(1, "ajax/city/money", "{\"ubId\":5}", 50)]
	[InlineData(2, "ajax/city/aether", "{\"id\":5}", 20)]
	public void PiledUpProductionIsPickedAsGoldOrAether(int bId, string path, string body, int piled)
	{
		using var h = new GameHarness();
		// 30 s produced at 10 (5) a second, up to 50 (20); the one under construction makes nothing
		TownManager town = Enter(h, Town(House(5, 3, bId: bId), House(6, 2, 1, "100")));
		Building building = town.Buildings.First(b => b.Info.ubId == 5);
		// For the house, 30 s at 10 a second is 300, capped at 50. For the well, 30 s at 5 a
		// second is 150, capped at 20. The building under construction holds 0.
		Assert.Equal(piled, building.ProductionValue);
		Assert.Equal(0, town.Buildings.First(b => b.Info.ubId == 6).ProductionValue);
		h.Reply("ajax/city/money", new { result = new { userStatus = new { level = 5, money = 1050 }, addMoney = 50 } });
		h.Reply("ajax/city/aether", new { result = new { addAether = 20 } });

		// Single: the building under construction shows no production icon.
		ProductionValueIcon icon = UnityEngine.Object.FindObjectsOfType<ProductionValueIcon>().Single();
		Assert.True(icon.IsShow());
		icon.gameObject.SendMessage("OnClick");
		Assert.True(GameHarness.RunUntil(() => building.ProductionValue == 0 && !icon.IsShow()));
		Assert.Equal(body, h.Server.Received.Single(r => r.Key == path).Value);
		// The picked amount is shown as "+50" or "+20".
		Assert.Equal("+" + piled, town.transform.Find("TownPanel/AddValue/Label").GetComponent<UILabel>().text);
		// Only the gold pick changes money, to the reply's 1050, which the top menu shows as
		// "1,050". Picking aether leaves the 1000 set by Enter.
		Assert.Equal(bId == 1 ? 1050 : 1000, Singleton<GlobalDataManager>.I.m_Player.status.money);
		Assert.True(bId != 1 || TopMenu("LabelMoney") == "1,050");
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void ADecisionNeedsAFreeCellAndAFreeCarpenter()
	{
		using var h = new GameHarness();
		// One built house at (3, 2), and the only carpenter is busy on a well under construction
		// at (5, 2).
		TownManager town = Enter(h, Town(House(5, 3), House(6, 5, 1, "100", bId: 2)));
		h.Reply("ajax/city/build", new { result = new { building = House(11, 2, 1, "100", "0") } });
		Press("TownPanel/TownMainMenu/Button Shop");
		Press("TownPanel/ShopMenu/Category/Button House");
		UnityEngine.Object.FindObjectsOfType<ShopBuildingListItem>().Single().transform.Find("Button Build").gameObject.SendMessage("OnClick");
		Press("TownPanel/BuildingConfirm/Button OK");
		Building building = town.GetTargetBuilding();

		foreach (int x in new[] { 3, 4, 2 })	// taken, a street, free (but the one carpenter is busy)
		{
			building.SetPosition(x, 2, false);
			Press("TownPanel/BuildingMoveMenu/Button Decide");
			// Every refused cell opens a notice answered with OK, and the new building stays in
			// MOVING. No build request is sent.
			OutGameSetup.Answer("OnButtonOK");
			Assert.Equal(Building.MOVE_STATE.MOVING, building.MoveStateMode);
		}
		Assert.False(h.Sent("ajax/city/build"));
		// Cancel drops the unplaced building, leaving the two from the town info.
		Press("TownPanel/BuildingMoveMenu/Button Cancel");
		EngineLoop.RunFrames(2);
		Assert.Equal(2, town.Buildings.Count);
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void AConstructionIsCancelledOrFinishedWithCrystals()
	{
		using var h = new GameHarness();
		// Two constructions: a new house (ubId 11) with 100 s left, and an upgrade to level 2
		// (ubId 12) with 130 s left.
		TownManager town = Enter(h, Town(House(11, 2, 1, "100", "0"), House(12, 3, 1, "130", "0", level: 2)));
		h.Reply("ajax/city/cancel", new { result = new { userStatus = new { level = 5, money = 1100, crystal = 10 }, addMoney = 100 } });
		h.Reply("ajax/city/complete", new { result = new { regionId = 1, userStatus = new { level = 5, money = 1100, crystal = 7 } } });
		Building first = town.Buildings.First(b => b.Info.ubId == 11);
		Building upgrade = town.Buildings.First(b => b.Info.ubId == 12);

		// cancelled: a new building goes and its gold comes back
		town.SelectBuilding(first);
		Press("TownPanel/BuildingMenu/Button Cancel");
		OutGameSetup.Answer("OnButtonYes");
		Assert.True(GameHarness.RunUntil(() => !town.Buildings.Contains(first)));
		Assert.DoesNotContain(first.Info, Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr);
		// The reply's money of 1100 is the 1000 from Enter plus the 100 refunded.
		Assert.Equal(1100, Singleton<GlobalDataManager>.I.m_Player.status.money);

		// 130 s left at 60 s a crystal: 3 crystals
		town.SelectBuilding(upgrade);
		Press("TownPanel/BuildingMenu/Button Skip");
		OutGameSetup.Answer("OnButtonYes");
		Assert.True(GameHarness.RunUntil(() => !upgrade.IsConstructing));
		// The complete body carries the crystals spent and the 10 crystals held.
		Assert.Equal("{\"ubId\":12,\"bUseCrystal\":3,\"nowCrystal\":10}", h.Server.Received.Single(r => r.Key == "ajax/city/complete").Value);
		// The skipped upgrade finishes at level 2, the level its record already held.
		Assert.Equal(2, upgrade.Info.bLevel);
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void ACompletionOpeningANewRegionRebuildsTheTown()
	{
		using var h = new GameHarness();
		TownManager town = Enter(h, Town(House(11, 2, 1, "1", "0")));
		// Cell (5, 2) belongs to region 2, so it cannot take a building while the town is in
		// region 1.
		Assert.False(town.IsPlaceable(5, 2, null));
		h.Reply("ajax/city/complete", new { result = new { regionId = 2, userStatus = new { level = 5 } } });
		h.Reply("ajax/city/info", new { result = new { regionId = 2, carpenterNum = 1, userCityBuildingArr = new[] { House(11, 2) } } });
		Assert.True(GameHarness.RunUntil(() => h.Sent("ajax/city/complete")));
		// The completion reply moves the town to region 2, which triggers a second city/info
		// request and rebuilds the carpenters. After that, (5, 2) is placeable.
		Assert.True(GameHarness.RunUntil(() => h.Server.Received.Count(r => r.Key == "ajax/city/info") == 2 && Carpenters().Length == 1, 3000));
		Assert.True(town.IsPlaceable(5, 2, null));
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void AStoredBuildingIsListedInStorageAndPlacedAgain()
	{
		using var h = new GameHarness();
		TownManager town = Enter(h, Town(House(5, 3, level: 2)));
		h.Reply("ajax/city/keep", new { result = new { userStatus = new { level = 5, money = 1000 } } });
		h.Reply("ajax/city/move", new { result = new { userStatus = new { level = 5, money = 1000 } } });
		Building building = town.Buildings.Single();
		town.SelectBuilding(building);
		Press("TownPanel/BuildingMenu/Button Storage");
		OutGameSetup.Answer("OnButtonYes");
		// Storing removes the building from the town but keeps its record, now with Storage status
		// and its level 2.
		Assert.True(GameHarness.RunUntil(() => town.Buildings.Count == 0));
		TownModel.BuiltBuildingInfo stored = Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.Single();
		Assert.Equal((int)BuildingModel.Status.Storage, stored.status);

		Press("TownPanel/TownMainMenu/Button Shop");
		Press("TownPanel/ShopMenu/Category/Button Storage");
		UnityEngine.Object.FindObjectsOfType<ShopBuildingListItem>().Single().transform.Find("Button Build").gameObject.SendMessage("OnClick");
		EngineLoop.RunFrames(3);
		building = town.GetTargetBuilding();
		// Building from storage reuses the same record object, so deciding a cell sends a move
		// rather than a build. The record returns to Normal status at its old level.
		Assert.Same(stored, building.Info);
		building.SetPosition(2, 2, false);
		Press("TownPanel/BuildingMoveMenu/Button Decide");
		Assert.True(GameHarness.RunUntil(() => building.MoveStateMode == Building.MOVE_STATE.STANDBY));
		Assert.Equal("{\"ubId\":5,\"posX\":2,\"posZ\":2}", h.Server.Received.Single(r => r.Key == "ajax/city/move").Value);
		Assert.Equal((int)BuildingModel.Status.Normal, stored.status);
		Assert.Equal(2, stored.bLevel);
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void ACarpenterIsAddedForCrystals()
	{
		using var h = new GameHarness();
		TownManager town = Enter(h, Town());
		// The reply gives two carpenters, 50 crystals left and 200 crystals for the next
		// carpenter.
		h.Reply("ajax/city/carpenter", new { result = new { carpenterNum = 2, crystal = 50, crystalForCarpenter = 200 } });
		Press("TownPanel/CarpenterMenu/Carpenter/Button Add");
		// 10 crystals, 100 needed: the purchase is offered instead
		Press("TownPanel/CarpenterMenu/AddMenu/Dialog/Button Action");
		OutGameSetup.Answer("OnButtonNo");
		Assert.False(h.Sent("ajax/city/carpenter"));

		// 150 crystals now cover the price of 100.
		Singleton<GlobalDataManager>.I.m_Player.status.crystal = 150;
		Press("TownPanel/CarpenterMenu/AddMenu/Dialog/Button Action");
		OutGameSetup.Answer("OnButtonYes");
		Assert.True(GameHarness.RunUntil(() => Carpenters().Length == 2));
		// The body sends the carpenter count before buying and the crystals held. The labels then
		// take the reply's count and its 50 crystals.
		Assert.Equal("{\"nowCarpenterNum\":1,\"nowCrystal\":150}", h.Server.Received.Single(r => r.Key == "ajax/city/carpenter").Value);
		Assert.Equal("2/2", CarpenterLabel());
		Assert.Equal("50", TopMenu("LabelCrystal"));
		// A successful purchase closes the add menu.
		Assert.False(town.transform.Find("TownPanel/CarpenterMenu/AddMenu").gameObject.activeSelf);
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void TheMissionBalloonOpensTheMissionList()
	{
		using var h = new GameHarness();
		TownManager town = Enter(h, Town(House(5, 3)));
		h.Reply("ajax/citymission/list", new { result = new { userTownMissions = new[] { new { id = "1", name = "Build", status = "1/2" } } } });
		GameObject balloon = town.transform.Find("TownPanel/MissionBalloon").gameObject;
		// Shown because Town sets hasTownMission. Setting hasTownMissionClear switches the balloon
		// to its Clear look after two frames.
		Assert.True(balloon.activeSelf);
		Singleton<GlobalDataManager>.I.m_Player.status.hasTownMissionClear = 1;
		EngineLoop.RunFrames(2);
		Assert.True(balloon.transform.Find("Clear").gameObject.activeSelf);
		Assert.False(balloon.transform.Find("InProgress").gameObject.activeSelf);

		balloon.SendMessage("OnClick");
		Assert.True(GameHarness.RunUntil(() => Singleton<UIManager>.I.CommonUI.IsOpenDialog()));
		// Clicking the balloon requests page 1 of the current list, not the log, with type 0, and
		// opens a dialog.
		Assert.Equal("{\"page\":1,\"isLog\":false,\"type\":0}", h.Server.Received.Single(r => r.Key == "ajax/citymission/list").Value);
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void ACitizenGreetsOncePerDay()
	{
		using var h = new GameHarness();
		var card = new { ucId = "77", cardId = 10100000, name = "Cit", love = 10, loveMax = 10 };
		TownManager town = Enter(h, new { result = new { regionId = 1, carpenterNum = 1,
			walkCardArr = new[] { new { ucId = "77", card, greetFlag = 1 } } } });
		h.Reply("ajax/city/greet", new { result = new { card = new { ucId = "77", cardId = 10100000, name = "Cit", love = 11, loveMax = 10 } } });
		Assert.True(GameHarness.RunUntil(() => UnityEngine.Object.FindObjectsOfType<TownCharacter>().Length == 1));
		TownCharacter citizen = UnityEngine.Object.FindObjectsOfType<TownCharacter>().Single();
		GameObject balloon = town.transform.Cast<Transform>().Single(t => t.name.StartsWith("CitizenEventLogo")).gameObject;
		Assert.True(balloon.activeSelf);	// love at its max with the last talk locked

		balloon.SendMessage("OnClick");
		// The greeting returns the card at love 11 and clears greetFlag to 0. A second click after
		// that sends no second greet request.
		Assert.True(GameHarness.RunUntil(() => citizen.WalkCard.card.love == 11));
		Assert.Equal(0, citizen.WalkCard.greetFlag);
		balloon.SendMessage("OnClick");
		EngineLoop.RunFrames(30);
		Assert.Single(h.Server.Received, r => r.Key == "ajax/city/greet");
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void ACitizensOpenTalkIsPlayedPageByPageAndItsEndSent()
	{
		using var h = new GameHarness();
		// The card's first talk event is in status 1, which is what opens the talk from the
		// citizen's balloon.
		var card = new { ucId = "77", cardId = 10100000, name = "Cit", love = 10, loveMax = 10, talkEventName0 = "00000001", talkEventName0Status = 1 };
		TownManager town = Enter(h, new { result = new { regionId = 1, carpenterNum = 1, walkCardArr = new[] { new { ucId = "77", card, greetFlag = 1 } } } });
		h.Reply("ajax/city/endtalkevent", new { result = new { card = new { ucId = "77", cardId = 10100000, name = "Cit", love = 10, loveMax = 10, talkEventName0 = "00000001", talkEventName0Status = 2 } } });
		Assert.True(GameHarness.RunUntil(() => UnityEngine.Object.FindObjectsOfType<TownCharacter>().Length == 1));
		town.transform.Cast<Transform>().Single(t => t.name.StartsWith("CitizenEventLogo")).gameObject.SendMessage("OnClick");
		UI_Talk talk = UnityEngine.Object.FindObjectsOfType<UI_Talk>().Single();
		Assert.Equal("Hello.", talk.transform.Find("Label Body").GetComponent<UILabel>().text);
		// Each click turns a page. The click on the last page closes the talk and sends
		// endtalkevent.
		talk.gameObject.SendMessage("OnClick");
		Assert.Equal("See you.", talk.transform.Find("Label Body").GetComponent<UILabel>().text);
		talk.gameObject.SendMessage("OnClick");
		Assert.True(GameHarness.RunUntil(() => h.Sent("ajax/city/endtalkevent") && UnityEngine.Object.FindObjectsOfType<UI_Talk>().Length == 0));
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void LeavingAndComingBackLoadsTheTownAgain()
	{
		using var h = new GameHarness();
		TownManager town = Enter(h, Town(House(5, 3)));
		// A second info reply with two buildings. Changing to the Town scene again keeps the same
		// TownManager, which loads the buildings again and keeps one carpenter.
		h.Reply("ajax/city/info", Town(House(5, 3), House(6, 2)));
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Town);
		Assert.True(GameHarness.RunUntil(() => town.Buildings.Count == 2 && Carpenters().Length == 1));
		Assert.Same(town, Singleton<TownManager>.I);
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void ALevelUpIsConfirmedAndWorkedOnUpToTheTopLevel()
	{
		using var h = new GameHarness();
		TownManager town = Enter(h, Town(House(5, 3), House(6, 2, level: 2)));
		// The reply returns ubId 5 at level 2, under construction with 100 s left. Info takes the
		// new level at once while the carpenter works on it.
		h.Reply("ajax/city/levelup", new { result = new { userStatus = new { level = 5, money = 800 }, building = House(5, 3, 1, "100", "0", level: 2) } });
		Building house = town.Buildings.First(b => b.Info.ubId == 5);
		town.SelectBuilding(house);
		Press("TownPanel/BuildingMenu/Button LevelUp");
		Press("TownPanel/BuildingConfirm/Button OK");
		TownCarpenterController carpenter = Carpenters().Single();
		Assert.True(GameHarness.RunUntil(() => carpenter.targetHouse == house));
		Assert.Equal("{\"ubId\":5}", h.Server.Received.Single(r => r.Key == "ajax/city/levelup").Value);
		Assert.True(house.IsConstructing);
		Assert.Equal(2, house.Info.bLevel);

		// the top level goes no further
		town.SelectBuilding(town.Buildings.First(b => b.Info.ubId == 6));
		// ubId 6 is already at level 2, the top level for bId 1 in the master. A notice is
		// answered with OK, and no second levelup request goes out.
		Press("TownPanel/BuildingMenu/Button LevelUp");
		OutGameSetup.Answer("OnButtonOK");
		Assert.Single(h.Server.Received, r => r.Key == "ajax/city/levelup");
		Assert.Empty(EngineLoop.exceptions);
	}
}
