/*
 * Follows the same movement rules as the low monsters with data-based speeds: half speed walking,
 * double speed running and random-length moves to a position. In addition, turning hit detection
 * off also makes it untargetable.
 */
using UnityEngine;



public class Monster_0017 : LowMonster {
	public enum StateID
	{
		Max = CharacterState.PrivateStateID.Max,
	}


	protected override void Awake() {
		base.Awake();
	}

	protected override void Start() {
		base.Start();
	}

	protected override void Update() {
		base.Update();
	}

	/// <summary>
	/// 歩行時の移動速度を取得
	/// </summary>
	public override float GetWalkSpeed() {
		// Without monster data the base speed is 1, giving a walk speed of 0.5 times the
		// coefficient and a run speed of 2 times it.
		float sp = 1f;
		if (monsterData != null) {
			sp = monsterData.speed;
		}
		return sp * 0.5f * MoveSpeedCoefficient;
	}

	/// <summary>
	/// 走行時の移動速度を取得
	/// </summary>
	public override float GetRunSpeed() {
		float sp = 1f;
		if (monsterData != null) {
			sp = monsterData.speed;
		}
		return sp * 2f * MoveSpeedCoefficient;
	}

	/// <summary>
	/// 指定位置付近に移動
	/// </summary>
	public override CharacterStateMoveToPos MovePos(Vector3 targetPosition, bool use_path_find, bool forcedRun) {
		CharacterStateMoveToPos state = new CharacterStateMoveToPos(this);
		state.goalPosition = targetPosition;
		state.IsUsePathFinding = use_path_find;
		state.IsForcedRun = forcedRun;
		// Each move lasts between 2 and 4, chosen again on every call.
		state.MoveTime = Random.Range(2f, 4f);
		StateContext.SetState(state);
		return state;
	}

	private void SetStateCautionIdle() {
		StateContext.SetState(new MonsterStateCautionIdle(this, 1f, 1.5f, 0.6f, true));
	}

	/// <summary>攻撃を受けるかどうかを設定</summary>
	public override void SetHitMode(bool bHit) {
		// Targetability follows the same flag, so while the monster can't be hit it also can't be
		// chosen as a target.
		base.SetHitMode(bHit);

		// ターゲット判定もなくす
		IsTargetable = bHit;
	}
}
