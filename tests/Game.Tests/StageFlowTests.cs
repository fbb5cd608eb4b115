/*
 * Drives a quest's stage flow end to end through the game harness. Each test starts a quest
 * through StageGimmickTests.Play and forces an outcome: every enemy at zero HP, the leader at zero
 * HP, or a time limit running out. It then steps frames with GameHarness.RunUntil until the stage
 * manager's state context reaches the expected state. Server replies are registered on the harness
 * before the action that sends the request, and the recorded request bodies are checked
 * afterwards. Every test also checks that EngineLoop.exceptions stayed empty.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class StageFlowTests
{
	/// <summary>
	/// Builds a one-monster quest with the requested number of stages. Stage 0 is the quest's own,
	/// and each further stage is the first stage of another generated quest, so Quest(1) adds
	/// nothing and Quest(2) adds one. qt is set so the complete request can be checked for carrying
	/// it.
	/// </summary>
	static QuestGenerateModel.Param Quest(int stages)
	{
		QuestGenerateModel.Param quest = InGameSetup.Quest(InGameSetup.MonsterId);
		// Play later assigns stage ids in this order. Quest(2) played on stages 1 and 7 therefore
		// runs the plain stage first and the break-target stage last.
		for (int i = 1; i < stages; i++) quest.stages.Add(InGameSetup.Quest(InGameSetup.MonsterId).stages[0]);
		quest.qt = "token";
		return quest;
	}

	// src/Resources/Stage: a plain stage, and one with a break target.
	const int PlainStage = 1, BreakTargetStage = 7;

	/// <summary>
	/// Zeroes the HP of each current enemy instead of fighting. The stage manager reacts on later
	/// frames, so callers then step frames with RunUntil.
	/// </summary>
	static void BeatTheStage()
	{
		foreach (Character enemy in Singleton<CharacterManager>.I.GetEnemies()) enemy.Hp = 0;
	}

	/// <summary>
	/// Returned as object so callers can test it with "is" against the StageManagerState types.
	/// </summary>
	static object State()
	{
		return Singleton<StageManager>.I.StateContext.CurrentState;
	}

	[Fact]
	public void ClearingTheQuestSendsTheCompleteAndTheResultShowsTheRewards()
	{
		using var h = new GameHarness();
		// Before and after status: gold goes from 100 to 400 at an unchanged level, with getMoney
		// 300. The result screen should show the 300, and the player's gold should take the after
		// value of 400.
		h.Reply("ajax/quest/complete", new { result = new { userStatus = new { before = new { gold = 100, level = 3 }, after = new { gold = 400, level = 3 } }, retRewards = new { questRewards = new { getMoney = 300 } } } });
		StageGimmickTests.Play(Quest(1), PlainStage);

		BeatTheStage();
		// First the stage manager enters its result state, then the result screen's next button
		// becomes active.
		Assert.True(GameHarness.RunUntil(() => State() is StageManagerStateResult, 150));
		Assert.True(GameHarness.RunUntil(() => Object.FindObjectsOfType<UI_Result>().Any(r => r.ButtonPlayerNext.gameObject.activeInHierarchy), 600));
		string body = h.Server.Received.Single(r => r.Key == "ajax/quest/complete").Value;
		Assert.Contains("\"qt\":\"token\"", body);
		// The body must carry the qt set by Quest and a destroyEnemyIds list of [1] for the single
		// beaten monster.
		Assert.Contains("\"destroyEnemyIds\":[1]", body);
		UI_Result result = Object.FindObjectsOfType<UI_Result>().Single();
		Assert.Equal("300", result.transform.Find("LabelGoldAdd").GetComponent<UILabel>().text);
		Assert.Equal(400, Singleton<GlobalDataManager>.I.m_Player.status.gold);

		// Next opens the reward dialog, whose single row shows the quest money as x300.
		InGameSetup.Click(result.ButtonPlayerNext.gameObject);
		Assert.True(GameHarness.RunUntil(() => result.ResultRewardDialog.ButtonOK.isEnabled, 120));
		UI_ResultRewardListItem row = Object.FindObjectsOfType<UI_ResultRewardListItem>().Single();
		Assert.Equal("x300", row.GetComponentsInChildren<UILabel>(true).Last().text);
		Assert.Empty(EngineLoop.exceptions);
		// OK leaves the in-game scene at once, with Area as the default out-game scene. One more
		// frame removes the result UI.
		InGameSetup.Click(result.ResultRewardDialog.ButtonOK.gameObject);
		Assert.Equal("OutGame", Application.loadedLevelName);
		Assert.Equal(OutGameManager.Scene.Area, OutGameManager.m_DefaultScene);
		EngineLoop.RunFrame();
		Assert.Empty(Object.FindObjectsOfType<UI_Result>());
	}

	[Fact]
	public void BeatingAStageWithoutGoalsGoesOnToTheNextAndOnlyTheLastOneClears()
	{
		using var h = new GameHarness();
		// The plain stage comes first. It has no clear goal of its own, so beating it passes
		// through StageChange into Playing on the break-target stage rather than clearing the
		// quest.
		StageGimmickTests.Play(Quest(2), PlainStage, BreakTargetStage);
		Assert.Equal(PlainStage, Singleton<InGameManager>.I.currentStageId);

		BeatTheStage();
		Assert.True(GameHarness.RunUntil(() => State() is StageManagerStateStageChange, 30));
		Assert.True(GameHarness.RunUntil(() => State() is StageManagerStatePlaying, 120));
		Assert.Equal(BreakTargetStage, Singleton<InGameManager>.I.currentStageId);
		Assert.Single(Singleton<CharacterManager>.I.GetEnemies(), e => !e.IsDead());
		// No complete request is sent while a stage remains.
		Assert.False(h.Sent("ajax/quest/complete"));

		// Only when the last stage's enemies are gone does the flow reach StageClear.
		BeatTheStage();
		Assert.True(GameHarness.RunUntil(() => State() is StageManagerStateStageClear, 30));
		Assert.Empty(EngineLoop.exceptions);
	}

	// When the party is down a continue is offered if the quest has a cost; paying it revives the
	// leader, while no cost, a refusal or too few crystals fail the quest (retire).
	[Theory]
	[InlineData(0, 20, true, false)]
	[InlineData(5, 20, true, true)]
	[InlineData(5, 20, false, false)]
	[InlineData(5, 3, true, false)]
	public void PartyDownOffersAContinueForItsCost(int cost, int crystal, bool yes, bool revived)
	{
		using var h = new GameHarness();
		// The rows: cost 0 fails with no dialog. Cost 5 with 20 crystals and yes revives the
		// leader, leaving 15. Answering no fails. Only 3 crystals fails even on yes. Every failing
		// row needs this retire reply.
		h.Reply("ajax/quest/retire", new { result = new { userStatus = new { crystal = crystal } } });
		QuestGenerateModel.Param quest = Quest(1);
		quest.continueCostList.one = cost;
		Player player = StageGimmickTests.Play(quest, PlainStage);
		// Crystals are set after Play, so the continue check sees the value given by the row.
		Singleton<GlobalDataManager>.I.m_Player.status.crystal = crystal;

		player.Hp = 0;
		// A zero cost opens no dialog, so only the priced rows click an answer.
		if (cost > 0)
		{
			Assert.True(GameHarness.RunUntil(() => Singleton<UIManager>.I.CommonUI.IsOpenDialog(), 30));
			Assert.IsType<StageManagerStateContinue>(State());
			Dialog dialog = Object.FindObjectsOfType<Dialog>().Single(d => d.gameObject.activeInHierarchy);
			InGameSetup.Click(dialog.transform.Find(yes ? "ButtonYes" : "ButtonNo").gameObject);
		}
		if (revived)
		{
			Assert.True(GameHarness.RunUntil(() => State() is StageManagerStatePlaying, 30));
			Assert.False(player.IsDead());
			Assert.Equal(player.MaxHp, player.Hp);
			// 20 crystals minus the cost of 5 leaves 15.
			Assert.Equal(crystal - cost, Singleton<GlobalDataManager>.I.m_Player.status.crystal);
			Assert.False(h.Sent("ajax/quest/retire"));
			Assert.Empty(EngineLoop.exceptions);
		}
		else
		{
			Assert.True(GameHarness.RunUntil(() => Application.loadedLevelName == "OutGame", 150));
			Assert.True(h.Sent("ajax/quest/retire"));
			Assert.Empty(EngineLoop.exceptions);
			Assert.Equal(OutGameManager.Scene.Area, OutGameManager.m_DefaultScene);
		}
	}

	[Fact]
	public void TimeAttackRunningOutFailsTheQuest()
	{
		using var h = new GameHarness();
		h.Reply("ajax/quest/retire", new { result = new { } });
		QuestGenerateModel.Param quest = Quest(1);
		// A one-second limit. The rest time is positive at start, and once it runs out the stage
		// fails and a retire is sent.
		quest.timeAttackTime = 1f;
		StageGimmickTests.Play(quest, PlainStage);
		Assert.True(Singleton<InGameManager>.I.TimeAttackRestTime > 0f);

		Assert.True(GameHarness.RunUntil(() => State() is StageManagerStateStageFail, 60));
		Assert.True(Singleton<StageManager>.I.IsFailed);
		Assert.True(GameHarness.RunUntil(() => h.Sent("ajax/quest/retire"), 60));
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void TheLastMonsterBeatenWhileABreakTargetStandsClearsTheStageAndBreaksTheTarget()
	{
		using var h = new GameHarness();
		QuestGenerateModel.Param quest = Quest(1);
		// A single placement object with 1 hp, on the stage that holds a break target.
		quest.stages[0].placementObjects = new List<QuestGenerateModel.Stage.PlacementObject> { new QuestGenerateModel.Stage.PlacementObject { id = 40001, hp = 1 } };
		StageGimmickTests.Play(quest, BreakTargetStage);
		PlacementObject target = (PlacementObject)Singleton<StageManager>.I.stageObjects.Single();
		Assert.True(target.IsBreakTarget);

		BeatTheStage();
		Assert.True(GameHarness.RunUntil(() => State() is StageManagerStateStageClear, 30));
		// One more frame lets the destroyed target compare equal to null, which is how Unity's ==
		// reports a destroyed object.
		EngineLoop.RunFrame();
		Assert.True(target == null);
		Assert.Empty(Singleton<StageManager>.I.stageObjects);
		Assert.Empty(EngineLoop.exceptions);
	}
}
