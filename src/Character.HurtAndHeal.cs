/*
 * Routes hits, heals and scripted movement for a character: trigger contacts become
 * AttackCollision hits, and each hit is sorted by its effect id into heal, buff, status recovery,
 * SP heal, rule or damage handling. Movement and rotation requests are handed to the current state
 * only when it is a CharacterStateAction. Damage runs through DamageProcess, which scales the
 * value, applies the status, then drains HP back to the attacker and charges the time-attack
 * clock. Heals branch on co-op mode and role: originals broadcast and apply, mirrors forward to
 * the host, and offline play spreads heals to friends by target type.
 */
using UnityEngine;

/// <summary>
/// キャラクター.
/// </summary>
public partial class Character : StageObject
{
    /// <summary>
    /// Does nothing when the current state is not a CharacterStateAction, so an ease requested
    /// during any other state is dropped rather than queued.
    /// </summary>
    public void SetMoveEase(float from, float to, float time, iTween.EaseType ease)
    {
        CharacterStateAction actionState = StateContext.CurrentState as CharacterStateAction;
        if (actionState == null)
        {
            return;
        }

        actionState.StartMoveEase(from, to, time, ease);
    }

	/// <summary>
	/// Overload for callers that pass a loose argument array: args[0] is the angle and args[1] the
	/// time, and both must be boxed floats, because unboxing a boxed int or double to float throws
	/// InvalidCastException.
	/// </summary>
	public void StartDirectionRotate(object[] args)
	{
		float angle = (float)args[0];
		float time = (float)args[1];
		StartDirectionRotate(angle, time);
	}


	/// <summary>
	/// Silently ignored outside a CharacterStateAction; the rotation itself is run by the action
	/// state.
	/// </summary>
	public void StartDirectionRotate(float angle, float time)
	{
		CharacterStateAction actionState = StateContext.CurrentState as CharacterStateAction;
		if (actionState == null)
		{
			return;
		}

		actionState.StartDirectionRotate(angle, time);

	}

	/// <summary>
	/// Same argument layout as the array StartDirectionRotate: args[0] angle, args[1] time, both
	/// boxed floats.
	/// </summary>
	public void StartDirectionRotateEasing(object[] args)
	{
		float angle = (float)args[0];
		float time = (float)args[1];

		StartDirectionRotateEasing(angle, time);
	}

	/// <summary>
	/// The eased variant of StartDirectionRotate; it has the same rule that only a
	/// CharacterStateAction receives the request.
	/// </summary>
	public void StartDirectionRotateEasing(float angle, float time)
	{
		CharacterStateAction actionState = StateContext.CurrentState as CharacterStateAction;
		if (actionState == null)
		{
			return;
		}

		actionState.StartDirectionRotateEasing(angle, time);

	}

	/// <summary>
	/// Array form of StartMoveRotateEasing: args[0] angle, args[1] time, both boxed floats.
	/// </summary>
	public void StartMoveRotateEasing(object[] args)
	{
		float angle = (float)args[0];
		float time = (float)args[1];

		StartMoveRotateEasing(angle, time);
	}

	/// <summary>
	/// Rotates the movement direction rather than the facing, and again only while the current
	/// state is a CharacterStateAction.
	/// </summary>
	public void StartMoveRotateEasing(float angle, float time)
	{
		CharacterStateAction actionState = StateContext.CurrentState as CharacterStateAction;
		if (actionState == null) {
			return;
		}

		actionState.StartMoveRotateEasing(angle, time);

	}

	/// <summary>
	/// 等速度で前進し続けます
	/// </summary>
	/// <param name="speed">km/h.</param>
	public void SetMoveUniformly(float speed)
	{
		CharacterStateAction actionState = StateContext.CurrentState as CharacterStateAction;
		if (actionState == null) {
			return;
		}

		// The speed is stored on the current action state, so it stops applying once that state is
		// left.
		actionState.moveSpeed = speed;
	}

	/// <summary>
	/// 移動方向を変更します
	/// </summary>
	/// <param name="rotate">Rotate.</param>
	public void SetMoveDirection(float rotate)
	{
		CharacterStateAction actionState = StateContext.CurrentState as CharacterStateAction;
		if (actionState == null) {
			return;
		}

		// Only yaw is set, so the movement direction always stays level; for example, rotate 90
		// gives a rotation of 90 degrees about the world up axis.
		actionState.moveRotation = Quaternion.Euler(0f, rotate, 0f);
	}

	/// <summary>
	/// Protected helper for derived characters; a call made outside a CharacterStateAction is
	/// dropped.
	/// </summary>
	protected void SetMoveToTargetTimeAction(float time)
	{
		CharacterStateAction actionState = StateContext.CurrentState as CharacterStateAction;
		if (actionState == null) {
			return;
		}

		actionState.StartMoveToTargetTime(time);
	}

	/// <summary>
	/// Same guard as SetMoveToTargetTimeAction, but it starts the roll-timed move instead.
	/// </summary>
	protected void SetMoveToRollTimeAction(float time)
	{
		CharacterStateAction actionState = StateContext.CurrentState as CharacterStateAction;
		if (actionState == null) {
			return;
		}

		actionState.StartMoveToRollTime(time);
	}

    /// <summary>
    /// Prefers rootTransform when one is assigned; otherwise it falls back to a point 0.2 units
    /// above the object's origin.
    /// </summary>
    public override Vector3 GetCenterPosition()
    {
        if (rootTransform != null)
        {
            return rootTransform.position;
        }

        return myTransform.position + Vector3.up * 0.2f;
    }

    /// <summary>
    /// Adds the CharacterController's local center to the world position without rotating or
    /// scaling it; characters with no controller use the StageObject result.
    /// </summary>
    public override Vector3 GetCollisionCenterPosition()
    {
        if (null != characterController)
        {
            return myTransform.position + characterController.center;
        }
        return base.GetCollisionCenterPosition();
    }

	/// <summary>
	/// Unity calls this on trigger contact; the character passes its own GameObject as the hit
	/// object, so hitObj here is always the receiver.
	/// </summary>
	void OnTriggerEnter(Collider collider)
	{
		BeHurt(this.gameObject, collider);
	}

	/// <summary>
	/// The early returns come first: dead characters and characters in an invincible skill ignore
	/// every collider, and so do colliders with no AttackCollision. The same rule covers heals and
	/// buffs, which are therefore also lost during invincible actions.
	/// </summary>
	public void BeHurt(GameObject hitObj, Collider collider)
	{
		if (IsDead()) {
			return;
		}

		if (IsDuringInvincibleAction()) {
			return;
		}

		AttackCollision ac = collider.gameObject.GetComponent<AttackCollision>();
		if (ac == null) {
			return;
		}

		BeHurt(hitObj, ac);
	}

    bool IsDuringInvincibleAction()
    {
        // Returns true only while the Action state runs a skill whose table entry is flagged
        // isInvincible. A SkillId of -1, a missing key or a null entry all count as not
        // invincible.
        var state = (StateID)StateContext.CurrentState.GetID();
        if (state == StateID.Action)
        {
            CharacterStateAction action = StateContext.CurrentState as CharacterStateAction;
            if (action.SkillId != -1)
            {
                if (!ActionSkillTable.Datas.ContainsKey(action.SkillId))
                {
                    return false;
                }
                var data = ActionSkillTable.Datas[(action.SkillId)];
                if (data == null)
                {
                    return false;
                }
                return data.isInvincible;
            }
        }
        return false;
    }

    /// <summary>
    /// Unlike invincibility, super armor also comes from a DamageBarrier status, and that check
    /// runs in any state, not only in Action. A skill flagged isSuperArmor returns true at once; an
    /// unflagged skill still falls through to the barrier check.
    /// </summary>
    protected virtual bool IsDuringSuperArmorAction()
    {
        var state = (StateID)StateContext.CurrentState.GetID();
        if (state == StateID.Action)
        {
            CharacterStateAction action = StateContext.CurrentState as CharacterStateAction;
            if (action.SkillId != -1)
            {
                if(!ActionSkillTable.Datas.ContainsKey(action.SkillId)) {
                    return false;
                }
                var data = ActionSkillTable.Datas[(action.SkillId)];
                if (data == null)
                {
                    return false;
                }
                if (data.isSuperArmor) {
                    return true;
                }
            }
        }

        if (null != GetStatus(Refer.Status.DamageBarrier)) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Compares the table category of the running skill with the given int; it is false outside
    /// Action, when there is no skill (-1) or when there is no table entry.
    /// </summary>
    bool IsDuringActionSkillCategory(int category)
    {
        var state = (StateID)StateContext.CurrentState.GetID();
        if (state == StateID.Action)
        {
            CharacterStateAction action = StateContext.CurrentState as CharacterStateAction;
            if (action.SkillId != -1)
            {
                if(!ActionSkillTable.Datas.ContainsKey(action.SkillId)) {
                    return false;
                }
                var data = ActionSkillTable.Datas[(action.SkillId)];
                if (data == null)
                {
                    return false;
                }
                return (int)data.category == category;
            }
        }
        return false;
    }

    bool IsDuringActionSkill() {
        var state = (StateID)StateContext.CurrentState.GetID();
        if (state == StateID.Action)
        {
            CharacterStateAction action = StateContext.CurrentState as CharacterStateAction;
            if (action.SkillId != -1)
            {
                if (!ActionSkillTable.Datas.ContainsKey(action.SkillId))
                {
                    return false;
                }
                var data = ActionSkillTable.Datas[(action.SkillId)];
                if (data == null)
                {
                    return false;
                }
                // Reaches IsActionSkill only after the skill has a non-null table entry, so an
                // unlisted SkillId yields false without asking it.
                return IsActionSkill(action.SkillId);
            }
        }
        return false;
    }

	/// <summary>
	/// Effects are tested in a fixed order and the first match wins: heal, reinforcement, status
	/// recovery, SP heal, rule, and only then damage. Supportive effects skip IsDamageableState and
	/// IsNoDamage entirely, so a friendly buff lands even while damage is blocked. Moving a check
	/// changes how overlapping effects are classed.
	/// </summary>
	public void BeHurt(GameObject hitObj, AttackCollision ac)
	{
		if (IsValidAttackCollision(ac))
        {
            // The true argument is passed on to CreateHealData and has no other use here; how it
            // is used is not visible.
            if (IsHealAttackCollision(ac.hit.effect))
            {
                HealData healData = ac.CreateHealData(true);
                Heal(healData);
            }
            else if(IsReinforcementAttackCollision(ac.hit.effect, ac.hit.value))
            {
                // A reinforcement hit applies its status to this character first and may then copy
                // it to allies.
                StatusData status = ac.CreateStatusData();
                Status(status);

                // Only a subset of the reinforcement effects spread; Regen, the AtkUpTimes kinds,
                // AttackDrain and ShadowClone stay on the receiver.
                if (IsSpreadableStatus(ac.hit.effect))
                {
                    SpreadReinforcement(ac.Attacker, status);
                }
            }
            else if (IsStatusRecoveryAttackCollision(ac.hit.effect))
            {
                StatusData status = ac.CreateStatusData();
                StatusRecovery(status);
            }
            else if (IsSpHealAttackCollision(ac.hit.effect))
            {
                var spHealData = ac.CreateSpHealData(true);
                SpHeal(spHealData, false, true);
            }
            else if (IsRuleAttackCollision(ac.hit.effect))
            {
                // Rule effects reuse the ordinary status path; they differ from reinforcements
                // only in that they never spread.
                StatusData status = ac.CreateStatusData();
                Status(status);
            }
            else
            {
                // 攻撃を受け付けない状態
                if (!IsDamageableState(hitObj, ac))
                {
                    // From here on the hit is harmful, so states that refuse attacks end
                    // processing before any damage or just-touch bookkeeping.
                    return;
                }

                // Hit effect 33 is marked isFire, and such a hit passes even when IsNoDamage is
                // set; every other damage is dropped while IsNoDamage is on.
                bool isFire = false;
                if (ac != null && ac.hit != null
                    && ac.hit.effect == 33)
                {
                    isFire = true;
                }
                if (IsNoDamage && !isFire)
                {
                    return;
                }

                if (IsDamageHit(ac))
                {
                    // Called with false before any damage branch runs, so a landed hit always
                    // resets the just-touch timing.
                    SetJustTouchTime(false);
                    // SpChange hits damage SP instead of HP. Without an attacker, the data is
                    // built from the hit, the attack's action-up rate and this character's own
                    // position.
                    if (IsSpDamageAttackCollision(ac))
                    {
                        SpDamageData spDamageData;
                        if (ac.Attacker != null)
                        {
                            spDamageData = ac.CreateSpDamageData(isDrawFont: true);
                        }
                        else
                        {
                            spDamageData = CreateSpDamageData(ac.hit, ac.attack.GetActionUpRate(), true, this.myTransform.position);
                        }
                        SpDamage(spDamageData);
                    }
                    else if (IsSpPoisonAttackCollision(ac))
                    {
                        SpDamageData spDamageData;
                        if (ac.Attacker != null)
                        {
                            spDamageData = ac.CreateSpDamageData(isDrawFont: true);
                        }
                        else
                        {
                            spDamageData = CreateSpDamageData(ac.hit, ac.attack.GetActionUpRate(), true, this.myTransform.position);
                        }
                        // SpChangeIsolation does the same SP damage as SpChange and then also
                        // applies its status, in that order.
                        SpDamage(spDamageData);
                        StatusData status = ac.CreateStatusData();
                        Status(status);
                    }
                    else
                    {
                        // All other hits take the full HP path; the status data and damage data
                        // are both built from the collision before DamageProcess runs.
                        DamageProcess(hitObj, ac.Attacker, ac.hit, ac.CreateStatusData(), CreateDamageData(hitObj, ac, false));
                    }
                }
            }
        }
	}

    /// <summary>
    /// Lists the buff and debuff effects that SpreadReinforcement may copy to allies. Any effect
    /// not listed returns false.
    /// </summary>
    protected bool IsSpreadableStatus(int acHitEffectId)
    {
        switch((Refer.Status)acHitEffectId)
        {
            case Refer.Status.AtkUp:
            case Refer.Status.DefUp:
            case Refer.Status.HitUp:
            case Refer.Status.ElementUp:
            case Refer.Status.ElementDamageUp:
            case Refer.Status.Smart:
            case Refer.Status.DamageCut:
            case Refer.Status.SpeedUp:
            case Refer.Status.AttackSpeedUp:
            case Refer.Status.DamageDown:
            case Refer.Status.AtkDown:
            case Refer.Status.DefDown:
            case Refer.Status.DebuffSpeedDown:
            case Refer.Status.DamageReflection:
            case Refer.Status.DamageBarrier:
            case Refer.Status.ForceTarget:
            case Refer.Status.Stealth:
            case Refer.Status.HealUp:
            case Refer.Status.RaceKillerAdd:
            case Refer.Status.RevengeBarrier:
            case Refer.Status.OrchestraBuff:
            case Refer.Status.OrchestraAtkBuff:
            case Refer.Status.OrchestraDefBuff:
            case Refer.Status.OrchestraSpeedBuff:
            case Refer.Status.OrchestraAtkSpeedBuff:
            case Refer.Status.OrchestraDamageCutBuff:
            {
                return true;
            }
        }

        return false;
    }

    protected void SpreadReinforcement(StageObject attacker, StatusData srcStatus)
    {
        if (attacker == null)
        {
            return;
        }

        // Spreads only when the attacker is this same character, meaning a self-cast, and the
        // attacker allows spreading. A buff that another unit casts on this character is therefore
        // never re-spread.
        if (attacker != this || !attacker.EnableSpreadReinforcement)
        {
            return;
        }

        // Selects every non-null non-enemy character except this one; dead ones are skipped below.
        // Each receives the same StatusData instance.
        var characters = Singleton<CharacterManager>.I.characters.FindAll(x => x != null
                                                                            && x.IsEnemy() == false
                                                                            && x != this);
        foreach (var chara in characters)
        {
            if (chara != null && !chara.IsDead())
            {
                chara.Status(srcStatus);
            }
        }
    }

    /// <summary>
    /// ダメージによる処理
    /// </summary>
    /// <param name="hitObj">Hit object.</param>
    /// <param name="hit">Hit.</param>
    protected virtual void DamageProcess(GameObject hitObj, StageObject attacker, AttackTable.HitData hit, StatusData status, DamageData damage)
    {
        // The attacker is told about the hit before any damage is applied.
        if (null != attacker) {
            attacker.OnHitAttack(this);
        }

        // The damage value is scaled by any pre-status amplification before the new status is
        // applied, so the incoming status cannot boost its own hit. Example: 100 damage with an
        // amp of 0.5 becomes (int)(100 * 1.5) = 150.
        damage.DamageValue = (int)(damage.DamageValue * (1f + GetPreStatusDamageAmp(damage)));
        Status(status);
        // Drain uses the value that Damage returns, not the requested DamageValue, so drain
        // follows what was actually dealt.
        int damageValue = Damage(damage);

        UpdateDrain(attacker, hit, damageValue);

        if (Singleton<InGameManager>.I.IsTimeAttack)
        {
            // In time attack the clock is charged for slip damage, or for any damage taken while
            // no DamageBarrier is active.
            if (damage.IsSlipDamage || null == GetStatus(Refer.Status.DamageBarrier)) {
                SubTimeAttack(attacker);
            }
        }
    }

    void SubTimeAttack(StageObject attacker)
    {
        // Only the locally controlled character pays time, and only when the attacker is known.
        if (this != Singleton<CharacterManager>.I.myChara)
            return;

        if (attacker == null)
            return;

        // Only negative values apply. For example, -3 shortens the remaining time by 3 and shows
        // the change at the character's center; zero or positive values change nothing.
        float minusValue = attacker.GetTimeAttackMinusScoreValue();
        if (minusValue < 0f)
        {
            // ゲージを減らしつつ 文字を表示
            Singleton<InGameManager>.I.TimeAttackRestTime += minusValue;
            Singleton<InGameManager>.I.InGameUI.PlayTimeAttackScoreTime(minusValue, GetCenterPosition());
        }
    }

	/// <summary>
	/// Collider entry point for the just-dodge sensor; a collider with no AttackCollision gives
	/// null, which the overload rejects.
	/// </summary>
	protected void OnEnterJustDodge(Collider collider)
    {
		AttackCollision ac = collider.gameObject.GetComponent<AttackCollision>();
        OnEnterJustDodge(ac);
    }

	/// <summary>
	/// Rejects in turn: a null collision, a non-positive justTouchAttackLimit, a dead or invincible
	/// character, invalid collisions, every supportive or SP effect, and a just-touch window that
	/// is already running. Only plain damaging hits can start a dodge.
	/// </summary>
	protected void OnEnterJustDodge(AttackCollision ac)
	{
		if (null == ac) {
			return;
		}

		// 起動時間0以下は無効
		if (0f >= justTouchAttackLimit) {
			return;
		}
		// 死んでいるときは無効
		if (IsDead()) {
			return;
		}

		// 攻撃中回避中は無効
		if (IsDuringInvincibleAction()) {
			return;
		}

		// 無効な攻撃は無視
		if (!IsValidAttackCollision(ac)) {
			return;
		}

		// 回復は無視
		if (IsHealAttackCollision(ac.hit.effect)) {
			return;
		}
		// 強化は無視
		if (IsReinforcementAttackCollision(ac.hit.effect, ac.hit.value))
		{
			return;
		}
		// 状態回復は無視
		if (IsStatusRecoveryAttackCollision(ac.hit.effect))
		{
			return;
		}
        // SP回復は無視
        if (IsSpHealAttackCollision(ac.hit.effect))
        {
            return;
        }
        // SPダメージは無視
        if (IsSpDamageAttackCollision(ac))
        {
            return;
        }
        // SP状態異常も無視
        if (IsSpPoisonAttackCollision(ac))
        {
            return;
        }

        // While JustTouchAttackTime is above zero the window is still open, so a second hit cannot
        // restart it or replay the effects.
        if (JustTouchAttackTime > 0f)
        {
            return;
        }

        // 相手がキャラクター以外
        bool inDodge = false;
		// Only attacks owned by a Character count. Melee or other non-bullet collisions qualify at
		// once, while a bullet qualifies only while it is moving and inside its valid just time.
		if (ac.Attacker is Character) {
			var bullet = ac.gameObject.GetComponent<BulletController>();
			if (null == bullet) {
				inDodge = true;
			} else {
				if (bullet.IsMoving) {
					if (bullet.IsValidJustTime()) {
						inDodge = true;
					}
				}
			}
		}

		if (inDodge) {
            SetJustTouchTime(false);

            // The window opens at the full justTouchAttackLimit, and the same duration drives the
            // attack-up flash.
            JustTouchAttackTime = justTouchAttackLimit;

			SetupAttackUpFlash(JustTouchAttackTime);
			Singleton<SoundManager>.I.Play(SoundManager.SE.se_as_00070004_1, false, 0f);

			// The effect is parented to the character so that it follows the dodge; a null result
			// from Create is tolerated.
			var eff = Singleton<EffectManager>.I.Create(EffectManager.Effect.JustDodge, myTransform);
			if (eff != null) {
				eff.Parent = myTransform;
			}


			// ジャストアクションのアイコンを出す
			Singleton<InGameManager>.I.InGameUI.RequestJustTouchMark(statusTransform);
		}
	}

	/// <summary>
	/// Drain-type hits heal from the damage actually dealt. Drain heals only the attacker, while
	/// Drain_Party heals a group that depends on the co-op mode. When the hit is not a drain, an
	/// AttackDrain status on this character heals the attacker by a status-based amount.
	/// </summary>
	protected override void UpdateDrain(StageObject attacker, AttackTable.HitData hit, int damageValue)
	{
		if (attacker == null) {
			return;
		}

		// Drain data is built once and reused for every recipient below, so all of them heal the
		// same amount.
		if (IsDrainHit((Refer.Status)hit.effect)) {
			HealData healData = CreateDrainHealData(hit, damageValue);
            if (hit.effect == (int)Refer.Status.Drain)
            {
                attacker.Heal(healData);
            }
            else if (hit.effect == (int)Refer.Status.Drain_Party)
            {
                // Two-player co-op: with a real partner only myChara is healed, and that heal is
                // passed to the partner through Heal's packet and reserve path. Played alone, the
                // buddy player in players[buddyPlayerSlotNo] is healed directly as well.
                if (Singleton<CoopManager>.I.IsCoop2p)
                {
                    // 2Pは自分と味方のプレイヤーに
                    if (!Singleton<CoopManager>.I.IsSinglePlayer())
                    {
                        Singleton<CharacterManager>.I.myChara.Heal(healData, true, true);
                    }
                    else
                    {
                        // 1人プレイで自分とバディ
                        Singleton<CharacterManager>.I.myChara.Heal(healData, true, true);
                        Player buddyPlayer = Singleton<InGameManager>.I.players[Singleton<CoopManager>.I.buddyPlayerSlotNo];
                        buddyPlayer.Heal(healData, true, true);
                    }
                }
                else if (Singleton<CoopManager>.I.IsCoop)
                {
                    // CO-OPのホストは自分と味方キャラ全員に
                    // CO-OPのミラーは自分と味方プレイヤーに
                    if (!Singleton<CoopManager>.I.IsSinglePlayer())
                    {
                        Singleton<CharacterManager>.I.myChara.Heal(healData);

                        // ホストのみ味方キャラ全員に
                        if (Singleton<CoopManager>.I.IsHostPlayer())
                        {
                            // Only the host heals friends driven by a FriendAIController, because
                            // remote players' characters are healed by their own clients. Dead
                            // friends are skipped.
                            foreach (var chara in Singleton<CharacterManager>.I.GetFriends(null))
                            {
                                if (chara.IsDead())
                                {
                                    continue;
                                }
                                FriendAIController friendController = chara.controller as FriendAIController;
                                if (friendController == null)
                                {
                                    continue;
                                }
                                chara.Heal(healData);
                            }
                        }
                    }
                    else
                    {
                        // 1人プレイで自分と見方キャラ全員
                        foreach (var chara in Singleton<CharacterManager>.I.GetFriends(null))
                        {
                            // Solo co-op heals every living friend from GetFriends, whatever its
                            // controller.
                            if (chara.IsDead())
                            {
                                continue;
                            }
                            chara.Heal(healData);
                        }
                    }
                }
                else
                {
                    // Offline: when the attacker is the helper, the helper and myChara are healed.
                    // Otherwise the attacker is healed and so is a living helper, if one exists.
                    Character chara = attacker as Character;
                    if (Singleton<CharacterManager>.I.IsHelper(chara))
                    {
                        attacker.Heal(healData);

                        var myChara = Singleton<CharacterManager>.I.myChara;
                        if (myChara != null)
                        {
                            myChara.Heal(healData);
                        }
                    }
                    else
                    {
                        attacker.Heal(healData);

                        var helper = Singleton<CharacterManager>.I.helper;
                        if (helper != null && !helper.IsDead())
                        {
                            helper.Heal(healData);
                        }
                    }
                }
            }
        }
        else if (null != GetStatus(Refer.Status.AttackDrain)) {
			// The AttackDrain status is read on this character, the one taking damage, but the
			// healing goes to the attacker.
			HealData healData = CreateAttackDrainHealData(damageValue);
			attacker.Heal(healData);
		}
	}

	/// <summary>
	/// healRate is in tenths of a percent: Num0 is counted in whole percent (times 10), and a
	/// positive Num1 adds tenths. Example: Num0 = 5, Num1 = 0 and 200 damage give healRate 50 and a
	/// heal of 200 * 50 * 0.001 = 10.
	/// </summary>
	HealData CreateDrainHealData(AttackTable.HitData hit, int damageValue)
    {
        float healRate = hit.Num0 * 10f;
        if(0f < hit.Num1)
        {
            healRate += hit.Num1;
        }

        // A zero or negative result is clamped to 0 and its font is hidden, so a heal too small to
        // matter shows no number.
        int healValue = Util.Ftoi((float)damageValue * healRate * 0.001f);
        bool fontDraw = true;
        if (healValue <= 0)
        {
            healValue = 0;
            fontDraw = false;
        }

        // Drain forces Myself and Drain_Party forces Friend, whatever the hit table says; other
        // effects keep the table's target.
        Refer.AttackTarget targetType = (Refer.AttackTarget)hit.target;
        if (hit.effect == (int)Refer.Status.Drain)
        {
            targetType = Refer.AttackTarget.Myself;
        }
        else if (hit.effect == (int)Refer.Status.Drain_Party)
        {
            targetType = Refer.AttackTarget.Friend;
        }

        return new HealData(healValue, fontDraw, targetType);
	}

	/// <summary>
	/// The amount comes from GetStatusUpValue for the AttackDrain status. It is always aimed at
	/// Myself and hides its number when the amount is 0 or less.
	/// </summary>
	HealData CreateAttackDrainHealData(int damageValue)
    {
		int healValue = GetStatusUpValue(damageValue, Refer.Status.AttackDrain);
        bool fontDraw = true;
        if (healValue <= 0)
        {
            healValue = 0;
            fontDraw = false;
        }

		return new HealData(healValue, fontDraw, Refer.AttackTarget.Myself);
	}


	/// <summary>
	/// A single effect id defines each of these predicates, so a hit matches at most one of heal,
	/// SP heal, SpChange, SpChangeIsolation or status recovery.
	/// </summary>
	protected bool IsHealAttackCollision(int acHitEffectId)
	{
		if (acHitEffectId == (int)Refer.Status.Heal) {
			return true;
		}

		return false;
	}

    protected bool IsSpHealAttackCollision(int acHitEffectId)
    {
        if (acHitEffectId == (int)Refer.Status.SpHeal) {
            return true;
        }

        return false;
    }

    protected bool IsSpDamageAttackCollision(AttackCollision ac)
    {
        if (ac.hit.effect == (int)Refer.Status.SpChange) {
            return true;
        }
        return false;
    }

    protected bool IsSpPoisonAttackCollision(AttackCollision ac)
    {
        if (ac.hit.effect == (int)Refer.Status.SpChangeIsolation) {
            return true;
        }
        return false;
    }

    protected bool IsStatusRecoveryAttackCollision(int acHitEffectId)
    {
        if (acHitEffectId == (int)Refer.Status.RecoveryStatus) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Regen, the AtkUpTimes kinds, PartyRegen and PartySPRegen count as reinforcement at any
    /// value.
    /// </summary>
    protected bool IsReinforcementAttackCollision(int acHitEffectId, int acHitValue)
    {
        switch ((Refer.Status)acHitEffectId)
        {
            case Refer.Status.Regen:
            case Refer.Status.AtkUpTimes:
            case Refer.Status.SkillAtkUpTimes:
            case Refer.Status.PartyRegen:
            case Refer.Status.PartySPRegen:
            {
                return true;
            }
        }

		// The effects below count as reinforcement only when the hit value is 0. Example: AtkUp
		// with value 0 is a buff, but AtkUp with value 5 falls through here and is handled by the
		// later checks in BeHurt.
		if (acHitValue != 0) {
			return false;
		} 

        switch ((Refer.Status)acHitEffectId)
        {
            case Refer.Status.AtkUp:
            case Refer.Status.DefUp:
            case Refer.Status.HitUp:
            case Refer.Status.ElementDamageUp:
            case Refer.Status.AttackDrain:
            case Refer.Status.Smart:
            case Refer.Status.DamageCut:
            case Refer.Status.ShadowClone:
            case Refer.Status.ElementUp:
            case Refer.Status.SpeedUp:
            case Refer.Status.AttackSpeedUp:
            case Refer.Status.DamageDown:
            case Refer.Status.AtkDown:
            case Refer.Status.DefDown:
            case Refer.Status.DebuffSpeedDown:
            case Refer.Status.DamageReflection:
            case Refer.Status.DamageBarrier:
            case Refer.Status.ForceTarget:
            case Refer.Status.Stealth:
            case Refer.Status.HealUp:
            case Refer.Status.RaceKillerAdd:
            case Refer.Status.RevengeBarrier:
            case Refer.Status.OrchestraBuff:
            case Refer.Status.OrchestraAtkBuff:
            case Refer.Status.OrchestraDefBuff:
            case Refer.Status.OrchestraSpeedBuff:
            case Refer.Status.OrchestraAtkSpeedBuff:
            case Refer.Status.OrchestraDamageCutBuff:
            {
                return true;
            }
        }

		return false;
	}

    /// <summary>
    /// Rule effects are the four RuleNo* restrictions. BeHurt applies them as statuses after the
    /// other supportive checks have failed.
    /// </summary>
    protected bool IsRuleAttackCollision(int acHitEffectId)
    {
        switch ((Refer.Status)acHitEffectId)
        {
            case Refer.Status.RuleNoSkill:
            case Refer.Status.RuleNoRolling:
            case Refer.Status.RuleNoRun:
            case Refer.Status.RuleNoChange:
            {
                return true;
            }
        }

        return false;
    }

	/// <summary>
	/// The single-argument override sends no reserves in the packet but keeps the two-player
	/// reserve spread on.
	/// </summary>
	public override void Heal(HealData healData)
    {
        Heal(healData, false, true);
	}

    /// <summary>
    /// healReserves is only written into the co-op packet, while coopReserves decides whether the
    /// two-player reserve spread runs here. The outcome depends on the mode: co-op syncs through
    /// the network, offline myChara fans out by target type, and any other character heals only
    /// itself.
    /// </summary>
    public void Heal(HealData healData, bool healReserves, bool coopReserves=true)
    {
        if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop)
        {
            // The packet is addressed by this object's stage id, so every receiving client can
            // find the same character.
            Coop_Model_Heal propPacket = new Coop_Model_Heal(healData, healReserves);
            propPacket.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
            // The owning side broadcasts and applies locally. A mirror only asks the host and does
            // not apply locally here, which keeps the HP from being applied twice.
            if (IsOriginal || IsStandalone)
            {
                Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Heal>(propPacket, true, null);
                EvaluateHeal(healData.HealValue, healData.IsDrawFont);
            }
            else if (IsMirror)
            {
                Singleton<CoopManager>.I.SendInGameEventPacketToHost<Coop_Model_Heal>(propPacket, true, null);
            }
            if (Singleton<CoopManager>.I.IsCoop2p)
            {
                // The reserve spread runs for both owners and mirrors in two-player co-op, after
                // the packet has been sent.
                if (coopReserves)
                {
                    HealReserves(healData);
                }
            }
        }
        else if (this == characterManager.myChara)
        {
            // Myself and Friend heal myChara; Friend and FriendWithoutMyself also reach the other
            // friends.
            if (healData.TargetType == Refer.AttackTarget.Myself ||
                healData.TargetType == Refer.AttackTarget.Friend)
            {
                EvaluateHeal(healData.HealValue, healData.IsDrawFont);
            }
            if (healData.TargetType == Refer.AttackTarget.Friend ||
                healData.TargetType == Refer.AttackTarget.FriendWithoutMyself)
            {
                foreach (var chara in Singleton<CharacterManager>.I.GetFriends(null))
                {
                    if (chara == characterManager.myChara)
                    {
                        continue;
                    }
                    // The helper is skipped here because UpdateDrain heals it separately, so a
                    // drain cannot heal it twice through this path.
                    if (chara == characterManager.helper)
                    {
                        continue;
                    }

                    chara.EvaluateHeal(healData.HealValue, healData.IsDrawFont);
                }
            }
        }
        else {
            // Any character other than myChara applies the heal to itself only, whatever its
            // TargetType.
            EvaluateHeal(healData.HealValue, healData.IsDrawFont);
        }
    }

    /// <summary>
    /// Copies a party heal to the characters of each two-player side. The buddy's members receive
    /// it with the number hidden, and the local party receives it with the number shown as
    /// requested. myChara and the buddy player are skipped in both loops because Heal has already
    /// handled them.
    /// </summary>
    protected void HealReserves(HealData healData)
    {
        // buddyPlayerSlotNo indexes the in-game players array, so it must be a valid slot whenever
        // this runs.
        Player buddyPlayer = Singleton<InGameManager>.I.players[Singleton<CoopManager>.I.buddyPlayerSlotNo];
        if (this == buddyPlayer)
        {
            if (healData.TargetType == Refer.AttackTarget.Friend ||
                healData.TargetType == Refer.AttackTarget.FriendWithoutMyself)
            {
                // バディプレイヤーのアタックキャラを回復し、自分とバディを回復する
                foreach (var buddy in Singleton<InGameManager>.I.buddyMembers)
                {
                    if (buddy == characterManager.myChara)
                    {
                        continue;
                    }
                    if (buddy == buddyPlayer)
                    {
                        continue;
                    }

                    buddy.EvaluateHeal(healData.HealValue, false);
                }
            }
        }

        // This block runs separately from the buddy block, so if this were both buddy and myChara,
        // both member lists would be healed.
        if (this == characterManager.myChara)
        {
            if (healData.TargetType == Refer.AttackTarget.Friend ||
                healData.TargetType == Refer.AttackTarget.FriendWithoutMyself)
            {
                // 自分のアタックキャラを回復し、自分とバディを回復する
                foreach (var party in Singleton<InGameManager>.I.partyMembers)
                {
                    if (party == characterManager.myChara)
                    {
                        continue;
                    }
                    if (party == buddyPlayer)
                    {
                        continue;
                    }

                    party.EvaluateHeal(healData.HealValue, healData.IsDrawFont);
                }
            }
        }
    }

    /// <summary>
    /// A regen tick that spreads only to characters carrying PartyRegen. On the owner side, a
    /// character without PartyRegen is neither synced nor healed locally. The fan-out below still
    /// runs, and co-op friends are healed through Heal, which sends its own packets.
    /// </summary>
    public void RegenHeal(HealData healData, bool healReserves=false)
    {
        if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop)
        {
            Coop_Model_Heal propPacket = new Coop_Model_Heal(healData, healReserves);
            propPacket.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
            if (IsOriginal || IsStandalone)
            {
                // 回復対象がパーティであった場合のみ、HPの同期
                if (GetStatus(Refer.Status.PartyRegen) != null)
                {
                    // Broadcasting and applying locally both need PartyRegen on this character; a
                    // mirror likewise sends only when it carries PartyRegen.
                    Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Heal>(propPacket, true, null);
                    EvaluateHeal(healData.HealValue, healData.IsDrawFont);
                }
            }
            else if(IsMirror)
            {
                if (GetStatus(Refer.Status.PartyRegen) != null)
                {
                    Singleton<CoopManager>.I.SendInGameEventPacketToHost<Coop_Model_Heal>(propPacket, true, null);
                }
            }

            // ２人プレイ時はバディの味方に同様の回復を行います
            if (Singleton<CoopManager>.I.IsCoop2p)
            {
                // Two-player co-op always runs the regen reserve spread. When played alone, the
                // buddy player is also healed directly, but only if it carries PartyRegen.
                RegenHealReserves(healData);

                // シングルの場合は直接バディキャラの味方にも回復させる
                if (Singleton<CoopManager>.I.IsSinglePlayer())
                {
                    Player buddyPlayer = Singleton<InGameManager>.I.players[Singleton<CoopManager>.I.buddyPlayerSlotNo];
                    if (buddyPlayer.GetStatus(Refer.Status.PartyRegen) != null)
                    {
                        buddyPlayer.EvaluateHeal(healData.HealValue, healData.IsDrawFont);
                    }
                }
            }
            else if (Singleton<CoopManager>.I.IsCoop)
            {
                // With real players, only the host heals living friends driven by a
                // FriendAIController that carry PartyRegen. Solo co-op heals every living friend
                // with PartyRegen except myChara.
                if (!Singleton<CoopManager>.I.IsSinglePlayer())
                {
                    // ホストのみ味方キャラ全員に
                    if (Singleton<CoopManager>.I.IsHostPlayer())
                    {
                        foreach (var chara in Singleton<CharacterManager>.I.GetFriends(null))
                        {
                            if (chara.IsDead())
                            {
                                continue;
                            }
                            FriendAIController friendController = chara.controller as FriendAIController;
                            if (friendController == null)
                            {
                                continue;
                            }
                            if (chara.GetStatus(Refer.Status.PartyRegen) != null)
                            {
                                chara.Heal(healData);
                            }
                        }
                    }
                }
                else
                {
                    // シングルは自分と見方のキャラ全員に
                    foreach (var chara in Singleton<CharacterManager>.I.GetFriends(null))
                    {
                        if (chara == Singleton<CharacterManager>.I.myChara)
                        {
                            continue;
                        }
                        if (chara.IsDead())
                        {
                            continue;
                        }
                        if (chara.GetStatus(Refer.Status.PartyRegen) != null)
                        {
                            chara.Heal(healData);
                        }
                    }
                }
            }
        }
        else if (this == characterManager.myChara)
        {
            if (healData.TargetType == Refer.AttackTarget.Myself ||
                healData.TargetType == Refer.AttackTarget.Friend)
            {
                // Offline myChara heals itself only when it carries PartyRegen and the target is
                // Myself or Friend.
                if (GetStatus(Refer.Status.PartyRegen) != null)
                {
                    EvaluateHeal(healData.HealValue, healData.IsDrawFont);
                }
            }
            if (healData.TargetType == Refer.AttackTarget.Friend ||
                healData.TargetType == Refer.AttackTarget.FriendWithoutMyself)
            {
                // Unlike Heal, this loop does not skip the helper, so a helper with PartyRegen is
                // healed here as well.
                foreach (var chara in Singleton<CharacterManager>.I.GetFriends(null))
                {
                    if (chara == characterManager.myChara)
                    {
                        continue;
                    }
                    if (chara.GetStatus(Refer.Status.PartyRegen) != null)
                    {
                        chara.EvaluateHeal(healData.HealValue, healData.IsDrawFont);
                    }
                }
            }
        }
        else
        {
            // Offline characters other than myChara take the tick directly, without the PartyRegen
            // check.
            EvaluateHeal(healData.HealValue, healData.IsDrawFont);
        }
    }
}
