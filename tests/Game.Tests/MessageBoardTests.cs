using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The message board: the new-message notice polled by NotifyBoardManager for the menu, board
/// requests and the coop room's invite posted to the global board.
/// </summary>
public class MessageBoardTests
{
	static object Messages(params string[] texts)
	{
		return new { result = new { messages = texts.Select((t, i) => new { message = t, timestamp = "100" + i, userInfo = new { id = 20 + i, name = "user" + i } }) } };
	}

	/// <summary>Boots to the title, where the menu has started the notice's polling.</summary>
	static GameObject Boot()
	{
		Host.Boot();
		Assert.True(GameHarness.RunUntil(Host.IsTitleShown));
		return Singleton<OutGameManager>.I.Menu.transform.Find("BoardNotify").gameObject;
	}

	// As if the ten seconds between two polls had passed.
	static void IntervalPassed()
	{
		typeof(NotifyBoardManager).GetField("m_StartTime", BindingFlags.Instance | BindingFlags.NonPublic)
			.SetValue(Singleton<NotifyBoardManager>.I, DateTime.Now.AddSeconds(-11));
	}

	static int Polls(GameHarness h)
	{
		return h.Server.Received.Count(r => r.Key == "ajax/board/newmessage");
	}

	[Fact]
	public void NewMessagesShowInTheMenusNotice()
	{
		using var h = new GameHarness();
		GameObject notice = Boot();
		h.Reply("ajax/board/newmessage", Messages("hello", "see you"));
		EngineLoop.RunFrames(10);
		Assert.Equal(0, Polls(h));		// not before the interval
		IntervalPassed();
		Assert.True(GameHarness.RunUntil(() => notice.activeSelf));
		Assert.Equal("user1: see you", notice.transform.Find("Label").GetComponent<UILabel>().text);
		EngineLoop.RunFrames(10);
		Assert.Equal(1, Polls(h));		// the interval starts again from the reply
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void NoNoticeAfterAnErrorNorPollsOnceStopped()
	{
		using var h = new GameHarness();
		GameObject notice = Boot();
		h.Reply("ajax/board/newmessage", new { error = (int)App.Network.Error.ERR_CRYSTAL_USED_ERR });	// any error
		IntervalPassed();
		Assert.True(GameHarness.RunUntil(() => Polls(h) == 1));
		GameHarness.RunUntil(() => false, 50);
		Assert.False(notice.activeSelf);

		// once stopped nothing is asked until the menu starts the polling again
		h.Reply("ajax/board/newmessage", Messages("again"));
		Singleton<NotifyBoardManager>.I.StopReceiveMessage();
		IntervalPassed();
		GameHarness.RunUntil(() => false, 50);
		Assert.Equal(1, Polls(h));
		Singleton<NotifyBoardManager>.I.StartReceiveMessage(Singleton<OutGameManager>.I.Menu);
		IntervalPassed();
		Assert.True(GameHarness.RunUntil(() => notice.activeSelf));
		Assert.Equal(2, Polls(h));
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void ABoardIsReadFromItsTimeAndItsMessagesCarryTheirUnits()
	{
		using var h = new GameHarness();
		Boot();
		Singleton<GlobalDataManager>.I.m_Player.info.id = 7;
		h.Reply("ajax/board/list", new { result = new { roomId = 3, timestamp = 1300, messages = new[] {
			new { message = "hi", userInfo = new { id = 7 }, card = new { ucId = "5", cardId = 10100000 }, weapon = new { uwId = "9", wId = 100 } } } } });
		BoardListModel ret = OutGameSetup.Send<BoardListSendParam, BoardListModel>(BoardListModel.URL, new BoardListSendParam { roomId = 3, fromTime = 1200 });
		Assert.Equal("{\"roomId\":3,\"fromTime\":1200,\"roomType\":1}", h.Server.Received.Single(r => r.Key == "ajax/board/list").Value);
		Assert.Equal(1300, ret.result.timestamp);
		BoardMessageModel.Param message = ret.result.messages.Single();
		Assert.True(message.IsMe);
		Assert.Same(message.card, message.Unit.Card);	// no equipment of its own: the card and weapon sent
		Assert.Same(message.weapon, message.Unit.Weapon);
	}

	// A guild member's coop room, made from a coop quest's helper list; its owner's global chat
	// button posts the invite once.
	[Fact]
	public void ACoopRoomIsPostedToTheGlobalBoard()
	{
		using var h = new GameHarness();
		PlayerModel.Param player = ItemsPlayer.Boot();
		player.info.id = 7;
		player.status.guildId = 1;
		ItemsPlayer.AreaReplies(h);
		h.Reply("ajax/quest/list", new { result = new { locations = new[] { new { locationId = 1, name = "Forest" } }, quests = new[] { new { questId = 12, locationId = 1, questStatus = 1, multiFlag = 1 } },
			friends = new[] { new { userInfo = new { id = 77 }, card = new { cardId = 10200000, modelId = 10200000 }, weapon = new { wId = 20001 } } } } });
		h.Reply("ajax/coop/create", new { result = new { userLobby = new { id = "lobby-7", questId = 12, hard = 1, hostUserId = 7 } } });
		OutGameSetup.HelperList();
		ItemsPlayer.Press(UnityEngine.Object.FindObjectsOfType<UI_FriendListItem>().Single(f => f.m_FriendInfo == null), "Button");
		UI_Area area = ItemsPlayer.Find<UI_Area>();
		UIButton button = area.transform.Find("Coop/Button (btn_chat_global)").GetComponent<UIButton>();
		Assert.True(GameHarness.RunUntil(() => OutGameSetup.AreaIdle() && button.gameObject.activeInHierarchy && button.isEnabled));
		Singleton<GlobalDataManager>.I.m_BoardParameter.globalRoomId = 3;
		h.Reply("ajax/board/coopinvite", new { result = new { } });

		OutGameSetup.Press(area.gameObject, "Coop/Button (btn_chat_global)");
		Assert.True(GameHarness.RunUntil(() => h.Server.Received.Any(r => r.Key == "ajax/board/coopinvite")));
		Assert.Equal("{\"roomId\":3,\"questId\":12,\"lobbyId\":\"lobby-7\",\"hard\":1,\"gt\":1,\"roomType\":1}",
			h.Server.Received.Single(r => r.Key == "ajax/board/coopinvite").Value);
		Assert.False(button.isEnabled);		// one invite a room
		Assert.Empty(EngineLoop.exceptions);
	}
}
