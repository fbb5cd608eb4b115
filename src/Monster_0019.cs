/*
 * Controls a mimic-type monster and its fire breath. In AI mode 0 it idles in a disguise clip
 * until the AI's IsMimicryDone parameter turns true, and its turning speed can be switched on and
 * off. CreateFireBreath opens a red angle area and starts a coroutine that damages everything
 * inside at a fixed interval until the area is erased, which also happens on death.
 */
using static Refer;

using AISystem;
using UnityEngine;
using System.Collections;


public class Monster_0019 : LowMonster {
	private EnemyAIController aiController;
	private BoolParameter isMimicryDone;
	private AngleArea fireBreathArea;
	private bool isInitialIdle;


	protected override void Awake() {
		base.Awake();

		// Starts with a fast turn rate; SetTargetRotateOn and SetTargetRotateOff later set it to 1
		// and 0.
		RotateSpeed = 5f;

		isInitialIdle = true;
	}

	protected override void Start() {
		base.Start();

		aiController = controller as EnemyAIController;
		if (null != aiController && null != aiController.aiRuntimeController) {
			isMimicryDone = aiController.aiRuntimeController.controller.GetParameter("IsMimicryDone") as BoolParameter;
		}
	}

	/// <summary>通常時モーション再生</summary>
	public override void PlayMotionIdle() {
		string name = string.Empty;
		if (MonsterAi == 0) {
			// 隣接モードの場合
			if (null == isMimicryDone) {
				name = "anm_10019005_l";
			} else {
				if (true == isMimicryDone.Value) {
					name = GetMotionName(MonsterData.MotionType.Idle);
				} else {
					name = "anm_10019005_l";
				}
			}
			if (null != animation.GetClip(name)) {
				currentAnimationName = name;
				Motion.CrossFade(animation, currentAnimationName);
			} else {
				Debug.LogError("not exist anime clip!:" + name);
			}
		} else {
			name = GetMotionName(MonsterData.MotionType.Idle);
			if (null != animation.GetClip(name)) {
				currentAnimationName = name;
				if (true == isInitialIdle) {
					// 初めて歩く時はCrossFadeしない
					Motion.Play(animation, currentAnimationName);
					isInitialIdle = false;
				} else {
					Motion.CrossFade(animation, currentAnimationName);
				}
			} else {
				Debug.LogError("not exist anime clip!:" + name);
			}
		}
	}

	/// <summary>ミミックモードを解除して攻撃状態に</summary>
	private void SendMimicryDoneAction() {
		PlayActionPath("act_10019005_e");
	}

	/// <summary>炎のブレス攻撃を消す</summary>
	public void ErasefireBreathArea(float time) {
		if (null != fireBreathArea) {
			EraseAngleArea(fireBreathArea, time);
			fireBreathArea = null;
		}
	}

	/// <summary>炎のブレス攻撃生成</summary>
	private void CreateFireBreath(object[] args) {
		// args[0] selects start or stop. On start, args[1] to args[3] are passed to
		// CreateAngleArea, and args[4] and args[5] are the hit index and the tick interval; on
		// stop, args[3] is the erase time.
		bool isBegin = (bool)args[0];
		if (true == isBegin) {
			fireBreathArea = CreateAngleArea((float)args[1], (float)args[2], (float)args[3], Color.red);
			StartCoroutine(FireDamage((int)args[4], (float)args[5]));
		} else {
			if (null != fireBreathArea) {
				EraseAngleArea(fireBreathArea, (float)args[3]);
				fireBreathArea = null;
			}
		}
	}

	private IEnumerator FireDamage(int attackID, float spaceTime) {
		// Each tick waits half the interval, hits once, waits the other half and then starts a new
		// coroutine, so with an interval of 1 the hits land at 0.5, 1.5, 2.5 and so on.
		yield return new WaitForSeconds(spaceTime * 0.5f);

		// Once the area has been erased and the field is null, the loop stops at its next check.
		if (null != fireBreathArea) {
			System.Collections.Generic.List<Character> charas = fireBreathArea.GetCharactersInside(fireBreathArea.FilterOwner);
			System.Collections.Generic.List<StageObject> objs = fireBreathArea.GetStageObjectsInside(fireBreathArea.FilterOtherTeamId);

			AttackCollision ac = fireBreathArea.gameObject.AddComponent<AttackCollision>();

			ac.SetupAttacker(this);
			ac.attack.IsFlying = true;	// 地形で攻撃当てさせない（地形を超えるため）
			ac.SetCollisionData(1.0f, AttackValue, Hit);
			if (null != currentAttack) {
				// attackID indexes currentAttack.hitDatas, so it must be in range for that attack.
				ac.hit = currentAttack.hitDatas[attackID];
			}

			foreach (var chara in charas) {
				chara.BeHurt(chara.gameObject, ac);
			}

			foreach (var obj in objs) {
				DamageData damage = ac.CreateDamageData(obj.defence);
				obj.Damage(damage);
			}

			yield return new WaitForSeconds(spaceTime * 0.5f);

			StartCoroutine(FireDamage(attackID, spaceTime));
		}
	}

	/// <summary>死亡完了時に行う処理</summary>
	public override void OnCompleteDead() {
		base.OnCompleteDead();

		// 炎を消す
		if (null != fireBreathArea) {
			EraseAngleArea(fireBreathArea, 0.25f);
			fireBreathArea = null;
		}
	}

	/// <summary>ターゲットの方向を向く向きの変更を有効にする</summary>
	private void SetTargetRotateOn() {
		RotateSpeed = 1f;
	}

	/// <summary>ターゲットの方向を向く向きの変更を無効にする</summary>
	private void SetTargetRotateOff() {
		RotateSpeed = 0f;
	}

	/// <summary>ターゲットの方を向くアクションを実行する</summary>
	private void SetLookupTargetAction() {
		PlayActionPath("act_10019006");
	}
}
