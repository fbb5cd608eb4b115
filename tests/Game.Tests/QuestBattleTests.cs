using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class QuestBattleTests
{
	readonly ITestOutputHelper output;
	public QuestBattleTests(ITestOutputHelper output) { this.output = output; }

	static void Tap()
	{
		Input.mousePosition = new Vector3(300f, 300f, 0f);
		Input.SetMouseButton(0, true);
		EngineLoop.RunFrame();
		Input.SetMouseButton(0, false);
		EngineLoop.RunFrame();
	}

	// The Rate damage of one hit: (attack - defence reduction) / 2 by the value, with the ±5% roll; a critical halves the reduction.
	static (int, int) RateDamageRange(int attack, int defence, int value)
	{
		int low = (int)((int)((attack - defence / 2f) / 2f * 0.95f) * value / 100f);
		int high = (int)((int)((attack - defence / 4f) / 2f * 1.05f) * value / 100f);
		return (low, high);
	}

	[Fact]
	public void PlayerTapAttacksTheMonsterAndItsHpFallsByTheDamageRule()
	{
		using var h = new GameHarness();
		InGameSetup.Managers();
		InGameSetup.Start(InGameSetup.Quest(InGameSetup.MonsterId), InGameSetup.Unit(InGameSetup.SwordCardId, 0));
		Player player = (Player)Singleton<CharacterManager>.I.myChara;
		Character monster = Singleton<CharacterManager>.I.GetEnemies().Single();
		Assert.True(GameHarness.RunUntil(() => Vector3.Distance(monster.myTransform.position, player.myTransform.position) < 2f, 150));

		Tap();
		Assert.True(GameHarness.RunUntil(() => monster.Hp < monster.MaxHp, 60));

		(int low, int high) = RateDamageRange(player.AttackValue, 20, 100);
		Assert.InRange(monster.MaxHp - monster.Hp, low, high);
		Assert.Equal(10100, ((CharacterStateAction)player.StateContext.CurrentState).SkillId);
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void MonsterAiTargetsThePlayerAndAttacksIt()
	{
		using var h = new GameHarness();
		InGameSetup.Managers();
		InGameSetup.Start(InGameSetup.Quest(InGameSetup.MonsterId), InGameSetup.Unit(InGameSetup.SwordCardId, 0));
		Player player = (Player)Singleton<CharacterManager>.I.myChara;
		Character monster = Singleton<CharacterManager>.I.GetEnemies().Single();

		Assert.True(GameHarness.RunUntil(() => monster.StateContext.CurrentState is CharacterStateAction, 150));
		Assert.Same(player, monster.TargetObject);
		Assert.Equal(900100, ((CharacterStateAction)monster.StateContext.CurrentState).SkillId);
		int hp = player.Hp;
		Assert.True(GameHarness.RunUntil(() => player.Hp < hp, 60));

		(int low, int high) = RateDamageRange(80, player.defence.DefenseValue, 100);
		Assert.InRange(hp - player.Hp, low, high);
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void PoisonBiteAppliesPoisonThatTicksAndWearsOff()
	{
		using var h = new GameHarness();
		InGameSetup.Managers();
		InGameSetup.Start(InGameSetup.Quest(InGameSetup.VenomMonsterId), InGameSetup.Unit(InGameSetup.SwordCardId, 0));
		Player player = (Player)Singleton<CharacterManager>.I.myChara;

		Assert.True(GameHarness.RunUntil(() => player.GetStatus(Refer.Status.Poison) != null, 300));
		Assert.Equal(Color.magenta, player.StatusColor);
		int hp = player.Hp;
		Assert.True(GameHarness.RunUntil(() => player.GetStatus(Refer.Status.Poison) == null, 120));

		// 3 s of poison: a tick of 7 at once and one 2 s later.
		Assert.Equal(14, hp - player.Hp);
		Assert.Equal(Color.white, player.StatusColor);
		EngineLoop.RunFrame();
		Assert.Null(player.GetComponent<CharacterStatusPoison>());
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void LeaderAndPassiveSkillsRaiseTheMaxHp()
	{
		using var h = new GameHarness();
		InGameSetup.Managers();
		UnitModel.Param unit = InGameSetup.Unit(InGameSetup.SwordCardId, 0, hp: 1000);
		unit.Card.lsId = 1900000;	// HP up for all members: 20%
		unit.Card.lsNum1 = 20;
		unit.Card.lsNum2 = -1;
		unit.Card.ps1Id = 1;		// passive HP up: 10%
		unit.Card.ps1Type = (int)Refer.ValueType.Rate;
		unit.Card.ps1Num1 = 10;
		unit.Card.ps1Num2 = -1;
		InGameSetup.Start(InGameSetup.Quest(InGameSetup.MonsterId), unit);

		Assert.Equal(1300, Singleton<CharacterManager>.I.myChara.MaxHp);
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void ShadowSkillMakesTwoShadowClonesBehindThePlayer()
	{
		using var h = new GameHarness();
		InGameSetup.Managers();
		InGameManager igm = InGameSetup.Start(InGameSetup.Quest(InGameSetup.MonsterId), InGameSetup.Unit(InGameSetup.SwordCardId, 0, skillId: InGameSetup.ShadowSkillId));
		Player player = (Player)Singleton<CharacterManager>.I.myChara;

		igm.RequestSkill(0);
		Assert.True(GameHarness.RunUntil(() => player.GetStatus(Refer.Status.ShadowClone) != null, 60));
		Assert.Equal(50, (int)player.Sp);

		ShadowClone[] clones = ((CharacterStatusShadowClone)player.GetStatus(Refer.Status.ShadowClone)).ShadowClones;
		Assert.Equal(2, clones.Length);
		Assert.All(clones, c => Assert.Same(player, c.owner));
		Assert.Equal(new Vector3(-0.5f, 0f, -0.5f), clones[0].transform.localPosition);
		Assert.Equal(0.5f, ((CharacterStatusShadowClone)player.GetStatus(Refer.Status.ShadowClone)).AttackScale);
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void MonsterKilledByAHitDiesAndIsRecordedAsDestroyed()
	{
		using var h = new GameHarness();
		InGameSetup.Managers();
		InGameManager igm = InGameSetup.Start(InGameSetup.Quest(InGameSetup.MonsterId), InGameSetup.Unit(InGameSetup.SwordCardId, 0, atk: 2000));
		Player player = (Player)Singleton<CharacterManager>.I.myChara;
		Character monster = Singleton<CharacterManager>.I.GetEnemies().Single();
		Assert.True(GameHarness.RunUntil(() => Vector3.Distance(monster.myTransform.position, player.myTransform.position) < 2f, 150));

		Tap();
		Assert.True(GameHarness.RunUntil(() => monster.IsDead(), 60));

		Assert.Equal(0, monster.Hp);
		Assert.True(monster.stageEnemyData.isOnceDead);
		Assert.Equal(new[] { monster.stageEnemyData.data.id }, igm.result.destroyEnemyIds);
		Assert.True(Singleton<StageManager>.I.IsAllEnemyDefeated());
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void ArcherShootsABulletThatFliesToThePlayerAndHitsIt()
	{
		using var h = new GameHarness();
		InGameSetup.Managers();
		InGameSetup.Start(InGameSetup.Quest(InGameSetup.ArcherMonsterId), InGameSetup.Unit(InGameSetup.SwordCardId, 0));
		Player player = (Player)Singleton<CharacterManager>.I.myChara;
		Character monster = Singleton<CharacterManager>.I.GetEnemies().Single();

		BulletController bullet = null;
		Assert.True(GameHarness.RunUntil(() => (bullet = UnityEngine.Object.FindObjectsOfType<BulletController>().FirstOrDefault()) != null, 150));
		Assert.Same(monster, bullet.Shooter);
		int hp = player.Hp;
		Vector3 start = bullet.transform.position;
		Assert.True(GameHarness.RunUntil(() => player.Hp < hp, 60));

		Assert.True(Vector3.Distance(bullet.transform.position, player.myTransform.position) < Vector3.Distance(start, player.myTransform.position));
		(int low, int high) = RateDamageRange(80, player.defence.DefenseValue, 100);
		Assert.InRange(hp - player.Hp, low, high);
		EngineLoop.RunFrame();
		Assert.True(bullet == null);
		Assert.Empty(EngineLoop.exceptions);
	}
}
