/*
 * Handles the player's attack and SP mechanics: configuring bullet bursts, encoding weapon-based
 * skill ids, charge attacks, provocation, per-frame timers, recomputing combat stats, SP gain from
 * hits and shields, damage reactions, and applying co-op packets. UpdateParameter adds every
 * active buff source into shared rate and value totals, then writes the final stats and the speed,
 * SP and damage rates that other members read. SP always goes through AddSp, and each SP gain
 * compares CanUseSkill before and after so the "can use skill" effect plays only when SP first
 * crosses the threshold. SetChargeAttackMode and HandleCoopEvent pass changes between this player
 * and its copies on other clients, using isSync to avoid sending them back.
 */
using System.Collections.Generic;
using Generic;
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// プレイヤー
/// </summary>
public partial class Player : Character
{
    //--------
    //--遠距離発射体関連
    //--------

    private void ChangeBulletBurstIds(System.Object[] args)
    {
        // Without tracked bullets there is nothing to update, so a missing list is a silent no-op.
        if (bullets == null)
        {
            return;
        }

        // Expected args: [0] bullet id, [1] comma-separated burst indexes, [2] whether to burst
        // now; a wrong type in any slot throws on the cast.
        var bulletId = (int)args[0];                // bulletId
        var burstIndexsStr = (string)args[1];       // burstIndexsStr
        var isRequestBurst = (bool)args[2];         // isRequestBurst

        if (bulletId < 0)
        {
            return;
        }

        // 指定された id の弾を探す
        BulletController hitBullet = null;
        // Linear search by bulletId; only the first match is used even if several bullets share
        // the id.
        foreach (var bullet in bullets)
        {
            var bulletController = bullet.GetComponent<BulletController>();
            if (bulletController == null)
            {
                continue;
            }

            // Entries without a BulletController are skipped rather than treated as errors.
            if (bulletController.bulletId != bulletId)
            {
                continue;
            }

            hitBullet = bulletController;
            break; // 最初の一個のみ
        }

        // 空振り (Enemy側が弾を発射後・被弾前に破棄される事によるもの)
        if (hitBullet == null)
        {
            return;
        }

        // A bullet that has already burst is left unchanged, so a late or repeated request cannot
        // overwrite its indexes or burst it twice.
        if (hitBullet.IsBursted)
        {
            return;
        }

        // 弾への設定
        var indexs = new List<int>();
        // Tokens that fail int.TryParse are dropped, e.g. "0,2,x" gives [0, 2]; a null or empty
        // string gives an empty list.
        if (!string.IsNullOrEmpty(burstIndexsStr))
        {
            foreach (var str in burstIndexsStr.Split(','))
            {
                int parsedValue;
                if (int.TryParse(str, out parsedValue))
                {
                    indexs.Add(parsedValue);
                }
            }
        }
        // An empty result is stored as null rather than an empty list, so "no indexes" has one
        // form on the bullet.
        hitBullet.burstIndexs = (0 < indexs.Count) ? indexs : null;

        // With isRequestBurst false only the indexes are stored and the bullet keeps flying until
        // something else bursts it.
        if (isRequestBurst)
        {
            // ココで Burst する。
            hitBullet.Burst(null);
        }
    }

    /// <summary>
    /// 弾への直接パラメータ設定。
    /// </summary>
    private void ChangeBulletBurstIdsForCharge(System.Object[] args)
    {
        // Reads the charge level from the current action state, so this must only be called while
        // the player's state is PlayerStateAction; otherwise it logs an error and does nothing.
        var state = StateContext.CurrentState as PlayerStateAction;
        if (state == null)
        {
            Debug.LogError("Player#ChangeBulletBurstIdsForCharge / プレイヤーがアクション中ではありません。");
            return;
        }

        var bulletId = (int)args[0];                // bulletId
        var burstIndexsStr = (string)args[1];       // burstIndexsStr
        var isRequestBurst = (bool)args[2];         // isRequestBurst
        var preparationTime = (int)args[3];         // preparationTime

        // Once the charge level reaches preparationTime, the alternate index string in args[4]
        // replaces args[1]; e.g. preparationTime 2 with ActionChargeMode 2 selects args[4], while
        // mode 1 keeps args[1].
        if (preparationTime <= state.ActionChargeMode)
        {
            // 「最大は max - 1 までの値で指定」されている想定なので、burstIndexsStr はコレで。
            burstIndexsStr = (string)args[4];
        }

        // Repackages the first three values in the layout ChangeBulletBurstIds expects, so the
        // charge variant shares the same lookup and burst logic.
        var newArgs = new object[] {
            bulletId,
            burstIndexsStr,
            isRequestBurst
        };

        this.ChangeBulletBurstIds(newArgs);
    }

    private void ShootHoveringBullet(System.Object[] args)
    {
        // Shoot builds and fires the bullet from the same args array, so the hovering distance has
        // to sit at index 6 after Shoot's own arguments.
        var bulletController = Shoot(args);

        var hoveringBulletController = bulletController as HoveringBulletController;
        if (hoveringBulletController == null)
        {
            return;
        }

        // Only hovering bullets get a distance; any other controller type returns above with
        // args[6] unread.
        hoveringBulletController.defaultDistance = (float)args[6];
    }

	/// <summary>
	/// 通常スキルのスキルIndexの取得(上書用)
	/// </summary>
	public virtual int GetNormalAttackSkillIndex(int skillId)
	{
		// Reverses the last two digits of the normal-attack id encoding, e.g. 20103 % 100 = 3.
		return skillId % 100;
	}

	/// <summary>
	/// 特技スキルのスキルIndexの取得(上書用)
	/// </summary>
	public virtual int GetSpecialAttackSkillIndex(int skillId)
	{
		// Keeps only the final digit, e.g. special id 20191 % 10 = 1, matching the 190 + index
		// encoding below.
		return skillId % 10;
	}

	/// <summary>
	/// 指定したインデックスの攻撃のスキルIDを取得(上書用)
	/// </summary>
	public override int GetNormalAttackSkillId(int index)
	{
		if (EquipWeapon != null)
		{
			// Ids are weapon type × 10000 + 100 + index; weapon type 2 with index 3 gives 20103.
			return (int)EquipWeapon.type * 10000 + 100 + index;
		}
		return base.GetNormalAttackSkillId(index);
	}
	
	/// <summary>
	/// 指定したインデックスの特技の攻撃のスキルIDを取得(上書用)
	/// </summary>
	public override int GetSpecialAttackSkillId(int index)
	{
		if (EquipWeapon != null)
		{
			// Special attacks use offset 190 in the same scheme; weapon type 2 with index 1 gives
			// 20191.
			return (int)EquipWeapon.type * 10000 + 190 + index;
		}
		return base.GetNormalAttackSkillId(index);
	}

	public void SetChargeAttackMode(bool isEnable, int mode = 0, bool isSync = true)
	{
		// chargeMode -1 marks "not charging"; any other value is the active charge phase.
		if (!isEnable)  // チャージ解除
		{
			this.chargeMode = -1;

			this.DeleteChargeEffect();
		}
		else  // チャージ開始
		{
			// Plays the charge idle motion before creating the phase effect, so the effect appears
			// with the pose already switched.
			this.chargeMode = mode;

			this.PlayMotionIdleCharge();
			
			this.CreateChargeEffect(mode);
		}

		#region COOP

		// The CoopManager validity check comes first so offline play without a manager never
		// touches the singleton instance.
		var isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		if (isCoop)
		{
			// isSync is false when this call comes from a received CHARGE packet, which stops the
			// change from being broadcast back out.
			if (isSync)
			{
				var model = new Coop_Model_Charge()
				{
					isEnable = isEnable,
					mode = mode,
					dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this),
				};

				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Charge>(model);
			}
		}

		#endregion
	}

	/// <summary>
	/// Restarts the generic Charge effect, then replaces any existing phase effect so at most one
	/// charge effect is tracked in m_ChargeEffect.
	/// </summary>
	private void CreateChargeEffect(int mode)
	{
		this.PlayEffect(EffectManager.Effect.Charge, this.name, Vector3.zero);

		// Destroying the previous effect first matters because moving up a phase calls this again
		// without DeleteChargeEffect in between.
		if (this.m_ChargeEffect != null)
		{
			Singleton<EffectManager>.I.Destroy(this.m_ChargeEffect, true);
			this.m_ChargeEffect = null;
		}
        
		// 武器によってSEが異なる
		SoundManager.SE seType = SoundManager.SE.se_as_00050180_0;
		// Phase 0 sound and effect are the defaults for any mode other than 1 or 2, including 0.
		EffectManager.Effect effectType = EffectManager.Effect.ChargePhase0;
		
		// 剣はチャージビーム(3フェーズ目)
		if (this.EquipWeapon != null && this.EquipWeapon.type == Refer.WeaponType.Sword)
		{
			// A sword always gets the phase 2 effect and its own sound, whatever mode was passed.
			seType = SoundManager.SE.se_as_00010180_0;
			effectType = EffectManager.Effect.ChargePhase2;
		}
		else
		{
			switch (mode)
			{
				case 1:
					seType = SoundManager.SE.se_as_00050180_1;
					effectType = EffectManager.Effect.ChargePhase1;
					break;
				case 2:
					seType = SoundManager.SE.se_as_00050180_2;
					effectType = EffectManager.Effect.ChargePhase2;
					break;
			}
		}
		
		// The sound plays once, non-looping, at each phase change.
		Singleton<SoundManager>.I.Play(seType, false);

		// チャージ中はキャラクタ位置に表示
		this.m_ChargeEffect = Singleton<EffectManager>.I.Create(effectType, this.myTransform);
		// Parenting to the player with local position zero keeps the effect on the character while
		// it moves.
		this.m_ChargeEffect.Parent = this.myTransform;
		this.m_ChargeEffect.LocalPosition = Vector3.zero;
		// With isDependRotation false the effect does not follow the character's rotation.
		this.m_ChargeEffect.isDependRotation = false;
	}

	private void DeleteChargeEffect()
	{
		if (this.m_ChargeEffect != null)
		{
			Singleton<EffectManager>.I.Destroy(this.m_ChargeEffect, true);
			this.m_ChargeEffect = null;
		}

		this.StopEffect(EffectManager.Effect.Charge);
	}

	private void ProvocationSingle()
	{
		// Only a Character target can hold hate, so other stage objects or no target make this a
		// no-op.
		if (this.TargetObject == null)
		{
			return;
		}

		Character targetChara = this.TargetObject as Character;
		if (targetChara == null)
			return;

		// Adds a fixed 100 hate toward this player on the single target.
		targetChara.AddHate(this, 100f, 0f);

		Singleton<EffectManager>.I.Create(EffectManager.Effect.Provocation, targetChara.statusTransform);
	}

	private void ProvocationArea()
	{
		if (this.effectArea == null)
		{
			return;
		}

		// Applies the same 100 hate to every character inside the current effect area, using the
		// area's owner filter.
		var charaList = this.effectArea.GetCharactersInside(this.effectArea.FilterOwner);
		foreach (var chara in charaList)
		{
			chara.AddHate(this, 100f, 0f);

			Singleton<EffectManager>.I.Create(EffectManager.Effect.Provocation, chara.statusTransform);
		}

		// The area is erased over 0.5 and the reference cleared, so each area provokes only once
		// and a repeat call returns at the null check.
		this.EraseAngleArea(this.effectArea, 0.5f);
		this.effectArea = null;
	}

	/// <summary>
	/// カウンター
	/// </summary>
	private void UpdateCounter()
	{
		// counterTime above zero means the counter stance is active; the countdown uses 3D delta
		// time.
		if (0f < this.counterTime)
		{
			this.counterTime -= Singleton<TimeManager>.I.DeltaTime3D;

			// On the frame the time runs out, the stance effect is removed, the player returns to
			// Idle, and any negative overshoot is reset to exactly 0.
			if (this.counterTime <= 0f)
			{
				if (this.counterEffect != null)
				{
					Singleton<EffectManager>.I.Destroy(this.counterEffect, true);
					this.counterEffect = null;
				}
				this.Idle();
				this.counterTime = 0.0f;
			}
		}
	}

	/// <summary>
	/// ターゲッティング状況からオートバトルのターゲッティングを強制可能にするカウントダウンを更新
	/// </summary>
	private void UpdateNonTargetingTimer()
	{
		// Having a target resets the countdown, so the timer measures continuous time without a
		// target.
		if (this.TargetObject != null)
		{
			this.NonTargetingTimer = 0;
			return;
		}

		// 存在チェック
		if (!Singleton<StageManager>.IsValid())
		{
			return;
		}

		// ターゲッティング可能か
		if (((StageManagerStateBase)Singleton<StageManager>.I.StateContext.CurrentState).IsInputEnable())
		{
			// Time is counted only while the stage state accepts input; otherwise the timer is
			// reset rather than paused.
			this.NonTargetingTimer += Singleton<TimeManager>.I.DeltaTime3D;
		}
		else
		{
			this.NonTargetingTimer = 0;
		}
	}
	
	/// <summary>
	/// ステータスの更新
	/// </summary>
	protected override void UpdateParameter()
	{
		//--------
		//--自分のパラメータによって更新するもの
		//--------
		float atkRate = 1.0f + this.atkUpRate;
		// Rates start at 1 plus the base up rates and every source below adds to them; flat values
		// are added after the base value is multiplied.
		float defRate = 1.0f + this.defUpRate;
		float hitRate = 1.0f + this.hitUpRate;

		// The leader bonus to hit applies only when both a weapon and a unit are present, keyed by
		// weapon type and the card's tribe types.
		if (this.EquipWeapon != null && this.unit != null)
		{
			// 同種族のリーダー効果を加算
			hitRate += Singleton<InGameManager>.I.InGameLeaderSkill.GetHitUpRate(this.EquipWeapon.type, this.unit.Card.TribeTypes);
		}

		// Speed, SP, damage-cut and heal rates start from zero each call because they hold only
		// the bonus, not a total.
		float atkSpeedRate = 0.0f; //Original
		float moveSpeedRate = 0.0f; //Original

		float attackBoostRate = 0.0f;
		float actionBoostRate = 0.0f;
		float spBoostRate = 0.0f;
        float healUpRate = 0f;
        float damageCutRate = 0f;
        float killDamageCutRate = 0f;

		float atkUpValue = this.atkUpValue;
		float defUpValue = this.defUpValue;
		float hitUpValue = this.hitUpValue;

		//--------
		//--味方討伐補助
		//--------
		if (IsGainBuffValid())
		{
			// The on-kill buff feeds almost every total, including kill heal and kill damage-cut
			// rates that no other source in this method touches.
			atkRate += this.OnKillBuff.addAtkRate;
			defRate += this.OnKillBuff.addDefRate;
			hitRate += this.OnKillBuff.addHitRate;

			atkUpValue += this.OnKillBuff.addAtkValue;
			defUpValue += this.OnKillBuff.addDefValue;
			hitUpValue += this.OnKillBuff.addHitValue;

			moveSpeedRate += this.OnKillBuff.addMoveSpeedRate;
			atkSpeedRate += this.OnKillBuff.addAtkSpeedRate;

			actionBoostRate += this.OnKillBuff.addAttackSkillBuffRate;
			spBoostRate += this.OnKillBuff.addSpOffRate;
			healUpRate += this.OnKillBuff.addHealUpRate;
			killDamageCutRate += this.OnKillBuff.addDamageCutRate;
		}

		//--------
		//--スキル効果
		//--------
		//HP条件のパッシブスキル
		if (0 < this.hpPinchConditions.Count())
		{
			// Each pinch condition applies independently, so if HP is below several thresholds all
			// their boosts stack.
			foreach (var condition in this.hpPinchConditions)
			{
				// Pinch compares with <= and the "enough" group with >=, so HP exactly at invokeHp
				// triggers both kinds.
				if (Hp <= condition.invokeHp)
				{
					atkRate += condition.boostRate;
					defRate += condition.boostRate;
					hitRate += condition.boostRate;
				}
			}
		}
		if (0 < this.hpEnoughConditions.Count())
		{
			foreach (var condition in this.hpEnoughConditions)
			{
				if (Hp >= condition.invokeHp)
				{
					atkRate += condition.boostRate;
					defRate += condition.boostRate;
					hitRate += condition.boostRate;
				}
			}
		}

		//HP条件のパッシブスキル(複合娘)
		if (0 < this.multiHpPinchConditions.Count())
		{
			// Multi conditions keep separate rates per stat, unlike the single conditions above,
			// which add one boostRate to attack, defence and hit.
			foreach (var condition in this.multiHpPinchConditions)
			{
				if (Hp <= condition.invokeHp)
				{
					atkRate += condition.atkBoostRate;
					defRate += condition.defBoostRate;
					hitRate += condition.hitBoostRate;
					atkSpeedRate += condition.atkSpeedBoostRate;
					moveSpeedRate += condition.moveSpeedBoostRate;
					spBoostRate += condition.spBoostRate;
				}
			}
		}

		if (0 < this.multiHpEnoughConditions.Count())
		{
			foreach (var condition in this.multiHpEnoughConditions)
			{
				if (Hp >= condition.invokeHp)
				{
					atkRate += condition.atkBoostRate;
					defRate += condition.defBoostRate;
					hitRate += condition.hitBoostRate;
					atkSpeedRate += condition.atkSpeedBoostRate;
					moveSpeedRate += condition.moveSpeedBoostRate;
					spBoostRate += condition.spBoostRate;
				}
			}
		}

		//SP条件のパッシブスキル(複合娘)
		if (0 < this.multiSpPinchConditions.Count())
		{
			// SP conditions affect only attack damage and action boosts, which are stored in
			// attackDamageUpRate and actionUpRateTmp.
			foreach (var condition in this.multiSpPinchConditions)
			{
				if (Sp <= condition.invokeSp)
				{
					attackBoostRate += condition.attackBoostRate;
					actionBoostRate += condition.actionBoostRate;
				}
			}
		}

		if (0 < this.multiSpEnoughConditions.Count())
		{
			foreach (var condition in this.multiSpEnoughConditions)
			{
				if (Sp >= condition.invokeSp)
				{
					attackBoostRate += condition.attackBoostRate;
					actionBoostRate += condition.actionBoostRate;
				}
			}
		}

		//状態異常条件
		if (this.statusAilmentCondtions.Any())
		{
			foreach (var condtion in this.statusAilmentCondtions)
			{
				// A condition applies only while the named status is present on this character;
				// GetStatus returning null skips it.
				CharacterStatus status = this.GetStatus(condtion.targetStatus);
				if (status == null)
					continue;

				atkRate += condtion.atkUpRate;
				defRate += condtion.defUpRate;
				hitRate += condtion.hitUpRate;
				atkUpValue += condtion.atkUpValue;
				defUpValue += condtion.defUpValue;
				hitUpValue += condtion.hitUpValue;
			}
		}

		//状態異常条件(ダウン値)
		if (this.statusAilmentCondtionsDown.Any())
		{
			foreach (var condition in this.statusAilmentCondtionsDown)
			{
				// Ailment-down conditions subtract from the totals, so rates can end below 1.0 and
				// flat values below zero.
				bool result = false;
				//指定なしの場合は デバフのうちどれかが付着しているか
				if (condition.targetStatus == Refer.Status.Non)
				{
					// Status Non means any bad status triggers the penalty, not one specific
					// status.
					if (this.HaveBadStatus())
						result = true;
				}
				else
				{
					CharacterStatus status = this.GetStatus(condition.targetStatus);
					if (status != null)
						result = true;
				}

				if (result)
				{
					atkRate -= condition.atkDownRate;
					defRate -= condition.defDownRate;
					hitRate -= condition.hitDownRate;
					atkUpValue -= condition.atkDownValue;
					defUpValue -= condition.defDownValue;
					hitUpValue -= condition.hitDownValue;
				}
			}
		}

        // オーケストラから受ける効果
        CharacterStatusOrchestraBuff buff = GetStatus(Refer.Status.OrchestraBuff) as CharacterStatusOrchestraBuff;
        // The orchestra buff adds rates only; it has no flat values and its damage cut is stored
        // separately from the kill damage cut.
        if (buff != null)
        {
            atkRate += buff.parameter.AtkUpRate;
            defRate += buff.parameter.DefUpRate;
            moveSpeedRate += buff.parameter.SpeedUpRate;
            atkSpeedRate += buff.parameter.AtkSpeedUpRate;
            damageCutRate += buff.parameter.DamageCutRate;
        }

		// ステータスの更新
		this.AttackValue = Util.Ftoi((int)this.baseAttackValue * atkRate + atkUpValue) +
			this.GetStatusUpValue((int)this.baseAttackValue, Refer.Status.AtkUp) +
			this.GetStatusUpValue((int)this.baseAttackValue, Refer.Status.AtkDown);

		// Same formula as attack: e.g. base 100 with rate 1.2 and up value 5 gives 125, plus the
		// DefUp and DefDown status amounts.
		this.defence.DefenseValue = Util.Ftoi((int)this.baseDefenseValue * defRate + defUpValue) +
			this.GetStatusUpValue((int)this.baseDefenseValue, Refer.Status.DefUp) +
			this.GetStatusUpValue((int)this.baseDefenseValue, Refer.Status.DefDown);

		this.Hit = Util.Ftoi((int)this.baseHit * hitRate + hitUpValue) +
			this.GetStatusUpValue((int)this.baseHit, Refer.Status.HitUp);

		// Agility takes no bonuses and is always reset to the base value.
		this.Agi = (int)this.baseAgi;

		//AttackSpeed
		if (atkSpeedRate != this.tmpAttackSpeedUp)
		{
			// The attack speed is rebuilt only when the summed bonus changes, so unchanged frames
			// do not overwrite AttackSpeedRate.
			this.SetHpEnoughAttackSpeedRate(atkSpeedRate);
		}
		
		//MoveSpeed
		this.AddHpEnoughSpeedRate = moveSpeedRate;

		//Sp
		this.spConditionRate = spBoostRate;

		//Atk
		this.attackDamageUpRate = attackBoostRate;

		//Act
		this.actionUpRateTmp = actionBoostRate;

        // スキル用
        this.damageCutRateTmp = damageCutRate;

        // キル時回復用
        this.killHealUpRate = healUpRate;
        this.killDamageCutRate = killDamageCutRate;
	}

    // ステータス更新時書き換わってしまう、キャラクタ側で保持リセット
	public override void ResetAttackSpeedRate()
	{
		// Restores the speed from the default plus the bonus remembered by
		// SetHpEnoughAttackSpeedRate, for cases where the speed was overwritten elsewhere.
		this.AttackSpeedRate = this.DefaultAttackSpeedRate + this.tmpAttackSpeedUp;
	}
	
	/// <summary>
	/// 自分のHPが多い時の攻撃スピードレートを設定
	/// </summary>
	private void SetHpEnoughAttackSpeedRate(float atkSpeedRate)
	{
		// Stores the bonus first so ResetAttackSpeedRate and the change check in UpdateParameter
		// see the latest value.
		this.tmpAttackSpeedUp = atkSpeedRate;
		CharacterStatusAttackSpeedDown statusAttackDown = this.GetStatus(Refer.Status.AttackSpeedDown) as CharacterStatusAttackSpeedDown;
		float attackSpeedUp = this.GetStatusUpRate(Refer.Status.AttackSpeedUp);

		float down = 0;
		if (statusAttackDown != null)
			down = statusAttackDown.GetRate();

		// All parts are added, e.g. default 1.0 + 0.1 bonus + 0.2 from AttackSpeedUp + −0.3 from
		// AttackSpeedDown gives 1.0.
		this.AttackSpeedRate = this.DefaultAttackSpeedRate + atkSpeedRate + attackSpeedUp + down;
	}
	
	/// <summary>
	/// SPを加算
	/// </summary>
	private void AddSp(int addSp, bool handicapFlag = true)
	{
		// The handicap can be negative; the result is floored at 0 so a handicap never turns a
		// gain into a loss.
		if (handicapFlag)
		{
			addSp += this.handicapSpr;
			addSp = Mathf.Max(addSp, 0);
		}

		// The final SP is clamped to 0..MaxSp, e.g. Sp 990 + 30 with MaxSp 1000 gives 1000.
		int nextSp = this.Sp + addSp;
		this.Sp = Mathf.Clamp(nextSp, 0, this.MaxSp);
	}

	/// <summary>
	/// ヒットしたら加算
	/// </summary>
	public void AddSpByHitDamage(DamageData damage, int damageValue)
	{
		// アクションスキルで与えたダメージの場合は回復なし
		if (this.IsActionSkill(damage.SkillId))
		{
			return;
		}

		// 発動SP回復量抑制状態の攻撃で与えたダメージの場合は回復なし
		if (damage.IsForcedCutSpAdd)
		{
			return;
		}

		// In crusade mode the player's floor picks a regen rate; the event floor numbers minus one
		// are the boundaries, so a floor above hard − 1 already counts as hard.
		float crusadeSprUpRate = 1.0f;
		if (Singleton<InGameManager>.I.IsCrusade == true)
		{
			var crusade = Singleton<GlobalDataManager>.I.m_CrusadeStatus;
			int hardFloor = crusade.eventFloors.hard - 1;
			int nightmareFloor = crusade.eventFloors.nightmare - 1;
			int floor = crusade.userStatus.floor;
			if (floor > nightmareFloor)
			{
				crusadeSprUpRate = crusade.spRegenRate.nightmare;
			}
			else if (floor > hardFloor)
			{
				crusadeSprUpRate = crusade.spRegenRate.hard;
			}
			else
			{
				crusadeSprUpRate = crusade.spRegenRate.normal;
			}

			// A zero crusade rate stops all SP from hits, including the counter bonus added later.
			if(crusadeSprUpRate == 0f)
			{
				// 回復率が0の場合は回復しない
				return;
			}
		}
		

		// 加算値は feed_gameTips.csv から抜いてきた
		// 通常攻撃のヒットで 3% 回復
		int sp = 0;
		// Minimum 1 so every qualifying hit gives at least one SP; the maximum comes from the
		// per-weapon cap list when that list covers the weapon type.
		int min = 1;
		int max = int.MaxValue;
		// Spの回復上限値
		if (Singleton<GlobalDataManager>.I.m_Player.info.sprCap != null &&
			this.EquipWeapon != null)
		{
			int weaponType = (int)this.EquipWeapon.type;
			if (weaponType < Singleton<GlobalDataManager>.I.m_Player.info.sprCap.Count)
			{
				max = (int)Singleton<GlobalDataManager>.I.m_Player.info.sprCap[weaponType];
			}
		}

		// Base gain is 3% of MaxSp, e.g. MaxSp 1000 gives about 30 before weapon bonuses.
		sp += Util.Ftoi(this.MaxSp * 0.03f);
		// 武器タイプ毎Sp回復増加量
		if (Singleton<GlobalDataManager>.I.m_Player.info.additionalSPR != null &&
			this.EquipWeapon != null)
		{
			int weaponType = (int)this.EquipWeapon.type;
			if (weaponType < Singleton<GlobalDataManager>.I.m_Player.info.additionalSPR.Count)
			{
				sp += (int)Singleton<GlobalDataManager>.I.m_Player.info.additionalSPR[weaponType];
			}

			// 武器種類別通常攻撃タイプ毎Sp回復量
			if (Singleton<GlobalDataManager>.I.m_Player.info.additionalSPRAttack != null)
			{
				// The per-attack table is indexed by weapon type minus one, and the attack slot
				// within it comes from the skill id's last two digits.
				weaponType--;
				if (weaponType < Singleton<GlobalDataManager>.I.m_Player.info.additionalSPRAttack.Count)
				{
					int atkType = this.GetNormalAttackSkillIndex(damage.SkillId);
					if (atkType < Singleton<GlobalDataManager>.I.m_Player.info.additionalSPRAttack[weaponType].spr.Count)
					{
						sp += (int)Singleton<GlobalDataManager>.I.m_Player.info.additionalSPRAttack[weaponType].spr[atkType];
					}
				}
			}
		}

		// The crusade rate is applied before the clamp, e.g. 40 × 0.5 = 20, then kept within
		// 1..cap.
		sp = Mathf.Clamp((int)(sp * crusadeSprUpRate), min, max);
		
		// The counter SP bonus is added after the clamp, so it can push the gain above the weapon
		// cap.
		if (this.counterSPRUpValue.ContainsKey(damage.SkillId))
		{
			sp += (int)this.counterSPRUpValue[damage.SkillId];
		}
        // CanUseSkill is checked before and after AddSp so the effect plays only on the change
        // from unusable to usable.
        bool isUp = this.CanUseSkill();
		this.AddSp(sp, true);
        if (!isUp && this.CanUseSkill())
        {
            this.PlayCanUseSkillEffect();
		}
	}
	
	/// <summary>
	/// ダメージ計算
	/// </summary>
	protected override int EvaluateDamageData(DamageData damage)
	{
		// ダメージ計算処理
		int damageValue = base.EvaluateDamageData(damage);
		
		// Counter damage and counter SP use the damage value already reduced by the base
		// calculation.
		this.EvaluateCounter(damageValue, damage);

		// ダメージボイス再生
		if (!damage.IsSlipDamage)
		{
			// The damage voice is skipped for slip damage, barrier hits and shield blocks, but
			// still plays when the shield breaks.
			if (!damage.IsShield || damage.IsShieldBreak)
			{
				if (!damage.IsBarrier)
				{
					this.PlayDamageVoice();
				}
			}
		}

		//シールドヒットタイマを初期化
		if (damage.IsShield)
			shieldHitEffectTimer = shieldHitEffectTimerMax;

		// シールド回復
		if (damage.IsShield)
		{
            bool isUp = this.CanUseSkill();
            // Each shield hit gives 1 SP plus the shield bonus, before handicap in AddSp.
            int sp = 1 + (int)this.shieldSPRUpValue;
			this.AddSp(sp, true);
            if (!isUp && this.CanUseSkill())
            {
                this.PlayCanUseSkillEffect();
			}
        }

		// Shield state is copied from the damage result, so it changes on every hit, shielded or
		// not.
		this.ShieldValue = damage.ShieldValue;

		this.IsShieldBreak = damage.IsShieldBreak;
		if (damage.IsShieldBreak)
			this.ShieldBreakTime = Player.ShieldBreakTimeMax;

		// Only the instance that owns the movement applies the knockback, so co-op copies do not
		// push the character twice.
		if (this.IsOriginal || this.IsStandalone)
		{
			// シールドブレイク時のノックバックの計算
			if (damage.IsShieldBreak)
			{
				Vector3 backDir = this.myTransform.position - damage.AttackerPosition;
				// The vertical part is removed before normalising so the knockback stays
				// horizontal even when the attacker is above or below.
				backDir.y = 0;
				backDir.Normalize();

				this.KnockBack(StatusAilments.KnockBackType.KnockBack, backDir);
			}
		}

		return damageValue;
	}

	void EvaluateCounter(int damageValue, DamageData damage)
	{
		// 反射属性ダメージにはカウンター無し
		if (!damage.IsDestruct && (damage.Attacker != null) && (damageValue > 0))
		{
			//------------
			//カウンター攻撃
			if (0f < this.CounterRate)
			{
				// Counter damage is a fraction of damage taken, e.g. 200 × CounterRate 0.5 = 100,
				// sent straight to the attacker's defence.
				var attack = new AttackCollision.Attack();
				attack.AttackValue = Util.Ftoi(damageValue * this.CounterRate);
				var counterDamage = new DamageData();

				// The counter hit is set up with no attacking object, so the attacker cannot
				// counter the counter through this method.
				counterDamage.Setup(attack, null, -1, damage.Attacker.defence, null,
					false,
					false,
					false, DamageFont.ColorType.ToEnemy, true);

				damage.Attacker.Damage(counterDamage);
			}

			//------------
			//カウンターSP回復
			if (0f < this.CounterSpRecoverValue && !damage.IsForcedCutSpAdd)
			{
                // Counter SP is blocked by the same forced-cut flag as hit SP and uses the same
                // before/after check for the skill effect.
                bool isUp = this.CanUseSkill();
                this.AddSp(Util.Ftoi(this.CounterSpRecoverValue), true);
                if (!isUp && this.CanUseSkill())
                {
                    this.PlayCanUseSkillEffect();
			    }
		    }
		}

	}
	void PlayCanUseSkillEffect()
	{
        // The effect is parented so it follows the player; a null from Create is allowed and
        // skipped.
        EffectController effect = Singleton<EffectManager>.I.Create(EffectManager.Effect.CanSkill, this.myTransform);
        if (effect != null)
        {
            effect.Parent = this.myTransform;
        }
	}

	void PlayDamageVoice()
	{
		// Random.Range with int bounds excludes 100, so the voices split 33, 33 and 34 percent.
		int rand = UnityEngine.Random.Range(0, 100);
		if (rand < 33)
		{
			this.PlayVoice(SoundManager.VoiceType.Damage1);
		}
		else if (rand < 66)
		{
			this.PlayVoice(SoundManager.VoiceType.Damage2);
		}
		else
		{
			this.PlayVoice(SoundManager.VoiceType.Damage3);
		}
	}
	
	/// <summary>
	/// HPの自然回復
	/// </summary>
	private void UpdateHpRegeneration()
	{
		// Regeneration ticks every 5 seconds; the timer resets to 0, so time beyond 5 on the tick
		// frame is dropped.
		this.hpRegenerationRateTimer += Singleton<TimeManager>.I.DeltaTime3D;
		if (this.hpRegenerationRateTimer > 5f)
		{
			this.hpRegenerationRateTimer = 0;
			// Flat plus percentage, e.g. 10 + 2000 MaxHp × 0.01 = 30 per tick; nothing happens
			// when the total is zero or less.
			int recoveryValue = this.hpRegenerationValue + Util.Ftoi(this.MaxHp * this.hpRegenerationRate);
			if (recoveryValue > 0f)
			{
				var healData = new HealData(recoveryValue, true, Refer.AttackTarget.Myself);
				this.Heal(healData);
			}
		}
	}

	/// <summary>
	/// ノーダメージのセット
	/// </summary>
	public void SetNoDamage(float time)
	{
		// A time of zero or less leaves IsNoDamage set, because UpdateNoDamage only counts down a
		// positive timer.
		this.IsNoDamage = true;
		this.NoDamageTimer = time;
	}

	/// <summary>
	/// ノーダメージの更新
	/// </summary>
	private void UpdateNoDamage()
	{
		// The flag is cleared only once the timer goes below zero, after which both are reset
		// together.
		if (this.IsNoDamage && this.NoDamageTimer > 0f)
		{
			this.NoDamageTimer -= Singleton<TimeManager>.I.DeltaTime3D;
			if (this.NoDamageTimer < 0f)
			{
				this.NoDamageTimer = 0f;
				this.IsNoDamage = false;
			}
		}
	}

	void UpdatePuppet()
	{
		// 操作者ではない場合は処理しない
		if (!this.IsStandalone && !this.IsOriginal)
		{
			return;
		}

		// プレイヤーは処理しない
		if (!this.IsEnemyPuppet)
		{
			return;
		}

		// 自身が死んでいる場合は処理しない
		if (this.IsDead())
		{
			return;
		}

		// 対象がいない場合は死亡させる
		var leader = Singleton<StageManager>.I.GetStageObject(this.puppetRingleaderObjectId);
		// Only the owning instance of an enemy puppet checks its leader and dies when the leader
		// is gone or dead.
		if (null == leader || leader.IsDead()) Death();
	}
	
	/// <summary>
	/// COOPイベントのハンドリング
	/// </summary>
	public override bool HandleCoopEvent(Coop_Model_Base model)
	{
		// Each handled packet returns true at the end; unknown types go to the base class.
		switch (model.packet_type)
		{
			case PACKET_TYPE.SP_HEAL:
                Coop_Model_SpHeal healModel = (Coop_Model_SpHeal)model;
                SpHealData healData = healModel.ConvertToSpHealData();

                // Dead players ignore SP heal and SP damage packets.
                if (!IsDead())
                {
                    // The original instance runs the full heal with its side effects; copies only
                    // show the result if the target type includes them.
                    if (IsOriginal)
                    {
                        this.SpHeal(healData, false, true);
                    }
                    else
                    {
                        // When this player is the healer, Myself or Friend heals include it; heals
                        // from others must target friends, and Myself does not apply.
                        if (healData.Attacker == this)
                        {
                            if ((healData.TargetType == Refer.AttackTarget.Myself) || (healData.TargetType == Refer.AttackTarget.Friend))
                            {
                                this.EvaluateSpHeal(healData.HealValue, healData.IsDrawFont);
                            }
                        }
                        else
                        {
                            if ((healData.TargetType == Refer.AttackTarget.Friend) ||
                                (healData.TargetType == Refer.AttackTarget.FriendWithoutMyself) ||
                                (healData.TargetType == Refer.AttackTarget.FriendAndReservesWithoutMyself))
                            {
                                this.EvaluateSpHeal(healData.HealValue, healData.IsDrawFont);
                            }
                        }

                        // In two-player co-op the reserves are healed only when the packet says
                        // so.
                        if (Singleton<CoopManager>.I.IsCoop2p && healModel.HealReserves)
                        {
                            this.SpHealReserves(healData);
                        }
                    }
                }
                break;

			case PACKET_TYPE.SP_DAMAGE:
                Coop_Model_SpDamage damageModel = (Coop_Model_SpDamage)model;
                SpDamageData damageData = damageModel.ConvertToSpDamageData();

                if (!IsDead())
                {
                    if (IsOriginal)
                    {
                        this.SpDamage(damageData);
                    }
                    else
                    {
                        // Copies only show SP damage; the original runs SpDamage in full.
                        this.EvaluateSpDamage(damageData.DamageValue, damageData.IsDrawFont, damageData.AttackerPosition);

                        if (Singleton<CoopManager>.I.IsCoop2p && damageModel.DamageReserves)
                        {
                            this.SpDamageReserves(damageData);
                        }
                    }
                }
                break;

            case PACKET_TYPE.SP:
				var sp = (Coop_Model_Sp)model;
				// Raw SP packets are added without clamping or handicap, unlike AddSp.
				this.Sp += sp.SP;
				break;

			case PACKET_TYPE.SKILL_TOUCH:
				var touch = (Coop_Model_SkillTouch)model;

				if (touch != null)
				{
					OnPuppetTapOnSkill(touch.index, touch.invalidTime, touch.version);
				}
				break;

			case PACKET_TYPE.CHARGE:
				var charge = (Coop_Model_Charge)model;

				if (charge != null)
				{
					// isSync false applies the remote charge change locally without broadcasting
					// it again.
					SetChargeAttackMode(charge.isEnable, mode: charge.mode, isSync: false);
				}
				break;

			case PACKET_TYPE.SHIELD:
				var shield = (Coop_Model_Shield)model;

				if (shield != null)
				{
					// The second argument false is passed so the received shield state is applied
					// without another sync.
					this.SetShielding(shield.isShield, false);
				}
				break;

			default:
				return base.HandleCoopEvent(model);
		}

		return true;
	}

	/// <summary>
	/// 歩き中か
	/// </summary>
	public virtual bool IsWalkPlaying()
	{
		// Requires unit and EquipWeapon to be set; neither is null-checked here.
		return Motion.IsWalkPlaying(this.animation, (int)this.unit.Card.motionType, this.EquipWeapon.type, this.jobStyleScene);
	}

	/// <summary>
	/// 走り中か
	/// </summary>
	public virtual bool IsRunPlaying()
	{
		return Motion.IsRunPlaying(this.animation, (int)this.unit.Card.motionType, this.EquipWeapon.type, this.jobStyleScene);
	}

	/// <summary>
	/// 宙に浮いているか
	/// </summary>
	public override bool IsFlying()
	{
		if (this.unit == null)
		{
			return false;
		}

		// Only RiderLance units count as flying, and only while running.
		if (this.unit.Card.WeaponType != Refer.WeaponType.RiderLance)
		{
			return false;
		}

		return this.IsRunning();
	}

    protected override DamageData CreateDamageData(GameObject hitObj, AttackCollision ac, bool isBackAttack)
    {
        // Records the name of the hit object on the damage data.
        DamageData data = ac.CreateDamageData(defence, isBackAttack);
        data.HitObjName = hitObj.name;

        // リーダーホームは攻撃を受けない
        if (!Singleton<CoopManager>.I.IsCoop && this.PlayerSlotNo == (int)InGameManager.PartyMemberType.Leader)
        {
            Player player = ac.Attacker as Player;
            Monster monster = ac.Attacker as Monster;

            // Outside co-op, the leader in the home slot takes no damage from sources that are
            // neither Player nor Monster, such as gimmicks.
            if (player == null && monster == null)
            {
                //Gimmick
                data.DamageValue = 0;
                data.ElementDamageValue = 0;
            }
        }

        return data;
    }

    public override HealData CreateHealData(AttackTable.HitData hit, float upRate, bool isDrawFont)
    {
        // The extra rate from the caller is added to the player's own heal rate.
        float healUpRate = GetHealUpRate() + upRate;
        int healUpValue = GetHealUpValue();

        return new HealData(AttackValue, hit, ActionSkillBuffRate, isDrawFont, healUpRate, healUpValue);
	}

    public override SpHealData CreateSpHealData(AttackTable.HitData hit, float upRate, bool isDrawFont, StageObject attacker)
    {
		// For SP heal the caller's rate and the action-skill buff are summed into one rate.
		return new SpHealData(AttackValue, hit, upRate + ActionSkillBuffRate, isDrawFont, attacker);
	}

    public override SpDamageData CreateSpDamageData(AttackTable.HitData hit, float upRate, bool isDrawFont, Vector3 attackerPosition)
    {
		// SP damage uses only the caller's rate; the action-skill buff is not added here.
		return new SpDamageData(AttackValue, hit, upRate, isDrawFont, attackerPosition);
	}

    /// <summary>
    /// These animation-event handlers are empty, so the events resolve without effect on this
    /// component.
    /// </summary>
    public void PlaySE(GachaCharacterEvent.SEType type)
	{
	}

	// 背光発光
	public void OnBackLightEnable()
	{
	}

    // レアリティロゴ
    public void OnRareryLogo()
	{
	}

	// テクスチャ入れ替え
	public void OnChangeTexture1()
	{
	}

	// テクスチャ入れ替え
	public void OnChangeTexture2()
	{
	}

    public int GetMinNeedSPForActionSkill()
    {
        // Four action skill slots are scanned; a negative id means the slot is empty.
        int minNeedSP = int.MaxValue;
		for (int i = 0; i < 4; i++)
        {
	        int asId = this.GetSlotActionSkillId(i);
	        if (asId >= 0)
	        {
		        int needSp = this.GetNeedSPforActionSkill(asId);
		        if (needSp < minNeedSP)
		        {
			        minNeedSP = needSp;
		        }
	        }
        }
        // Returns int.MaxValue when no slot has a skill, so any SP comparison against it fails.
        return minNeedSP;
    }

    /// <summary>
    /// アクションスキルのダメージ計算キャッシュがあれば取得
    /// </summary>
    public override int GetCachedSkillAttackValueForAI(ActionSkillTable.Data asData)
    {
        var asId = asData.skillId;
        // Values are cached per skill id; once stored, the value is returned here without
        // recalculation, even if attack stats change.
        if (_cachedSkillAttackValueDic.ContainsKey(asId))
        {
            return _cachedSkillAttackValueDic[asId];
        }

        var healUpRate = GetHealUpRate();
        var healUpValue = GetHealUpValue();
		var value = ActionSkillTable.CalculateAttackValueForAI(AttackValue, ActionSkillBuffRate, asData, healUpRate, healUpValue);
        _cachedSkillAttackValueDic[asId] = value;

		return value;
    }

	/// <summary>
	/// ヒーラー判定を取得。いずれかのスキルが回復スキルの場合にヒーラーとする。
	/// </summary>
	public bool IsHealer()
	{
		// The result is calculated once and kept in the nullable field for later calls.
		if (this._isHealer.HasValue)
		{
			return this._isHealer.Value;
		}

		// Checks in order the card's two action skills and then the two weapon skills; the first
		// heal skill found makes this a healer.
		var monster = this.unit.Card;

		// アクションの対象種類で判定する。
		var checkAsId1 = (int)monster.asId1;
		if (this.IsHealActionSkill(checkAsId1))
		{
			this._isHealer = true;
			return this._isHealer.Value;
		}

		var checkAsId2 = (int)monster.asId2;
		if (this.IsHealActionSkill(checkAsId2))
		{
			this._isHealer = true;
			return this._isHealer.Value;
		}

		if (this.IsHealActionSkill(this.weaponActionSkill1))
		{
			this._isHealer = true;
			return this._isHealer.Value;
		}

		if (this.IsHealActionSkill(this.weaponActionSkill2))
		{
			this._isHealer = true;
			return this._isHealer.Value;
		}

		this._isHealer = false;
		return this._isHealer.Value;
	}
	
	/// <summary>
	/// 指定スキルが回復スキルかを返す
	/// </summary>
	private bool IsHealActionSkill(int asId)
	{
		// An id missing from the table, including a negative one, counts as not a heal skill.
		if (!ActionSkillTable.Datas.ContainsKey(asId))
		{
			return false;
		}

		var asData = ActionSkillTable.Datas[asId];
		if (asData.category == Refer.ActionSkillCategory.Heal)
		{
			return true;
		}

		return false;
	}

	//W派生キャラ用の処理
	public override bool IsEnemy()
	{
		// Enemy puppets and players placed from stage enemy data both count as enemies.
		if (this.IsEnemyPuppet) return true;
        if (this.stageEnemyData != null) return true;
        return false;
	}
	public override bool IsAlive()
	{
		// Enemy puppets never count as alive allies, even while their HP is above zero.
		return !IsDead() && !IsEnemyPuppet;
	}

}
