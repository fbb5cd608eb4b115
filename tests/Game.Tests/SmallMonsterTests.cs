using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The small monsters with a class of their own (Data/MonsterTable ids 140-190), each met in a
/// quest by a party of one and fought: the rule its class adds is seen in the fight.
/// </summary>
public class SmallMonsterTests
{
	const int AxeCardId = 10300000;	// an axe user (CardModel.cIdToWeaponType)
	const int RodCardId = 10600000;	// a rod user: its hits are magic

	// The quest of these monsters (their own AI, ai 0) for a leader of the card, the fight begun.
	static Monster[] Fight(int cardId, params int[] monsterIds)
	{
		InGameSetup.Managers();
		InGameSetup.Start(InGameSetup.Quest(monsterIds), InGameSetup.Unit(cardId, 0));
		return Singleton<CharacterManager>.I.GetEnemies().Cast<Monster>().OrderBy(m => m.MonsterId).ToArray();
	}

	static float Param(Monster monster, string name)
	{
		return monster.GetComponent<AIRuntimeController>().controller.GetParameter(name).NumericValue;
	}

	// The player attacks (a tap now and then) until the condition holds.
	static bool AttackUntil(Func<bool> condition, int frames)
	{
		int i = 0;
		return GameHarness.RunUntil(() => { if (i++ % 20 == 0) InGameSetup.Tap(); return condition(); }, frames);
	}

	static Player Player()
	{
		return (Player)Singleton<CharacterManager>.I.myChara;
	}

	[Fact]
	public void BarrierTurtleHoldsOffHitsUntilThreeAxeHitsKnockItDown()
	{
		using var h = new GameHarness();
		Monster turtle = Fight(AxeCardId, 140).Single();
		Assert.Equal("Monster_0014", turtle.GetType().Name);
		Assert.Equal("AI001400", turtle.GetComponent<AIRuntimeController>().controller.name);

		// It crawls up (0.3 of a walk) and raises its barrier at the player.
		Assert.True(GameHarness.RunUntil(() => turtle.IsPlayEffect(EffectManager.Effect.Barrier), 400));
		Assert.Equal(0.3f, turtle.GetWalkSpeed(), 3);
		Assert.True(AttackUntil(() => turtle.StateContext.CurrentState is TurtleStateKnockDown, 300));
		Assert.Equal(3f, Param(turtle, "AxeHitCount"));
		Assert.Equal(turtle.MaxHp, turtle.Hp);
		Assert.False(turtle.IsPlayEffect(EffectManager.Effect.Barrier));

		// Knocked down, it takes double.
		Assert.True(AttackUntil(() => turtle.Hp < turtle.MaxHp, 60));
		(int low, int high) = QuestBattleTests.RateDamageRange(Player().AttackValue, 20, 100);
		Assert.InRange(turtle.MaxHp - turtle.Hp, low * 2, high * 2);
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void MagicEaterNullifiesRodHitsWhileFreeAndWarpsAfterThreeThatLand()
	{
		using var h = new GameHarness();
		Monster eater = Fight(RodCardId, 150).Single();
		Assert.Equal("Monster_0015", eater.GetType().Name);
		Assert.Equal("AI001500", eater.GetComponent<AIRuntimeController>().controller.name);
		Assert.True(GameHarness.RunUntil(() => Vector3.Distance(eater.myTransform.position, Player().myTransform.position) < 2f, 150));

		// A rod hit on it standing free does nothing.
		int hp = 0;
		Assert.True(AttackUntil(() => { bool nullified = eater.IsPlayEffect(EffectManager.Effect.InvalidDamage); if (!nullified) hp = eater.Hp; return nullified; }, 200));
		Assert.Equal(hp, eater.Hp);

		// Hits that land (on it acting or staggered) are counted; at three it warps away.
		Assert.True(AttackUntil(() => eater.StateContext.CurrentState is MonsterStateWarp, 600));
		Assert.True(eater.Hp < hp);
		Assert.Equal(0f, Param(eater, "DamageCount"));
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void RabbitAndFoxWalkAtHalfTheirTableSpeed()
	{
		using var h = new GameHarness();
		Monster[] monsters = Fight(InGameSetup.SwordCardId, 160, 170);
		Assert.Equal(new[] { "Monster_0016", "Monster_0017" }, monsters.Select(m => m.GetType().Name));
		Assert.Equal(new[] { "AI001600", "AI001700" }, monsters.Select(m => m.GetComponent<AIRuntimeController>().controller.name));

		// The player steps up where both see it.
		Player().myTransform.position = Vector3.MoveTowards(Player().myTransform.position, monsters[1].myTransform.position, 1f);
		// They chase at a walk of half their table speed, at a run (over 3 m off) of twice it, and attack.
		var speeds = monsters.ToDictionary(m => m, m => new System.Collections.Generic.HashSet<float>());
		var attacked = new System.Collections.Generic.HashSet<Monster>();
		Assert.True(GameHarness.RunUntil(() =>
		{
			foreach (Monster m in monsters)
			{
				if (m.StateContext.CurrentState is CharacterStateMoveToTarget && m.MoveSpeed > 0f) speeds[m].Add(m.MoveSpeed);
				if (m.StateContext.CurrentState is CharacterStateAction) attacked.Add(m);
			}
			return attacked.Count == monsters.Length;
		}, 300));
		foreach (Monster monster in monsters)
		{
			float speed = MonsterTable.Datas[monster.MonsterId].speed;
			Assert.Contains(speed * 0.5f, speeds[monster]);
			Assert.Subset(new System.Collections.Generic.HashSet<float> { speed * 0.5f, speed * 2f }, speeds[monster]);
		}
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void ShieldKnightsGuardCounterNullifiesASwordHit()
	{
		using var h = new GameHarness();
		Monster knight = Fight(InGameSetup.SwordCardId, 180).Single();
		Assert.Equal("Monster_0018", knight.GetType().Name);
		Assert.Equal("AI001800", knight.GetComponent<AIRuntimeController>().controller.name);

		// After two attacks of its own it guards.
		Assert.True(GameHarness.RunUntil(() => Param(knight, "isGuardCounter") == 1f, 300));
		int hp = knight.Hp;
		InGameSetup.Tap();
		EngineLoop.RunFrames(20);
		Assert.Equal(1f, Param(knight, "isGuard"));
		Assert.Equal(hp, knight.Hp);

		// Out of its guard, the sword hits.
		Assert.True(AttackUntil(() => knight.Hp < hp, 150));
		Assert.Equal(0f, Param(knight, "isGuard"));
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void MimicStaysDisguisedUntilThePlayerComesUp()
	{
		using var h = new GameHarness();
		Monster mimic = Fight(InGameSetup.SwordCardId, 190).Single();
		Assert.Equal("Monster_0019", mimic.GetType().Name);
		Assert.Equal("AI001900", mimic.GetComponent<AIRuntimeController>().controller.name);

		// It sees the player and waits as it is.
		EngineLoop.RunFrames(90);
		Assert.Same(Player(), mimic.TargetObject);
		Assert.Equal("anm_10019005_l", mimic.currentAnimationName);
		Assert.Equal(0f, Param(mimic, "IsMimicryDone"));
		Assert.Equal(Player().MaxHp, Player().Hp);

		// Found: it throws off the disguise and attacks.
		Player().myTransform.position = mimic.myTransform.position + mimic.myTransform.forward * 1.5f;
		Assert.True(GameHarness.RunUntil(() => Player().Hp < Player().MaxHp, 150));
		Assert.Equal(1f, Param(mimic, "IsMimicryDone"));
		Assert.Empty(EngineLoop.exceptions);
	}
}
