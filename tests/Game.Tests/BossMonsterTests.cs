using System.Linq;
using UnityEngine;
using Xunit;

public class BossMonsterTests
{
	// src/Resources/Data/MonsterTable: the bosses with a class of their own, and their skills (ActionSkillTable).
	const int CallerBossId = 20000300, ChefBossId = 20000310;
	const int PunchSkillId = 920300, SatelliteSkillId = 920301, LastPresentSkillId = 920302;
	const int FoodChainSkillId = 920315, HeavyGravitySkillId = 920316, PowerDownSkillId = 920317, ModeOneSkillId = 920312;

	static AISystem.AIController Ai(Monster boss)
	{
		return ((EnemyAIController)boss.controller).aiRuntimeController.controller;
	}

	static int SkillOf(Character chara)
	{
		CharacterStateAction action = chara.StateContext.CurrentState as CharacterStateAction;
		return (action != null) ? action.SkillId : -1;
	}

	[Fact]
	public void Boss2030CallsItsReinforcementsCirclesSatellitesAndCastsItsLastSkillBeforeItDies()
	{
		using var h = new GameHarness();
		InGameSetup.Managers();
		// The second enemy of the reply is the boss's reinforcement: definite, of the boss's group, one key on.
		QuestGenerateModel.Param quest = InGameSetup.Quest(CallerBossId, InGameSetup.MonsterId);
		quest.stages[0].enemies[1].appear = (int)InGameManager.Enemy.AppearType.DEFINITE;
		quest.stages[0].enemies[1].val1 = 1;
		InGameSetup.Start(quest, InGameSetup.Unit(InGameSetup.SwordCardId, 0, hp: 5000, atk: 3000));
		Player player = (Player)Singleton<CharacterManager>.I.myChara;
		Monster_2030 boss = (Monster_2030)Singleton<CharacterManager>.I.GetEnemies().Single();
		Assert.Equal("AI203000", ((EnemyAIController)boss.controller).aiRuntimeController.originalController.name);

		// Met by the party, it calls three of its reinforcement around itself, and no more while they live.
		Assert.True(GameHarness.RunUntil(() => Singleton<CharacterManager>.I.GetEnemies().Count == 4, 300));
		Assert.All(Singleton<CharacterManager>.I.GetEnemies().Where(e => e != boss), e => Assert.Equal(2, e.stageEnemyData.data.id));
		Assert.Equal(0f, Ai(boss).GetParameter("IsValidSpawn").NumericValue);

		// Three satellite bullets at 0, 120 and 240 degrees; the AI knows they are out.
		SatelliteBulletController[] satellites = null;
		Assert.True(GameHarness.RunUntil(() => (satellites = Object.FindObjectsOfType<SatelliteBulletController>()).Length == 3, 600));
		Assert.All(satellites, s => Assert.Same(boss, s.Shooter));
		Assert.Equal(new[] { 0f, 120f, 240f }, satellites.Select(s => s.DefaultAngle).OrderBy(a => a));
		Assert.Equal(SatelliteSkillId, SkillOf(boss));
		EngineLoop.RunFrame();
		Assert.Equal(1f, Ai(boss).GetParameter("IsValidSateliteBullets").NumericValue);

		// The killing blow, in the middle of its punch, leaves it at 0 HP casting its last skill, which hits the
		// party; then it dies.
		Assert.True(GameHarness.RunUntil(() => SkillOf(boss) == PunchSkillId, 300));
		InGameSetup.Tap();
		Assert.True(GameHarness.RunUntil(() => boss.Hp == 0, 60));
		Assert.Equal(LastPresentSkillId, SkillOf(boss));
		Assert.False(boss.IsDead());
		int hp = player.Hp;
		Assert.True(GameHarness.RunUntil(() => boss.IsDead(), 120));
		Assert.True(player.Hp < hp);
		Assert.Contains(1, Singleton<InGameManager>.I.result.destroyEnemyIds);
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void Boss2031EatsOnArrivalCatchesThePlayerChangesModeWithHeavyGravityPulsesItsOutlineAndPowersDownAtDeath()
	{
		using var h = new GameHarness();
		InGameSetup.Managers();
		InGameSetup.Data(InGameSetup.Quest(ChefBossId), InGameSetup.Unit(InGameSetup.SwordCardId, 0, hp: 5000, atk: 700));

		// It pops with the food chain skill, whatever its AI would do.
		Assert.True(GameHarness.RunUntil(() => Singleton<CharacterManager>.IsValid() && Singleton<CharacterManager>.I.GetEnemies().Count == 1, 300));
		Monster_2031 boss = (Monster_2031)Singleton<CharacterManager>.I.GetEnemies().Single();
		Assert.True(GameHarness.RunUntil(() => SkillOf(boss) == FoodChainSkillId, 30));
		Assert.Equal("AI203100", ((EnemyAIController)boss.controller).aiRuntimeController.originalController.name);
		Assert.True(GameHarness.RunUntil(() => Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying, 300));
		Player player = (Player)Singleton<CharacterManager>.I.myChara;

		// Its chef material's outline and rim pulse, once a second (scaled by the camera's view).
		Material chef = boss.GetComponentsInChildren<Renderer>().Single().materials[0];
		float fov = Singleton<CameraManager>.I.root3D.fieldOfView / 60f;
		float[] outlines = Enumerable.Range(0, 30).Select(i => { EngineLoop.RunFrame(); return chef.GetFloat("_Outline"); }).ToArray();
		Assert.All(outlines, o => Assert.InRange(o, 0.001f * fov - 1e-6f, 0.005f * fov + 1e-6f));
		Assert.True(outlines.Max() - outlines.Min() > 0.003f * fov);
		Assert.InRange(chef.GetFloat("_RimRate"), 0.5f, 1f);

		// It catches the player near its mouth, hurts it while held, and lets it go.
		Assert.True(GameHarness.RunUntil(() => player.StateContext.CurrentState is CharacterStatePredation, 600));
		Assert.Equal(new Character[] { player }, boss.GetCatchCharacters());
		int hp = player.Hp;
		Assert.True(GameHarness.RunUntil(() => player.Hp < hp, 60));
		Assert.True(GameHarness.RunUntil(() => !(player.StateContext.CurrentState is CharacterStatePredation), 60));

		// Hit below half its HP, it changes to mode 1 with heavy gravity, and then fights with its mode 1 skill.
		Assert.Equal(0f, Ai(boss).GetParameter("ModeId").NumericValue);
		Assert.True(GameHarness.RunUntil(() => player.StateContext.CurrentState is CharacterStateIdle, 120));
		InGameSetup.Tap();
		Assert.True(GameHarness.RunUntil(() => boss.Hp < boss.MaxHp, 60));
		Assert.True(boss.HpRate <= 0.5f);
		Assert.True(GameHarness.RunUntil(() => SkillOf(boss) == HeavyGravitySkillId, 300));
		Assert.True(GameHarness.RunUntil(() => SkillOf(boss) == ModeOneSkillId, 600));
		Assert.Equal(1f, Ai(boss).GetParameter("ModeId").NumericValue);

		// The killing blow leaves it powering down at 0 HP; it dies as that ends.
		Assert.True(GameHarness.RunUntil(() => player.StateContext.CurrentState is CharacterStateIdle, 300));
		InGameSetup.Tap();
		Assert.True(GameHarness.RunUntil(() => boss.Hp == 0, 60));
		Assert.Equal(PowerDownSkillId, SkillOf(boss));
		Assert.True(GameHarness.RunUntil(() => boss.IsDead(), 120));
		Assert.Empty(EngineLoop.exceptions);
	}
}
