/*
 * Checks the behaviour of stage gimmicks on the shipped stages: push switches and their kinds, a
 * pushable block with press and reset switches, a stalactite, quicksand, a monitoring camera that
 * calls enemies, and a goal that warps to the next stage. Play, which StageFlowTests also uses,
 * sets up the managers and hands off to Run. Run marks the tutorial as passed, assigns stage ids
 * in order, disables monster AI and starts the quest with a party of sword units, returning the
 * leader. Begin does the same for one generated one-monster stage. The stand-on and step-off
 * helpers move a character and then run frames so triggers react.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class StageGimmickTests
{
	// Placement object id of src/Resources/Data/PlacementObject.bytes (category * 10000 + number).
	const int CameraId = 30001;
	// The stages of src/Resources/Stage: switches (push at z 4: x 0 plain, x -4 once, x 4 on/off) and a goal
	// to the block stage; a block, its press switch and the reset switch; stalactite; quicksand; camera.
	const int SwitchStage = 2, BlockStage = 3, StalactiteStage = 4, QuickSandStage = 5, CameraStage = 6;

	// The party's leader (past the tutorial) on the quest played on the shipped stages of those ids;
	// their monsters stand idle (no AI). StageFlowTests starts its quests so too.
	internal static Player Play(QuestGenerateModel.Param quest, params int[] stageIds)
	{
		InGameSetup.Managers();
		return Run(quest, stageIds);
	}

	/// <summary>
	/// stageIds must not outnumber quest.stages, since stage i takes stageIds[i]. Stages past the
	/// given ids keep their own ids and AI. The party is partySize units of SwordCardId, numbered 0
	/// to partySize - 1. The returned Player is the character manager's current character, cast
	/// directly.
	/// </summary>
	static Player Run(QuestGenerateModel.Param quest, int[] stageIds, int partySize = 1)
	{
		// The GuildQuestEnd tutorial step makes the quest run as for a player past the tutorial.
		Singleton<GlobalDataManager>.I.m_Tutorial.step = (int)Tutorial.Step.GuildQuestEnd;
		for (int i = 0; i < stageIds.Length; i++)
		{
			quest.stages[i].stageId = stageIds[i];
			// ai = -1 on every enemy parameter is what keeps the monsters idle.
			quest.stages[i].enemyParams.ForEach(p => p.ai = -1);
		}
		InGameSetup.Start(quest, Enumerable.Range(0, partySize).Select(i => InGameSetup.Unit(InGameSetup.SwordCardId, i)).ToArray());
		return (Player)Singleton<CharacterManager>.I.myChara;
	}

	static Player Begin(int stageId, int partySize = 1)
	{
		InGameSetup.Managers();
		return Run(InGameSetup.Quest(InGameSetup.MonsterId), new[] { stageId }, partySize);
	}

	static SwitchBase SwitchAt(float x)
	{
		// Switches are matched by exact position on the z 4 row at y 0. Single throws if no
		// switch, or more than one, stands at that x.
		return Singleton<StageManager>.I.switchs.Single(s => s.transform.position == new Vector3(x, 0f, 4f));
	}

	/// <summary>
	/// Teleports the character onto the object and runs three frames so the switch or trigger can
	/// notice it.
	/// </summary>
	static void StandOn(Character chara, Component obj)
	{
		chara.myTransform.position = obj.transform.position;
		EngineLoop.RunFrames(3);
	}

	/// <summary>
	/// (-10, 0, 0) lies away from the row of switches at z 4, which lets push switches release.
	/// </summary>
	static void StepOff(Character chara)
	{
		chara.myTransform.position = new Vector3(-10f, 0f, 0f);
		EngineLoop.RunFrames(3);
	}

	[Fact]
	public void PushSwitchFromThePlacementDataIsOnWhileThePlayerStandsOnIt()
	{
		using var h = new GameHarness();
		Player player = Begin(SwitchStage);
		SwitchBase sw = SwitchAt(0f);
		Assert.IsType<PushSwitch>(sw);
		// Off before anyone stands on it.
		Assert.False(sw.IsValid);

		StandOn(player, sw);
		Assert.True(sw.IsValid);
		StepOff(player);
		Assert.False(sw.IsValid);
		Assert.Empty(EngineLoop.exceptions);
	}

	// The once-switch stays on; the on/off switch flips at each step onto it.
	[Theory]
	[InlineData(-4f, true, true, true)]
	[InlineData(4f, true, true, false)]
	public void PushSwitchKindsAnswerSteppingOnOffAndOnAgain(float x, bool onFirstStep, bool afterLeaving, bool onSecondStep)
	{
		using var h = new GameHarness();
		Player player = Begin(SwitchStage);
		// x -4 is the once-switch: on, still on after leaving, on again. x 4 is the on/off switch:
		// on, still on after leaving, off after the second step.
		SwitchBase sw = SwitchAt(x);
		StandOn(player, sw);
		Assert.Equal(onFirstStep, sw.IsValid);
		StepOff(player);
		Assert.Equal(afterLeaving, sw.IsValid);
		StandOn(player, sw);
		Assert.Equal(onSecondStep, sw.IsValid);
		Assert.Empty(EngineLoop.exceptions);
	}

	// A monster or a fallen leader does not press it; the next member, coming in where the leader
	// fell, presses it again.
	[Fact]
	public void MonsterOrFallenPlayerDoesNotPressAPushSwitch()
	{
		using var h = new GameHarness();
		// A party of two, so a member is left to take over when the leader falls.
		Player player = Begin(SwitchStage, 2);
		SwitchBase sw = SwitchAt(0f);
		StandOn(Singleton<CharacterManager>.I.GetEnemies().Single(), sw);
		Assert.False(sw.IsValid);
		StandOn(player, sw);
		// The leader falls while standing on the switch, which must then release it.
		player.Hp = 0;
		EngineLoop.RunFrames(3);
		Assert.False(sw.IsValid);
		Player next = Singleton<InGameManager>.I.players[1];
		// Passes only when the second member has become myChara, is active and presses the switch
		// again.
		Assert.True(GameHarness.RunUntil(() => Singleton<CharacterManager>.I.myChara == next && next.gameObject.activeSelf && sw.IsValid, 300));
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void BlockPushedOntoAPressSwitchTurnsItOnAndTheResetSwitchPutsItBack()
	{
		using var h = new GameHarness();
		Player player = Begin(BlockStage);
		MoveObject block = Singleton<StageManager>.I.moveObjects.Single();
		SwitchBase press = Singleton<StageManager>.I.switchs.First(s => !(s is ResetSwitch));
		// Against the block, facing it (+z): an attack pushes it one step away.
		player.myTransform.position = new Vector3(0f, 0f, 1.7f);
		EngineLoop.RunFrames(3);
		InGameSetup.Tap();
		// The block starts at z 3, where the reset puts it back, and the push moves it one step to
		// z 4, onto the press switch.
		Assert.True(GameHarness.RunUntil(() => block.transform.position.z == 4f, 90));
		Assert.True(press.IsValid);

		// The reset switch rebuilds the stage through StageChange back into Playing. The block and
		// the press switch are fetched anew afterwards instead of using the references taken
		// before.
		StandOn(player, Singleton<StageManager>.I.switchs.OfType<ResetSwitch>().Single());
		Assert.True(GameHarness.RunUntil(() => Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStateStageChange, 60));
		Assert.True(GameHarness.RunUntil(() => Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying, 120));
		Assert.Equal(new Vector3(0f, 0f, 3f), Singleton<StageManager>.I.moveObjects.Single().transform.position);
		Assert.False(Singleton<StageManager>.I.switchs.First(s => !(s is ResetSwitch)).IsValid);
		Assert.Empty(EngineLoop.exceptions);
	}

	// The leader takes only the least damage (1) from gimmicks in single play (Player.CreateDamageData).
	[Fact]
	public void StalactiteRisesFallsOnThePlayerBelowAndRisesAgain()
	{
		using var h = new GameHarness();
		Player player = Begin(StalactiteStage);
		Transform stone = Singleton<StageManager>.I.stageObjects.Single().transform;
		// After 30 frames the stone has risen to y 8.
		EngineLoop.RunFrames(30);
		Assert.Equal(8f, stone.position.y);
		int hp = player.Hp;
		// The stone drops below y 3 onto the player and costs exactly 1 HP. It then rises back to
		// y 8 without a second hit.
		Assert.True(GameHarness.RunUntil(() => player.Hp < hp, 240));
		Assert.Equal(hp - 1, player.Hp);
		Assert.True(stone.position.y < 3f);
		Assert.True(GameHarness.RunUntil(() => stone.position.y == 8f, 120));
		Assert.Equal(hp - 1, player.Hp);
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void QuickSandPullsThePlayerToItsMiddle()
	{
		using var h = new GameHarness();
		Player player = Begin(QuickSandStage);
		// Placed 2 m to the side of the middle at z 4. Ten frames later x must have moved into the
		// 0 to 1.5 range, while z stays 4 to two decimals.
		player.myTransform.position = new Vector3(2f, 0f, 4f);
		EngineLoop.RunFrames(10);
		Assert.InRange(player.myTransform.position.x, 0f, 1.5f);
		Assert.Equal(4f, player.myTransform.position.z, 2);
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void MonitoringCameraSpotsThePlayerAndCallsItsEnemies()
	{
		using var h = new GameHarness();
		QuestGenerateModel.Param quest = InGameSetup.Quest(InGameSetup.MonsterId, InGameSetup.MonsterId);
		QuestGenerateModel.Stage stage = quest.stages[0];
		// Two monsters. The second appears only through the camera at spawn point 2, so a single
		// enemy stands at the start.
		stage.enemies[1].appear = (int)InGameManager.Enemy.Appear.MONITORING_CAMERA;
		stage.enemies[1].spawnId = 2;
		stage.placementObjects = new List<QuestGenerateModel.Stage.PlacementObject> { new QuestGenerateModel.Stage.PlacementObject { id = CameraId, atk = 2, def = 2 } };
		Player player = Play(quest, CameraStage);
		MonitoringCameraObjectBase cam = (MonitoringCameraObjectBase)Singleton<StageManager>.I.stageObjects.Single();
		// Out of its fan (5 m ahead) nothing happens.
		EngineLoop.RunFrames(30);
		Assert.Single(Singleton<CharacterManager>.I.GetEnemies());

		// At z 13 the player is inside the camera's view. The camera enters its stop state, and a
		// frame later the called enemy stands within 1.5 of (5, 0, 10).
		player.myTransform.position = new Vector3(0f, 0f, 13f);
		Assert.True(GameHarness.RunUntil(() => cam.StateContext.CurrentState is MonitoringCameraObjectBase.McoStateStop, 30));
		EngineLoop.RunFrame();
		Character called = Singleton<CharacterManager>.I.GetEnemies().Single(e => e.stageEnemyData == Singleton<StageManager>.I.CurrentStage.enemies[1]);
		Assert.True(Vector3.Distance(called.myTransform.position, new Vector3(5f, 0f, 10f)) < 1.5f);
		// The quest result counts one damage from placement objects.
		Assert.Equal(1, Singleton<InGameManager>.I.result.TotalDamageNumFromPlacementObject);
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void GoalAppearsWhenTheStageIsBeatenAndTouchingItWarpsToTheNextStage()
	{
		using var h = new GameHarness();
		QuestGenerateModel.Param quest = InGameSetup.Quest(InGameSetup.MonsterId);
		quest.stages.Add(InGameSetup.Quest(InGameSetup.MonsterId).stages[0]);
		// Two stages: the switch stage, with three switches, then the block stage.
		Player player = Play(quest, SwitchStage, BlockStage);
		Assert.Equal(3, Singleton<StageManager>.I.switchs.Count);

		Singleton<CharacterManager>.I.GetEnemies().Single().Hp = 0;
		// Beating the lone monster makes one TouchWarpBox appear at (0, 0, 8), while the state
		// stays Playing instead of clearing.
		Assert.True(GameHarness.RunUntil(() => Object.FindObjectsOfType<TouchWarpBox>().Length == 1, 30));
		TouchWarpBox goal = Object.FindObjectsOfType<TouchWarpBox>().Single();
		Assert.Equal(new Vector3(0f, 0f, 8f), goal.transform.position);
		Assert.IsType<StageManagerStatePlaying>(Singleton<StageManager>.I.StateContext.CurrentState);

		StandOn(player, goal);
		// Touching the goal moves the run to the block stage. The player must arrive at (3, 0, 3)
		// with the character controller enabled again, and the new stage must hold one live
		// monster.
		Assert.True(GameHarness.RunUntil(() => Singleton<InGameManager>.I.currentStageId == BlockStage && Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying, 120));
		Assert.Equal(new Vector3(3f, 0f, 3f), player.myTransform.position);
		Assert.True(player.characterController.enabled);
		Assert.Single(Singleton<CharacterManager>.I.GetEnemies(), e => !e.IsDead());
		Assert.Empty(EngineLoop.exceptions);
	}
}
