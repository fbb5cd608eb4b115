using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class StageGimmickTests
{
	readonly ITestOutputHelper output;
	public StageGimmickTests(ITestOutputHelper output) { this.output = output; }

	const int StageId = 2;

	static StageData.PlacementObject Obj(int id, float x, float z)
	{
		return new StageData.PlacementObject { id = id, position = new Vector3(x, 0f, z) };
	}

	// The quest's one stage: the user's party at the origin, the given objects, a monster far off.
	static InGameManager Start(params StageData.PlacementObject[] objects)
	{
		BootSceneChecker.m_StartScene = SceneManager.Scene.InGame;
		Application.sceneLoader = Host.BuildScene;
		Application.LoadLevel("Common");
		GlobalDataManager data = Singleton<GlobalDataManager>.I;
		data.m_CurrentQuest = new QuestModel.Param { questId = 1, name = "Quest" };
		data.m_CurrentLocation = new LocationModel.Param { name = "Location" };
		StageData map = ScriptableObject.CreateInstance<StageData>();
		map.startPoints.Add(new StageData.StartPoint());
		map.spawnPoints.Add(new StageData.SpawnPoint { spawnId = 1, position = new Vector3(0f, 0f, 40f) });
		map.placementObjects.AddRange(objects);
		data.m_StageDatas[AssetModel.StageData.GetAssetPath(StageId)] = map;
		QuestGenerateModel.Param quest = InGameSetup.Quest(InGameSetup.MonsterId);
		quest.stages[0].stageId = StageId;
		data.m_Player.decks = new List<DeckModel.Param> { new DeckModel.Param { units = new List<UnitModel.Param> { InGameSetup.Unit(InGameSetup.SwordCardId, 0) } } };
		data.m_CurrentGeneratedQuest = quest;
		GameHarness.RunUntil(() => Singleton<StageManager>.IsValid() && Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying, 300);
		return Singleton<InGameManager>.I;
	}

	[Fact]
	public void Scratch()
	{
		using var h = new GameHarness();
		Start(Obj(1, 0f, 4f));
		PushSwitch sw = (PushSwitch)Singleton<StageManager>.I.switchs.Single();
		Character me = Singleton<CharacterManager>.I.myChara;
		output.WriteLine("switch " + sw.IsValid + " at " + sw.transform.position);
		me.myTransform.position = sw.transform.position;
		EngineLoop.RunFrames(3);
		output.WriteLine("switch " + sw.IsValid);
		me.myTransform.position = Vector3.zero;
		EngineLoop.RunFrames(3);
		output.WriteLine("switch " + sw.IsValid);
		foreach (var e in EngineLoop.exceptions) output.WriteLine(e.ToString());
	}
}
