/*
 * Drives a slow monster with two action modes: in mode 1 it carries a barrier effect that
 * nullifies hits not coming from behind, and DestroyBarrier returns it to mode 0 when the barrier
 * timer runs out or certain ailments land. CreateBarrier starts the barrier and its timers, and
 * Update counts them down with the 3D delta time. ModeChange pushes a mode-change state whose
 * OnPreModeChange and OnModeChange callbacks keep actionMode and the AI's ActionMode parameter in
 * step. While the AI's IsKnockDown parameter is true, incoming damage is doubled and status
 * ailments are blocked.
 */
using UnityEngine;
using AISystem;



public class Monster_0014 : LowMonster {
	/// <summary>行動モード</summary>
	private int actionMode = 0;
	/// <summary>
	/// Remaining barrier lifetime; only counted down while in mode 1, and reaching zero destroys
	/// the barrier.
	/// </summary>
	private float barrierTime = 0f;
	/// <summary>バリアを張るのを待つ時間</summary>
	private float waitBarrierTime = 0f;
	private IntParameter modeParameter;
	private BoolParameter isWaitBarrierParameter;
	private BoolParameter isKnockDownParameter;
	private IntParameter axeHitCountParameter;
	private EffectController ecBarrier;


	public enum StateID
	{
		KnockDown = CharacterState.PrivateStateID.Max,
		RollAttack,
		Max,
	}


	protected override void Awake() {
		base.Awake();
	}

	protected override void Start() {
		base.Start();

		EnemyAIController ai = controller as EnemyAIController;
		if (null != ai && null != ai.aiRuntimeController) {
			// Parameters are looked up by name and stay null if the AI graph lacks them, so every
			// later use is null-checked.
			modeParameter = ai.aiRuntimeController.controller.GetParameter("ActionMode") as IntParameter;
			if (null != modeParameter) {
				modeParameter.Value = actionMode;
			}

			isWaitBarrierParameter = ai.aiRuntimeController.controller.GetParameter("IsWaitBarrier") as BoolParameter;
			if (null != isWaitBarrierParameter) {
				isWaitBarrierParameter.Value = false;
			}

			isKnockDownParameter = ai.aiRuntimeController.controller.GetParameter("IsKnockDown") as BoolParameter;
			if (null != isKnockDownParameter) {
				isKnockDownParameter.Value = false;
			}

			axeHitCountParameter = ai.aiRuntimeController.controller.GetParameter("AxeHitCount") as IntParameter;
			if (null != axeHitCountParameter) {
				axeHitCountParameter.Value = 0;
			}
		}
	}

	protected override void Update() {
		base.Update();

		EnemyAIController ai = controller as EnemyAIController;
		if (null != ai && ai.aiRuntimeController != null) {
			// Covers an AI controller that wasn't ready in Start: the lookups are repeated, the
			// monster is made hittable and sent to idle, and this stops once IsKnockDown is found.
			if (null == isKnockDownParameter) {
				modeParameter = ai.aiRuntimeController.controller.GetParameter("ActionMode") as IntParameter;
				if (null != modeParameter) {
					modeParameter.Value = actionMode;
				}

				isWaitBarrierParameter = ai.aiRuntimeController.controller.GetParameter("IsWaitBarrier") as BoolParameter;
				if (null != isWaitBarrierParameter) {
					isWaitBarrierParameter.Value = false;
				}

				isKnockDownParameter = ai.aiRuntimeController.controller.GetParameter("IsKnockDown") as BoolParameter;
				if (null != isKnockDownParameter) {
					isKnockDownParameter.Value = false;
				}

				axeHitCountParameter = ai.aiRuntimeController.controller.GetParameter("AxeHitCount") as IntParameter;
				if (null != axeHitCountParameter) {
					axeHitCountParameter.Value = 0;
				}

				SetHitMode(true);
				Idle();
			}
		}

		// Only the owning or standalone instance runs the timers. While in mode 1 with barrier
		// time left, only the barrier timer runs; the wait timer counts only outside that case.
		// For example, CreateBarrier with 5 and 3 keeps IsWaitBarrier true through about 5 of
		// barrier time plus 3 more afterwards.
		if (IsOriginal || IsStandalone) {
			if (actionMode == 1 && 0 < barrierTime) {
				barrierTime -= Singleton<TimeManager>.I.DeltaTime3D;
				if (0f >= barrierTime) {
					DestroyBarrier();
				}
			} else if (0 < waitBarrierTime) {
				waitBarrierTime -= Singleton<TimeManager>.I.DeltaTime3D;
				if (0f >= waitBarrierTime) {
					waitBarrierTime = 0f;
				}
			}

			if (null != isWaitBarrierParameter) {
				isWaitBarrierParameter.Value = (0 < waitBarrierTime);
			}
		}
	}


	/// <summary>
	/// Walk and run share the same speed, 0.3 times the move coefficient, which fits PlayMotionRun
	/// playing the walk motion.
	/// </summary>
	public override float GetWalkSpeed() {
		// 遅い
		return 1.0f * MoveSpeedCoefficient * 0.3f;
	}

	public override float GetRunSpeed() {
		// 遅い
		return 1.0f * MoveSpeedCoefficient * 0.3f;
	}

	protected override int CalculateDamage(DamageData damage) {
		int value = base.CalculateDamage(damage);

		// While knocked down the base damage is doubled, so 150 becomes 300.
		if (null != isKnockDownParameter) {
			if (true == isKnockDownParameter.Value) {
				value *= 2;
			}
		}

		return value;
	}

	/// <summary>状態異常</summary>
	public override void Status(StatusData status) {
		// While knocked down, every new ailment is ignored, so the barrier check below is skipped
		// too.
		if (null != isKnockDownParameter) {
			if (true == isKnockDownParameter.Value) {
				return;
			}
		}

		base.Status(status);

		if (actionMode == 1 && IsOriginal || IsStandalone) {
			// バリアを無効にする状態異常
			if (null != GetStatus(Refer.Status.Freeze) || null != GetStatus(Refer.Status.Shock) || null != GetStatus(Refer.Status.Sleep)
				|| null != GetStatus(Refer.Status.Stun) || null != GetStatus(Refer.Status.SpeedDown) || null != GetStatus(Refer.Status.Poison)
				|| null != GetStatus(Refer.Status.Darkness) || null != GetStatus(Refer.Status.Burning)) {
				DestroyBarrier();
			}
		}
	}

	protected override void OnDamageReaction(DamageData damage) {
		base.OnDamageReaction(damage);

		if (IsDead()) {
			return;
		}

		Character attacker = damage.Attacker as Character;
		if (null != attacker && null != attacker.EquipWeapon) {
			if (attacker.EquipWeapon.type == Refer.WeaponType.Rod) {
				// 魔法で攻撃するとターゲットを切り替える
				SetTargetObject(attacker);
			}

			if (attacker.EquipWeapon.type == Refer.WeaponType.Axe) {
				// 斧攻撃を受けてステータスのロックを短くする
				if (null != axeHitCountParameter) {
					axeHitCountParameter.Value += 1;
				}
			}
		}
	}

	/// <summary>ダメージを与える</summary>
	public override int Damage(DamageData damage) {
		// In barrier mode a hit becomes a zero-damage guard with the guard sound; base.Damage
		// still runs with the zeroed values.
		if (actionMode == 1 && !IsBack(damage.Attacker)) {
			// 後ろから攻撃を受けていればバリアを無効にする
			Singleton<SoundManager>.I.Play(SoundManager.SE.guard, false);
			damage.IsGuard = true;
			damage.DamageValue = 0;
			damage.ElementDamageValue = 0;
		}

		return base.Damage(damage);
	}

	/// <summary>ノックダウン状態に移行</summary>
	private void KnockDown() {
		DestroyBarrier();

		Idle();

		TurtleStateKnockDown state = new TurtleStateKnockDown(this);
		state.time = 10f;
		StateContext.SetState(state);
	}

	/// <summary>
	/// Resets the knockdown flag and the axe hit counter together, so axe counting starts again
	/// from zero.
	/// </summary>
	public void ClearKnockDown() {
		if (null != isKnockDownParameter) {
			isKnockDownParameter.Value = false;
		}
		if (null != axeHitCountParameter) {
			axeHitCountParameter.Value = 0;
		}
	}

	/// <summary>行動モードを切り替える</summary>
	public void ModeChange(int mode) {
		string animationName = string.Empty;
		if (mode == 1) {
			animationName = "act_10014103";
		}
		MonsterStateModeChange state = new MonsterStateModeChange(this);
		state.Setup(mode, animationName, 0f);
		StateContext.SetState(state);
	}

	/// <summary>行動モードを切り替える前に行う処理</summary>
	public override void OnPreModeChange(int id) {
		actionMode = id;
		if (null != modeParameter) {
			modeParameter.Value = actionMode;
		}
	}

	/// <summary>行動モード変更時に行う処理</summary>
	public override void OnModeChange(int id) {
		if (id == 0) {
			// 通常モードに戻るときはバリアを外す
			DestroyBarrier();
		}
	}

	public override void OnActionEnd(ActionSkillTable.Data skill) {
		base.OnActionEnd(skill);

		SetHitMode(true);
	}

	/// <summary>バリアを貼る</summary>
	public void CreateBarrier(object[] args) {
		// args[0] is the barrier lifetime and args[1] the wait time; both must be boxed floats, or
		// the unboxing casts throw.
		float time = (float)args[0];
		float waitTime = (float)args[1];
		if (null != ecBarrier) {
			DestroyBarrier();
		}
		barrierTime = time;
		waitBarrierTime = waitTime;
		ecBarrier = PlayEffect(EffectManager.Effect.Barrier, "Root", Vector3.zero);
	}

	/// <summary>バリアを外す</summary>
	public void DestroyBarrier() {
		barrierTime = 0f;
		if (null != ecBarrier) {
			StopEffect(ecBarrier);
			ecBarrier = null;
		}

		// Only a nonzero mode asks for a switch back to 0, and only on the owning or standalone
		// instance.
		if (0 != actionMode) {
			if (IsOriginal || IsStandalone) {
				ModeChange(0);
			}
		}
	}

	public override void PlayMotionRun() {
		PlayMotionWalk();
	}
}
