using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The middle monsters with a class of their own (ids of Data/MonsterTable whose size and type digits
/// name Monster_1018, 1022, 1023, 1024) popped in a quest with their AI (ai 0: AISystem/Monster/AI1<type>00)
/// and fighting the party.
/// </summary>
public class MiddleMonsterTests
{
	const int Stomper = 10000180, MixerBody = 10000220, MixerHead = 10000230, Wyvern = 10000240;

	// The quest of those monsters for a sword user (in one group, the head's cluster one above its body's, as
	// the generate reply pairs them); the monsters as popped.
	static Monster[] Fight(int atk, params int[] monsterIds)
	{
		InGameSetup.Managers();
		QuestGenerateModel.Param quest = InGameSetup.Quest(monsterIds);
		for (int i = 0; i < monsterIds.Length; i++)
		{
			quest.stages[0].enemies[i].group = 1;
			quest.stages[0].enemies[i].clusterId = i;
		}
		InGameSetup.Start(quest, InGameSetup.Unit(InGameSetup.SwordCardId, 0, atk: atk));
		Monster[] monsters = Singleton<CharacterManager>.I.GetEnemies().Cast<Monster>().OrderBy(m => m.MonsterId).ToArray();
		for (int i = 0; i < monsters.Length; i++)
		{
			string type = (monsterIds[i] / 10 % 1000).ToString("000");
			Assert.Equal("Monster_1" + type, monsters[i].GetType().Name);
			Assert.Equal("AI1" + type + "00", monsters[i].GetComponent<EnemyAIController>().aiRuntimeController.controller.name);
		}
		return monsters;
	}

	static AISystem.Parameter Parameter(Monster monster, string name)
	{
		return monster.GetComponent<EnemyAIController>().aiRuntimeController.controller.GetParameter(name);
	}

	static Player Me { get { return (Player)Singleton<CharacterManager>.I.myChara; } }

	// 1018's tackle catches the player at its foot: tripped, hurt once and held while the monster stands
	// (IsTackled) for 2.5 s; its next attack (a stomp) hurts the player and lets go.
	[Fact]
	public void StomperTackleTripsThePlayerWhoIsHeldUntilItAttacksAgain()
	{
		using var h = new GameHarness();
		Monster stomper = Fight(100, Stomper).Single();

		Assert.True(GameHarness.RunUntil(() => Me.StateContext.CurrentState is CharacterStatePredation, 150));
		Assert.Equal(910187, ((CharacterStateAction)stomper.StateContext.CurrentState).SkillId);
		Assert.True(GameHarness.RunUntil(() => Parameter(stomper, "IsTackled").NumericValue == 1f, 60));
		int hp = Me.Hp;
		Assert.True(hp < Me.MaxHp);
		EngineLoop.RunFrames(60);
		Assert.IsType<CharacterStatePredation>(Me.StateContext.CurrentState);
		Assert.True(GameHarness.RunUntil(() => Parameter(stomper, "IsTackled").NumericValue == 0f, 60));
		Assert.True(GameHarness.RunUntil(() => Me.StateContext.CurrentState is CharacterStateIdle, 90));
		Assert.True(Me.Hp < hp);
		Assert.Empty(EngineLoop.exceptions);
	}

	// 1022 takes the player's attack-up (3 s) and holds it 30 s.
	[Fact]
	public void MixerBodyAbsorbsThePlayersBuff()
	{
		using var h = new GameHarness();
		Monster body = Fight(100, MixerBody).Single();
		Me.SetupStatus(Me, 0f, 10500, 0);

		Assert.True(GameHarness.RunUntil(() => body.GetStatus(Refer.Status.AtkUp) != null, 90));
		Assert.Null(Me.GetStatus(Refer.Status.AtkUp));
		EngineLoop.RunFrames(200);
		Assert.NotNull(body.GetStatus(Refer.Status.AtkUp));
		Assert.True(Me.Hp < Me.MaxHp);
		Assert.Empty(EngineLoop.exceptions);
	}

	// 1023 rides at its body's Head_Pos and bites; hits on it do nothing, and it dies with its body.
	[Fact]
	public void MixerHeadRidesItsBodyTakesNoDamageAndDiesWithIt()
	{
		using var h = new GameHarness();
		Monster[] pair = Fight(2000, MixerBody, MixerHead);
		Monster body = pair[0], head = pair[1];

		Assert.True(GameHarness.RunUntil(() => head.StateContext.CurrentState is CharacterStateAction, 300));
		Assert.Equal(body.SearchTransform("Head_Pos").position, head.myTransform.position);
		Assert.Same(Me, head.TargetObject);
		Me.myTransform.position = body.myTransform.position + body.myTransform.forward * 1.5f;
		Me.myTransform.LookAt(body.myTransform.position);
		InGameSetup.Tap();
		Assert.True(GameHarness.RunUntil(() => body.IsDead(), 60));
		Assert.True(GameHarness.RunUntil(() => head.IsDead(), 10));
		Assert.Equal(head.MaxHp, head.Hp);
		Assert.Empty(EngineLoop.exceptions);
	}

	// 1024 catches the player in its mouth, swings and throws it (the swing's damage), then tackles and
	// lies down a moment.
	[Fact]
	public void WyvernCatchesSwingsAndTacklesThenLiesDown()
	{
		using var h = new GameHarness();
		Monster wyvern = Fight(100, Wyvern).Single();

		Assert.True(GameHarness.RunUntil(() => Me.StateContext.CurrentState is CharacterStatePredation, 150));
		Assert.Equal(1f, Parameter(wyvern, "IsCatches").NumericValue);
		Assert.True(GameHarness.RunUntil(() => !(Me.StateContext.CurrentState is CharacterStatePredation), 60));
		Assert.Equal(910247, ((CharacterStateAction)wyvern.StateContext.CurrentState).SkillId);
		Assert.True(Me.Hp < Me.MaxHp);
		int hp = Me.Hp;
		Assert.True(GameHarness.RunUntil(() => wyvern.StateContext.CurrentState is CharacterStateAction a && a.SkillId == 910241, 60));
		Assert.True(GameHarness.RunUntil(() => wyvern.StateContext.CurrentState is MonsterStateDown, 60));
		Assert.True(Me.Hp < hp);
		Assert.True(GameHarness.RunUntil(() => wyvern.StateContext.CurrentState is CharacterStateIdle, 90));
		Assert.Empty(EngineLoop.exceptions);
	}
}
