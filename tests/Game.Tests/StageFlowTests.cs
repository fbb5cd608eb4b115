using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class StageFlowTests
{
	readonly ITestOutputHelper output;
	public StageFlowTests(ITestOutputHelper output) { this.output = output; }

	[Fact]
	public void Scratch()
	{
		using var h = new GameHarness();
		BootSceneChecker.m_StartScene = SceneManager.Scene.InGame;
		Application.sceneLoader = Host.BuildScene;
		Application.LoadLevel("Common");
		GlobalDataManager data = Singleton<GlobalDataManager>.I;
		data.m_CurrentQuest = new QuestModel.Param { questId = 1, name = "Quest", sm1Name = "a", sm2Name = "b", sm3Name = "c" };
		data.m_CurrentLocation = new LocationModel.Param { name = "Location" };
		QuestGenerateModel.Param quest = InGameSetup.Quest(InGameSetup.MonsterId);
		quest.qt = "token";
		data.m_Player.decks = new List<DeckModel.Param> { new DeckModel.Param { units = new List<UnitModel.Param> { InGameSetup.Unit(InGameSetup.SwordCardId, 0) } } };
		data.m_CurrentGeneratedQuest = quest;
		GameHarness.RunUntil(() => Singleton<StageManager>.IsValid() && Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying, 300);
		output.WriteLine("state: " + Singleton<StageManager>.I?.StateContext.CurrentState);
		h.Reply("ajax/quest/complete", new { result = new { userStatus = new { before = new { gold = 100, level = 1 }, after = new { gold = 400, level = 1 } }, retRewards = new { questRewards = new { getMoney = 300 } } } });
		foreach (Character enemy in Singleton<CharacterManager>.I.GetEnemies().ToList()) enemy.Death();
		GameHarness.RunUntil(() => false, 300);
		foreach (var e in EngineLoop.exceptions) output.WriteLine(e.ToString());
		output.WriteLine("state: " + Singleton<StageManager>.I?.StateContext.CurrentState);
	}
}
