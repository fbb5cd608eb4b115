/*
 * Handles how a Character takes hits, dies and shows effects. Damage zeroes a hit stopped by a
 * barrier and passes it to the base class. EvaluateDamageData heals an attacking Player by
 * absorption, records the last Player attacker, notifies the controller and updates the result
 * statistics. Status sends ailment data over coop and then applies the ailments, knockback and
 * state change. Death reads the recorded last attacker to award the kill, then updates death
 * statistics and the enemy defeat records. PlayEffect adds effects to the playingEffects list,
 * which StopEffect and IsPlayEffect search by id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class Character : StageObject
{
	#region ダメージ
	/// <summary>
	/// ダメージの加工を行います.
	/// </summary>
	protected override int EvaluateDamageData(DamageData damage)
	{
		// Every later step uses this base-evaluated value, and it is returned unchanged.
		int damageValue = base.EvaluateDamageData(damage);

		// 吸収
		Player attacker = damage.Attacker as Player;
		if (attacker != null)
		{
			// Absorption is the damage times the attacker's rate, cut down to an int. For example
			// 250 × 0.1 heals 25, while 9 × 0.1 = 0.9 becomes 0, so no heal is sent.
			int damageAbsorption = (int)(damageValue * attacker.DamageHpAbsorptionRate);
			if (damageAbsorption > 0)
			{
				HealData healData = new HealData(damageAbsorption);
				attacker.Heal(healData);
			}

			// Death hands this field to OnDeathEvent. Only hits from a Player overwrite it, so a
			// later non-Player hit leaves the earlier Player recorded.
			m_LastAttackPlayer = attacker;
		}

		// The controller hears of the hit only when a current state exists and that state is not
		// Predation.
		if (null != this.StateContext && null != this.StateContext.CurrentState)
		{
			StateID stateID = (StateID)this.StateContext.CurrentState.GetID();
			if (stateID != StateID.Predation)
			{
				if(controller != null)
				controller.OnDamage(damage);
			}
		}

        // ダメージ統計情報制御
        UpdateDamageStatistics(damage, damageValue);

		return damageValue;
	}

	/// <summary>
	/// とどめを刺された場合の処理
	/// </summary>
	protected virtual void OnDeathEvent(Player killer)
	{
		// A kill with no recorded Player attacker awards nothing.
		if (killer == null)
			return;

		// とどめが刺された
		if (killer.IsAlive())
		{
			// A killer who has died in the meantime gets no OnKill.
			killer.OnKill(this);
		}
	}

	/// <summary>
	/// ダメージを与えた時のSp更新を行います.
	/// </summary>
	protected override void UpdatePlayerSp(DamageData damage, int damageValue)
	{
		// Guarded hits give the attacker no SP. So do barrier hits, which Damage marks by setting
		// IsBarrier.
		if (damage.IsGuard || damage.IsBarrier)
		{
			return;
		}

		Player attacker = damage.Attacker as Player;
		if (null != attacker)
		{
			attacker.AddSpByHitDamage(damage, damageValue);
		}
	}

	/// <summary>
	/// ダメージエフェクトを再生します.
	/// </summary>
	protected override DamageFont PlayDamageEffect(StageObject hitObj, DamageData damage, int damageValue, int elementDamageValue, Vector3 attackerPosition)
	{
		// The hit effect is placed at this character's center, and the attacker position and hit
		// object are passed along. The DamageFont that PlayHitEffect returns is handed back to the
		// caller.
		return damage.PlayHitEffect(damageValue, elementDamageValue, GetCenterPosition(), attackerPosition, hitObj);
	}
	#endregion // ダメージ

	/// <summary>
	/// ダメージ統計情報の更新.
	/// </summary>
	/// <param name="damage">ダメージ情報クラス.</param>
	/// <param name="damageValue">処理に使用される最終計算値.</param>
	private void UpdateDamageStatistics(DamageData damage, int damageValue)
	{
		// ダメージ与えた総ダメージ数と総ダメージ.
		DamageNum++;

		// DamageNum counts every evaluated hit. The result totals below need every check to pass:
		// the stage must be in its Playing state, the team must be 0, InGameManager must be valid,
		// the controller must be the user's, and IsEnableReflectedResultValue must be true.
		if (!Singleton<StageManager>.IsValid()) return;

		if (Singleton<StageManager>.I.StateContext == null) return;

		if (!(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying)) return;

		if (this.TeamID != 0) return;

		if (!Singleton<InGameManager>.IsValid()) return;

		if (this.controller == null) return;

		if (!this.controller.IsUser()) return;

		if(this.IsEnableReflectedResultValue() == false) return;

		Singleton<InGameManager>.I.result.TotalDamageNum++;

		// The amount added is the evaluated value. Barriered hits are zeroed before evaluation, so
		// they add a count but no amount.
		Singleton<InGameManager>.I.result.TotalDamageAmount += damageValue;

        // ギミック設置オブジェクトからの攻撃.
        if (damage.Attacker as PlacementObject)
            Singleton<InGameManager>.I.result.TotalDamageNumFromPlacementObject++;
    }

	/// <summary>
	/// Subclasses can return false to keep this character out of the damage totals, the death
	/// totals and the destroyed-enemy list.
	/// </summary>
	protected virtual bool IsEnableReflectedResultValue()
	{
		return true;
	}

	/// <summary>
	/// 死亡統計情報の更新.
	/// </summary>
	private void UpdateDeathStatistics()
	{
		// Death calls this after it sets the dead state, so the IsDead check passes there. A user
		// controller adds to TotalDeadNum, a friend AI or network controller adds to
		// TotalHelperDeadNum, and any other controller adds to neither.
		if (this.TeamID != 0) return;

		if (!Singleton<InGameManager>.IsValid()) return;

		if (this.IsDead() == false) return;
		
		if (this.IsEnableReflectedResultValue() == false) return;

		if (this.controller == null) return;

        if(this.controller.IsUser())
        {
            Singleton<InGameManager>.I.result.TotalDeadNum++;
        }
        else if(this.controller is FriendAIController || this.controller is NetworkController)
        {
            Singleton<InGameManager>.I.result.TotalHelperDeadNum++;
        }
    }

	/// <summary>
	/// 状態異常を反映します.
    /// 脳筋メソッド.
	/// </summary>
	public virtual void Status (StatusData status)
	{
		// In coop, a non-puppet sends the status: original and standalone objects broadcast it,
		// while mirrors send it to the host. Only original or standalone objects apply it locally,
		// so a mirror waits for the host. Puppets neither send nor apply.
		if (Singleton<CoopManager>.I.IsCoop && !IsPuppet)
		{
			Coop_Model_Status model = new Coop_Model_Status(status);
			model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);

			if (IsOriginal || IsStandalone)
			{
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Status>(model);
			}
			else if (IsMirror)
			{
				Singleton<CoopManager>.I.SendInGameEventPacketToHost<Coop_Model_Status>(model);
			}
		}

		if (IsOriginal || IsStandalone)
		{
			EvaluateStatusData(status);
		}
	}

	private void EvaluateStatusData(StatusData status)
	{
		// These flags note states present before this hit. Sleep is broken, and freeze and stun
		// are removed. The flags then stop this same hit from reapplying sleep, freeze or faint.
		// For example, a frozen target struck with freeze ends up unfrozen, not refrozen.
		bool isUnfreeze = false, isUnstun = false, isAwaken = false;
		if (GetStatus(Refer.Status.Sleep) != null)
		{
			BreakSleep();
			isAwaken = true;
		}
		
		// 凍結or雷属性での衝撃.
		// 状態異常で行動不能(硬直、吹き飛ばし)時には上書きさせない.
		if (GetStatus(Refer.Status.Freeze) != null)
		{
			isUnfreeze = true;
		}
		
		if (GetStatus(Refer.Status.Stun) != null)
		{
			isUnstun = true;
		}

		// ステータスからは外す.
		RemoveStatus(Refer.Status.Freeze);
		// Both statuses are removed unconditionally; the flags above keep the record of whether
		// they were present.
		RemoveStatus(Refer.Status.Stun);


		// 状態異常(スロー、毒、闇、スタン、気絶).
		bool isStatusAilment = false, isKnockBackable;
		if (statusAilments != null)
		{
			// The new status is added with the current super-armor flag. IsFromHit decides whether
			// the hit may knock back.
			statusAilments.AddStatusGain(this, status, IsDuringSuperArmorAction());
			isKnockBackable = statusAilments.IsFromHit(status);

			// Each active ailment reruns SetupStatusFromAilments with the same attack data. Only
			// faint passes true as the fourth argument.
			if (statusAilments.IsSlow())
			{
				SetupStatusFromAilments(status.Attacker, status.AttackId, status.HitId, false, isKnockBackable);
				isStatusAilment = true;
			}

			if (statusAilments.IsPoison())
			{
				SetupStatusFromAilments(status.Attacker, status.AttackId, status.HitId, false, isKnockBackable);
				isStatusAilment = true;
			}

			if (statusAilments.IsDark())
			{
				SetupStatusFromAilments(status.Attacker, status.AttackId, status.HitId, false, isKnockBackable);
				isStatusAilment = true;
			}

			if (statusAilments.IsFlame())
			{
				SetupStatusFromAilments(status.Attacker, status.AttackId, status.HitId, false, isKnockBackable);
				isStatusAilment = true;
			}

			if (statusAilments.IsShock())
			{
				SetupStatusFromAilments(status.Attacker, status.AttackId, status.HitId, false, isKnockBackable);
				isStatusAilment = true;

				// Shock, freeze, sleep and faint also force the controller to idle; slow, poison,
				// dark, flame and SP poison do not.
				if (controller != null)
					controller.OnForceCharacterToIdle();
			}

			if (statusAilments.IsFreeze() && isUnfreeze == false)
			{
				SetupStatusFromAilments(status.Attacker, status.AttackId, status.HitId, false, isKnockBackable);
				isStatusAilment = true;

				if (controller != null)
					controller.OnForceCharacterToIdle();
			}

			if (statusAilments.IsSleep() && isAwaken == false)
			{
				SetupStatusFromAilments(status.Attacker, status.AttackId, status.HitId, false, isKnockBackable);
				isStatusAilment = true;
				
				if (controller != null)
					controller.OnForceCharacterToIdle();
			}

			// Faint also needs CanFaint, which fails during a super-armor action.
			if (CanFaint() && statusAilments.IsFaint() && !isUnstun)
			{
				SetupStatusFromAilments(status.Attacker, status.AttackId, status.HitId, true, isKnockBackable);
				isStatusAilment = true;

				if (controller != null)
					controller.OnForceCharacterToIdle();
			}

			if (statusAilments.IsSpPoison())
			{
				SetupStatusFromAilments(status.Attacker, status.AttackId, status.HitId, false, isKnockBackable);
				isStatusAilment = true;
			}
		}

		// A hit with no active ailment takes the plain status setup, with the attacker's
		// ActionUpRate.
		if (!isStatusAilment)
		{
			SetupStatus(status.Attacker, status.ActionUpRate, status.AttackId, status.HitId);
		}

		#region ステートを変更
		CharacterState newState = null;
		// KnockBack returns null for Pushed, for the default type, and for BendBackward while
		// shocked. In those cases the state is left as it is.
		if (CanKnockBack())
			newState = KnockBack(status, status.AttackerPosition);
		
		// This reads CurrentState without the null checks used elsewhere, so a state must exist
		// here.
		if (newState == null)
		{
			// 移動中ならIdleに遷移させる.こうしないとAnimationが上書きされない.
			StateID stateID = (StateID)this.StateContext.CurrentState.GetID();
			if (stateID == StateID.Move)
			{
				Idle(false);
			}
		}
		#endregion
	}

	/// <summary>
	/// ダメージを与えます.
	/// 脳筋メソッド.
	/// </summary>
	public override int Damage (DamageData damage)
	{
		// Slip damage bypasses barriers. The revenge barrier wins, but only when there is an
		// attacker; otherwise the damage barrier absorbs the hit. A barriered hit is zeroed and
		// flagged before base.Damage sees it.
		if (!damage.IsSlipDamage)
		{
			var damageBarrier = GetStatus(Refer.Status.DamageBarrier) as CharacterStatusDamageBarrier;
			var revengeBarrier = GetStatus(Refer.Status.RevengeBarrier) as CharacterStatusRevengeBarrier;
			bool barriered = false;
			if (revengeBarrier != null && damage.Attacker != null)
			{
				barriered = true;
				revengeBarrier.OnDamage(damage);
			}
			else if (damageBarrier != null)
			{
				barriered = true;
				damageBarrier.OnDamage();
			}

			if (barriered)
			{
				// ダメージ0.
				damage.IsBarrier = true;
				damage.DamageValue = 0;
				damage.ElementDamageValue = 0;
			}
		}

		int damageAmt = base.Damage(damage);
		//すでに死んでいたらステート遷移しない
		if (IsDead())
			return damageAmt;

		// isDamage stays true for 0.3 s. Unity cannot start a coroutine on an inactive object, so
		// the flag is set only while the object is active. Each hit starts its own reset
		// coroutine.
		if (this.gameObject.activeInHierarchy)
		{
			isDamage = true;
			StartCoroutine ("ResetDamageFlag");
		}

		// Dead characters return early above, so only living ones react.
		OnDamageReaction(damage);

		return damageAmt;
	}

	protected virtual bool CanKnockBack()
	{
		if (IsDuringSuperArmorAction())
			return false;
		return true;
	}

	protected CharacterState KnockBack(StatusData status, Vector3 attackerPosition)
	{
		StatusAilments.KnockBackType type = statusAilments.GetKnockBackType();
		return KnockBack(type, status, attackerPosition);
	}

	protected CharacterState KnockBack(StatusAilments.KnockBackType type, StatusData status, Vector3 attackerPosition)
	{
		// The direction runs horizontally from the attacker to this character. If both stand at
		// the same x and z, Normalize gives a zero vector.
		Vector3 velocity = myTransform.position - attackerPosition;
		velocity.y = 0;
		velocity.Normalize();

		switch (type)
		{
		case StatusAilments.KnockBackType.KnockBack:
		{
			//ノックバック速度効果が適用する
			if (AttackTable.Datas.ContainsKey(status.AttackId))
			{
				// The unit direction is scaled by the hit's integer knockBackSpeed; speed 3 gives
				// a vector of length 3. An unknown AttackId logs a warning and keeps length 1, and
				// HitId must index hitDatas.
				int speedType = AttackTable.Datas[status.AttackId].hitDatas[status.HitId].knockBackSpeed;
				velocity *= speedType;
			}
			else
			{
				Debug.LogWarning("AttackTable.Datas doesn't contain " + status.AttackId + " key.");
			}
			break;
		}
		case StatusAilments.KnockBackType.Pushed:
			break;
		case StatusAilments.KnockBackType.BendBackward:
			break;
		default:
			break;
		}

		return KnockBack(type, velocity);
	}

	protected CharacterState KnockBack(StatusAilments.KnockBackType type, Vector3 velocity)
	{
		// The stored knockback value for this type is cleared before the state is chosen.
		statusAilments.ClearKnockBackValue(type);

		switch (type)
		{
		// Pushed keeps the velocity only when IsKnockBackMove allows it, otherwise it uses zero.
		// statusAilments handles the push, and no new state is returned.
		case StatusAilments.KnockBackType.Pushed:
		{
			// 攻撃による仰け反り判定は吹っ飛びモーションではなくもう少し矢印キーの方向にいけてほしいです.
			// #26634比較しやすいようにバックジャンプ速度にあわせます.
			if (IsKnockBackMove())
				velocity *= 1.0f;
			else
				velocity = Vector3.zero;

			statusAilments.KnockBackPushed(velocity);
		}
		break;
		// BendBackward enters the damage state only while the character is not shocked. Under
		// shock it falls through and returns null.
		case StatusAilments.KnockBackType.BendBackward:
			// 感電しているときは発生しない.
			if (GetStatus(Refer.Status.Shock) == null)
			{
				if (IsKnockBackMove())
					velocity *= 1.0f;
				else
					velocity = Vector3.zero;
				
                if(controller != null)
					controller.OnForceCharacterToIdle();

				return DamageKnockBack(velocity);
			}
			
			break;
		// A full knockback forces the controller to idle and enters the blast state with the
		// scaled velocity.
		case StatusAilments.KnockBackType.KnockBack:
			// ちるのスキルによる強制攻撃行動をフォースIdleする(仮).
			if(controller != null)
				controller.OnForceCharacterToIdle();

			return DamageBlast(velocity);
		default:
			break;
		}

		return null;
	}

	/// <summary>
	/// モンスターのノックバック移動可能判定.
	/// </summary>
	protected virtual bool IsKnockBackMove()
	{
		return true;
	}

	protected virtual bool CanFaint()
	{
		if (IsDuringSuperArmorAction())
			return false;
		return true;
	}

	/// <summary>
	/// A hit can't land on a puppet, on a character with no state, while rolling, or during an
	/// action state marked IsNoDamage.
	/// </summary>
	protected virtual bool IsDamageableState(GameObject hitObj, AttackCollision ac)
	{
		if (IsPuppet) return false;

		if (this.StateContext == null) return false;

		if (this.StateContext.CurrentState == null) return false;

		StateID myStateId = (StateID)this.StateContext.CurrentState.GetID();

		switch (myStateId)
		{
		case StateID.Rolling:
			return false;
		}

		{
			CharacterStateAction state = this.StateContext.CurrentState as CharacterStateAction;
			if (state != null && state.IsNoDamage) return false;
		}

		return true;
	}

	/// <summary>
	/// Sure hits always land. Otherwise DamageData.IsHit weighs the attack's hit value against this
	/// character's Agi.
	/// </summary>
	protected virtual bool IsDamageHit(AttackCollision attackCollision)
	{
		if (attackCollision.attack.IsSurehit)
			return true;

		int hitValue = attackCollision.attack.HitValue;
		return DamageData.IsHit(hitValue, Agi);
	}

	// kzアンチイズに含めない.
	protected virtual bool IsDrainHit(Refer.Status s)
	{
		// Only DrainMyself and DrainFriend count as drain hits.
		switch (s)
		{
		case Refer.Status.DrainMyself:
		case Refer.Status.DrainFriend:
			return true;
		}

		return false;
	}

	#region ダメージフラグ
	IEnumerator ResetDamageFlag()
	{
		yield return new WaitForSeconds(0.3f);
		isDamage = false;
	}

	private void ResetDamageNum()
	{
		DamageNum = 0;
	}
	#endregion // ダメージフラグ'

    public virtual void ResetNonTargetingTimer()
    {
    }

	/// <summary>
	/// This tests the hundreds digit of the last three digits. For 12345, 345 / 100 = 3, so it is
	/// an action skill; for 10150, 150 / 100 = 1, so it is not. A negative id gives a negative
	/// digit and is never one.
	/// </summary>
	public bool IsActionSkill(int skillId)
	{
		// スキルは、３桁目が2以上のものが該当
		if ((skillId % 1000)/100 >= 2)
			return true;
		return false;
	}

	#region アクション
	/// <summary>
	/// 死亡処理
	/// あまり細かく分けてないので処理多いです
	/// </summary>
	public override void Death(int skillId, StageObject attacker)
	{
		// skillId and attacker are ignored.
		Death();
	}

	/// <summary>
	/// 死亡処理
	/// あまり細かく分けてないので処理多いです
	/// </summary>
	public override void Death()
	{
		// In order: the controller is told, the target is dropped, base death runs, and then the
		// dead state is set. The kill event, the statistics and the cleanup come after, so IsDead
		// already holds for them.
		if (controller != null)
		{
			controller.Death();
		}

		LostTarget();

		base.Death();

		// Monsters always sync the dead state. Other characters sync it only when original or
		// standalone.
		if(this is Monster)
			this.StateContext.SetState(new CharacterStateDead(this),true);
		else
		{
			bool doSync = false;
			if (IsOriginal || IsStandalone)
				doSync = true;

			this.StateContext.SetState(new CharacterStateDead(this),doSync);
		}

		//　どめ の条件が満たされていたら、表示処理
		if (m_LastAttackPlayer != null)
		{
			OnDeathEvent(m_LastAttackPlayer);
		}

        
	    // 死亡統計情報更新.
	    this.UpdateDeathStatistics();
		
		// 有効エリアを消す
		if (effectArea != null)
		{
			EraseAngleArea(effectArea, 0f);
			effectArea = null;
		}
		
		StopEffect(EffectManager.Effect.AlwaysHitAttackWarning);
		StopCoroutine("UpdateAlwaysHitAttackColor");

		// Effectを消す
		foreach(AttackCollision effect in this.GetComponentsInChildren<AttackCollision>(true))
		{
			// true includes inactive children, so hidden attack collisions are released too.
			effect.Release();
		}

		DeathEnemyRecode();
	}


	/// <summary>
	/// The first block marks the enemy as dead in its own data and in the current stage's entry
	/// with the same id. The id goes into destroyEnemyIds once at most, and only when results are
	/// reflected and appear is not 6, 7 or 8.
	/// </summary>
	public void DeathEnemyRecode()
	{
		if(this.stageEnemyData != null)
		{
			this.stageEnemyData.isOnceDead = true;
		    if (Singleton<InGameManager>.I.stages.ContainsKey (Singleton<InGameManager>.I.currentStageId)) {
                    InGameManager.Stage stage = Singleton<InGameManager>.I.stages[Singleton<InGameManager>.I.currentStageId];
				    if(stage != null)
				    {
					    InGameManager.Enemy enemy = stage.enemies.Find ((o) => {
						    return o.data.id == this.stageEnemyData.data.id;
					    });
					    if(enemy != null)
					    {
						    enemy.isOnceDead = true;
					    }
				    }
			}

			if(this.IsEnableReflectedResultValue () &&
				this.stageEnemyData.data.appear != 6 &&
				this.stageEnemyData.data.appear != 7 && 
				this.stageEnemyData.data.appear != 8 && 
				Singleton<InGameManager>.I.result.destroyEnemyIds.FindIndex((o) => {
					return o == this.stageEnemyData.data.id;
				}) == -1)
			{
				Singleton<InGameManager>.I.result.destroyEnemyIds.Add (this.stageEnemyData.data.id);
			}
		}
	}

	/// <summary>
	/// 死亡しているか.
	/// </summary>
	public override bool IsDead ()
	{
		// With no state context or current state, the character counts as dead.
		if (this.StateContext == null) return true;

		if (this.StateContext.CurrentState == null) return true;

		return (this.StateContext.CurrentState is CharacterStateDead);
	}

	/// <summary>
	/// 死亡してからしばらくたつと true になります.
	/// </summary>
	public virtual bool IsDeadComplete ()
	{
		if (this.StateContext == null) return true;

		if (this.StateContext.CurrentState == null) return true;

		CharacterStateDead deadState = this.StateContext.CurrentState as CharacterStateDead;
		// Any state other than the dead state means not dead, so it is not complete either.
		if (deadState == null) return false;

		return deadState.IsCompleteDead;
	}

	// モンスターとかぶって定義した為、仕方なくここに記述.
	protected override void DropItems(Item[] items)
	{
		// Each stage enemy drops items at most once, and appear 7 or 8 never drops. Without
		// stageEnemyData, the call always goes to the base.
		if(this.stageEnemyData != null)
		{
			if(this.stageEnemyData.isItemDroped == true ||
				this.stageEnemyData.data.appear == 7 ||
				this.stageEnemyData.data.appear == 8)
				return;
		}

		base.DropItems(items);

		if(this.stageEnemyData != null)
		{
			this.stageEnemyData.isItemDroped = true;
		}
	}

	public override float GetTimeAttackScoreValue()
	{
		// When scoreKey1 is 1, scoreVal1 is scaled by 0.001, so 1500 gives 1.5. When it is 2,
		// scoreVal1 is used as is. Any other key falls back to the base.
		if (stageEnemyData != null)
		{
			if(stageEnemyData.param.scoreKey1 == 1)
			{
				return stageEnemyData.param.scoreVal1 * 0.001f;
			}
			else if(stageEnemyData.param.scoreKey1 == 2)
			{
				return stageEnemyData.param.scoreVal1;
			}
		}

		return base.GetTimeAttackScoreValue();;
	}

	public override float GetTimeAttackMinusScoreValue ()
	{
		if(stageEnemyData != null)
		{
			if(stageEnemyData.param.scoreKey1 == 1)
			{
				// Only key 1 has a penalty: scoreVal1_2 of 2000 gives -2.
				return -stageEnemyData.param.scoreVal1_2 * 0.001f;
			}
		}

		return base.GetTimeAttackMinusScoreValue();
	}

	public virtual bool IsEnablePush()
	{
		return true;
	}
	#endregion // アクション

	// 回転可能か.
	protected virtual bool IsEnableRotate()
	{
		return true;
	}


	#region ダメージ
	public CharacterState DamageKnockBack (Vector3 velocity)
	{
		// The damage state moves for 0.25 s at twice the knockback magnitude, in the knockback's
		// direction. A zero velocity gives speed 0.
		CharacterStateDamage state = new CharacterStateDamage(this);
		state.moveTime = 0.25f;
		state.moveSpeed = velocity.magnitude * 2.0f;
		state.moveDirection = velocity.normalized;
		this.StateContext.SetState(state,true);
		return state;
	}

	//攻撃に吹き飛ばされる
	public virtual CharacterState DamageBlast (Vector3 velocity)
	{
		CharacterStateDamageBlast blast = new  CharacterStateDamageBlast(this);
		blast.Velocity = velocity;
		this.StateContext.SetState(blast,true);
		return blast;
	}

	public virtual CharacterState DamageUpper()
	{
		CharacterStateDamageUpper blast = new CharacterStateDamageUpper(this);
		this.StateContext.SetState(blast, true);
		return blast;
	}
	#endregion // ダメージ

	#region サウンド
	public void PlayBGM(object[] args)
	{

		if (!Singleton<SoundManager>.IsValid()) return;

		// args must hold a string name and then a bool loop flag. A wrong type makes the cast
		// throw.
		string name = (string)args[0];
		bool isLoop = (bool)args[1];

		Singleton<SoundManager>.I.Play(name, isLoop);
	}

	public void PlayBGM(string bgmName, bool isLoop)
	{
		if (!Singleton<SoundManager>.IsValid()) return;

		Singleton<SoundManager>.I.Play(bgmName, isLoop);
	}

	public void PlayBGMOneShot(string bgmName)
	{
		if (!Singleton<SoundManager>.IsValid()) return;
		
		Singleton<SoundManager>.I.Play(bgmName, false, null, true);
	}

	/// <summary>
	/// そのタイミングごとに配列からランダムでアクションの再生を行う
	/// </summary>
	public virtual void PlayVoiceRandomNum(object[] args)
    {
		// Exactly five args are read, and a negative number marks an empty slot. For
		// {3,-1,7,-1,-1} the list is {3,7}, and one of the two is chosen evenly. Fewer than five
		// args throws.
		List<int> playList = new List<int>();

		for(int loopCnt = 0; loopCnt < 5; loopCnt++)
		{
			int voiceNum = (int)args[loopCnt];
			if(0 <= voiceNum)
			{
				playList.Add(voiceNum);
			}
		}

		if(0 >= playList.Count) return;


		int rnd = Random.Range(0, playList.Count);
		if (rnd >= playList.Count) return;

		PlayVoiceNum(playList[rnd]);
    }

	/// <summary>
	/// ボイス再生
	/// カード版は i.cardIconImage[Random.Range(0, 5)].gameObject.name
	/// </summary>
	public virtual void PlayVoiceNum(int num)
    {
		// Only numbers defined in VoiceType are played; any other number does nothing.
		if(System.Enum.IsDefined(typeof(SoundManager.VoiceType), num))
		{
			SoundManager.VoiceType type = (SoundManager.VoiceType)num;
			PlayVoice(type);
		}
    }
	//! ボイス再生.ここでの type はボイスタイプ enum の数値
	public virtual void PlayVoice(SoundManager.VoiceType type)
	{
	}

	//! ボイス再生.ここでの type はボイスタイプ enum の数値
	public virtual void PlayVoice(int cardId, SoundManager.VoiceType type)
	{
	}
	#endregion // サウンド

	#region 破棄処理
	protected override void OnDestroy()
	{
		base.OnDestroy();

		// Unity does not allow Destroy in edit mode, so edit mode uses DestroyImmediate.
		// nameOverhead is destroyed only inside the hpBar branch.
		if (this.StateContext != null)
		{
			this.StateContext.OnDestroy();
		}

		if (hpBar != null)
		{
			// エディター用に即時削除しなければならない.
			if (!Application.isPlaying)
			{
				GameObject.DestroyImmediate(hpBar.gameObject);
				if (nameOverhead != null)
				{
					GameObject.DestroyImmediate(nameOverhead.gameObject);
					nameOverhead = null;
				}
			}
			else
			{
				GameObject.Destroy(hpBar.gameObject);
				if (nameOverhead != null)
				{
					GameObject.Destroy(nameOverhead.gameObject);
					nameOverhead = null;
				}
			}

			hpBar = null;
		}

		//ミニマップ上から削除
		if (Singleton<InGameManager>.IsValid() && (null != Singleton<InGameManager>.I.InGameUI))
		{
			Singleton<InGameManager>.I.InGameUI.MiniMap.RemoveCharacter(this);
		}

		// シャドウのクリア.
		if (ShadowRoot != null)
		{
			Object.Destroy(ShadowRoot);
			ShadowRoot = null;
		}

		// ジャストドッジC削除.
		if (m_JustDodgeCollider != null)
		{
			Object.Destroy(m_JustDodgeCollider);
			m_JustDodgeCollider = null;
		}
	}
	#endregion // 破棄処理

	#region エフェクト
	public void PlayEffect(object[] args)
	{

		// args hold the effect id and then the parent node name. The effect is placed with a zero
		// offset.
		int id = (int)args[0];
		string parentNodeName = (string)args[1];
		// PlayEffect adds the effect to playingEffects itself.
		this.PlayEffect(id, parentNodeName, Vector3.zero);
	}

	public EffectController PlayEffect(EffectManager.Effect effect, string parent_node_name, Vector3 offset)
	{
		return PlayEffect((int)effect, parent_node_name, offset);
	}

	/// <summary>
	/// エフェクトを再生.
	/// </summary>
	/// <param name="id">エフェクトID.</param>
	/// <param name="parent_node_name">Parent node name.</param>
	/// <param name="offset">Offset.</param>
	public virtual EffectController PlayEffect(int id, string parent_node_name, Vector3 offset)
	{

		// 生成.
		if (!Singleton<EffectManager>.IsValid()) return null;
		
		// 親子付け.
		// 指定node名があれば、それに合わせる.
		Transform parent = null;
		// The parent is the child node with the given name. It falls back to this character's root
		// when the name is empty or the node is not found. The effect's local transform is reset
		// under that parent.
		if(!System.String.IsNullOrEmpty(parent_node_name))
			parent = SearchTransform(parent_node_name);

		// 無い場合は、自分のルート.
		if (parent == null) parent = myTransform;
		
		//生成.
		EffectController ec = Singleton<EffectManager>.I.Create(id, parent);
		if (ec == null) return null;
		
		ec.Parent		= parent;
		ec.LocalPosition	= Vector3.zero;
		ec.LocalRotation	= Quaternion.identity;
		ec.LocalScale	= Vector3.one;
		
		// It is tracked here so that StopEffect and IsPlayEffect can find it by id.
		playingEffects.Add(ec);
		
		return ec;
		
	}
	
	public void StopEffect(EffectManager.Effect effect)
	{
		StopEffect((int)effect);
	}

	public void StopEffect(int id)
	{
		if (!Singleton<EffectManager>.IsValid()) return;
		// Only the first effect with this id is stopped; others with the same id stay in the list.
		int index = playingEffects.FindIndex((EffectController e) => {
			return e.Id == id;
		});
		
		if (index < 0) return; // タイミングのずれで起きる.
		
		EffectController ef = playingEffects[index];
		playingEffects.RemoveAt(index);
		
		if (ef != null)
		{
			Singleton<EffectManager>.I.Destroy(ef, true);
		}
	}

	public void StopEffect(EffectController ef)
	{
		if (!Singleton<EffectManager>.IsValid()) return;
		if (ef != null)
		{
			playingEffects.Remove(ef);
			Singleton<EffectManager>.I.Destroy(ef, true);
		}
	}
	
	public bool IsPlayEffect(EffectManager.Effect effect)
	{
		return IsPlayEffect((int)effect);
	}

	public bool IsPlayEffect(int id)
	{
		if (!Singleton<EffectManager>.IsValid()) return false;
		EffectController found = playingEffects.Find((EffectController e) => {
			return e.Id == id;
		});
		return found != null;
	}

	#endregion // エフェクト
	
	#region アクション

	public virtual float GetWalkSpeed()
	{
		return this.WalkSpeed;
	}
	
	public virtual float GetRunSpeed()
	{
		return this.RunSpeed;
	}
	#endregion

	public void SetLookTargetForAction(bool isLook)
	{
		if (this.StateContext != null)
		{
			IState state = this.StateContext.CurrentState;
			if (state != null)
			{
				CharacterStateAction actionState = state as CharacterStateAction;
				if (actionState != null)
				{
					actionState.isLookTarget = isLook;
				}
			}
		}
	}

	public void SetLookTargetForActionSemiAuto(bool isLook)
	{
		// The manual direction flag is set before the look flag reaches the action state.
		m_IsManualDirection = true;
		this.SetLookTargetForAction(isLook);
	}

	// 主に周囲 自己バフ系に利用.
	public void SetSensorUp(float expandRange)
	{
		// The range is stored and the sensor area is rebuilt at once. ResetSensorUp only zeroes
		// the value and does not rebuild the area.
		this.sensorUpValueForAction = expandRange;
		this.SetupSensorArea();
	}

	// 周囲 自己バフ系クリア.
	public void ResetSensorUp()
	{
		this.sensorUpValueForAction = 0;
	}

	/// <summary>
	/// SubParameter に保持しているスキル ID を取得します.
	/// </summary>
	public virtual int GetNormalAttackSkillId(int index)
	{
		// Player としては未使用情報.
		return 0;
	}

	/// <summary>
	/// SubParameter に保持しているスキル ID を取得します.
	/// </summary>
	public virtual int GetSpecialAttackSkillId(int index)
	{
		// Player としては未使用情報.
		return 0;
	}

	/// <summary>
	///シェーダーの制御
	/// </summary>
	public override void SetupDefaultShader()
	{
		base.SetupDefaultShader();

		foreach(Renderer render in this.toonRenderers)
		{
			if(render == null) continue;
			
			// Unity's Renderer.material gives each renderer its own material instance, so this
			// changes only this character. The outline returns to the default colour.
			render.material.shader = GetDefaultShader();
			render.material.SetColor("_OutlineColor", defaultOutlineColor);
		}
        isUpdateOutline = true;
    }
	
	public override void ResetColor()
	{
		foreach(Renderer render in this.toonRenderers)
		{
			if(render == null) continue;

			if(render.material == null) continue;

			// The add and multiply colours reset to black and white, and then the default shader
			// and outline are restored.
			render.material.SetColor("_AddColor", Color.black);
			render.material.SetColor("_MulColor", Color.white);
			render.material.shader = GetDefaultShader();
			render.material.SetColor("_OutlineColor", defaultOutlineColor);
		}
	}
	
	public virtual Shader GetDefaultShader()
	{
		return Singleton<CharacterManager>.I.outlineShader;
	}

	public void SetupUnlitShader()
	{
		// Shader.Find looks up the shader by name on every call. All toon renderers switch to it.
		Shader shader = Shader.Find("Mobile/Unlit Mul Color");
		foreach(Renderer render in this.toonRenderers)
		{
			if(render == null) continue;

			render.material.shader = shader;
		}
	}

	/// <summary>
	/// 外観の描画の ON OFF を設定します.
	/// </summary>
	public void SetVisible(bool isVisible)
	{
		foreach (Renderer render in this.toonRenderers)
		{
			if (render == null) continue;

			render.enabled = isVisible;
		}
	}

	/// <summary>
	///シェーダーの制御
	/// </summary>
	public override void SetupTargetShader()
	{
		base.SetupTargetShader();

		foreach(Renderer render in this.toonRenderers)
		{
			if(render == null) continue;
			
			// Targeting shows a red outline on every toon renderer.
			render.material.SetColor("_OutlineColor", Color.red);
		}
	}
	

	/// <summary>
	///シェーダーの制御
	/// </summary>
	public override void SetupManualTargetShader()
	{
		// The manual target outline calls the base target setup and uses the same red outline as
		// SetupTargetShader.
		base.SetupTargetShader();

		foreach(Renderer render in this.toonRenderers)
		{
			if(render == null) continue;
			
			render.material.SetColor("_OutlineColor", Color.red);
		}
	}
}
