/*
 * Applies, refreshes and clears status effects on a character, with each effect kept as a Unity
 * component on the same GameObject. Every effect method reads the current instance with GetStatus
 * for its Refer.Status id and adds a component only when none is found. Most ailments keep an
 * existing instance unchanged, while buffs and speed effects call Setup again so the new hit data
 * refreshes them. AddStatus and the two RemoveStatus overloads maintain statusList, which holds
 * one slot per status id. Speed effects, and the Stealth/ForceTarget pair, end each other before
 * they are applied, and ReflectStatusRecovery clears statuses either by a single id or by a
 * recovery category code.
 */
using System;

using UnityEngine;

public partial class Character : StageObject {

	// スピポイズン
	public CharacterStatusSpPoison SpPoison( AttackTable.HitData hit ) {
		// The `as` cast yields null when the slot is empty or holds another type. An SpPoison that
		// already exists is returned untouched, so a second hit neither restarts it nor runs Setup
		// again. Setup runs only on a component that was just added.
		CharacterStatusSpPoison status = GetStatus( Refer.Status.SpPoison ) as CharacterStatusSpPoison;
		if ( status == null ) {
			status = gameObject.AddComponent< CharacterStatusSpPoison >();
			status.Setup( this, hit );
		}

		return status;
	}

	// スタン
	public virtual CharacterStatusStun Stun( AttackTable.HitData hit ) {
		// Stun follows the same keep-first rule. The method is virtual, so subclasses can change
		// how a stun is applied.
		CharacterStatusStun status = GetStatus( Refer.Status.Stun ) as CharacterStatusStun;
		if ( status == null ) {
			status = gameObject.AddComponent< CharacterStatusStun >();
			status.Setup( this, hit );

			// 「補食」中以外ならスタン状態になったときにIdle状態に遷移させる
			if ( !( StateContext.CurrentState is CharacterStatePredation ) ) {
				Idle();
			}
		}

		return status;
	}

	// 凍結
	public CharacterStatusFreeze Freeze( AttackTable.HitData hit ) {
		CharacterStatusFreeze status = GetStatus( Refer.Status.Freeze ) as CharacterStatusFreeze;
		if ( status == null ) {
			status = gameObject.AddComponent< CharacterStatusFreeze >();
			status.Setup( this, hit );
			// Unlike Stun, a new freeze always forces Idle, whatever the current state is.
			Idle();
		}

		return status;
	}
	/// <summary>
	/// With isFromHit true this behaves like Freeze(hit) and ignores both weapon values. With it
	/// false, the two weapon parameter values go to the four-argument Setup. In either case Idle
	/// runs only when the freeze is new.
	/// </summary>
	public CharacterStatusFreeze Freeze(AttackTable.HitData hit, bool isFromHit, int weaponParamStatVal1, int weaponParamStatVal2)
	{
		CharacterStatusFreeze status = GetStatus(Refer.Status.Freeze) as CharacterStatusFreeze;
		if (status == null)
		{
			status = gameObject.AddComponent<CharacterStatusFreeze>();
			if (isFromHit)
			{
				status.Setup(this, hit);
			}
			else
			{
				status.Setup(this, hit, weaponParamStatVal1, weaponParamStatVal2);
			}
			Idle();
		}

		return status;
	}

	// 麻痺
	public CharacterStatusShock Shock( AttackTable.HitData hit ) {
		CharacterStatusShock status = GetStatus( Refer.Status.Shock ) as CharacterStatusShock;
		if ( status == null ) {
			status = gameObject.AddComponent< CharacterStatusShock >();
			status.Setup( this, hit );
			Idle();
		}

		return status;
	}
	/// <summary>
	/// Same branching as the Freeze overload. isFromHit chooses between hit-driven setup and
	/// weapon-value setup, and an existing shock is returned unchanged.
	/// </summary>
	public CharacterStatusShock Shock(AttackTable.HitData hit, bool isFromHit, int weaponParamStatVal1, int weaponParamStatVal2)
	{
		CharacterStatusShock status = GetStatus(Refer.Status.Shock) as CharacterStatusShock;
		if (status == null)
		{
			status = gameObject.AddComponent<CharacterStatusShock>();
			if (isFromHit)
			{
				status.Setup(this, hit);
			}
			else
			{
				status.Setup(this, hit, weaponParamStatVal1, weaponParamStatVal2);
			}
			Idle();
		}

		return status;
	}

	// 睡眠
	public CharacterStatusSleep Sleep( AttackTable.HitData hit ) {
		CharacterStatusSleep status = GetStatus( Refer.Status.Sleep ) as CharacterStatusSleep;
		if ( status == null ) {
			status = gameObject.AddComponent< CharacterStatusSleep >();
			status.Setup( this, hit );
			Idle();
		}

		return status;
	}
	/// <summary>
	/// This overload is private, unlike Sleep(hit), so code outside Character reaches sleep only
	/// through the hit-only form.
	/// </summary>
	private CharacterStatusSleep Sleep(AttackTable.HitData hit, bool isFromHit, int weaponParamStatVal1, int weaponParamStatVal2)
	{
		CharacterStatusSleep status = GetStatus(Refer.Status.Sleep) as CharacterStatusSleep;
		if (status == null)
		{
			status = gameObject.AddComponent<CharacterStatusSleep>();
			if (isFromHit)
			{
				status.Setup(this, hit);
			}
			else
			{
				status.Setup(this, hit, weaponParamStatVal1, weaponParamStatVal2);
			}
			Idle();
		}

		return status;
	}

	// スピードアップ
	public CharacterStatusSpeedUp SpeedUp( AttackTable.HitData hit ) {
		// Ends every other status listed in relatedSpeedStatuses first, which keeps speed effects
		// exclusive. SpeedUp itself is excluded, so an existing SpeedUp survives and is set up
		// again.
		RemoveSpeedRelatedStatus( Refer.Status.SpeedUp );

		CharacterStatusSpeedUp status = GetStatus( Refer.Status.SpeedUp ) as CharacterStatusSpeedUp;
		if ( status == null ) {
			status = gameObject.AddComponent< CharacterStatusSpeedUp >();
		}

		// Setup runs on both new and existing instances, so reapplying SpeedUp refreshes it with
		// the latest hit rather than being ignored like the ailments above.
		status.Setup( this, hit );

		return status;
	}

	// スピードダウン
	CharacterStatusSpeedDown SpeedDown( AttackTable.HitData hit ) {
		RemoveSpeedRelatedStatus( Refer.Status.SpeedDown );
		// Cleared before the lookup, so it holds a nonzero value only when it is copied from a
		// SpeedDown instance below.
		m_ThinkDelayTimeMax = 0.0f;

		CharacterStatusSpeedDown status = GetStatus( Refer.Status.SpeedDown ) as CharacterStatusSpeedDown;
		if ( status == null ) {
			status = gameObject.AddComponent< CharacterStatusSpeedDown >();
			status.Setup( this, hit );
		}

		// Here status is either the existing instance or the one just added. m_ThinkDelayTimeMax
		// takes that instance's ThinkDelayTime, but an existing SpeedDown does not get Setup
		// again.
		if ( status != null ) {
			m_ThinkDelayTimeMax = status.ThinkDelayTime;
		}

		return status;
	}
	public CharacterStatusSpeedDown SpeedDown(AttackTable.HitData hit, bool isFromHit, int weaponParamStatVal1, int weaponParamStatVal2)
	{
		RemoveSpeedRelatedStatus(Refer.Status.SpeedDown);
		// Reset to 0.0 just as in the other SpeedDown overload.
		m_ThinkDelayTimeMax = 0.0f;

		CharacterStatusSpeedDown status = GetStatus(Refer.Status.SpeedDown) as CharacterStatusSpeedDown;
		if (status == null)
		{
			status = gameObject.AddComponent<CharacterStatusSpeedDown>();
			if (isFromHit)
			{
				status.Setup(this, hit);
			}
			else
			{
				status.Setup(this, hit, weaponParamStatVal1, weaponParamStatVal2);
			}
			// In this overload the copy happens only inside the new-instance branch. When a
			// SpeedDown already exists, m_ThinkDelayTimeMax stays at the 0.0 set above.
			if (status != null)
			{
				m_ThinkDelayTimeMax = status.ThinkDelayTime;
			}
		}

		return status;
	}

	// デバフスピードダウン
	public CharacterStatusDebuffSpeedDown SetupDebuffSpeedDown(AttackTable.HitData hit) {
		// Clears the other speed statuses first, then always runs Setup, so a repeated debuff
		// refreshes the existing instance.
		RemoveSpeedRelatedStatus(Refer.Status.DebuffSpeedDown);

		CharacterStatusDebuffSpeedDown status = GetStatus(Refer.Status.DebuffSpeedDown) as CharacterStatusDebuffSpeedDown;
		if (status == null) {
			status = gameObject.AddComponent<CharacterStatusDebuffSpeedDown>();	
		}
		
		status.Setup(this, hit);

		return status;
	}

	/// <summary>
	/// Calls End on each status in relatedSpeedStatuses that is present, skipping exclusionStatus
	/// and empty slots. For example, if SpeedDown is in the list and active when SpeedUp is
	/// applied, SpeedDown.End() runs and SpeedUp is kept. This method does not touch statusList
	/// itself.
	/// </summary>
	void RemoveSpeedRelatedStatus(Refer.Status exclusionStatus)
	{
		for (int i = 0; i < relatedSpeedStatuses.Length; ++i)
		{
			Refer.Status status = relatedSpeedStatuses[i];

			if (status == exclusionStatus)
			{
				continue;
			}
			CharacterStatus instance = GetStatus(status);
			if (instance == null)
			{
				continue;
			}
			instance.End();
		}
	}

	// 攻撃速度アップ
	public CharacterStatusAttackSpeedUp AttackSpeedUp( AttackTable.HitData hit ) {
		// Attack speed effects are not part of the speed exclusion. Both AttackSpeedUp and
		// AttackSpeedDown can be active, and each refreshes on reapplication.
		CharacterStatusAttackSpeedUp status = GetStatus( Refer.Status.AttackSpeedUp ) as CharacterStatusAttackSpeedUp;
		if ( status == null ) {
			status = gameObject.AddComponent< CharacterStatusAttackSpeedUp >();
		}

		status.Setup( this, hit );

		return status;
	}

	// 攻撃速度ダウン 
	public CharacterStatusAttackSpeedDown AttackSpeedDown( AttackTable.HitData hit ) {
		CharacterStatusAttackSpeedDown status = GetStatus( Refer.Status.AttackSpeedDown ) as CharacterStatusAttackSpeedDown;
		if ( status == null ) {
			status = gameObject.AddComponent< CharacterStatusAttackSpeedDown >();
		}

		status.Setup( this, hit );

		return status;
	}

	// コンバート
	CharacterStatusConversion Conversion( Character attacker, AttackTable.HitData hit ) {
		CharacterStatusConversion status = GetStatus( Refer.Status.Conversion ) as CharacterStatusConversion;
		if ( status == null ) {
			status = gameObject.AddComponent< CharacterStatusConversion >();
			status.Setup( this, hit, attacker );
		}

		return status;
	}

	// 被ダメージアップ、ダウン
	CharacterStatusDamageDown SetupDamageDown( AttackTable.HitData hit ) {
		// Refreshes on every call. Only the DamageDown id is used here, whether the hit raises or
		// lowers damage taken.
		CharacterStatusDamageDown status = GetStatus( Refer.Status.DamageDown ) as CharacterStatusDamageDown;
		if ( status == null ) {
			status = gameObject.AddComponent< CharacterStatusDamageDown >();
		}

		status.Setup( this, hit );

		return status;
	}

	// ダメージ跳ね返し
	CharacterStatusDamageReflection SetupDamageReflection( AttackTable.HitData hit ) {
		CharacterStatusDamageReflection status = GetStatus( Refer.Status.DamageReflection ) as CharacterStatusDamageReflection;
		if ( status == null ) {
			status = gameObject.AddComponent< CharacterStatusDamageReflection >();
		}

		status.Setup( this, hit );

		return status;
	}

	// 無敵
	public CharacterStatusInvincible SetupInvincible( AttackTable.HitData hit ) {
		CharacterStatusInvincible status = GetStatus( Refer.Status.Invincible ) as CharacterStatusInvincible;
		if ( status == null ) {
			status = gameObject.AddComponent< CharacterStatusInvincible >();
		}

		status.Setup( this, hit );

		return status;	
	}

	// 隠密
	public CharacterStatusStealth SetupStealth( AttackTable.HitData hit ) {
		// Stealth and ForceTarget exclude each other. Applying stealth ends any force target
		// before the stealth is set up or refreshed, and SetupForceTarget does the reverse.
		CharacterStatusForceTarget forceTarget = GetStatus( Refer.Status.ForceTarget ) as CharacterStatusForceTarget;
		if ( forceTarget != null ) {
			forceTarget.End();
		}

		CharacterStatusStealth status = GetStatus( Refer.Status.Stealth ) as CharacterStatusStealth;
		if ( status == null ) {
			status = gameObject.AddComponent< CharacterStatusStealth >();
		}

		status.Setup( this, hit );

		return status;
	}

	// 固定ターゲット
	public CharacterStatusForceTarget SetupForceTarget( AttackTable.HitData hit ) {
		// Ends stealth first, for the same exclusion.
		CharacterStatusStealth stealth = GetStatus( Refer.Status.Stealth ) as CharacterStatusStealth;
		if ( stealth != null ) {
			stealth.End();
		}

		CharacterStatusForceTarget status = GetStatus( Refer.Status.ForceTarget ) as CharacterStatusForceTarget;
		if ( status == null ) {
			status = gameObject.AddComponent< CharacterStatusForceTarget >();
		}

		status.Setup( this, hit );

		return status;
	}

	/// <summary>
	/// True exactly when the ForceTarget slot holds an instance. Because SetupStealth ends
	/// ForceTarget, a stealthed character reads false here unless force target is applied again
	/// later.
	/// </summary>
	public override bool IsHighHateTarget() {
		CharacterStatus forceTarget = GetStatus( Refer.Status.ForceTarget );
		if ( forceTarget == null ) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// Does nothing when there is no stealth. Otherwise it ends stealth through the status's own
	/// End.
	/// </summary>
	public void EndStealth() {
		CharacterStatus status = GetStatus( Refer.Status.Stealth );
		if ( status != null ) {
			status.End();
		}
	}
	/// <summary>
	/// Ends sleep early, for example when something should wake the character. It does nothing if
	/// the character is not asleep.
	/// </summary>
	public void BreakSleep() {
		CharacterStatus status = GetStatus( Refer.Status.Sleep );
		if ( status != null ) {
			status.End();
		}
	}

	// 燃焼
	public CharacterStatusBurning SetupBurning( AttackTable.HitData hit ) {
		// The ailment rule applies: a burn that is already running is returned as is, and its
		// timing is not reset.
		CharacterStatusBurning status = GetStatus( Refer.Status.Burning ) as CharacterStatusBurning;
		if ( status == null ) {
			status = gameObject.AddComponent< CharacterStatusBurning >();
			status.Setup( this, hit );
		}

		return status;
	}

	/// <summary>
	/// Private-by-default overload. isFromHit again chooses between the hit-only Setup and the
	/// weapon-value Setup, and no state change follows, unlike Freeze, Shock and Sleep.
	/// </summary>
	CharacterStatusBurning SetupBurning(AttackTable.HitData hit, bool isFromHit, int weaponParamStatVal1, int weaponParamStatVal2)
	{
		CharacterStatusBurning status = GetStatus(Refer.Status.Burning) as CharacterStatusBurning;
		if (status == null)
		{
			status = gameObject.AddComponent<CharacterStatusBurning>();
			if (isFromHit)
			{
				status.Setup(this, hit);
			}
			else
			{
				status.Setup(this, hit, weaponParamStatVal1, weaponParamStatVal2);
			}
		}

		return status;
	}


	// スキル使用不能
	public CharacterStatusSkillBan SetupSkillBan( AttackTable.HitData hit ) {
		CharacterStatusSkillBan status = GetStatus( Refer.Status.SkillBan ) as CharacterStatusSkillBan;
		// The early return gives the same keep-first rule as the other ailments, written in a
		// different form.
		if ( null != status ) {
			return status;
		}

		status = gameObject.AddComponent< CharacterStatusSkillBan >();
		status.Setup( this, hit );

		return status;
	}

	/// <summary>
	/// Reports only whether a SkillBan is present. RuleNoSkill is a separate status and is not
	/// checked here.
	/// </summary>
	public bool IsSkillBanned() {
		CharacterStatusSkillBan status = GetStatus( Refer.Status.SkillBan ) as CharacterStatusSkillBan;
		if ( status != null ) {
			return true;
		}

		return false;
	}

	// 暗闇
	public CharacterStatusDarkness SetupDarkness( AttackTable.HitData hit ) {
		// Darkness is kept when it already exists, and applying it does not force Idle.
		CharacterStatusDarkness status = GetStatus( Refer.Status.Darkness ) as CharacterStatusDarkness;
		if ( status == null ) {
			status = gameObject.AddComponent< CharacterStatusDarkness >();
			status.Setup( this, hit );
		}

		return status;
	}
	public CharacterStatusDarkness SetupDarkness(AttackTable.HitData hit, bool isFromHit, int weaponParamStatVal1, int weaponParamStatVal2)
	{
		CharacterStatusDarkness status = GetStatus(Refer.Status.Darkness) as CharacterStatusDarkness;
		if (status == null)
		{
			status = gameObject.AddComponent<CharacterStatusDarkness>();
			if (isFromHit)
			{
				status.Setup(this, hit);
			}
			else
			{
				status.Setup(this, hit, weaponParamStatVal1, weaponParamStatVal2);
			}
		}

		return status;
	}

	// 粘弱
	public CharacterStatusStickiness SetupStickiness( AttackTable.HitData hit ) {
		CharacterStatusStickiness status = GetStatus( Refer.Status.Stickiness ) as CharacterStatusStickiness;
		if ( status == null ) {
			status = gameObject.AddComponent< CharacterStatusStickiness >();
			status.Setup( this, hit );
		}

		return status;
	}

	// 攻撃力UP(経過時間保存)
	public CharacterStatusAtkUp SetupAtkUp( AttackTable.HitData hit ) {
		// From here through the element, heal, drain, cut, barrier and smart setups, each call
		// runs Setup on the found or new instance, so reapplying always refreshes.
		CharacterStatusAtkUp status = GetStatus( Refer.Status.AtkUp ) as CharacterStatusAtkUp;
		if ( status == null ) {
			status = gameObject.AddComponent< CharacterStatusAtkUp >();
		}

		status.Setup( this, hit );

		return status;
	}

	// 攻撃力ダウン(経過時間保存)
	public CharacterStatusAtkDown SetupAtkDown( AttackTable.HitData hit ) {
		CharacterStatusAtkDown status = GetStatus( Refer.Status.AtkDown ) as CharacterStatusAtkDown;
		if ( status == null ) {
			status = gameObject.AddComponent< CharacterStatusAtkDown >();
		}

		status.Setup( this, hit );

		return status;
	}

	// 攻撃力UP（効果回数）
	public CharacterStatusAtkUpTimes SetupAtkUpTimes( AttackTable.HitData hit ) {
		CharacterStatusAtkUpTimes status = GetStatus( Refer.Status.AtkUpTimes ) as CharacterStatusAtkUpTimes;
		if ( status == null ) {
			status = gameObject.AddComponent< CharacterStatusAtkUpTimes >();
		}

		status.Setup( this, hit );

		return status;
	}

	// 種別攻撃力＋
	public CharacterStatusRaceKillerAdd SetupRaceKillerAdd( AttackTable.HitData hit ) {
		CharacterStatusRaceKillerAdd status = GetStatus( Refer.Status.RaceKillerAdd ) as CharacterStatusRaceKillerAdd;
		if ( status == null ) {
			status = gameObject.AddComponent< CharacterStatusRaceKillerAdd >();
		}

		status.Setup( this, hit );

		return status;
	}

	// 防御力UP
	public CharacterStatusDefUp SetupDefUp( AttackTable.HitData hit ) {
		CharacterStatusDefUp status = GetStatus( Refer.Status.DefUp ) as CharacterStatusDefUp;
		if ( status == null ) {
			status = gameObject.AddComponent< CharacterStatusDefUp >();
		}

		status.Setup( this, hit );

		return status;
	}

	// 防御力DOWN
	public CharacterStatusDefDown SetupDefDown( AttackTable.HitData hit ) {
		CharacterStatusDefDown status = GetStatus( Refer.Status.DefDown ) as CharacterStatusDefDown;
		if ( status == null ) {
			status = gameObject.AddComponent< CharacterStatusDefDown >();
		}

		status.Setup( this, hit );

		return status;
	}

	// 命中率上昇
	CharacterStatusHitUp SetupHitUp( AttackTable.HitData hit ) {
		CharacterStatusHitUp status = GetStatus( Refer.Status.HitUp ) as CharacterStatusHitUp;
		if ( status == null ) {
			status = gameObject.AddComponent< CharacterStatusHitUp >();
		}

		status.Setup( this, hit );

		return status;
	}

	// 属性スキルのダメージ補正
	public CharacterStatusElementDamageUp SetupElementDamageUp( AttackTable.HitData hit ) {
		CharacterStatusElementDamageUp status = GetStatus( Refer.Status.ElementDamageUp ) as CharacterStatusElementDamageUp;
		if ( status == null ) {
			status = gameObject.AddComponent< CharacterStatusElementDamageUp >();
		}

		status.Setup( this, hit );
		return status;
	}

	public CharacterStatusElementUp SetupElementUp(AttackTable.HitData hit) {
		CharacterStatusElementUp status = GetStatus(Refer.Status.ElementUp) as CharacterStatusElementUp;
		if(status == null) {
			status = gameObject.AddComponent<CharacterStatusElementUp>();
		}

		status.Setup(this, hit);
		return status;
	}

	// 回復スキルのアップ
	CharacterStatusHealUp SetupHealUp( AttackTable.HitData hit ) {
		CharacterStatusHealUp status = GetStatus( Refer.Status.HealUp ) as CharacterStatusHealUp;
		if ( status == null ) {
			status = gameObject.AddComponent< CharacterStatusHealUp >();
		}

		status.Setup( this, hit );

		return status;
	}

	// 攻撃吸収
	CharacterStatusAttackDrain SetupAttackDrain( AttackTable.HitData hit ) {
		CharacterStatusAttackDrain status = GetStatus( Refer.Status.AttackDrain ) as CharacterStatusAttackDrain;
		if ( status == null ) {
			status = gameObject.AddComponent< CharacterStatusAttackDrain >();
		}

		status.Setup( this, hit );

		return status;
	}

	// ダメージカット（率）
	CharacterStatusDamageCut SetupDamageCut( AttackTable.HitData hit ) {
		CharacterStatusDamageCut status = GetStatus( Refer.Status.DamageCut ) as CharacterStatusDamageCut;
		if ( status == null ) {
			status = gameObject.AddComponent< CharacterStatusDamageCut >();
		}

		status.Setup( this, hit );

		return status;
	}

	// ダメージバリア（防御）
	public CharacterStatusDamageBarrier SetupDamageBarrier( AttackTable.HitData hit ) {
		CharacterStatusDamageBarrier status = GetStatus( Refer.Status.DamageBarrier ) as CharacterStatusDamageBarrier;
		if ( status == null ) {
			status = gameObject.AddComponent< CharacterStatusDamageBarrier >();
		}

		status.Setup( this, hit );

		return status;
	}

	// ダメージバリア（報復）
	public CharacterStatusRevengeBarrier SetupRevengeBarrier( AttackTable.HitData hit ) {
		CharacterStatusRevengeBarrier status = GetStatus( Refer.Status.RevengeBarrier ) as CharacterStatusRevengeBarrier;
		if ( status == null ) {
			status = gameObject.AddComponent< CharacterStatusRevengeBarrier >();
		}

		status.Setup( this, hit );

		return status;
	}

	// スマート（回避補正）
	CharacterStatusSmart SetupSmart( AttackTable.HitData hit ) {
		CharacterStatusSmart status = GetStatus( Refer.Status.Smart ) as CharacterStatusSmart;
		if ( status == null ) {
			status = gameObject.AddComponent< CharacterStatusSmart >();
		}

		status.Setup( this, hit );

		return status;
	}

	// 自動回復
	public CharacterStatusRegen SetupRegen( HealData healData, AttackTable.HitData hit ) {
		// The healData and the hit both go to Setup, so refreshing an existing Regen passes the
		// newer heal values.
		CharacterStatusRegen status = GetStatus( Refer.Status.Regen ) as CharacterStatusRegen;
		if ( status == null ) {
			status = gameObject.AddComponent< CharacterStatusRegen >();
		}

		status.Setup( this, healData, hit );

		return status;
	}

	// 効果範囲回復
	public CharacterStatusPartyRegen SetupPartyRegen( HealData healData, AttackTable.HitData hit, bool partyFlag = false ) {
		// partyFlag defaults to false here. SetupOrchestraBuff defaults it to true.
		CharacterStatusPartyRegen status = GetStatus( Refer.Status.PartyRegen ) as CharacterStatusPartyRegen;
		if ( status == null ) {
			status = gameObject.AddComponent< CharacterStatusPartyRegen >();
		}

		status.Setup( this, healData, hit, partyFlag );

		return status;
	}

	// 効果範囲スピリット回復
	public CharacterStatusSpPartyRegen SetupPartySpRegen( SpHealData healData, AttackTable.HitData hit, bool partyFlag = false ) {
		// Uses the PartySPRegen id. Apart from taking SpHealData instead of HealData, it matches
		// SetupPartyRegen.
		CharacterStatusSpPartyRegen status = GetStatus( Refer.Status.PartySPRegen ) as CharacterStatusSpPartyRegen;
		if ( status == null ) {
			status = gameObject.AddComponent< CharacterStatusSpPartyRegen >();
		}

		status.Setup( this, healData, hit, partyFlag );

		return status;
	}

	// 残像
	CharacterStatusShadowClone SetupShadowClone( AttackTable.HitData hit ) {
		CharacterStatusShadowClone status = GetStatus( Refer.Status.ShadowClone ) as CharacterStatusShadowClone;
		if ( status == null ) {
			status = gameObject.AddComponent< CharacterStatusShadowClone >();
		}

		status.Setup( this, hit );

		return status;
	}

	// 攻撃力UP（効果回数）
	public CharacterStatusSkillAtkUpTimes SetupSkillAtkUpTimes( AttackTable.HitData hit ) {
		CharacterStatusSkillAtkUpTimes status = GetStatus( Refer.Status.SkillAtkUpTimes ) as CharacterStatusSkillAtkUpTimes;
		if ( status == null ) {
			status = gameObject.AddComponent< CharacterStatusSkillAtkUpTimes >();
		}

		status.Setup( this, hit );

		return status;
	}

	// 軍団音楽による補正
	public CharacterStatusOrchestraBuff SetupOrchestraBuff( AttackTable.HitData hit, bool partyFlag = true ) {
		CharacterStatusOrchestraBuff status = GetStatus( Refer.Status.OrchestraBuff ) as CharacterStatusOrchestraBuff;
		if (status == null) {
			status = gameObject.AddComponent<CharacterStatusOrchestraBuff>();
		}

		status.Setup( this, hit, partyFlag );

		return status;
	}

	/// <summary>
	/// Records a status in the slot indexed by its statusId and returns it. A null status returns
	/// null with no effect. An id at or beyond statusList.Length makes the component destroyed and
	/// null returned, so callers must handle null.
	/// </summary>
	public virtual CharacterStatus AddStatus( CharacterStatus status ) {
		if ( status == null ) {
			return status;
		}

		if ( (int)status.statusId < statusList.Length ) {

			// まだこのステータスにかかっていなければ
			if ( statusAilments != null && stageEnemyData != null && statusList[ (int)status.statusId ] == null ) {
				// 状態異常が追加されたら状態異常のレジストの強化状態を更新
				statusAilments.UpdateAilmentRegist( (int)status.statusId );
			}

			// Overwrites the slot without destroying any earlier occupant, so the caller must make
			// sure the old component has already been removed.
			statusList[ (int)status.statusId ] = status;

			return status;
		} else {
			// Destroy is deferred by Unity, so the component stays attached until the end of the
			// current frame.
			GameObject.Destroy( status );
		}

		return null;
	}
	
	// ルール：スキル使用不能
	public CharacterStatusRuleNoSkill SetupRuleNoSkill(AttackTable.HitData hit, int breakRuleEffectId = 0, bool hostFlag = true) {
		CharacterStatusRuleNoSkill status = GetStatus( Refer.Status.RuleNoSkill ) as CharacterStatusRuleNoSkill;
		if (status == null) {
			status = gameObject.AddComponent<CharacterStatusRuleNoSkill>();
		}

		status.Setup(this, hit, breakRuleEffectId, hostFlag);

		return status;
	}

	// ルール：ローリング禁止
	public CharacterStatusRuleNoRolling SetupRuleNoRolling(AttackTable.HitData hit, int breakRuleEffectId = 0, bool hostFlag = true) {
		CharacterStatusRuleNoRolling status = GetStatus(Refer.Status.RuleNoRolling) as CharacterStatusRuleNoRolling;
		if (status == null) {
			status = gameObject.AddComponent<CharacterStatusRuleNoRolling>();
		}

		status.Setup(this, hit, breakRuleEffectId, hostFlag);

		return status;
	}

	// ルール：移動不能
	public CharacterStatusRuleNoRun SetupRuleNoRun(AttackTable.HitData hit, int breakRuleEffectId = 0, bool hostFlag = true) {
		CharacterStatusRuleNoRun status = GetStatus(Refer.Status.RuleNoRun) as CharacterStatusRuleNoRun;
		if (status == null) {
			status = gameObject.AddComponent<CharacterStatusRuleNoRun>();
		}

		status.Setup(this, hit, breakRuleEffectId, hostFlag);

		return status;
	}

	// ルール：チェンジ禁止
	public CharacterStatusRuleNoChange SetupRuleNoChange(AttackTable.HitData hit, int breakRuleEffectId = 0, bool hostFlag = true) {
		CharacterStatusRuleNoChange status = GetStatus(Refer.Status.RuleNoChange) as CharacterStatusRuleNoChange;
		if (status == null) {
			status = gameObject.AddComponent<CharacterStatusRuleNoChange>();
		}

		status.Setup(this, hit, breakRuleEffectId, hostFlag);

		return status;
	}

	/// <summary>
	/// All four instances are read before any End runs, so ending one cannot affect the lookups of
	/// the others. The RemoveStatus calls then destroy any component still in a slot and clear it.
	/// A slot that End has already emptied makes RemoveStatus return early.
	/// </summary>
	public void RemoveRuleStatus() {
		CharacterStatusRuleNoSkill status = GetStatus(Refer.Status.RuleNoSkill) as CharacterStatusRuleNoSkill;
		CharacterStatusRuleNoRolling status2 = GetStatus(Refer.Status.RuleNoRolling) as CharacterStatusRuleNoRolling;
		CharacterStatusRuleNoChange status3 = GetStatus(Refer.Status.RuleNoChange) as CharacterStatusRuleNoChange;
		CharacterStatusRuleNoRun status4 = GetStatus(Refer.Status.RuleNoRun) as CharacterStatusRuleNoRun;
		if(status != null) {
			status.End();
		}
		if(status2 != null) {
			status2.End();
		}
		if(status3 != null) {
			status3.End();
		}
		if(status4 != null) {
			status4.End();
		}
		RemoveStatus(Refer.Status.RuleNoSkill);
		RemoveStatus(Refer.Status.RuleNoRolling);
		RemoveStatus(Refer.Status.RuleNoRun);
		RemoveStatus(Refer.Status.RuleNoChange);
	}

	// ステータスを外す
	public virtual void RemoveStatus( CharacterStatus status ) {
		if ( status == null ) {
			return;
		}

		int index = (int)status.statusId;
		if ( index >= statusList.Length ) {
			return;
		}
		if ( statusList[ index ] == null ) {
			return;
		}

		if ( statusList[ index ] == status ) {
			statusList[ index ] = null;
		} else {
			Debug.Log( "Wrong Status Component !!! : statusId = " + status.statusId );
		}
	}

	// ステータスを外す
	public void RemoveStatus( Refer.Status statusId ) {
		if ( (int)statusId >= statusList.Length ) {
			return;
		}
		if ( statusList[ (int)statusId ] == null ) {
			return;
		}

		// Looks up by runtime type, so a subclass instance is found by its own type and not by
		// CharacterStatus.
		Component statusComponent = gameObject.GetComponent( statusList[ (int)statusId ].GetType() );
		if ( statusComponent != null ) {
			GameObject.Destroy( statusComponent );
		}

		statusList[ (int)statusId ] = null;
	}

	// すべての異常を回復
	public void RecoverAllAbnormalStatus() {
		// Destroys every CharacterStatus component, good or bad, with no IsBad filter. statusList
		// is not touched here.
		System.Array components = gameObject.GetComponents< CharacterStatus >();
		
		foreach( CharacterStatus status in components ) {
			GameObject.Destroy( status );
		}
	}

	// ステータス回復状態変化反映
	public void ReflectStatusRecovery( int val ) {

		// For example, val = (int)Refer.Status.Stun removes only the stun and resets hardening for
		// Stun alone.
		if ( 0 <= val && val < (int)Refer.Status.Num ) {
			Refer.Status status = (Refer.Status)val;

			RemoveStatus( status );
			if ( statusAilments != null ) {
				statusAilments.ResetHarding( status );
			}

		} else {

			// Goes through every id except StatusRecovery, deciding per id whether to remove it
			// and whether to reset its hardening. An unknown category code leaves both flags false
			// and changes nothing.
			for ( int i = 0; i < (int)Refer.Status.Num; ++i ) {
				Refer.Status status = (Refer.Status)i;
				CharacterStatus instance = GetStatus( (Refer.Status)i );
				
				bool remove = false;
				bool resetHardening = false;

				if ( status == Refer.Status.StatusRecovery ) {
					continue;
				}

				switch ( val ) {
				// Removes every slot and resets hardening for every id. RemoveStatus returns early
				// for slots that are already empty.
				case Refer.STATUS_RECOVERY_ALL:
					remove = true;
					resetHardening = true;
					break;

				// Removes only instances whose IsBad is true, but resets hardening for every id,
				// even ids with no active status.
				case Refer.STATUS_RECOVERY_BAD:
					if ( instance != null && instance.IsBad() ) {
						remove = true;
					}
					resetHardening = true;
					break;

				// Removes the non-bad statuses and resets no hardening.
				case Refer.STATUS_RECOVERY_GOOD:
					if ( instance != null && !instance.IsBad() ) {
						remove = true;
					}
					break;

				// Limits removal to the eight listed ailments, and only when they are bad.
				// Hardening is still reset for every id in the loop, not just those eight.
				case Refer.STATUS_RECOVERY_ALL_BAD:

					switch ( status ) {
					case Refer.Status.Poison:
					case Refer.Status.KnockBack:
					case Refer.Status.Stun:
					case Refer.Status.Burning:
					case Refer.Status.SpeedDown:
					case Refer.Status.Darkness:
					case Refer.Status.Shock:
					case Refer.Status.Freeze:
						if ( instance != null && instance.IsBad() ) {
							remove = true;
						}
						break;
					default:
						break;
					}

					resetHardening = true;

					break;
				}

				if( remove ) {
					RemoveStatus( status );
				}
				// The reset is skipped entirely when statusAilments is null, even if the category
				// asked for it.
				if ( resetHardening && statusAilments != null ) {
					statusAilments.ResetHarding( status );
				}
			}
		}
	}
}
