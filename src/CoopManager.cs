using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using App.Network;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine;

/// <summary>
/// 協力プレイの管理. The room comes from the game server (ajax/coop/*: RoomModel); its members
/// talk through the coop server of the room (KtbWebSocket to userLobby.wsHost:wsPorts[0]).
/// Every packet is sent as its class name with its fields as JSON and goes to the other clients
/// of the room; the receiver rebuilds it and applies it: room packets here, in-game packets to
/// the StageManager (dest_object_id 1001) or to the stage object of dest_object_id (its
/// CoopEventDispatcher, else its PacketReceiver for a state packet). Outside a room nothing is
/// sent. All state of a client is kept in its CoopManager instance.
/// </summary>
public class CoopManager : Singleton<CoopManager>
{
	/// <summary>ゲーム種別 (the server's gt)</summary>
	public enum GameType
	{
		Coop = 0,		//!< 協力プレイ (4人: 一人一キャラクター)
		Single2p = 1,	//!< 2人協力 (それぞれが自分のパーティで)
	}

	/// <summary>クライアントの状態 (Coop_Model_ClientStatus で伝える)</summary>
	public enum ClientStatus
	{
		WAIT,			//!< ルームで待機
		READY,			//!< 準備完了 (ゲスト)
		CONFIRM,		//!< 開始の確認中 (ルームオーナー)
		PLAYING,		//!< クエスト中
		GAMEOVER,		//!< パーティ全滅
		CLEAR,			//!< クリア
		LEAVE,			//!< 退室
	}

	/// <summary>ルームのメンバー</summary>
	public class ClientInfo
	{
		public int userId;
		public string userName;
		public int slotIndex = -1;
		public ClientStatus status = ClientStatus.WAIT;
		public int continueCount;
		public CardModel.Param card;
		public WeaponModel.Param weapon;

		private RoomModel.UserInfo userInfo;
		private UnitModel.Param unitParam;
		private UnitModel.Param[] unitParams;

		public void Set(RoomModel.UserInfo info)
		{
			if (userInfo != info)
			{
				unitParam = null;
				unitParams = null;
			}
			userInfo = info;
			userId = info.userId;
			userName = info.name;
			card = info.card;
			weapon = info.weapon;
		}

		/// <summary>装備 (カードと武器)</summary>
		public UnitModel.Param UnitParam
		{
			get
			{
				if (unitParam == null && card != null)
				{
					unitParam = new UnitModel.Param();
					unitParam.Card = card;
					unitParam.Weapon = weapon;
				}
				return unitParam;
			}
		}

		/// <summary>パーティ (2人協力: the equipments of the new system, else the one unit)</summary>
		public UnitModel.Param[] UnitParams
		{
			get
			{
				if (unitParams == null)
				{
					List<UnitModel.Param> list = new List<UnitModel.Param>();
					if (userInfo != null && userInfo.equipments != null)
					{
						foreach (RoomModel.Equipment e in userInfo.equipments)
						{
							CardModel.Param c = userInfo.GetCard(e.ucid);
							if (c == null)
							{
								continue;
							}
							UnitModel.Param u = new UnitModel.Param();
							u.Card = c;
							u.Weapon = userInfo.GetWeapon(e.uwid, c.WeaponType);
							list.Add(u);
						}
					}
					if (list.Count == 0 && UnitParam != null)
					{
						list.Add(UnitParam);
					}
					unitParams = list.ToArray();
				}
				return unitParams;
			}
		}
	}

	/// <summary>ルームの枠</summary>
	public class SlotInfo
	{
		public RoomModel.SlotInfo.Status status = RoomModel.SlotInfo.Status.WAITING;
		public ClientInfo clientInfo;		//!< 参加しているメンバー (空きは null)
		public Player lobbyPlayer;			//!< ロビーに立っているキャラクター
	}

	public const int StageManagerObjectId = 1001;	//!< StageManager のステートパケットの宛先
	private const int MaxSlotNum = 4;
	private const int BuddySlotTop = 4;				//!< 2人協力: 相方のパーティの players の先頭
	private const float RefreshInterval = 3.0f;	//!< ルーム情報の更新間隔 (秒)

	public bool IsCoop { get; set; }
	public GameType gameType = GameType.Coop;
	public RoomModel.Param RoomInfo { get; private set; }
	public SlotInfo[] SlotList { get; private set; }
	public ClientInfo[] ClientList { get; private set; }	//!< 枠の順 (空きは null)

	// 2人協力の相方
	public SlotInfo buddySlot;
	public ClientInfo buddyInfo;
	public UnitModel.Param buddyPlayer;				//!< 相方の出ているキャラクター
	public int buddyPlayerSlotNo = BuddySlotTop;	//!< その players の番号

	public string bgmNameClear;						//!< クリア時のBGM (空は通常)

	public event Action OnInvokeMatch;				//!< クエスト開始
	public event Action OnConfirm;					//!< ルームオーナーが開始の確認を始めた

	public bool IsCoop2p { get { return IsCoop && gameType == GameType.Single2p; } }
	public bool IsCoop4 { get { return IsCoop && gameType == GameType.Coop; } }
	public bool IsGTSingle2p { get { return gameType == GameType.Single2p; } }
	public bool IsQuestResultSync { get { return RoomInfo != null && RoomInfo.userLobby != null && RoomInfo.userLobby.isQuestSync; } }
	public bool IsReceiving { get; private set; }	//!< 受信したインゲームのパケットを反映している間 true

	private KtbWebSocket socket;
	private bool inRoom;
	private int localUserId;
	private ClientInfo localClientInfo;
	private int characterSlotNo = -1;
	private int sendSeq;
	private readonly Dictionary<int, Func<Coop_Model_ACK, bool>> ackCallbacks = new Dictionary<int, Func<Coop_Model_ACK, bool>>();
	private int refreshGeneration;
	private bool questFailed;

	private static readonly JsonSerializer s_Serializer = JsonSerializer.Create(new JsonSerializerSettings { ContractResolver = new FieldContractResolver() });

	/// <summary>
	/// The fields of a packet, public or not, are what travels (the short field names are part of
	/// the packets); properties are left out.
	/// </summary>
	private class FieldContractResolver : DefaultContractResolver
	{
		protected override List<MemberInfo> GetSerializableMembers(Type objectType)
		{
			List<MemberInfo> members = new List<MemberInfo>();
			for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
			{
				members.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
			}
			return members;
		}

		protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
		{
			JsonProperty property = base.CreateProperty(member, memberSerialization);
			property.Readable = true;
			property.Writable = true;
			return property;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		socket = GetComponent<KtbWebSocket>();
		if (socket == null)
		{
			socket = gameObject.AddComponent<KtbWebSocket>();
		}
		Clear();
	}

	private void Update()
	{
		string text;
		while (socket != null && socket.TryReceive(out text))
		{
			Receive(text);
		}
		if (inRoom && socket.IsDropped())
		{
			// The coop server is gone: for this client the others have left, and it plays on alone.
			inRoom = false;
			socket.Close();
			foreach (ClientInfo c in ClientList.Where(c => c != null && c != localClientInfo).ToList())
			{
				Coop_Model_ClientStatus leave = new Coop_Model_ClientStatus();
				leave.status = (int)ClientStatus.LEAVE;
				ApplyRoomPacket(leave, c.userId);
			}
		}
	}

	#region Room
	/// <summary>
	/// 全て初期化: leaves the room (if in one) and forgets it; coop is off afterwards.
	/// </summary>
	public void Clear()
	{
		Disconnect();
		IsCoop = false;
		gameType = GameType.Coop;
		RoomInfo = new RoomModel.Param();
		localUserId = 0;
		localClientInfo = new ClientInfo();
		characterSlotNo = -1;
		ackCallbacks.Clear();
		questFailed = false;
		bgmNameClear = null;
		buddyPlayer = null;
		buddyPlayerSlotNo = BuddySlotTop;
		SlotList = null;
		BuildSlots();
	}

	/// <summary>ルームを作る (the creator is its owner)</summary>
	public void CreateRoom(int questId, string partyNumber, int hard, bool isEvent, bool isGuild, int userLobbyId, Action<Error> onComplete)
	{
		// The server tells an event quest by its id; the room's eventFlag comes back in the reply.
		RoomModel.RequestCreate param = new RoomModel.RequestCreate();
		param.questId = questId;
		param.token = Singleton<GlobalDataManager>.I.m_Account.token;
		param.partyNumber = partyNumber;
		param.gt = (int)gameType;
		param.hard = hard;
		param.isGuild = isGuild ? 1 : 0;
		param.userLobbyId = userLobbyId;
		RequestRoom(RoomModel.RequestCreate.path, param, onComplete);
	}

	/// <summary>エリアの募集中のルームに入る</summary>
	public void JoinNormalRoom(int areaId, Action<Error> onComplete)
	{
		RoomModel.RequestJoinNormal param = new RoomModel.RequestJoinNormal();
		param.areaId = areaId;
		param.hard = Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastDifficultHard ? 1 : 0;
		param.gt = (int)gameType;
		RequestRoom(RoomModel.RequestJoinNormal.path, param, onComplete);
	}

	/// <summary>パーティ番号のルームに入る (questId -1: any quest)</summary>
	public void JoinRoom(int questId, string partyNumber, Action<Error> onComplete)
	{
		RoomModel.RequestJoin param = new RoomModel.RequestJoin();
		param.questId = questId;
		param.partyNumber = partyNumber;
		param.gt = (int)gameType;
		RequestRoom(RoomModel.RequestJoin.path, param, onComplete);
	}

	private void RequestRoom<TParam>(string path, TParam param, Action<Error> onComplete)
	{
		Singleton<NetworkManager>.I.Request<TParam, RoomModel>(path, param, delegate(RoomModel ret)
		{
			if (ret.Error == Error.None && ret.result != null)
			{
				RoomInfo = ret.result;
				ConnectRoom(Singleton<GlobalDataManager>.I.m_Player.info.id);
			}
			if (onComplete != null)
			{
				onComplete(ret.Error);
			}
		});
	}

	/// <summary>
	/// ルームの通信を始める: the local user is userId; the room's coop server is joined and the
	/// local status is told to the others.
	/// </summary>
	private void ConnectRoom(int userId)
	{
		Disconnect();
		localUserId = userId;
		localClientInfo.status = ClientStatus.WAIT;
		BuildSlots();
		RoomModel.UserLobby lobby = RoomInfo.userLobby;
		if (lobby == null || string.IsNullOrEmpty(lobby.wsHost) || lobby.wsPorts == null || lobby.wsPorts.Count == 0)
		{
			return;
		}
		string host = lobby.wsHost.Contains("://") ? lobby.wsHost : "ws://" + lobby.wsHost;
		socket.Connect(host + ":" + lobby.wsPorts[0] + "/" + Uri.EscapeDataString(lobby.id ?? string.Empty));
		inRoom = true;
		SendClientStatus();
	}

	/// <summary>ルームを抜ける (the others are told first)</summary>
	private void Disconnect()
	{
		refreshGeneration++;
		if (!inRoom)
		{
			return;
		}
		if (localClientInfo != null)
		{
			localClientInfo.status = ClientStatus.LEAVE;
			SendClientStatus();
		}
		inRoom = false;
		socket.Close();
	}

	/// <summary>
	/// ルームの募集をやめる (ajax/coop/cancel); onComplete gets whether the server accepted it.
	/// </summary>
	public void CancelRoom(Action<bool> onComplete)
	{
		RoomModel.UserLobby lobby = RoomInfo.userLobby;
		if (lobby == null)
		{
			Disconnect();
			if (onComplete != null)
			{
				onComplete(true);
			}
			return;
		}
		RoomModel.RequestLeave param = new RoomModel.RequestLeave();
		param.id = lobby.id;
		param.gt = (int)gameType;
		Singleton<NetworkManager>.I.Request<RoomModel.RequestLeave, RoomModel>(RoomModel.RequestLeave.path, param, delegate(RoomModel ret)
		{
			Disconnect();
			if (onComplete != null)
			{
				onComplete(ret.Error == Error.None);
			}
		});
	}

	/// <summary>ルームから抜ける (クエストの途中、終わり)</summary>
	public void LeaveRoom(Action onComplete)
	{
		Disconnect();
		if (onComplete != null)
		{
			onComplete();
		}
	}

	/// <summary>マッチの終了: the connection to the others is released.</summary>
	public void StopMatch(Action onComplete)
	{
		LeaveRoom(onComplete);
	}

	/// <summary>
	/// ルーム情報の定期更新 (ajax/coop/server) after delay seconds, then every few seconds;
	/// onRefresh gets each reply's error.
	/// </summary>
	public void StartRefreshRoomInfo(Action<Error> onRefresh, float delay)
	{
		StopRefreshRoomInfo();
		StartCoroutine(RefreshRoomInfo(onRefresh, delay, refreshGeneration));
	}

	public void StopRefreshRoomInfo()
	{
		refreshGeneration++;
	}

	private IEnumerator RefreshRoomInfo(Action<Error> onRefresh, float delay, int generation)
	{
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}
		while (generation == refreshGeneration && RoomInfo.userLobby != null)
		{
			bool done = false;
			RoomModel.RequestRoomInfo param = new RoomModel.RequestRoomInfo();
			param.id = RoomInfo.userLobby.id;
			param.gt = (int)gameType;
			Singleton<NetworkManager>.I.Request<RoomModel.RequestRoomInfo, RoomModel>(RoomModel.RequestRoomInfo.path, param, delegate(RoomModel ret)
			{
				done = true;
				if (generation != refreshGeneration)
				{
					return;
				}
				if (ret.Error == Error.None && ret.result != null && ret.result.userLobby != null)
				{
					// A reply without the quest or location keeps the ones known.
					if (ret.result.questInfo == null)
					{
						ret.result.questInfo = RoomInfo.questInfo;
					}
					if (ret.result.locationInfo == null)
					{
						ret.result.locationInfo = RoomInfo.locationInfo;
					}
					RoomInfo = ret.result;
					BuildSlots();
				}
				if (onRefresh != null)
				{
					onRefresh(ret.Error);
				}
			});
			while (!done)
			{
				yield return null;
			}
			yield return new WaitForSeconds(RefreshInterval);
		}
	}

	/// <summary>
	/// 枠をルーム情報から作る. A member already known keeps its status; the local member is
	/// always GetLocalClientInfo().
	/// </summary>
	private void BuildSlots()
	{
		List<RoomModel.SlotInfo> infos = (RoomInfo.userLobby != null && RoomInfo.userLobby.slotInfos != null) ? RoomInfo.userLobby.slotInfos : new List<RoomModel.SlotInfo>();
		int count = Math.Max(MaxSlotNum, infos.Count);
		SlotInfo[] slots = new SlotInfo[count];
		ClientInfo[] clients = new ClientInfo[count];
		for (int i = 0; i < count; i++)
		{
			slots[i] = new SlotInfo();
			if (SlotList != null && i < SlotList.Length)
			{
				slots[i].lobbyPlayer = SlotList[i].lobbyPlayer;
			}
			if (i >= infos.Count)
			{
				continue;
			}
			slots[i].status = (RoomModel.SlotInfo.Status)infos[i].status;
			RoomModel.UserInfo user = infos[i].userInfo;
			if (slots[i].status != RoomModel.SlotInfo.Status.APPLIED || user == null)
			{
				continue;
			}
			ClientInfo client = (user.userId == localUserId) ? localClientInfo : FindClient(user.userId);
			if (client == null)
			{
				client = new ClientInfo();
			}
			client.Set(user);
			client.slotIndex = i;
			slots[i].clientInfo = client;
			clients[i] = client;
		}
		SlotList = slots;
		ClientList = clients;

		// 2人協力の相方: the other member of the room.
		buddySlot = slots.FirstOrDefault(s => s.clientInfo != null && s.clientInfo != localClientInfo);
		buddyInfo = (buddySlot != null) ? buddySlot.clientInfo : null;
	}

	private ClientInfo FindClient(int userId)
	{
		if (ClientList == null)
		{
			return null;
		}
		return ClientList.FirstOrDefault(c => c != null && c.userId == userId);
	}

	/// <summary>
	/// クエスト中のホスト: the room owner while it is there, else the first member left.
	/// </summary>
	private int GetHostUserId()
	{
		int owner = (RoomInfo.userLobby != null) ? RoomInfo.userLobby.hostUserId : 0;
		ClientInfo ownerInfo = FindClient(owner);
		if (ownerInfo != null && ownerInfo.status != ClientStatus.LEAVE)
		{
			return owner;
		}
		foreach (ClientInfo c in ClientList)
		{
			if (c != null && c.status != ClientStatus.LEAVE)
			{
				return c.userId;
			}
		}
		return localUserId;
	}

	public ClientInfo GetLocalClientInfo()
	{
		return localClientInfo;
	}

	public bool IsRoomOwner()
	{
		return localUserId != 0 && RoomInfo.userLobby != null && RoomInfo.userLobby.hostUserId == localUserId;
	}

	public bool IsHostPlayer()
	{
		return IsCoop && GetHostUserId() == localUserId;
	}

	/// <summary>
	/// 一人でプレイしているか: no coop, or no other member is left in the room.
	/// </summary>
	public bool IsSinglePlayer()
	{
		if (!IsCoop)
		{
			return true;
		}
		return !ClientList.Any(c => c != null && c != localClientInfo && c.status != ClientStatus.LEAVE);
	}

	/// <summary>クエスト中か (協力プレイ)</summary>
	public bool IsInStage()
	{
		return IsCoop && localClientInfo.status == ClientStatus.PLAYING && Singleton<StageManager>.IsValid();
	}

	/// <summary>
	/// 自分のキャラクターか: 4 players, the local member's slot; 2 players, a member of the
	/// local party (the partner's are the buddy members).
	/// </summary>
	public bool IsMyChara(int slotNo)
	{
		if (IsCoop4)
		{
			return slotNo == localClientInfo.slotIndex;
		}
		if (IsCoop2p)
		{
			if (Singleton<InGameManager>.IsValid())
			{
				return Singleton<InGameManager>.I.partyMembers.Exists(p => p != null && p.PlayerSlotNo == slotNo);
			}
			return 0 <= slotNo && slotNo < BuddySlotTop;
		}
		return true;
	}
	#endregion

	#region Match
	/// <summary>
	/// 開始の確認 (ルームオーナー): the members are asked, and the quest starts once all of them
	/// have answered.
	/// </summary>
	public void PrepareInvokeMatch()
	{
		localClientInfo.status = ClientStatus.CONFIRM;
		List<int> members = ClientList.Where(c => c != null && c != localClientInfo && c.status != ClientStatus.LEAVE).Select(c => c.userId).ToList();
		if (members.Count == 0)
		{
			InvokeMatchStart();
			return;
		}
		HashSet<int> answered = new HashSet<int>();
		Send(CreateClientStatus(), typeof(Coop_Model_ClientStatus), true, 0, delegate(Coop_Model_ACK ack)
		{
			answered.Add(ack.uid);
			if (!members.All(answered.Contains))
			{
				return false;
			}
			InvokeMatchStart();
			return true;
		}, false);
	}

	/// <summary>クエスト開始 (ルームオーナー): every member starts with it.</summary>
	public void InvokeMatchStart()
	{
		StartMatch();
	}

	/// <summary>
	/// クエストを始める: the status goes to PLAYING and is told to the others (the owner's starts
	/// theirs), and the room's quest is generated and entered.
	/// </summary>
	private void StartMatch()
	{
		IsCoop = true;
		questFailed = false;
		localClientInfo.status = ClientStatus.PLAYING;
		SendClientStatus();
		StopRefreshRoomInfo();
		if (buddyInfo != null)
		{
			UnitModel.Param[] units = buddyInfo.UnitParams;
			buddyPlayer = (units.Length > 0) ? units[0] : null;
			buddyPlayerSlotNo = BuddySlotTop;
		}
		if (OnInvokeMatch != null)
		{
			OnInvokeMatch();
		}

		RoomModel.UserLobby lobby = RoomInfo.userLobby;
		if (lobby == null || !Singleton<NetworkManager>.IsValid())
		{
			return;
		}
		QuestGenerateModel.RequestSendForm param = new QuestGenerateModel.RequestSendForm();
		param.qt = QuestGenerateModel.CreateQuestToken();
		param.qid = lobby.questId;
		param.did = Singleton<GlobalDataManager>.I.m_CommonSaveData.deckNo;
		param.hard = lobby.hard;
		Singleton<NetworkManager>.I.m_IsOnlineMode = true;
		Singleton<NetworkManager>.I.Request<QuestGenerateModel.RequestSendForm, QuestGenerateModel>(QuestGenerateModel.addres, param, delegate(QuestGenerateModel ret)
		{
			if (ret.Error != Error.None)
			{
				SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
				return;
			}
			Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest = ret.result;
			Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.GoToInGame, true);
		});
	}

	/// <summary>
	/// 2人協力: the local character on the field changed (switched, or the one before fell);
	/// the partner is told which it is now.
	/// </summary>
	public void OnCoopCharacterChange(int slotNo, bool isDeath)
	{
		characterSlotNo = slotNo;
		if (IsCoop2p)
		{
			SendClientStatus();
		}
	}

	/// <summary>コンティニューの回数を数えて伝える</summary>
	public void IncrementMyCountinueCount()
	{
		localClientInfo.continueCount++;
		SendClientStatus();
	}

	/// <summary>コンティニューできるか: not after a member's game over or the quest's failure.</summary>
	public bool canCoopContinue()
	{
		if (!IsCoop || questFailed)
		{
			return false;
		}
		return !ClientList.Any(c => c != null && c.status == ClientStatus.GAMEOVER);
	}

	/// <summary>4人協力: a character fell; the quest fails when none is left standing.</summary>
	public void OnCoopCharacterDeath(Player player)
	{
		CheckCoopQuestFailed();
	}

	/// <summary>2人協力: the local party is all down (game over for this member).</summary>
	public void OnCoopPartyDeath()
	{
		localClientInfo.status = ClientStatus.GAMEOVER;
		SendClientStatus();
		CheckCoopQuestFailed();
	}

	/// <summary>
	/// クエスト失敗か: every player of the quest is down. The stage fails then (once).
	/// </summary>
	public bool CheckCoopQuestFailed()
	{
		if (!IsCoop)
		{
			return false;
		}
		if (questFailed)
		{
			return true;
		}
		if (!Singleton<InGameManager>.IsValid())
		{
			return false;
		}
		foreach (Player player in Singleton<InGameManager>.I.players)
		{
			if (player != null && player.IsAlive())
			{
				return false;
			}
		}
		questFailed = true;
		if (Singleton<StageManager>.IsValid())
		{
			Singleton<StageManager>.I.FailStage();
		}
		return true;
	}

	/// <summary>
	/// 協力プレイのAI: a character run on this client thinks for itself; a copy of another
	/// client's (mirror, puppet) is moved by packets.
	/// </summary>
	public void SetCharacterAIControllerOnDemand(Character character)
	{
		if (character == null || character.controller == null || character.controller is NetworkController)
		{
			return;
		}
		character.controller.enabled = !character.IsMirror && !character.IsPuppet;
	}

	/// <summary>通信系のダイアログを閉じる</summary>
	public void CloseCoopDialogs()
	{
		UI_WaitStatusDialog.CloseWaitStatusDialog();
	}

	/// <summary>アピールタイムの表記</summary>
	public void ShowAppealTimeMessage()
	{
		AddEventLog(Message.Common_msg.COOP_APPEAL_TIME_MESSAGE, string.Empty);
	}

	private void AddEventLog(Message.Common_msg id, string name)
	{
		if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.InGameUI != null && Singleton<MessageManager>.IsValid())
		{
			Singleton<InGameManager>.I.InGameUI.AddEventLog(string.Format(Singleton<MessageManager>.I.GetMessage(id), name));
		}
	}
	#endregion

	#region Send
	/// <summary>
	/// インゲームのイベントを皆へ. Every packet goes through the one ordered connection, so
	/// promise needs nothing more; onReceiveAck is called with each member's ACK until it returns
	/// true.
	/// </summary>
	public void SendInGameEventPacketBroadcast<T>(T model, bool promise = false, Func<Coop_Model_ACK, bool> onReceiveAck = null) where T : Coop_Model_Base
	{
		Send(model, typeof(T), false, 0, onReceiveAck, false);
	}

	public void SendInGameEventPacketBroadcast(Coop_Model_Base model, Type type)
	{
		Send(model, type, false, 0, null, false);
	}

	/// <summary>インゲームのパケットを皆へ (クエスト全体: dest_object_id 1000)</summary>
	public void SendInGamePacketBroadcast<T>(T model, bool promise = false, Func<Coop_Model_ACK, bool> onReceiveAck = null) where T : Coop_Model_Base
	{
		Send(model, typeof(T), false, 0, onReceiveAck, false);
	}

	/// <summary>
	/// インゲームのイベントをホストへ. When this client is the host it is applied here.
	/// </summary>
	public void SendInGameEventPacketToHost<T>(T model, bool promise = false, Func<Coop_Model_ACK, bool> onReceiveAck = null) where T : Coop_Model_Base
	{
		int host = GetHostUserId();
		if (host == localUserId)
		{
			Apply(model, false);
			if (onReceiveAck != null)
			{
				Coop_Model_ACK ack = new Coop_Model_ACK();
				ack.uid = localUserId;
				onReceiveAck(ack);
			}
			return;
		}
		Send(model, typeof(T), false, host, onReceiveAck, false);
	}

	/// <summary>ルームのパケットを皆へ (toSelf: applied here too)</summary>
	public void SendRoomPacketBroadcast<T>(T model, bool promise, bool toSelf) where T : Coop_Model_Base
	{
		Send(model, typeof(T), true, 0, null, toSelf);
	}

	/// <summary>
	/// ステートを皆へ: the packet registered for the state's class (StatePacketAttribute); a
	/// state with none is not synced.
	/// </summary>
	public void SendStatePacket(IState state)
	{
		Coop_Model_StatePacket packet = Coop_Model_StatePacket.FromState(state);
		if (packet != null)
		{
			Send(packet, packet.GetType(), false, 0, null, false);
		}
	}

	private Coop_Model_ClientStatus CreateClientStatus()
	{
		Coop_Model_ClientStatus packet = new Coop_Model_ClientStatus();
		packet.status = (int)localClientInfo.status;
		packet.continueCount = localClientInfo.continueCount;
		packet.slotNo = characterSlotNo;
		return packet;
	}

	private void SendClientStatus()
	{
		SendRoomPacketBroadcast(CreateClientStatus(), true, false);
	}

	/// <summary>
	/// 送信: {type, from, to (0: everyone), seq, ack, room, body}. Nothing is sent outside a room.
	/// </summary>
	private void Send(Coop_Model_Base model, Type type, bool room, int to, Func<Coop_Model_ACK, bool> onAck, bool toSelf)
	{
		if (inRoom)
		{
			int seq = ++sendSeq;
			if (onAck != null)
			{
				ackCallbacks[seq] = onAck;
			}
			JObject envelope = new JObject();
			envelope["type"] = type.Name;
			envelope["from"] = localUserId;
			envelope["to"] = to;
			envelope["seq"] = seq;
			envelope["ack"] = onAck != null;
			envelope["room"] = room;
			envelope["body"] = JObject.FromObject(model, s_Serializer);
			socket.Send(envelope.ToString(Formatting.None));
		}
		if (toSelf)
		{
			Apply(model, room);
		}
	}
	#endregion

	#region Receive
	private void Receive(string text)
	{
		JObject envelope;
		Coop_Model_Base model;
		try
		{
			envelope = JObject.Parse(text);
			int to = (int)envelope["to"];
			if (to != 0 && to != localUserId)
			{
				return;
			}
			Type type = typeof(Coop_Model_Base).Assembly.GetType((string)envelope["type"]);
			if (type == null || !typeof(Coop_Model_Base).IsAssignableFrom(type))
			{
				return;
			}
			model = (Coop_Model_Base)envelope["body"].ToObject(type, s_Serializer);
		}
		catch (Exception e)
		{
			Debug.LogWarning("[Coop] unreadable packet: " + e.Message);
			return;
		}
		int from = (int)envelope["from"];
		if ((bool)envelope["ack"])
		{
			Coop_Model_ACK ack = new Coop_Model_ACK();
			ack.seq = (int)envelope["seq"];
			ack.uid = localUserId;
			Send(ack, typeof(Coop_Model_ACK), true, from, null, false);
		}
		Apply(model, (bool)envelope["room"], from);
	}

	private void Apply(Coop_Model_Base model, bool room)
	{
		Apply(model, room, localUserId);
	}

	private void Apply(Coop_Model_Base model, bool room, int from)
	{
		if (model.packet_type == PACKET_TYPE.ACK)
		{
			Coop_Model_ACK ack = (Coop_Model_ACK)model;
			Func<Coop_Model_ACK, bool> onAck;
			if (ackCallbacks.TryGetValue(ack.seq, out onAck) && onAck(ack))
			{
				ackCallbacks.Remove(ack.seq);
			}
			return;
		}
		if (room)
		{
			ApplyRoomPacket(model, from);
		}
		else
		{
			IsReceiving = true;
			try
			{
				ApplyInGamePacket(model);
			}
			finally
			{
				IsReceiving = false;
			}
		}
	}

	private void ApplyRoomPacket(Coop_Model_Base model, int from)
	{
		ClientInfo info = (from == localUserId) ? localClientInfo : FindClient(from);
		if (info == null)
		{
			// A member the room info does not know yet; the next refresh brings it.
			return;
		}
		switch (model.packet_type)
		{
		case PACKET_TYPE.CLIENT_STATUS:
			{
				Coop_Model_ClientStatus packet = (Coop_Model_ClientStatus)model;
				ClientStatus prev = info.status;
				info.status = (ClientStatus)packet.status;
				info.continueCount = packet.continueCount;
				if (info == buddyInfo && packet.slotNo >= 0)
				{
					ChangeBuddyCharacter(packet.slotNo);
				}
				if (RoomInfo.userLobby != null && info.userId == RoomInfo.userLobby.hostUserId && info != localClientInfo)
				{
					// The room owner's status leads the room: confirm, then start.
					if (info.status == ClientStatus.CONFIRM && prev != ClientStatus.CONFIRM && OnConfirm != null)
					{
						OnConfirm();
					}
					if (info.status == ClientStatus.PLAYING && localClientInfo.status != ClientStatus.PLAYING)
					{
						StartMatch();
					}
				}
				if (info.status == ClientStatus.LEAVE && prev != ClientStatus.LEAVE && IsInStage())
				{
					bool wasHost = RoomInfo.userLobby != null && info.userId == RoomInfo.userLobby.hostUserId;
					AddEventLog(wasHost ? Message.Common_msg.COOP_INGAME_DISCONNECT_FROM_HOST : Message.Common_msg.COOP_INGAME_DISCONNECT_FROM_GUEST, info.userName);
					// The next member hosts: the bosses it mirrored run on it now.
					if (IsHostPlayer() && Singleton<CharacterManager>.IsValid())
					{
						Singleton<CharacterManager>.I.TakeOverBosses();
					}
				}
				if (info.status == ClientStatus.GAMEOVER)
				{
					CheckCoopQuestFailed();
				}
			}
			break;
		case PACKET_TYPE.CLIENT_ACTION:
			{
				Coop_Model_ClientAction packet = (Coop_Model_ClientAction)model;
				SlotInfo slot = SlotList.FirstOrDefault(s => s.clientInfo == info);
				if (slot != null && slot.lobbyPlayer != null)
				{
					slot.lobbyPlayer.PlayEmotion((Refer.EmotionType)packet.actionId);
				}
			}
			break;
		}
	}

	/// <summary>2人協力: the partner's character on the field is now its slotNo.</summary>
	private void ChangeBuddyCharacter(int slotNo)
	{
		buddyPlayerSlotNo = BuddySlotTop + slotNo;
		Player player = null;
		if (Singleton<InGameManager>.IsValid() && buddyPlayerSlotNo < Singleton<InGameManager>.I.players.Length)
		{
			player = Singleton<InGameManager>.I.players[buddyPlayerSlotNo];
		}
		if (player != null)
		{
			buddyPlayer = player.unit;
		}
		else if (slotNo < buddyInfo.UnitParams.Length)
		{
			buddyPlayer = buddyInfo.UnitParams[slotNo];
		}
	}

	/// <summary>
	/// インゲームのパケット: the quest's (1000), the StageManager's states (1001), else the
	/// object's: its events first, then a state packet as its new state.
	/// </summary>
	private void ApplyInGamePacket(Coop_Model_Base model)
	{
		if (!Singleton<StageManager>.IsValid())
		{
			return;
		}
		if (model.packet_type == PACKET_TYPE.FAIL_QUEST)
		{
			questFailed = true;
			Singleton<StageManager>.I.FailStage();
			return;
		}
		Coop_Model_StatePacket statePacket = model as Coop_Model_StatePacket;
		if (model.dest_object_id == StageManagerObjectId)
		{
			IState state = (statePacket != null) ? statePacket.ToState() : null;
			if (state != null)
			{
				Singleton<StageManager>.I.StateContext.SetState(state, false);
			}
			return;
		}
		StageObject obj = Singleton<StageManager>.I.GetStageObject(model.dest_object_id);
		if (obj == null)
		{
			return;
		}
		if (obj.CoopEventDispatcher.Dispatch(model))
		{
			return;
		}
		if (statePacket != null)
		{
			obj.PacketReceiver.Receive(statePacket);
		}
	}
	#endregion
}
