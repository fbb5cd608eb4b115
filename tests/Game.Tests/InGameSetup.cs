using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An in-game world for tests, joined as the game joins it: the Common scene, the user's party and
/// a generated one-stage quest in GlobalDataManager, then the InGame scene, whose InGameManager
/// builds the stage, the players and the HUD and starts StageManager's flow.
/// </summary>
public static class InGameSetup
{
	public const int StageId = 1;				// src/Resources/Stage/00000001.asset.json
	public const int SwordCardId = 10100000;	// a sword user (CardModel.cIdToWeaponType)
	public const int MonsterId = 10010;			// src/Resources/Data/MonsterTable: a small monster (LowMonster) with a claw
	public const int SwordSkillId = 10200;		// Data/ActionSkillTable: a near attack of 30 SP
	public const int ShadowSkillId = 10300;		// a reinforcement of 50 SP that makes shadow clones
	public const int VenomMonsterId = 10020;	// a small monster whose bite poisons (7 a tick for 3 s), once a 30 s
	public const int ArcherMonsterId = 10030;	// a small monster that shoots arrows (Data/ProjectileWeapon bullet 1) from 8 m

	/// <summary>
	/// The game's start: the Common scene (managers and UI root, example/Host.cs) is loaded, and it
	/// goes on to the InGame scene on the first frame (BootSceneChecker's start scene).
	/// </summary>
	public static void Managers()
	{
		BootSceneChecker.m_StartScene = SceneManager.Scene.InGame;
		OutGameManager.m_DefaultScene = OutGameManager.Scene.Title;
		Application.sceneLoader = Host.BuildScene;
		Application.LoadLevel(SceneManager.Scene.Common.ToString());
	}

	/// <summary>
	/// A party member (level 1, one-hit combo, the default weapon of the card's weapon type);
	/// skillId is its first action skill (-1: none).
	/// </summary>
	public static UnitModel.Param Unit(int cardId, int order, int hp = 1000, int atk = 100, int def = 50, int skillId = -1)
	{
		UnitModel.Param unit = new UnitModel.Param();
		unit.order = order;
		unit.Card = new CardModel.Param { cardId = cardId, modelId = cardId, level = 1, hp = hp, sp = 100, atk = atk, def = def, hit = 100, agi = 100, comboNum = 1, asId1 = skillId };
		unit.Weapon = null;
		return unit;
	}

	/// <summary>
	/// A quest of one stage with the given enemies (monster ids), for the user's party.
	/// </summary>
	public static QuestGenerateModel.Param Quest(params int[] monsterIds)
	{
		QuestGenerateModel.Param quest = new QuestGenerateModel.Param();
		QuestGenerateModel.Stage stage = new QuestGenerateModel.Stage { stageId = StageId };
		for (int i = 0; i < monsterIds.Length; i++)
		{
			stage.enemies.Add(new QuestGenerateModel.Stage.Enemy { id = i + 1, spawnId = 1, smonId = i + 1, appear = 0 });
			stage.enemyParams.Add(new QuestGenerateModel.Stage.EnemyParam { smonId = i + 1, monsterId = monsterIds[i], hp = 500, atk = 80, def = 20, hit = 100, agi = 50, level = 1, ai = 0 });
		}
		quest.stages.Add(stage);
		return quest;
	}

	/// <summary>
	/// Starts the quest with the party (the first unit is the leader) and runs frames until the
	/// stage is being played. Returns the InGameManager.
	/// </summary>
	public static InGameManager Start(QuestGenerateModel.Param quest, params UnitModel.Param[] party)
	{
		Data(quest, party);
		GameHarness.RunUntil(() => Singleton<StageManager>.IsValid() && Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying, 300);
		return Singleton<InGameManager>.I;
	}

	/// <summary>The quest and the party in GlobalDataManager, as the out-game leaves them.</summary>
	public static void Data(QuestGenerateModel.Param quest, params UnitModel.Param[] party)
	{
		GlobalDataManager data = Singleton<GlobalDataManager>.I;
		data.m_Player.decks = new List<DeckModel.Param> { new DeckModel.Param { units = new List<UnitModel.Param>(party) } };
		data.m_CurrentGeneratedQuest = quest;
		data.m_CurrentQuest = new QuestModel.Param { name = "Quest", sm1Name = "Sub 1", sm2Name = "Sub 2", sm3Name = "Sub 3" };
		data.m_CurrentLocation = new LocationModel.Param { name = "Location" };
	}

	/// <summary>A tap (press and release) on the field: the user's normal attack.</summary>
	public static void Tap()
	{
		Input.mousePosition = new Vector3(300f, 300f, 0f);
		Input.SetMouseButton(0, true);
		EngineLoop.RunFrame();
		Input.SetMouseButton(0, false);
		EngineLoop.RunFrame();
	}

	/// <summary>A click on a button of the HUD or a screen, and a frame for it to take effect.</summary>
	public static void Click(GameObject button)
	{
		button.SendMessage("OnClick");
		EngineLoop.RunFrame();
	}
}
