using System.Linq;
using UnityEngine;
using Xunit;

public class InGameHudTests
{
	static UI_InGame Hud { get { return Singleton<InGameManager>.I.InGameUI; } }

	static void Click(GameObject button)
	{
		button.SendMessage("OnClick");
		EngineLoop.RunFrame();
	}

	static GameObject SkillButton(int slot)
	{
		return Hud.GetComponentsInChildren<UI_SkillButton>(true).First(b => b.name == "UI_SkillButton0" + slot).gameObject;
	}

	// A tap (press and release) on the field: the user's normal attack.
	static void Tap()
	{
		Input.mousePosition = new Vector3(300f, 300f, 0f);
		Input.SetMouseButton(0, true);
		EngineLoop.RunFrame();
		Input.SetMouseButton(0, false);
		EngineLoop.RunFrame();
	}

	[Fact]
	public void LifeGaugesShowThePartysAndTheHurtMonstersHp()
	{
		using var h = new GameHarness();
		InGameSetup.Managers();
		InGameManager igm = InGameSetup.Start(InGameSetup.Quest(InGameSetup.MonsterId), InGameSetup.Unit(InGameSetup.SwordCardId, 0), InGameSetup.Unit(InGameSetup.SwordCardId, 1, hp: 800));
		Player player = (Player)Singleton<CharacterManager>.I.myChara;
		Character monster = Singleton<CharacterManager>.I.GetEnemies().Single();
		Assert.True(GameHarness.RunUntil(() => Vector3.Distance(monster.myTransform.position, player.myTransform.position) < 2f, 150));
		Tap();
		Assert.True(GameHarness.RunUntil(() => monster.Hp < monster.MaxHp && player.Hp < player.MaxHp, 150));
		EngineLoop.RunFrame();

		Assert.Equal(player.Hp.ToString(), Hud.myCharaHpLabel.text);
		Assert.Equal("/" + player.MaxHp, Hud.myCharaMaxHpLabel.text);
		Assert.Equal((float)player.Hp / player.MaxHp, Hud.myCharaHpGauge1.transform.localScale.x, 3);
		// The waiting member's portrait: its own gauge, shown; the controlled one's is hidden.
		Assert.Same(igm.players[1], Hud.playerInfos[1].Player);
		Assert.True(Hud.playerInfos[1].gameObject.activeSelf);
		Assert.False(Hud.playerInfos[0].gameObject.activeSelf);
		Assert.Equal(1f, Hud.playerInfos[1].hpGauge1.fillAmount);
		// The monster's gauge over its head, shown while it is hurt.
		UI_Life gauge = Object.FindObjectsOfType<UI_Life>().Single(l => l.parent == monster);
		Assert.Equal((float)monster.Hp / monster.MaxHp, gauge.fillAmount, 3);
		Assert.True(gauge.transform.Find("Gauge").gameObject.activeSelf);
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void SkillButtonShowsTheSkillsSpStateAndUsesTheSkill()
	{
		using var h = new GameHarness();
		InGameSetup.Managers();
		InGameSetup.Start(InGameSetup.Quest(InGameSetup.MonsterId), InGameSetup.Unit(InGameSetup.SwordCardId, 0, skillId: InGameSetup.SwordSkillId));
		Player player = (Player)Singleton<CharacterManager>.I.myChara;
		UI_SkillButton button = SkillButton(0).GetComponent<UI_SkillButton>();
		EngineLoop.RunFrame();

		Assert.True(button.gameObject.activeSelf);
		Assert.False(SkillButton(1).activeSelf);
		Assert.False(button.NotEnoughSpIcon.activeSelf);
		Assert.Equal("btn_skill_nearattack", button.GetComponent<UISprite>().spriteName);

		Click(button.gameObject);
		Assert.Equal(InGameSetup.SwordSkillId, ((CharacterStateAction)player.StateContext.CurrentState).SkillId);
		Assert.Equal(70, (int)player.Sp);

		// Short of SP the button says so and does nothing.
		Assert.True(GameHarness.RunUntil(() => player.StateContext.CurrentState is CharacterStateIdle, 60));
		player.Sp = 20;
		EngineLoop.RunFrame();
		Assert.True(button.NotEnoughSpIcon.activeSelf);
		Click(button.gameObject);
		Assert.IsType<CharacterStateIdle>(player.StateContext.CurrentState);
		Assert.Equal(20, (int)player.Sp);
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void PauseButtonOpensThePauseMenuWhichStopsTimeUntilClosed()
	{
		using var h = new GameHarness();
		InGameSetup.Managers();
		InGameManager igm = InGameSetup.Start(InGameSetup.Quest(InGameSetup.MonsterId), InGameSetup.Unit(InGameSetup.SwordCardId, 0));
		Character monster = Singleton<CharacterManager>.I.GetEnemies().Single();

		Click(Hud.pauseButton);
		UI_InGamePauseMenu menu = Singleton<UIManager>.I.SystemGUIParent.GetComponentInChildren<UI_InGamePauseMenu>();
		Assert.NotNull(menu);
		Assert.True(igm.IsDuringPause);
		Assert.Equal(0f, Singleton<TimeManager>.I.TimeScale);
		Vector3 position = monster.myTransform.position;
		EngineLoop.RunFrames(10);
		Assert.Equal(position, monster.myTransform.position);
		Assert.Equal("Location", menu.transform.Find("LocationName").GetComponent<UILabel>().text);

		Click(menu.transform.Find("CloseButton").gameObject);
		Assert.True(menu == null);
		Assert.False(igm.IsDuringPause);
		Assert.Equal(1f, Singleton<TimeManager>.I.TimeScale);
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void TimeAttackCountsDownOnTheHudAndFailsTheStageAtZero()
	{
		using var h = new GameHarness();
		InGameSetup.Managers();
		QuestGenerateModel.Param quest = InGameSetup.Quest(InGameSetup.MonsterId);
		quest.timeAttackTime = 3f;
		InGameManager igm = InGameSetup.Start(quest, InGameSetup.Unit(InGameSetup.SwordCardId, 0));

		EngineLoop.RunFrames(30);
		Assert.InRange(igm.TimeAttackRestTime, 1.9f, 2.1f);
		UI_InGameTimeAttackRemainTime timer = Hud.GetComponentInChildren<UI_InGameTimeAttackRemainTime>();
		exAtlas atlas = timer.GetComponentsInChildren<exSprite>().First(s => s.atlas != null).atlas;
		string[] digits = timer.GetComponentsInChildren<UI_InGameTimeAttackRemainTimeNum>().Select(n => n.GetComponentInChildren<exSprite>()).Select(s => s.index < 0 ? "0" : atlas.elementNames[s.index].Substring("battle_font_".Length)).ToArray();
		Assert.Equal("0002", string.Concat(digits.Take(4)));

		Assert.True(GameHarness.RunUntil(() => Singleton<StageManager>.I.IsFailed, 90));
		Assert.Equal(0f, igm.TimeAttackRestTime);
		Assert.Empty(EngineLoop.exceptions);
	}
}
