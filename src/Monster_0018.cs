/*
 * Lets a monster enter a timed guard that becomes a counter stance once its start motion finishes.
 * GuardMode sets the timer and plays the start motion; Update then switches to the loop motion,
 * arms the counter and ends the guard when the timer expires. ContinueGuard re-enters the loop
 * directly. While the counter is armed and the monster isn't disabled, hits from weapons other
 * than axe and glove are nullified, while axe and glove hits add faint buildup. Guard flags are
 * mirrored into AI parameters, and ActionCount counts finished actions since the last guard.
 */
using static Refer;
using AISystem;
using UnityEngine;


public class Monster_0018 : LowMonster {
	private BoolParameter isGuardParam;
	private BoolParameter isGuardCounterParam;
	private IntParameter actionCountParam;
	/// <summary>
	/// Read by PlayMotionGuard to choose between the start motion (true) and going straight to the
	/// loop (false).
	/// </summary>
	private bool firstGuard;
	/// <summary>
	/// True while the start motion plays; Update watches for its end.
	/// </summary>
	private bool firstGuardAnimation;
	private float guardTime;
	private bool isGuard;
	/// <summary>
	/// Counter stance is armed; only then do Damage and Status apply the guard rules.
	/// </summary>
	private bool isGuardCounter;


	protected override void Awake() {
		base.Awake();
	}

	protected override void Start() {
		base.Start();

		EnemyAIController ai = controller as EnemyAIController;
		if (null != ai && null != ai.aiRuntimeController) {
			isGuardParam = ai.aiRuntimeController.controller.GetParameter("isGuard") as BoolParameter;
			if (null != isGuardParam) {
				isGuardParam.Value = false;
			}

			isGuardCounterParam = ai.aiRuntimeController.controller.GetParameter("isGuardCounter") as BoolParameter;
			if (null != isGuardCounterParam) {
				isGuardCounterParam.Value = false;
			}

			actionCountParam = ai.aiRuntimeController.controller.GetParameter("ActionCount") as IntParameter;
			if (null != actionCountParam) {
				actionCountParam.Value = 0;
			}
		}
	}

	protected override void Update() {
		base.Update();

		EnemyAIController ai = controller as EnemyAIController;
		if (null != ai && ai.aiRuntimeController != null) {
			// Covers an AI that wasn't ready in Start: the parameters are fetched and the guard
			// state is cleared before idling.
			if (null == isGuardParam) {
				isGuardParam = ai.aiRuntimeController.controller.GetParameter("isGuard") as BoolParameter;
				if (null != isGuardParam) {
					isGuardParam.Value = false;
				}

				isGuardCounterParam = ai.aiRuntimeController.controller.GetParameter("isGuardCounter") as BoolParameter;
				if (null != isGuardCounterParam) {
					isGuardCounterParam.Value = false;
				}

				actionCountParam = ai.aiRuntimeController.controller.GetParameter("ActionCount") as IntParameter;
				if (null != actionCountParam) {
					actionCountParam.Value = 0;
				}

				guardTime = 0;
				isGuard = false;
				isGuardCounter = false;

				Idle();
			}
		}

		if (true == isGuard) {
			string name = GetMotionName(MonsterData.MotionType.Guard);
			if (true == firstGuardAnimation && false == Motion.IsPlaying(animation, name + "_s")) {
				// 最初の起動が終わったらループ再生
				animation.Play(name + "_l");

				firstGuardAnimation = false;
				isGuardCounter = true;
				if (null != isGuardCounterParam) {
					isGuardCounterParam.Value = true;
				}
			}

			// The timer runs on 3D time. At zero every guard flag is cleared, and an active guard
			// state is ended by zeroing its time, or the monster idles if another state is active.
			if (0 < guardTime) {
				guardTime -= Singleton<TimeManager>.I.DeltaTime3D;
			} else {
				guardTime = 0;
				isGuard = false;
				isGuardCounter = false;
				if (null != isGuardParam) {
					isGuardParam.Value = false;
				}
				if (null != isGuardCounterParam) {
					isGuardCounterParam.Value = false;
				}

				// 自分でガードを終了する
				CharacterStateGuard guard = StateContext.CurrentState as CharacterStateGuard;
				if (null != guard) {
					guard.time = 0;
				} else {
					Idle();
				}
			}
		}
	}

	/// <summary>ダメージを与える</summary>
	public override int Damage(DamageData damage) {
		if (null == GetStatus(Refer.Status.Freeze) && null == GetStatus(Refer.Status.Shock) && null == GetStatus(Refer.Status.Sleep)
			&& null == GetStatus(Refer.Status.Stun) && true == isGuard && true == isGuardCounter) {
			Character attacker = damage.Attacker as Character;
			if (null != attacker && null != attacker.EquipWeapon) {
				// Axe and glove hits get through even against the counter stance.
				if (attacker.EquipWeapon.type != Refer.WeaponType.Axe && attacker.EquipWeapon.type != Refer.WeaponType.Glove) {
					// カウンター返し可能なら返す
					damage.IsGuard = true;
					damage.DamageValue = 0;
					damage.ElementDamageValue = 0;
				}
			}
		}
		return base.Damage(damage);
	}


	/// <summary>状態異常</summary>
	public override void Status(StatusData status) {
		if (null == GetStatus(Refer.Status.Freeze) && null == GetStatus(Refer.Status.Shock) && null == GetStatus(Refer.Status.Sleep)
			&& null == GetStatus(Refer.Status.Stun) && true == isGuard && true == isGuardCounter) {
			Character attacker = status.Attacker as Character;
			if (null != attacker && null != attacker.EquipWeapon) {
				if (attacker.EquipWeapon.type == WeaponType.Axe) {
					// Axe hits set the faint gain to the full faint block value and glove hits to
					// a quarter of it, so a block of 100 gives 100 and 25.
					status.FaintGain = defence.StatusAilmentsBlock.faint;
				} else if (attacker.EquipWeapon.type == WeaponType.Glove) {
					status.FaintGain = defence.StatusAilmentsBlock.faint / 4;
				}
			}
		}

		base.Status(status);
	}

	public void GuardMode(float time) {
		if (null != actionCountParam) {
			actionCountParam.Value = 0;
		}

		firstGuard = true;
		guardTime = time;
		isGuard = true;
		isGuardCounter = false;
		if (null != isGuardParam) {
			isGuardParam.Value = true;
		}

		// firstGuard is set before Guard so that the motion starts with the start clip.
		Guard(guardTime);
	}

	public void ContinueGuard() {
		if (null != actionCountParam) {
			actionCountParam.Value = 0;
		}

		firstGuard = false;

		// Reuses the remaining guard time, so the guard still ends when the original timer runs
		// out.
		Guard(guardTime);
	}

	public override void PlayMotionGuard() {
		PlayMotionDamage();

		string motionName = GetMotionName(MonsterData.MotionType.Guard);

		// Records the loop name as the current animation even while the start clip plays.
		currentAnimationName = motionName + "_l";

		if (true == firstGuard) {
			// 最初の起動モーション
			firstGuardAnimation = true;
			animation.Play(motionName + "_s");
			isGuardCounter = false;
			if (null != isGuardCounterParam) {
				isGuardCounterParam.Value = false;
			}
		} else {
			firstGuardAnimation = false;
			animation.Play(motionName + "_l");
			isGuardCounter = true;
			if (null != isGuardCounterParam) {
				isGuardCounterParam.Value = true;
			}
		}
	}

	public override void PlayMotionGuardEnd() {
		base.PlayMotionGuardEnd();

		// The end motion plays only after the timer has cleared isGuard.
		if (false == isGuard) {
			isGuardCounter = false;
			if (null != isGuardCounterParam) {
				isGuardCounterParam.Value = false;
			}
			currentAnimationName = GetMotionName(MonsterData.MotionType.Guard) + "_e";
			animation.Play(currentAnimationName);
		}
	}

	public override void PlayMotionIdleStun() {
		// A stun cancels the guard and its counter outright.
		isGuard = false;
		isGuardCounter = false;
		guardTime = 0;
		if (null != isGuardParam) {
			isGuardParam.Value = false;
		}
		if (null != isGuardCounterParam) {
			isGuardCounterParam.Value = false;
		}

		base.PlayMotionIdleStun();
	}

	public override void OnActionEnd(ActionSkillTable.Data skill) {
		base.OnActionEnd(skill);

		SetHitMode(true);

		if (null != actionCountParam) {
			actionCountParam.Value += 1;
		}
	}
}
