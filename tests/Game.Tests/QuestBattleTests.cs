/*
 * Tests of the in-quest battle. Most facts build a GameHarness, reset the managers with
 * InGameSetup.Managers, start a quest holding one monster and a one-card party, then run engine
 * frames until an outcome appears, within a frame limit. They check HP losses against
 * RateDamageRange, the statuses that come and go, and that EngineLoop recorded no exceptions.
 * Managers must run before Start, and Start before the player and the enemies are read from
 * CharacterManager. The damage-rule theories call DamageData.Setup directly with hand-built
 * Attack, Defence and HitData, so most of them need no running fight.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class QuestBattleTests
{
	// The Rate damage of one hit: (attack - defence reduction) / 2 by the value, with the ±5% roll; a critical halves the reduction.
	internal static (int, int) RateDamageRange(int attack, int defence, int value)
	{
		// The inner cast truncates before the value percent scales the result, and the outer cast
		// truncates again. For attack 300, defence 20 and value 100: low = (int)(145 × 0.95 =
		// 137.75) = 137 and high = (int)(147.5 × 1.05 = 154.875) = 154.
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
		// The monster is walked into reach first, because a tap made from further away may not
		// land within the 60 frames the next wait allows.
		Assert.True(GameHarness.RunUntil(() => Vector3.Distance(monster.myTransform.position, player.myTransform.position) < 2f, 150));

		InGameSetup.Tap();
		Assert.True(GameHarness.RunUntil(() => monster.Hp < monster.MaxHp, 60));

		(int low, int high) = RateDamageRange(player.AttackValue, 20, 100);
		Assert.InRange(monster.MaxHp - monster.Hp, low, high);
		// 10100 is the skill whose first hit data the later tests use as the sword slash, so the
		// damage came from the normal attack.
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
		// The AI is given up to 150 frames to pick the player and start its own skill, 900100.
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

		// The venom monster needs up to 300 frames to come up and bite.
		Assert.True(GameHarness.RunUntil(() => player.GetStatus(Refer.Status.Poison) != null, 300));
		Assert.Equal(Color.magenta, player.StatusColor);
		int hp = player.Hp;
		Assert.True(GameHarness.RunUntil(() => player.GetStatus(Refer.Status.Poison) == null, 120));

		// 3 s of poison: a tick of 7 at once and one 2 s later.
		Assert.Equal(14, hp - player.Hp);
		Assert.Equal(Color.white, player.StatusColor);
		// The status component is removed a frame after GetStatus stops reporting poison, so one
		// more frame runs before the component check.
		EngineLoop.RunFrame();
		Assert.Null(player.GetComponent<CharacterStatusPoison>());
		Assert.Empty(EngineLoop.exceptions);
	}

	[Theory]
	[InlineData(1900000, 1300)]	// HP up for all members: 20%
	[InlineData(700000, 1100)]	// building effects up 20%, with no town bonus to raise
	public void LeaderAndPassiveSkillsRaiseTheMaxHp(int leaderSkillId, int maxHp)
	{
		using var h = new GameHarness();
		InGameSetup.Managers();
		// With hp 1000, the first row adds both rates to the base: 1000 × (1 + 0.2 + 0.1) = 1300,
		// not the 1320 of applying them in turn. The second leader skill has nothing to raise, so
		// only the passive's 1100 remains.
		UnitModel.Param unit = InGameSetup.Unit(InGameSetup.SwordCardId, 0, hp: 1000);
		unit.Card.lsId = leaderSkillId;
		unit.Card.lsNum1 = 20;
		unit.Card.lsNum2 = -1;
		unit.Card.ps1Id = 1;		// passive HP up: 10%
		unit.Card.ps1Type = (int)Refer.ValueType.Rate;
		unit.Card.ps1Num1 = 10;
		unit.Card.ps1Num2 = -1;
		InGameSetup.Start(InGameSetup.Quest(InGameSetup.MonsterId), unit);

		Assert.Equal(maxHp, Singleton<CharacterManager>.I.myChara.MaxHp);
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
		// The first clone stands half a unit back and to the side of the player, in local space.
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

		InGameSetup.Tap();
		Assert.True(GameHarness.RunUntil(() => monster.IsDead(), 60));

		// The overkill with atk 2000 leaves HP at exactly 0, not below it.
		Assert.Equal(0, monster.Hp);
		Assert.True(monster.stageEnemyData.isOnceDead);
		// The id appears once, so the death is not recorded twice.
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
		// The bullet is assigned inside the predicate so that the instance found is kept for the
		// checks that follow.
		Assert.True(GameHarness.RunUntil(() => (bullet = UnityEngine.Object.FindObjectsOfType<BulletController>().FirstOrDefault()) != null, 150));
		Assert.Same(monster, bullet.Shooter);
		int hp = player.Hp;
		Vector3 start = bullet.transform.position;
		Assert.True(GameHarness.RunUntil(() => player.Hp < hp, 60));

		// The bullet must have moved closer to the player than its start point, so the hit came
		// from flight and not from spawning on the player.
		Assert.True(Vector3.Distance(bullet.transform.position, player.myTransform.position) < Vector3.Distance(start, player.myTransform.position));
		(int low, int high) = RateDamageRange(80, player.defence.DefenseValue, 100);
		Assert.InRange(hp - player.Hp, low, high);
		EngineLoop.RunFrame();
		// Unity's overloaded == makes a destroyed object compare equal to null, which a reference
		// check such as Assert.Null would miss.
		Assert.True(bullet == null);
		Assert.Empty(EngineLoop.exceptions);
	}

	// ---- The rules the battle rests on ----

	// One hit of the value type on a defence, from an attacker-less attack of the given value: flat values
	// pass as they are; rates take half of attack less the defence band's reduction, ±5%, by the value percent;
	// a defence-ignoring hit skips the reduction; a rate hit lands at least 1.
	[Theory]
	[InlineData(Refer.ValueType.Value, 300, 250, 123, 123, 123)]
	[InlineData(Refer.ValueType.Rate, 300, 100, 100, 118, 131)]		// defence under 130: half of it
	[InlineData(Refer.ValueType.Rate, 300, 180, 100, 104, 115)]		// 130..200: 65 + a 3.5th of the rest
	[InlineData(Refer.ValueType.Rate, 300, 250, 100, 97, 107)]		// over 200: 85 + a fifth of the rest
	[InlineData(Refer.ValueType.Rate, 300, 250, 200, 194, 214)]
	[InlineData(Refer.ValueType.DeffenseIgnore, 300, 250, 100, 142, 157)]
	[InlineData(Refer.ValueType.Rate, 10, 250, 100, 1, 1)]
	public void DamageFollowsTheValueTypeAndTheDefenceBand(Refer.ValueType type, int attack, int defence, int value, int low, int high)
	{
		// Row defence 180: the reduction is 65 + 50 / 3.5 ≈ 79.3, and (300 − 79.3) / 2 ≈ 110.4
		// gives 104 to 115. Row attack 10: the result goes below zero and is lifted to 1.
		DamageData damage = new DamageData();
		StageObject.Defence target = new StageObject.Defence { DefenseValue = defence };
		damage.Setup(new AttackCollision.Attack { AttackValue = attack }, null, -1, target, new AttackTable.HitData { type = (int)type, value = value }, false, false, false);

		Assert.InRange(damage.DamageValue, low, high);
	}

	[Fact]
	public void UpRatesAddUpAndAGuardedHitDealsNothing()
	{
		AttackTable.HitData hit = new AttackTable.HitData { type = (int)Refer.ValueType.Value, value = 100 };
		DamageData damage = new DamageData();
		// A Value hit ignores attack, so 100 becomes 100 × (1 + 0.1 + 0.2) = 130; applying the
		// rates in turn would give 132.
		damage.Setup(new AttackCollision.Attack { AttackValue = 300, DamageUpRate = 0.1f, ActionUpRate = 0.2f }, null, -1, new StageObject.Defence(), hit, false, false, false);
		Assert.Equal(130, damage.DamageValue);

		// IsGuard is set before Setup, and the guarded hit comes out as 0 even with an up rate.
		DamageData guarded = new DamageData { IsGuard = true };
		guarded.Setup(new AttackCollision.Attack { AttackValue = 300, DamageUpRate = 0.1f }, null, -1, new StageObject.Defence(), hit, false, false, false);
		Assert.Equal(0, guarded.DamageValue);
	}

	// The sword slashes: a monster's slash block makes the hit weaker (Bad) or, negative, stronger (Excellent).
	[Theory]
	[InlineData(50, DamageData.Efficacy.Bad, 0.5f)]
	[InlineData(0, DamageData.Efficacy.Normal, 1f)]
	[InlineData(-50, DamageData.Efficacy.Excellent, 1.5f)]
	public void SlashBlockOfTheMonsterScalesTheSwordsDamage(int slashBlock, DamageData.Efficacy efficacy, float scale)
	{
		using var h = new GameHarness();
		InGameSetup.Managers();
		InGameSetup.Start(InGameSetup.Quest(InGameSetup.MonsterId), InGameSetup.Unit(InGameSetup.SwordCardId, 0));
		Player player = (Player)Singleton<CharacterManager>.I.myChara;
		Character monster = Singleton<CharacterManager>.I.GetEnemies().Single();
		monster.defence.WeaponAttributeBlock.SlashBlock = slashBlock;

		DamageData damage = new DamageData();
		// Passing the player and its normal attack skill id gives Setup the weapon whose slash
		// block applies; the hit data is the first one of skill 10100.
		damage.Setup(new AttackCollision.Attack { AttackValue = 300 }, player, player.GetNormalAttackSkillId(0), monster.defence, AttackTable.Datas[10100].hitDatas[0], false, false, false);

		// For slash block 50 (scale 0.5), the bounds below are (int)(68.875) − 1 = 67 and
		// (int)(77.4375) = 77.
		Assert.Equal(efficacy, damage.HitEfficacy);
		// (300 - 20 / 2) / 2, a critical halving the reduction, scaled, ±5%
		Assert.InRange(damage.DamageValue, (int)(145 * scale * 0.95f) - 1, (int)(147.5f * scale * 1.05f));
	}

	[Fact]
	public void HpRateDamageFollowsTheDefendersHpAndTakesNoUpRateWithinItsTeam()
	{
		using var h = new GameHarness();
		InGameSetup.Managers();
		InGameSetup.Start(InGameSetup.Quest(InGameSetup.MonsterId), InGameSetup.Unit(InGameSetup.SwordCardId, 0));
		Character monster = Singleton<CharacterManager>.I.GetEnemies().Single();
		// HP is set below the maximum so that the two HP-based rates give different results.
		monster.Hp = 333;
		// Each call builds a fresh DamageData. The results do not depend on the attack of 300, and
		// DamageUpRate 1 doubles the hit when the attacker is on another team.
		Func<Refer.ValueType, int, int> damage = (type, team) =>
		{
			DamageData d = new DamageData();
			d.Setup(new AttackCollision.Attack { AttackValue = 300, DamageUpRate = 1f, TeamId = team }, null, -1, monster.defence, new AttackTable.HitData { type = (int)type, value = 10 }, false, false, false);
			return d.DamageValue;
		};

		Assert.Equal(100, damage(Refer.ValueType.MaxHpRateFix, 0));	// 10% of 500, doubled
		Assert.Equal(50, damage(Refer.ValueType.MaxHpRateFix, monster.TeamID));
		// 10% of 333 is 33.3, which rounds up to 34; this row is on the monster's team, so the up
		// rate is not applied.
		Assert.Equal(34, damage(Refer.ValueType.NowHpRateFix, monster.TeamID));	// 10% of 333, rounded up
	}

	[Fact]
	public void PoisonHitAgainKeepsItsTimeWhileAnAttackBuffGivenAgainStartsOver()
	{
		using var h = new GameHarness();
		InGameSetup.Managers();
		InGameSetup.Start(InGameSetup.Quest(InGameSetup.MonsterId), InGameSetup.Unit(InGameSetup.SwordCardId, 0));
		Player player = (Player)Singleton<CharacterManager>.I.myChara;
		Character monster = Singleton<CharacterManager>.I.GetEnemies().Single();
		int attack = player.AttackValue;

		// SetupStatus returns the status object, which lets the second poison be compared by
		// reference.
		CharacterStatus poison = player.SetupStatus(monster, 0f, 900200, 0);	// 3 s
		player.SetupStatus(player, 0f, 10500, 0);								// attack +20% for 3 s
		EngineLoop.RunFrame();
		Assert.InRange(player.AttackValue, attack + attack / 5 - 1, attack + attack / 5);	// 20 * 0.01f of it, cut
		EngineLoop.RunFrames(60);
		// Poison given again returns the same object and keeps its remaining time, so it is gone
		// 95 frames after it was first given. The attack buff given again starts over, and it is
		// still on at that point.
		Assert.Same(poison, player.SetupStatus(monster, 0f, 900200, 0));
		player.SetupStatus(player, 0f, 10500, 0);
		EngineLoop.RunFrames(35);

		Assert.Null(player.GetStatus(Refer.Status.Poison));
		Assert.NotNull(player.GetStatus(Refer.Status.AtkUp));
		EngineLoop.RunFrames(60);
		Assert.Null(player.GetStatus(Refer.Status.AtkUp));
		Assert.Equal(attack, player.AttackValue);
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void AttackUpTimesRaisesTheNextAttacksAndIsSpentByThem()
	{
		using var h = new GameHarness();
		InGameSetup.Managers();
		InGameSetup.Start(InGameSetup.Quest(InGameSetup.MonsterId), InGameSetup.Unit(InGameSetup.SwordCardId, 0));
		Player player = (Player)Singleton<CharacterManager>.I.myChara;
		AttackTable.HitData slash = AttackTable.Datas[10100].hitDatas[0];
		int attack = player.GetAttackValue(slash);

		player.SetupStatus(player, 0f, 10600, 0);	// +50% for 2 attacks

		// Each GetAttackValue call spends one of the two raised attacks, so the third call returns
		// the base value.
		Assert.Equal(attack + attack / 2, player.GetAttackValue(slash));
		Assert.Equal(attack + attack / 2, player.GetAttackValue(slash));
		Assert.Equal(attack, player.GetAttackValue(slash));
		EngineLoop.RunFrame();
		// The spent status stays until the next frame removes it.
		Assert.Null(player.GetStatus(Refer.Status.AtkUpTimes));
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void PoisonBlockPassiveKeepsThePlayerFromPoison()
	{
		using var h = new GameHarness();
		InGameSetup.Managers();
		UnitModel.Param unit = InGameSetup.Unit(InGameSetup.SwordCardId, 0);
		// The passive id is built as category × 100000 + block category × 100.
		unit.Card.ps1Id = (int)Refer.PassiveSkillCategory.STATUSBLOCK * 100000 + (int)Refer.StatusBlockCategory.POISON * 100;
		InGameSetup.Start(InGameSetup.Quest(InGameSetup.VenomMonsterId), unit);
		Player player = (Player)Singleton<CharacterManager>.I.myChara;

		Assert.True(GameHarness.RunUntil(() => player.Hp < player.MaxHp, 300));
		// The wait runs until the bite has landed, and three more frames give any poison time to
		// be applied before the check.
		EngineLoop.RunFrames(3);
		Assert.Null(player.GetStatus(Refer.Status.Poison));
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void FallingOffTheFieldKillsTheMonsterButBringsThePlayerBackToTheStart()
	{
		using var h = new GameHarness();
		InGameSetup.Managers();
		InGameManager igm = InGameSetup.Start(InGameSetup.Quest(InGameSetup.MonsterId), InGameSetup.Unit(InGameSetup.SwordCardId, 0));
		Player player = (Player)Singleton<CharacterManager>.I.myChara;
		Character monster = Singleton<CharacterManager>.I.GetEnemies().Single();

		// Both characters are moved far apart to y −11, below the field, so no hit between them
		// can count.
		player.myTransform.position = new Vector3(80f, -11f, 0f);
		monster.myTransform.position = new Vector3(-80f, -11f, 0f);
		EngineLoop.RunFrames(2);

		Assert.True(monster.IsDead());
		Assert.Equal(new[] { monster.stageEnemyData.data.id }, igm.result.destroyEnemyIds);
		Assert.False(player.IsDead());
		Assert.Equal(player.MaxHp, player.Hp);
		// The player comes back alive at full HP, within 0.1 of the origin, while the monster's
		// fall is recorded as a kill.
		Assert.True(Vector3.Distance(Vector3.zero, player.myTransform.position) < 0.1f);
		Assert.Empty(EngineLoop.exceptions);
	}
}
