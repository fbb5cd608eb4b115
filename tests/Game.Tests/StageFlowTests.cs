using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class StageFlowTests
{
	readonly ITestOutputHelper output;
	public StageFlowTests(ITestOutputHelper output) { this.output = output; }

	static string GetLabel(object o, string f) { return ((UILabel)o.GetType().GetField(f, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(o)).text; }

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
		GameHarness.RunUntil(() => Object.FindObjectsOfType<UI_Result>().FirstOrDefault() != null && Object.FindObjectsOfType<UI_Result>().FirstOrDefault().ButtonPlayerNext.gameObject.activeInHierarchy, 600);
		UI_Result ui = Object.FindObjectsOfType<UI_Result>().FirstOrDefault();
		output.WriteLine("state " + ui.m_State + " gold " + GetLabel(ui, "m_LabelGoldAdd"));
		ui.ButtonPlayerNext.gameObject.SendMessage("OnClick");
		EngineLoop.RunFrames(60);
		foreach (UI_ResultRewardListItem item in Object.FindObjectsOfType<UI_ResultRewardListItem>()) output.WriteLine("reward " + GetLabel(item, "m_LabelMessage"));
		ui.ResultRewardDialog.ButtonOK.gameObject.SendMessage("OnClick");
		EngineLoop.RunFrames(5);
		output.WriteLine("level " + Application.loadedLevelName + " " + OutGameManager.m_DefaultScene);
		foreach (var e in EngineLoop.exceptions) output.WriteLine(e.ToString());
		output.WriteLine("state: " + Singleton<StageManager>.I?.StateContext.CurrentState);
	}

	[Fact]
	public void ScratchFail()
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
		quest.continueCostList.one = 5;
		data.m_Tutorial.step = (int)Tutorial.Step.GuildQuestEnd;
		Singleton<CameraManager>.I.root3D.gameObject.AddComponent<FieldCamera>();
		data.m_Player.status.crystal = 20;
		data.m_Player.decks = new List<DeckModel.Param> { new DeckModel.Param { units = new List<UnitModel.Param> { InGameSetup.Unit(InGameSetup.SwordCardId, 0) } } };
		data.m_CurrentGeneratedQuest = quest;
		GameHarness.RunUntil(() => Singleton<StageManager>.IsValid() && Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying, 300);
		Player me = (Player)Singleton<CharacterManager>.I.myChara;
		me.Hp = 0; me.Death();
		GameHarness.RunUntil(() => Singleton<UIManager>.I.CommonUI.IsOpenDialog(), 100);
		output.WriteLine("state: " + Singleton<StageManager>.I?.StateContext.CurrentState);
		Dialog dialog = Object.FindObjectsOfType<Dialog>().FirstOrDefault(d => d.gameObject.activeInHierarchy);
		output.WriteLine("dialog " + dialog);
		dialog.transform.Find("ButtonYes").gameObject.SendMessage("OnClick");
		EngineLoop.RunFrames(5);
		output.WriteLine("state: " + Singleton<StageManager>.I?.StateContext.CurrentState + " dead " + me.IsDead() + " hp " + me.Hp + " crystal " + data.m_Player.status.crystal);
		foreach (var e in EngineLoop.exceptions) output.WriteLine(e.ToString());
		me.Hp = 0; me.Death();
		GameHarness.RunUntil(() => Singleton<UIManager>.I.CommonUI.IsOpenDialog(), 100);
		h.Reply("ajax/quest/retire", new { result = new { userStatus = new { crystal = 11 } } });
		dialog = Object.FindObjectsOfType<Dialog>().FirstOrDefault(d => d.gameObject.activeInHierarchy);
		dialog.transform.Find("ButtonNo").gameObject.SendMessage("OnClick");
		GameHarness.RunUntil(() => Application.loadedLevelName == "OutGame", 300);
		output.WriteLine("level " + Application.loadedLevelName + " " + OutGameManager.m_DefaultScene + " crystal " + data.m_Player.status.crystal);
		foreach (var r in h.Server.Received) output.WriteLine(r.Key + " " + r.Value);
		foreach (var e in EngineLoop.exceptions) output.WriteLine(e.ToString());
	}
}
