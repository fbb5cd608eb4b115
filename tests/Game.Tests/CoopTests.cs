using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Coop play: game clients in one process meet in a room of the game server stand-in and play
/// through the coop relay (GameServer.CoopRelay on a free port).
/// </summary>
public class CoopTests
{
	/// <summary>
	/// One game client: its own StageManager and CoopManager (with its socket) and its copies of the
	/// stage's block and rock, numbered alike on every client. While its objects run (they follow its
	/// ClientWorld in the frame) its managers are the game's singletons, as on its own device.
	/// </summary>
	sealed class Client
	{
		public readonly CoopManager Coop;
		public readonly StageManager Stage;
		public readonly MoveObject Block;
		public readonly PlacementObject Rock;

		public Client(int userId)
		{
			GameObject root = GameHarness.Create("Client" + userId, typeof(ClientWorld), typeof(StageManager), typeof(CoopManager));
			root.GetComponent<ClientWorld>().client = this;
			Stage = root.GetComponent<StageManager>();
			Coop = root.GetComponent<CoopManager>();
			Live();
			Block = GameHarness.Create("Block", typeof(MoveObject)).GetComponent<MoveObject>();
			Block.SetupQuestData(new InGameManager.MoveObjectData { mapData = new StageData.PlacementObject { position = new Vector3(2, 0, 2) } });
			Stage.GetStageObjectId(Block);
			Rock = GameHarness.Create("Rock", typeof(PlacementObject)).GetComponent<PlacementObject>();
			Rock.SetupQuestData(new InGameManager.PlacementObject { mapData = new StageData.PlacementObject() });
			Rock.MaxHp = Rock.Hp = 1000;
			Stage.GetStageObjectId(Rock);
		}

		public void Live()
		{
			SetInstance(typeof(Singleton<StageManager>), Stage);
			SetInstance(typeof(Singleton<CoopManager>), Coop);
			SetInstance(typeof(Singleton<KtbWebSocket>), Coop.GetComponent<KtbWebSocket>());
		}

		static void SetInstance(Type singleton, object value)
		{
			singleton.GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
		}
	}

	sealed class ClientWorld : MonoBehaviour
	{
		public Client client;
		void Update() { client.Live(); }
		void LateUpdate() { client.Live(); }
	}

	/// <summary>
	/// The room of the given users (the first is its owner): the owner creates it and the others
	/// join it as the game does (ajax/coop/create, ajax/coop/joinnormal), each with its own user id;
	/// the clients are in the quest (IsCoop) once all are connected.
	/// </summary>
	sealed class Room : IDisposable
	{
		public readonly List<Client> Clients = new List<Client>();
		readonly GameServer.CoopRelay relay;

		public Room(GameHarness h, params int[] userIds)
		{
			relay = new GameServer.CoopRelay(GameHarness.FreePort());
			relay.Start();
			var slots = userIds.Select(id => new { status = 20, userInfo = new { userId = id, name = "user" + id } });
			var room = new { result = new { userLobby = new { id = "lobby-7", hostUserId = userIds[0], slotInfos = slots, questId = 1, wsHost = relay.Host, wsPorts = new[] { relay.Port } } } };
			h.Reply("ajax/coop/create", room);
			h.Reply("ajax/coop/joinnormal", room);
			GameHarness.Create("Common", typeof(App.Network.NetworkManager), typeof(GlobalDataManager), typeof(SoundManager), typeof(PathFindingManager));
			foreach (int id in userIds)
			{
				Client client = new Client(id);
				Clients.Add(client);
				Singleton<GlobalDataManager>.I.m_Player.info.id = id;
				App.Network.Error? error = null;
				if (id == userIds[0])
				{
					client.Coop.CreateRoom(1, "", 0, false, false, 0, e => error = e);
				}
				else
				{
					client.Coop.JoinNormalRoom(1, e => error = e);
				}
				Assert.True(GameHarness.RunUntil(() => error != null));
				Assert.Equal(App.Network.Error.None, error);
			}
			Assert.True(GameHarness.RunUntil(() => Clients.All(c => c.Coop.GetComponent<KtbWebSocket>().IsConnected())));
			System.Threading.Thread.Sleep(50);	// the relay takes a member into the room just after its handshake
			foreach (Client c in Clients)
			{
				c.Coop.IsCoop = true;
			}
		}

		public Client this[int i] { get { return Clients[i]; } }

		/// <summary>Runs frames for a while, so that whatever is on its way arrives.</summary>
		public static void Settle()
		{
			for (int i = 0; i < 30; i++)
			{
				EngineLoop.RunFrame();
				System.Threading.Thread.Sleep(2);
			}
		}

		public void Dispose()
		{
			foreach (Client c in Clients)
			{
				c.Coop.Clear();
			}
			relay.Stop();
		}
	}

	[Fact]
	public void OwnersBlockMoveIsAppliedToTheGuestsCopy()
	{
		using var h = new GameHarness();
		using var room = new Room(h, 1, 2);
		Assert.True(room[0].Coop.IsRoomOwner() && !room[1].Coop.IsRoomOwner());

		room[0].Live();
		var move = new MoveObject.MoveObjectStateMove(room[0].Block) { MoveDir = new Vector3(1, 0, 0) };
		room[0].Block.StateContext.SetState(move, false);

		Assert.True(GameHarness.RunUntil(() => room[1].Block.StateContext.CurrentState is MoveObject.MoveObjectStateMove));
		Room.Settle();
		Assert.Equal(new Vector3(3, 0, 2), room[1].Block.CurrentPos);
		Assert.Equal(new Vector3(3, 0, 2), room[0].Block.CurrentPos);
		Assert.Empty(EngineLoop.exceptions);
	}

	/// <summary>
	/// A guest's push only asks (Wait, with where the guest sees the block); the owner moves the
	/// block when it is still there, and that move reaches the guest. A push from a stale position
	/// moves nothing.
	/// </summary>
	[Fact]
	public void GuestsPushIsDecidedByTheOwner()
	{
		using var h = new GameHarness();
		using var room = new Room(h, 1, 2);
		Client guest = room[1];

		Push(guest, new Vector3(9, 0, 9));
		Room.Settle();
		Assert.Equal(new Vector3(2, 0, 2), room[0].Block.CurrentPos);
		Assert.Equal(new Vector3(2, 0, 2), guest.Block.CurrentPos);

		Push(guest, guest.Block.CurrentPos);
		Assert.True(GameHarness.RunUntil(() => guest.Block.CurrentPos == new Vector3(2, 0, 3)));
		Assert.Equal(new Vector3(2, 0, 3), room[0].Block.CurrentPos);
		Assert.Empty(EngineLoop.exceptions);
	}

	static void Push(Client guest, Vector3 seenAt)
	{
		guest.Live();
		var wait = new MoveObject.MoveObjectStateWait(guest.Block) { CurrentPos = seenAt, MoveDir = new Vector3(0, 0, 1) };
		guest.Block.StateContext.SetState(wait, false);
	}

	/// <summary>
	/// A hit on a client's mirror goes to the host only; the host's original takes it and tells
	/// every copy, so each copy loses it once (a guest that got the hit straight away too would
	/// lose it twice).
	/// </summary>
	[Fact]
	public void MirrorsHitGoesToTheHostOnly()
	{
		using var h = new GameHarness();
		using var room = new Room(h, 1, 2, 3);
		SetupBossModes(room);

		room[1].Live();
		room[1].Rock.Damage(new DamageData { DamageValue = 100 });
		Assert.Equal(1000, room[1].Rock.Hp);
		Assert.True(GameHarness.RunUntil(() => room.Clients.All(c => c.Rock.Hp == 900)));
		Room.Settle();
		Assert.All(room.Clients, c => Assert.Equal(900, c.Rock.Hp));
		Assert.Empty(EngineLoop.exceptions);
	}

	/// <summary>
	/// A packet sent with an ACK callback: every other member answers, and the callback is called
	/// with each answer until it returns true.
	/// </summary>
	[Fact]
	public void EveryMemberAcknowledges()
	{
		using var h = new GameHarness();
		using var room = new Room(h, 1, 2, 3);
		var acks = new List<int>();
		room[0].Live();
		var hit = new Coop_Model_Damage(new DamageData { DamageValue = 10 }) { dest_object_id = room[0].Stage.GetStageObjectId(room[0].Rock) };
		room[0].Coop.SendInGameEventPacketBroadcast(hit, true, ack => { acks.Add(ack.uid); return acks.Count == 2; });
		Assert.True(GameHarness.RunUntil(() => acks.Count == 2));
		Room.Settle();
		Assert.Equal(new[] { 2, 3 }, acks.OrderBy(a => a));
	}

	/// <summary>
	/// The owner leaves mid-quest: the others see it leave and the first member left becomes the
	/// host (its hits sent to the host land on itself); the last one left plays alone.
	/// </summary>
	[Fact]
	public void WhenTheOwnerLeavesTheNextMemberHosts()
	{
		using var h = new GameHarness();
		using var room = new Room(h, 1, 2, 3);
		SetupBossModes(room);
		Assert.True(room[0].Coop.IsHostPlayer() && !room[1].Coop.IsHostPlayer());

		room[0].Coop.LeaveRoom(null);
		Assert.True(GameHarness.RunUntil(() => room[1].Coop.ClientList[0].status == CoopManager.ClientStatus.LEAVE && room[2].Coop.ClientList[0].status == CoopManager.ClientStatus.LEAVE));
		Assert.True(room[1].Coop.IsHostPlayer() && !room[2].Coop.IsHostPlayer() && !room[1].Coop.IsSinglePlayer());

		room[1].Live();
		room[1].Rock.Damage(new DamageData { DamageValue = 100 });
		Assert.Equal(900, room[1].Rock.Hp);

		room[2].Coop.LeaveRoom(null);
		Assert.True(GameHarness.RunUntil(() => room[1].Coop.IsSinglePlayer()));
		Assert.Empty(EngineLoop.exceptions);
	}

	// As a boss is set up for coop: the room owner's copy is the original, the others mirror it.
	static void SetupBossModes(Room room)
	{
		foreach (Client c in room.Clients)
		{
			c.Rock.CoopMode = c.Coop.IsRoomOwner() ? StageObject.CoopModeType.ORIGINAL : StageObject.CoopModeType.MIRROR;
		}
	}
}
