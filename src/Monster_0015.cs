/*
 * Makes a slow monster immune to Rod weapon attacks and the ailments they cause, except while it
 * is frozen, shocked, asleep or stunned, or is in an action or damage state. A nullified hit plays
 * the guard sound and restarts effect 461 on the monster, and any other hit raises the AI's
 * DamageCount parameter. Movement toward a target is dizzy and reuses a running path-finding move,
 * and Warp sends the monster off in a random horizontal direction.
 */
using UnityEngine;
using AISystem;



public class Monster_0015 : LowMonster {
	/// <summary>
	/// Effect played when a magic hit is nullified; it is also stopped in OnDestroy.
	/// </summary>
	private static readonly int invalidEffectId = 461; // メテオウエット
	private IntParameter damageCountParameter;


	public enum StateID
	{
		Warp = CharacterState.PrivateStateID.Max,
		Max,
	}


	protected override void Awake() {
		base.Awake();
	}

	protected override void Start() {
		base.Start();

		EnemyAIController ai = controller as EnemyAIController;
		if (null != ai && null != ai.aiRuntimeController) {
			damageCountParameter = ai.aiRuntimeController.controller.GetParameter("DamageCount") as IntParameter;
			if (null != damageCountParameter) {
				damageCountParameter.Value = 0;
			}
		}
	}

	protected override void OnDestroy() {
		StopEffect(invalidEffectId);
		base.OnDestroy();
	}

	protected override void Update() {
		base.Update();

		EnemyAIController ai = controller as EnemyAIController;
		if (null != ai && ai.aiRuntimeController != null) {
			// Retries the DamageCount lookup when the AI wasn't ready in Start, then makes the
			// monster hittable and idle.
			if (null == damageCountParameter) {
				damageCountParameter = ai.aiRuntimeController.controller.GetParameter("DamageCount") as IntParameter;
				if (null != damageCountParameter) {
					damageCountParameter.Value = 0;
				}

				SetHitMode(true);
				Idle();
			}
		}
	}

	/// <summary>状態異常</summary>
	public override void Status(StatusData status) {
		if (null == GetStatus(Refer.Status.Freeze) && null == GetStatus(Refer.Status.Shock) && null == GetStatus(Refer.Status.Sleep)
			&& null == GetStatus(Refer.Status.Stun) && !(StateContext.CurrentState is CharacterStateAction)
			&& !(StateContext.CurrentState is CharacterStateAction) && !(StateContext.CurrentState is CharacterStateDamage)
			&& !(StateContext.CurrentState is CharacterStateDamageBlast)
			&& !(StateContext.CurrentState is CharacterStateDamageUpper)) {
			Character attacker = status.Attacker as Character;
			// A Rod-inflicted ailment is dropped entirely; one from any other attacker, or one
			// arriving while the conditions above fail, goes to the base class.
			if (null != attacker && null != attacker.EquipWeapon && attacker.EquipWeapon.type == Refer.WeaponType.Rod) {
				return;
			}
		}
		base.Status(status);
	}

	/// <summary>ダメージを与える</summary>
	public override int Damage(DamageData damage) {
		if (null == GetStatus(Refer.Status.Freeze) && null == GetStatus(Refer.Status.Shock) && null == GetStatus(Refer.Status.Sleep)
			&& null == GetStatus(Refer.Status.Stun) && !(StateContext.CurrentState is CharacterStateAction)
			&& !(StateContext.CurrentState is CharacterStateDamage)
			&& !(StateContext.CurrentState is CharacterStateDamageBlast)
			&& !(StateContext.CurrentState is CharacterStateDamageUpper)) {
			Character attacker = damage.Attacker as Character;
			if (null != attacker && null != attacker.EquipWeapon && attacker.EquipWeapon.type == Refer.WeaponType.Rod) {
				// 魔法攻撃は効かない
				Singleton<SoundManager>.I.Play(SoundManager.SE.guard, false);
				// Stopping first restarts the effect from its beginning.
				StopEffect(invalidEffectId);
				PlayEffect(invalidEffectId, name, Vector3.zero);
				damage.IsGuard = true;
				damage.DamageValue = 0;
				damage.ElementDamageValue = 0;
				// Returns here so that a nullified hit doesn't count toward DamageCount.
				return base.Damage(damage);
			}
		}

		if (null != damageCountParameter) {
			damageCountParameter.Value += 1;
		}

		return base.Damage(damage);
	}

	public override CharacterStateMoveToTarget MoveToTarget() {
		return MoveToTarget(true, false);
	}

	public override CharacterStateMoveToTarget MoveToTarget(bool use_path_find, bool forcedRun) {
		// With path finding, an active MoveToTarget state is returned as is instead of being
		// restarted; otherwise a fresh state replaces the current one.
		if (StateContext.CurrentState.GetID() == (int)CharacterState.PublicStateID.MoveToTarget) {
			if (true == use_path_find) {
				return (CharacterStateMoveToTarget)StateContext.CurrentState;
			}
		}

		CharacterStateMoveToTarget state = new CharacterStateMoveToTarget(this);
		state.IsUsePathFinding = use_path_find;
		state.IsForcedRun = forcedRun;
		state.IsDizzy = true;
		StateContext.SetState(state);
		return state;
	}

	public override float GetWalkSpeed() {
		// 遅い
		return 0.8f * MoveSpeedCoefficient;
	}

	public override float GetRunSpeed() {
		// 遅い
		return 0.8f * MoveSpeedCoefficient;
	}

	/// <summary>ワープを開始する</summary>
	public void Warp() {
		MonsterStateWarp state = new MonsterStateWarp(this);
		state.startAnimationName = "anm_10015005_s";
		state.endAnimationName = "anm_10015005_e";
		state.moveTime = 2f;
		// Move speed is twice the move time, so it is 4 for a move time of 2.
		state.moveSpeed = state.moveTime * 2f;
		// Rotating forward by a random angle about the vertical axis gives a random horizontal
		// unit direction.
		state.moveDirection = Quaternion.AngleAxis(Random.Range(0f, 360f), Vector3.up) * Vector3.forward;
		StateContext.SetState(state);
	}
}
