using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Coop play through the coop relay (GameServer.CoopRelay on a free port): this game, booted by the
/// program's scenes, meets another game's coop client in the room the server stand-in names.
/// </summary>
public class CoopTests
{
	/// <summary>
	/// The room of users 1 (its owner) and 2, on the relay. The owner's game is another device: its
	/// coop client (as the Common scene holds it, example/Host.cs) has made the room as user 1. This
	/// game (user 2) is booted to the title, opens the area map of a coop area and taps the map's
	/// coop button (ajax/coop/joinnormal), which takes it into the room (fromMap false: joins from the
	/// title as that button does, for a quest set out from the title). Returns the owner's client
	/// once both are connected.
	/// </summary>
	static CoopManager Meet(GameHarness h, GameServer.CoopRelay relay, bool fromMap = true)
	{
		var card = new { cardId = InGameSetup.SwordCardId, modelId = InGameSetup.SwordCardId, level = 1, hp = 1000, atk = 100, def = 50, comboNum = 1 };
		var slots = new[] { 1, 2 }.Select(id => new { status = 20, userInfo = new { userId = id, name = "user" + id, card, weapon = new { wId = 10001 } } });
		var room = new { result = new { userLobby = new { id = "lobby-7", hostUserId = 1, slotInfos = slots, questId = 1, wsHost = relay.Host, wsPorts = new[] { relay.Port } },
			questInfo = new { questId = 1, locationId = 1, name = "Quest" }, locationInfo = new { locationId = 1, name = "Forest" } } };
		foreach (string path in new[] { "create", "joinnormal", "server" }) h.Reply("ajax/coop/" + path, room);
		h.Reply("ajax/world/list", new { result = new { worlds = new[] { new { worldId = 1 } } } });
		h.Reply("ajax/area/list", new { result = new { worldId = 1, areas = new[] { new { areaId = 2, areaStatus = 2 } } } });
		h.Reply("ajax/quest/list", new { result = new { coopFlag = 1, locations = new[] { new { locationId = 1, name = "Forest" } }, quests = new[] { new { questId = 1, locationId = 1, questStatus = 1 } } } });
		foreach (string path in new[] { "crusade/info", "user/dailybonus", "elite/rankingreward" }) h.Reply("ajax/" + path, new { result = new { } });
		GameObject ownersDevice = GameHarness.Create("Owner", typeof(KtbWebSocket), typeof(CoopManager));
		Object.DontDestroyOnLoad(ownersDevice);
		CoopManager owner = ownersDevice.GetComponent<CoopManager>();
		Host.Boot();
		Assert.True(GameHarness.RunUntil(Host.IsTitleShown));

		GlobalDataManager data = Singleton<GlobalDataManager>.I;
		data.m_Player.info.id = 1;
		owner.gameType = CoopManager.GameType.Single2p;
		App.Network.Error? error = null;
		owner.CreateRoom(1, "", 0, false, false, 0, e => error = e);
		Assert.True(GameHarness.RunUntil(() => error == App.Network.Error.None));

		data.m_Player.info.id = 2;
		data.m_Player.decks = new System.Collections.Generic.List<DeckModel.Param> { new DeckModel.Param { units = { InGameSetup.Unit(InGameSetup.SwordCardId, 0) } } };
		if (!fromMap)
		{
			// As the map's coop button does it (UI_Area's CoopInfo.JoinNormalRoom, then the room's quest).
			Singleton<CoopManager>.I.gameType = CoopManager.GameType.Single2p;
			Singleton<CoopManager>.I.JoinNormalRoom(2, e => error = e);
			Assert.True(GameHarness.RunUntil(() => Singleton<KtbWebSocket>.I.IsConnected()));
			data.m_CurrentQuest = Singleton<CoopManager>.I.RoomInfo.questInfo;
			data.m_CurrentLocation = Singleton<CoopManager>.I.RoomInfo.locationInfo;
			System.Threading.Thread.Sleep(50);
			return owner;
		}
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Area);
		Transform coopButton = null;
		Assert.True(GameHarness.RunUntil(() => Area() != null && (coopButton = Area().transform.Find("Map/Buttons/Button Coop")).gameObject.activeInHierarchy));
		coopButton.gameObject.SendMessage("OnClick");
		Assert.True(GameHarness.RunUntil(() => Area().transform.Find("Coop").gameObject.activeInHierarchy
			&& owner.GetComponent<KtbWebSocket>().IsConnected() && Singleton<KtbWebSocket>.I.IsConnected()));
		System.Threading.Thread.Sleep(50);	// the relay takes a member into the room just after its handshake
		return owner;
	}

	static UI_Area Area() { return Object.FindObjectsOfType<UI_Area>().FirstOrDefault(); }

	static CoopManager.ClientInfo Member(CoopManager coop, int userId)
	{
		return coop.ClientList.Single(c => c != null && c.userId == userId);
	}

	/// <summary>
	/// The map's coop button stays in the room it joined (no room of its own is made); in it, the
	/// guest's ready (the room's ok button) reaches the owner, and the owner's start confirmation
	/// reaches the guest.
	/// </summary>
	[Fact]
	public void TwoGamesMeetInOneRoomAndSeeEachOthersPackets()
	{
		using var h = new GameHarness();
		using var relay = new GameServer.CoopRelay(GameHarness.FreePort());
		relay.Start();
		CoopManager owner = Meet(h, relay);
		CoopManager guest = Singleton<CoopManager>.I;
		Assert.Single(h.Server.Received, r => r.Key == "ajax/coop/create");	// the owner's
		Assert.True(owner.IsRoomOwner() && !guest.IsRoomOwner() && guest.IsCoop);

		OutGameSetup.Press(Area().gameObject, "Coop/Button (btn_coop_yes)");
		Assert.True(GameHarness.RunUntil(() => Member(owner, 2).status == CoopManager.ClientStatus.READY));
		owner.PrepareInvokeMatch();
		Assert.True(GameHarness.RunUntil(() => Member(guest, 1).status == CoopManager.ClientStatus.CONFIRM));
		Assert.Empty(EngineLoop.exceptions);
	}

	/// <summary>
	/// The owner starts the quest (its PLAYING status) and this game goes in with it, mirroring the
	/// boss; when the owner leaves, this game hosts: the boss is its own original, run by its AI, and
	/// a hit on it is taken here.
	/// </summary>
	[Fact]
	public void WhenTheOwnerLeavesTheNextMemberRunsTheBoss()
	{
		using var h = new GameHarness();
		using var relay = new GameServer.CoopRelay(GameHarness.FreePort());
		relay.Start();
		QuestGenerateModel.Param quest = InGameSetup.Quest(InGameSetup.MonsterId);
		quest.stages[0].enemies[0].boss = 1;
		h.Reply("ajax/quest/generate", new { result = quest });
		CoopManager owner = Meet(h, relay, false);
		owner.enabled = false;	// the owner's game plays on its own device; here it only starts and leaves

		owner.SendRoomPacketBroadcast(new Coop_Model_ClientStatus { status = (int)CoopManager.ClientStatus.PLAYING }, true, false);
		Assert.True(GameHarness.RunUntil(() => Singleton<StageManager>.IsValid() && Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying
			&& Singleton<CharacterManager>.I.GetEnemies().Count() == 1));
		Character boss = Singleton<CharacterManager>.I.GetEnemies().Single();
		Assert.True(boss.IsMirror && !Singleton<CoopManager>.I.IsHostPlayer());
		boss.Damage(new DamageData { DamageValue = 100 });
		Assert.Equal(boss.MaxHp, boss.Hp);	// a mirror's hit goes to the host

		owner.LeaveRoom(null);
		Assert.True(GameHarness.RunUntil(() => boss.IsOriginal));
		Assert.True(Singleton<CoopManager>.I.IsHostPlayer());
		Assert.IsType<EnemyAIController>(boss.controller);
		boss.Damage(new DamageData { DamageValue = 100 });
		Assert.Equal(boss.MaxHp - 100, boss.Hp);
		Assert.Empty(EngineLoop.exceptions);
	}

	/// <summary>
	/// The owner is gone without a word (no LEAVE sent): its game dropped, and the relay tells the
	/// room; or the coop server itself is gone, and this game sees its socket drop. Either way the
	/// owner has left for this game, which hosts from then on.
	/// </summary>
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void ADroppedOwnerIsSeenLeaving(bool relayGone)
	{
		using var h = new GameHarness();
		using var relay = new GameServer.CoopRelay(GameHarness.FreePort());
		relay.Start();
		CoopManager owner = Meet(h, relay);
		CoopManager guest = Singleton<CoopManager>.I;
		Assert.False(guest.IsHostPlayer());

		if (relayGone) relay.Stop();
		else Object.Destroy(owner.gameObject);
		Assert.True(GameHarness.RunUntil(() => Member(guest, 1).status == CoopManager.ClientStatus.LEAVE));
		Assert.True(guest.IsHostPlayer() && guest.IsSinglePlayer());
		Assert.Empty(EngineLoop.exceptions);
	}
}
