/*
 * Gives a monster a walk speed of half its data speed and a run speed of twice it, and makes each
 * move to a position last a random time.
 */
using UnityEngine;



public class Monster_0016 : LowMonster {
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
		// Speed falls back to 1 without monster data; with speed 3 and coefficient 1, walking
		// gives 1.5 and running gives 6.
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
		// Random.Range with floats can return any value from 2 to 4 inclusive.
		state.MoveTime = Random.Range(2f, 4f);
		StateContext.SetState(state);
		return state;
	}
}
