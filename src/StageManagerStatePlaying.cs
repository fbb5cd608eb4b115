using System.Collections.Generic;

/// <summary>
/// プレイ中. When every enemy of the stage is beaten the goals appear (or, on the last stage, the
/// stage is cleared); when the whole party is down the continue is offered.
/// </summary>
public class StageManagerStatePlaying : StageManagerStateBase
{
	public StageManagerStatePlaying(StageManager sm) : base(sm)
	{
	}

	public override int GetID()
	{
		return (int)StageManager.State.Playing;
	}

	public override bool IsInputEnable()
	{
		return true;
	}

	public override void Start()
	{
		Singleton<InGameManager>.I.virtualStick.gameObject.SetActive(true);
		// Boss bars wait for the play to begin.
		foreach (Character enemy in Singleton<CharacterManager>.I.GetEnemies())
		{
			if (enemy != null)
			{
				enemy.BossHpBarStart();
			}
		}
	}

	public override IState Update()
	{
		// The host (the room owner, or the next member once it left; or the only player) decides
		// the stage's end.
		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		if (isCoop && !Singleton<CoopManager>.I.IsHostPlayer())
		{
			return this;
		}
		if (IsPartyDown())
		{
			if (Singleton<InGameManager>.I.IsEnableContinue)
			{
				return new StageManagerStateContinue(owner);
			}
			owner.FailStage();
			return this;
		}
		if (owner.IsAllEnemyDefeated())
		{
			if (IsLastStage())
			{
				StageManagerStateStageClear clear = new StageManagerStateStageClear(owner);
				clear.timeAttackRestTime = Singleton<InGameManager>.I.TimeAttackRestTime;
				owner.StateContext.SetState(clear, true);
				return clear;
			}
			if (!owner.AppearGoals())
			{
				owner.ChangeStage(GetNextStageId(), -1, Singleton<CharacterManager>.I.myChara.myTransform.forward);
			}
		}
		return this;
	}

	/// <summary>パーティが全員倒れたか</summary>
	private bool IsPartyDown()
	{
		List<Player> members = Singleton<InGameManager>.I.partyMembers;
		if (members.Count == 0)
		{
			return false;
		}
		foreach (Player player in members)
		{
			if (player != null && !player.IsDead())
			{
				return false;
			}
		}
		return true;
	}

	private bool IsLastStage()
	{
		return GetNextStageId() < 0;
	}

	/// <summary>クエストの次のステージ (-1 は無し)</summary>
	private int GetNextStageId()
	{
		InGameManager igm = Singleton<InGameManager>.I;
		if (igm.generate == null)
		{
			return -1;
		}
		int index = igm.generate.stages.FindIndex(s => s.stageId == igm.currentStageId);
		if (index < 0 || index + 1 >= igm.generate.stages.Count)
		{
			return -1;
		}
		return igm.generate.stages[index + 1].stageId;
	}
}
