/*
 * Tests of the in-game HUD, each against a fresh GameHarness world: InGameSetup boots the Common
 * scene, starts a one-stage quest with the given party, and the test then drives the game by
 * frames, field taps and button clicks before comparing the HUD's labels, gauges, cursors and
 * menus with the characters' state. The managers and the HUD are singletons that every test
 * rebuilds, so Hud and SkillButton always read the current test's scene. Only the emotion test
 * needs a coop room: it starts a relay, makes the room, and only then lets the InGame scene load.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class InGameHudTests
{
	/// <summary>
	/// Looked up again on each use through the InGameManager singleton, so it never holds a
	/// previous test's HUD.
	/// </summary>
	static UI_InGame Hud { get { return Singleton<InGameManager>.I.InGameUI; } }

	static GameObject SkillButton(int slot)
	{
		// Inactive buttons are searched too, so a hidden slot is still found. Slot 0 matches
		// "UI_SkillButton00", and First throws when no button has that name.
		return Hud.GetComponentsInChildren<UI_SkillButton>(true).First(b => b.name == "UI_SkillButton0" + slot).gameObject;
	}

	[Fact]
	public void LifeGaugesShowThePartysAndTheHurtMonstersHp()
	{
		using var h = new GameHarness();
		InGameSetup.Managers();
		// Indexed by the sword type so that the sword-using leader has a shield, whose digits are
		// checked below.
		Singleton<GlobalDataManager>.I.m_Player.info.shieldVitalRate[(int)Refer.WeaponType.Sword] = 1.5f;	// the server's table may give swords a shield
		InGameManager igm = InGameSetup.Start(InGameSetup.Quest(InGameSetup.MonsterId), InGameSetup.Unit(InGameSetup.SwordCardId, 0), InGameSetup.Unit(InGameSetup.SwordCardId, 1, hp: 800));
		Player player = (Player)Singleton<CharacterManager>.I.myChara;
		Character monster = Singleton<CharacterManager>.I.GetEnemies().Single();
		// The tap attacks only once the monster has come within 2 units; 150 frames at most.
		Assert.True(GameHarness.RunUntil(() => Vector3.Distance(monster.myTransform.position, player.myTransform.position) < 2f, 150));
		InGameSetup.Tap();
		// Both must be hurt: the player's hit on the monster and the monster's hit back.
		Assert.True(GameHarness.RunUntil(() => monster.Hp < monster.MaxHp && player.Hp < player.MaxHp, 150));
		// One more frame so the HUD draws the latest Hp before its labels are read.
		EngineLoop.RunFrame();

		Assert.Equal(player.Hp.ToString(), Hud.myCharaHpLabel.text);
		Assert.Equal("/" + player.MaxHp, Hud.myCharaMaxHpLabel.text);
		// Compared to 3 decimals; a leader at 950 of 1000 would give a scale of 0.95.
		Assert.Equal((float)player.Hp / player.MaxHp, Hud.myCharaHpGauge1.transform.localScale.x, 3);
		// The shield in digits, ones first: full, so 100.
		Assert.Equal(new[] { "battle_font_0", "battle_font_0", "battle_font_1" }, Hud.myCharaShieldLabel.Select(l => l.spriteName));
		// The waiting member's portrait: its own gauge, shown; the controlled one's is hidden.
		Assert.Same(igm.players[1], Hud.playerInfos[1].Player);
		Assert.True(Hud.playerInfos[1].gameObject.activeSelf);
		Assert.False(Hud.playerInfos[0].gameObject.activeSelf);
		// Full, since the member has taken no hit: 800 of 800.
		Assert.Equal(1f, Hud.playerInfos[1].hpGauge1.fillAmount);
		// The monster's gauge over its head, shown while it is hurt.
		UI_Life gauge = Object.FindObjectsOfType<UI_Life>().Single(l => l.parent == monster);
		Assert.Equal((float)monster.Hp / monster.MaxHp, gauge.fillAmount, 3);
		Assert.True(gauge.transform.Find("Gauge").gameObject.activeSelf);
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void TappingAWaitingMembersPortraitChangesTheControlledCharacterAndLocksThePortraitsUntilDone()
	{
		using var h = new GameHarness();
		InGameSetup.Managers();
		InGameManager igm = InGameSetup.Start(InGameSetup.Quest(InGameSetup.MonsterId), InGameSetup.Unit(InGameSetup.SwordCardId, 0), InGameSetup.Unit(InGameSetup.SwordCardId, 1, hp: 800));
		Player leader = igm.players[0], member = igm.players[1];
		// Moved off its start so the swap can be seen to put the member at the leader's place.
		leader.myTransform.position = new Vector3(2f, 0f, -1f);

		InGameSetup.Click(Hud.playerInfos[1].icon.chara.gameObject);
		// The second click, on the leader's portrait while the change runs, is ignored: myChara
		// stays the member.
		InGameSetup.Click(Hud.playerInfos[0].icon.chara.gameObject);
		Assert.Same(member, Singleton<CharacterManager>.I.myChara);
		Assert.True(leader.IsReturning && member.IsAppearing);
		Assert.Equal(new Vector3(2f, 0f, -1f), member.myTransform.position);
		// Enough frames for the leader's return and the member's appearance to finish.
		EngineLoop.RunFrames(30);

		Assert.Same(member, Singleton<CharacterManager>.I.myChara);
		Assert.Equal(1, igm.CurrentCharacterSlotNo);
		Assert.True(member.gameObject.activeSelf);
		Assert.False(leader.gameObject.activeSelf);
		// The member's max hp of 800 now heads the HUD, in place of the leader's 1000.
		Assert.Equal("/800", Hud.myCharaMaxHpLabel.text);
		// The leader now waits, so its portrait is shown, as the member's was before.
		Assert.True(Hud.playerInfos[0].gameObject.activeSelf);
		Assert.NotNull(member.GetComponent<UserController>());

		// With the change done the portraits are unlocked again, so this click swaps at once.
		InGameSetup.Click(Hud.playerInfos[0].icon.chara.gameObject);
		Assert.Same(leader, Singleton<CharacterManager>.I.myChara);
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void SkillButtonShowsTheSkillsSpStateAndUsesTheSkill()
	{
		using var h = new GameHarness();
		InGameSetup.Managers();
		// The sword skill costs 30 SP, and the unit starts with 100 SP.
		InGameSetup.Start(InGameSetup.Quest(InGameSetup.MonsterId), InGameSetup.Unit(InGameSetup.SwordCardId, 0, skillId: InGameSetup.SwordSkillId));
		Player player = (Player)Singleton<CharacterManager>.I.myChara;
		UI_SkillButton button = SkillButton(0).GetComponent<UI_SkillButton>();
		EngineLoop.RunFrame();

		Assert.True(button.gameObject.activeSelf);
		Assert.False(SkillButton(1).activeSelf);
		Assert.False(button.NotEnoughSpIcon.activeSelf);
		// The sprite that InGameHudTests expects for a near-attack skill.
		Assert.Equal("btn_skill_nearattack", button.GetComponent<UISprite>().spriteName);

		InGameSetup.Click(button.gameObject);
		Assert.Equal(InGameSetup.SwordSkillId, ((CharacterStateAction)player.StateContext.CurrentState).SkillId);
		// 100 − 30 = 70 once the skill is used.
		Assert.Equal(70, (int)player.Sp);

		// Short of SP the button says so and does nothing.
		Assert.True(GameHarness.RunUntil(() => player.StateContext.CurrentState is CharacterStateIdle, 60));
		// Below the 30 SP the skill costs.
		player.Sp = 20;
		EngineLoop.RunFrame();
		Assert.True(button.NotEnoughSpIcon.activeSelf);
		InGameSetup.Click(button.gameObject);
		Assert.IsType<CharacterStateIdle>(player.StateContext.CurrentState);
		Assert.Equal(20, (int)player.Sp);
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void PauseButtonOpensThePauseMenuWhichStopsTimeUntilClosed()
	{
		using var h = new GameHarness();
		InGameSetup.Managers();
		InGameManager igm = InGameSetup.Start(InGameSetup.Quest(InGameSetup.MonsterId), InGameSetup.Unit(InGameSetup.SwordCardId, 0));
		Character monster = Singleton<CharacterManager>.I.GetEnemies().Single();

		InGameSetup.Click(Hud.pauseButton.transform.Find("Button (btn_pause)").gameObject);
		UI_InGamePauseMenu menu = Singleton<UIManager>.I.SystemGUIParent.GetComponentInChildren<UI_InGamePauseMenu>();
		Assert.NotNull(menu);
		Assert.True(igm.IsDuringPause);
		// The menu has stopped time, so in the next ten frames the monster must not move.
		Assert.Equal(0f, Singleton<TimeManager>.I.TimeScale);
		Vector3 position = monster.myTransform.position;
		EngineLoop.RunFrames(10);
		Assert.Equal(position, monster.myTransform.position);
		// The name set by InGameSetup.Data for the current location.
		Assert.Equal("Location", menu.transform.Find("LocationName").GetComponent<UILabel>().text);

		InGameSetup.Click(menu.transform.Find("CloseButton").gameObject);
		// Unity's == reports a destroyed object as null, which Assert.Null would not see on the
		// reference.
		Assert.True(menu == null);
		Assert.False(igm.IsDuringPause);
		Assert.Equal(1f, Singleton<TimeManager>.I.TimeScale);
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void TimeAttackCountsDownOnTheHudAndFailsTheStageAtZero()
	{
		using var h = new GameHarness();
		InGameSetup.Managers();
		QuestGenerateModel.Param quest = InGameSetup.Quest(InGameSetup.MonsterId);
		quest.timeAttackTime = 3f;
		InGameManager igm = InGameSetup.Start(quest, InGameSetup.Unit(InGameSetup.SwordCardId, 0));

		EngineLoop.RunFrames(30);
		// With a 3 s limit, 30 frames take about one second off, leaving about 2.
		Assert.InRange(igm.TimeAttackRestTime, 1.9f, 2.1f);
		UI_InGameTimeAttackRemainTime timer = Hud.GetComponentInChildren<UI_InGameTimeAttackRemainTime>();
		exAtlas atlas = timer.GetComponentsInChildren<exSprite>().First(s => s.atlas != null).atlas;
		// Each digit's sprite is mapped to its atlas element name with the "battle_font_" prefix
		// cut off; a sprite with no element (index below 0) reads as "0".
		string[] digits = timer.GetComponentsInChildren<UI_InGameTimeAttackRemainTimeNum>().Select(n => n.GetComponentInChildren<exSprite>()).Select(s => s.index < 0 ? "0" : atlas.elementNames[s.index].Substring("battle_font_".Length)).ToArray();
		// The first four digits show the 2 seconds left, padded with zeros.
		Assert.Equal("0002", string.Concat(digits.Take(4)));

		// 90 frames are more than the roughly 2 seconds left, so the limit runs out and the stage
		// fails.
		Assert.True(GameHarness.RunUntil(() => Singleton<StageManager>.I.IsFailed, 90));
		Assert.Equal(0f, igm.TimeAttackRestTime);
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void MiniMapCentresOnThePlayerAndShowsTheMonsterUntilItDies()
	{
		using var h = new GameHarness();
		InGameSetup.Managers();
		InGameSetup.Start(InGameSetup.Quest(InGameSetup.MonsterId), InGameSetup.Unit(InGameSetup.SwordCardId, 0));
		Player player = (Player)Singleton<CharacterManager>.I.myChara;
		Character monster = Singleton<CharacterManager>.I.GetEnemies().Single();
		player.myTransform.position = new Vector3(1f, 0f, -2f);
		EngineLoop.RunFrame();

		MiniMap map = Hud.MiniMap;
		CharaPosCursor[] cursors = map.GetComponentsInChildren<CharaPosCursor>();
		Assert.Equal(2, cursors.Length);
		Assert.Equal(player.myTransform.position, map.targetPosition);
		// The map is centred on the player, so its cursor sits at the middle, just in front (z
		// −0.1).
		Assert.Equal(new Vector3(0f, 0f, -0.1f), cursors.Single(c => c.ParentCharacter == player).transform.localPosition);
		// The map shows the field at its texture's scale (100 px for the 50 m field), the camera's way up.
		Vector3 offset = monster.myTransform.position - player.myTransform.position;
		// The field offset, rotated by the map's sampling angle and doubled for 2 px a metre; a
		// monster 3 m along x with no rotation gives (6, 0).
		Vector3 expected = Quaternion.Euler(0f, 0f, map.samplingRotation) * new Vector3(offset.x, offset.z, 0f) * 2f;
		Vector3 enemy = cursors.Single(c => c.ParentCharacter == monster).transform.localPosition;
		Assert.Equal(expected.x, enemy.x, 3);
		Assert.Equal(expected.y, enemy.y, 3);

		monster.Death();
		EngineLoop.RunFrames(2);
		// After its death and two frames, the monster's cursor is gone from the map.
		Assert.DoesNotContain(map.GetComponentsInChildren<CharaPosCursor>(), c => c.ParentCharacter == monster);
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void EmotionMenuOfACoopQuestPlaysTheChosenEmotionAndLogsIt()
	{
		using var h = new GameHarness();
		GameServer.CoopRelay relay = new GameServer.CoopRelay(GameHarness.FreePort());
		relay.Start();
		try
		{
			// The room is made before the in-game scene, as the out-game does.
			bool inRoom = false;
			InGameSetup.Managers();
			// Loading of the InGame scene is held until the room exists; every other scene loads
			// at once.
			Application.sceneLoader = name => { if (name != "InGame" || inRoom) Host.BuildScene(name); };
			UnitModel.Param unit = InGameSetup.Unit(InGameSetup.SwordCardId, 0);
			InGameSetup.Data(InGameSetup.Quest(InGameSetup.MonsterId), unit);
			Singleton<GlobalDataManager>.I.m_Player.info.id = 1;
			// A room whose only member is the owner, this game's user 1, pointed at the test's
			// relay.
			h.Reply("ajax/coop/create", new { result = new { userLobby = new { id = "lobby-1", hostUserId = 1, questId = 1, wsHost = relay.Host, wsPorts = new[] { relay.Port },
				slotInfos = new[] { new { status = 20, userInfo = new { userId = 1, name = "user1", card = unit.Card } } } } } });
			App.Network.Error? error = null;
			Singleton<CoopManager>.I.CreateRoom(1, "", 0, false, false, 0, e => error = e);
			Assert.True(GameHarness.RunUntil(() => error == App.Network.Error.None && Singleton<CoopManager>.I.GetComponent<KtbWebSocket>().IsConnected()));
			// Set by hand here, so the in-game scene treats the quest as coop and shows the
			// emotion menu.
			Singleton<CoopManager>.I.IsCoop = true;
			inRoom = true;
			SceneManager.ChangeScene(SceneManager.Scene.InGame);
			Assert.True(GameHarness.RunUntil(() => Singleton<StageManager>.IsValid() && Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying));
			Player player = (Player)Singleton<CharacterManager>.I.myChara;

			Assert.True(Hud.emotionMenu.gameObject.activeSelf);
			Hud.emotionMenu.transform.Find("Button").gameObject.SendMessage("OnClick");
			// The menu button turns to 180 degrees once the menu has opened; 30 frames at most.
			Assert.True(GameHarness.RunUntil(() => Hud.emotionMenu.menuButton.transform.localEulerAngles.z == 180f, 30));
			Hud.emotionMenu.transform.Find("Emotion2").gameObject.SendMessage("OnClick");	// Banzai

			// The emotion's action (Resources/Action/act_00000032) plays on.
			EngineLoop.RunFrames(20);
			Assert.Equal(Character.ActingActionMode.IsCancelable, player.ActingAction);
			// The Banzai log line filled with "user1", the name that the room's slot gives this
			// player.
			string log = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EMOTION_LOG_BANZAI), "user1");
			Assert.Equal(log, Object.FindObjectsOfType<UI_EventLog>().Single().label.text);
			Assert.Empty(EngineLoop.exceptions);
		}
		finally
		{
			// In finally, so that a failed assertion still leaves the static CoopManager without a
			// room for the next test.
			Singleton<CoopManager>.I.Clear();
			relay.Stop();
		}
	}
}
