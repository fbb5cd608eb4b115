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
	/// coop client (as the Common scene holds it, example/Host.cs) makes the room as user 1; this
	/// game (user 2) is booted to the title and joins it as the map's coop button does
	/// (ajax/coop/joinnormal, 2-player coop). Returns the owner's client once both are connected.
	/// </summary>
	static CoopManager Meet(GameHarness h, GameServer.CoopRelay relay)
	{
		var slots = new[] { 1, 2 }.Select(id => new { status = 20, userInfo = new { userId = id, name = "user" + id, card = new { cardId = InGameSetup.SwordCardId, modelId = InGameSetup.SwordCardId, level = 1, hp = 1000, atk = 100, def = 50, comboNum = 1 }, weapon = new { wId = 10001 } } });
		var room = new { result = new { userLobby = new { id = "lobby-7", hostUserId = 1, slotInfos = slots, questId = 1, wsHost = relay.Host, wsPorts = new[] { relay.Port } },
			questInfo = new { questId = 1, name = "Quest" }, locationInfo = new { locationId = 1, name = "Forest" } } };
		h.Reply("ajax/coop/create", room);
		h.Reply("ajax/coop/joinnormal", room);
		GameObject ownersDevice = GameHarness.Create("Owner", typeof(KtbWebSocket), typeof(CoopManager));
		Object.DontDestroyOnLoad(ownersDevice);
		CoopManager owner = ownersDevice.GetComponent<CoopManager>();
		Host.Boot();
		Assert.True(GameHarness.RunUntil(Host.IsTitleShown));

		GlobalDataManager data = Singleton<GlobalDataManager>.I;
		data.m_Player.decks = new System.Collections.Generic.List<DeckModel.Param> { new DeckModel.Param { units = { InGameSetup.Unit(InGameSetup.SwordCardId, 0) } } };
		foreach (CoopManager coop in new[] { owner, Singleton<CoopManager>.I })
		{
			data.m_Player.info.id = (coop == owner) ? 1 : 2;
			coop.gameType = CoopManager.GameType.Single2p;
			App.Network.Error? error = null;
			if (coop == owner) coop.CreateRoom(1, "", 0, false, false, 0, e => error = e);
			else coop.JoinNormalRoom(2, e => error = e);
			Assert.True(GameHarness.RunUntil(() => error != null));
			Assert.Equal(App.Network.Error.None, error);
		}
		data.m_CurrentQuest = Singleton<CoopManager>.I.RoomInfo.questInfo;	// as the map's coop button takes the room's
		data.m_CurrentLocation = Singleton<CoopManager>.I.RoomInfo.locationInfo;
		Assert.True(GameHarness.RunUntil(() => owner.GetComponent<KtbWebSocket>().IsConnected() && Singleton<KtbWebSocket>.I.IsConnected()));
		System.Threading.Thread.Sleep(50);	// the relay takes a member into the room just after its handshake
		return owner;
	}

	static CoopManager.ClientInfo Member(CoopManager coop, int userId)
	{
		return coop.ClientList.Single(c => c != null && c.userId == userId);
	}

	[Fact]
	public void TwoGamesMeetInOneRoomAndSeeEachOthersPackets()
	{
		using var h = new GameHarness();
		using var relay = new GameServer.CoopRelay(GameHarness.FreePort());
		relay.Start();
		CoopManager owner = Meet(h, relay);
		CoopManager guest = Singleton<CoopManager>.I;
		Assert.True(owner.IsRoomOwner() && !guest.IsRoomOwner());
		Assert.Same(Member(guest, 1), guest.buddyInfo);

		// The guest is ready (the room's ok button), the owner confirms the start.
		guest.GetLocalClientInfo().status = CoopManager.ClientStatus.READY;
		guest.SendRoomPacketBroadcast(new Coop_Model_ClientStatus { status = (int)CoopManager.ClientStatus.READY }, true, false);
		Assert.True(GameHarness.RunUntil(() => Member(owner, 2).status == CoopManager.ClientStatus.READY));
		bool confirm = false;
		guest.OnConfirm += () => confirm = true;
		owner.PrepareInvokeMatch();
		Assert.True(GameHarness.RunUntil(() => confirm && Member(guest, 1).status == CoopManager.ClientStatus.CONFIRM));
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
		CoopManager owner = Meet(h, relay);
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
		guest.IsCoop = true;
		Assert.False(guest.IsHostPlayer());

		if (relayGone) relay.Stop();
		else Object.Destroy(owner.gameObject);
		Assert.True(GameHarness.RunUntil(() => Member(guest, 1).status == CoopManager.ClientStatus.LEAVE));
		Assert.True(guest.IsHostPlayer() && guest.IsSinglePlayer());
		Assert.Empty(EngineLoop.exceptions);
	}
}
