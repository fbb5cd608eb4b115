/*
 * Builds a player unit's combat parameters either from a card or from stage enemy data. Both entry
 * points set up a weapon and HP, then rebuild the status-ailment state from the defence block and
 * refresh the HP bar. The enemy path also derives HP thresholds for patience, pinch and enough
 * conditions. Those thresholds come from rates that SetupParameterFromPassiveSkill collects while
 * folding every passive skill into additive totals. That method also fills condition lists and
 * kill buffs, counts party tribes or weapon types for group bonuses, and zeroes ailment blocks
 * that a passive disables. SetupHpBar, SetupName and OnEnable attach the level and boss labels,
 * the name label and the sensor area.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static UnitModel;
using static CardModel;
using static DeckModel;
using static ReinforcementModel;
using static Refer;

public partial class Player : Character
{
	/// <summary>
	/// Fills the defence block with fixed knock-back and faint values and derives every other
	/// ailment block from the card's percentage bonus. The other methods zero these blocks later,
	/// and StatusAilments is built from them, so this must run before either.
	/// </summary>
	protected void SetupDefaultDefenceParam ()
	{
		defence.StatusAilmentsBlock.knockBack [0] = 10;
		defence.StatusAilmentsBlock.knockBack [1] = 30;
		defence.StatusAilmentsBlock.knockBack [2] = 100;
		defence.StatusAilmentsBlock.faint = 100;
		// Each block is 100 scaled by the card bonus and truncated by the int cast: a bonus of 50
		// gives 100 × 1.5 = 150, a bonus of −100 gives 0, and 0 keeps the base 100.
		defence.StatusAilmentsBlock.flame = (int)(100f * (1f + unit.Card.flameBlock / 100f));
		defence.StatusAilmentsBlock.slow = (int)(100f * (1f + unit.Card.slowBlock / 100f));
		defence.StatusAilmentsBlock.shock = (int)(100f * (1f + unit.Card.shockBlock / 100f));
		defence.StatusAilmentsBlock.poison = (int)(100f * (1f + unit.Card.poisonBlock / 100f));
		defence.StatusAilmentsBlock.spPoison = (int)(100f * (1f + unit.Card.spPoisonBlock / 100f));
		defence.StatusAilmentsBlock.skillBan = (int)(100f * (1f + unit.Card.skillBanBlock / 100f));
		defence.StatusAilmentsBlock.conversion = (int)(100f * (1f + unit.Card.conversionBlock / 100f));
		defence.StatusAilmentsBlock.dark = (int)(100f * (1f + unit.Card.darkBlock / 100f));
		defence.StatusAilmentsBlock.freeze = (int)(100f * (1f + unit.Card.freezeBlock / 100f));
		defence.StatusAilmentsBlock.sleep = (int)(100f * (1f + unit.Card.sleepBlock / 100f));
	}

	/// <summary>
	/// Card path: HP comes straight from the card and no pinch or patience thresholds are computed
	/// here.
	/// </summary>
	public void SetupParameterFromCardModel (CardModel.Param card)
	{
		// The weapon is the default one for the card's weapon type.
		SetupWeapon (WeaponModel.GetDefaultWeapon (card.WeaponType));

		// ステータス
		int hp = (int)card.hp;
		// MaxHp and Hp start equal, so the unit begins at full health.
		MaxHp = hp;
		Hp = hp;

		// The ailment state is rebuilt from the current block values, so changes made to the block
		// before this call take effect.
		statusAilments = new StatusAilments(defence.StatusAilmentsBlock);
		
		// HPBar Update
		SetHpInfo();
	}

	/// <summary>
	/// Enemy path: this sets defence, weapon and base parameters, then turns each rate-based
	/// threshold into an absolute HP from the resulting Hp.
	/// </summary>
	public override void SetupParameterFromEnemyData (InGameManager.Enemy enemy)
	{
		// 防御力パラメータはマスタにデータが無いのでデフォルト値を敵側から設定
		SetupDefaultDefenceParam();

		// A weaponId of 0 means no explicit weapon, so a default weapon is picked from a weapon
		// type computed from the monster table entry's model id. Any other id selects that weapon
		// directly.
		if ((int)enemy.param.weaponId == 0) {
			// PLAYER側に武器セットされていない場合は専用武器を使う仕様のためデフォルト品をセットする。
			SetupWeapon (WeaponModel.GetDefaultWeapon ((WeaponType)(MonsterTable.Datas [(int)enemy.param.monsterId].modelId / 100000 % 10)));
		}
		else {
			// PLAYERから敵を上書きしたい場合（おもにラスボス）
			SetupWeapon ((int)enemy.param.weaponId);
		}

		// Runs after the defence and weapon setup, and before the thresholds below, because those
		// read the Hp this call leaves.
		base.SetupParameterFromEnemyData (enemy);

		// Patience HP is a fraction of Hp, with patienceRate being the smallest rate any passive
		// supplied. For example, Hp 2000 and rate 0.3 give 600.
		PatienceHp = Util.Ftoi (Hp * patienceRate);

		// Each pinch condition turns its rate into an HP threshold. Only conditions already in the
		// list are converted, so the passive setup must have filled them first.
		foreach (var pinch in hpPinchConditions) {
			pinch.invokeHp = Util.Ftoi (Hp * pinch.invokeHpRate);
		}
		foreach (var enough in hpEnoughConditions) {
			enough.invokeHp = Util.Ftoi (Hp * enough.invokeHpRate);
		}

		// The multi-condition lists are converted the same way, each from the same Hp.
		foreach (var multiPinch in multiHpPinchConditions) {
			multiPinch.invokeHp = Util.Ftoi (Hp * multiPinch.invokeHpRate);
		}
		foreach (var multiEnough in multiHpEnoughConditions) {
			multiEnough.invokeHp = Util.Ftoi (Hp * multiEnough.invokeHpRate);
		}

		ComboNum = 1;
		
		// Rebuilt after the base setup so the ailment state reflects the final block values.
		statusAilments = new StatusAilments(defence.StatusAilmentsBlock);
		
		// HPBar Update
		SetHpInfo();
	}

	/// <summary>
	/// Resets the penetrate type and the action-skill category buff before the passives are
	/// accumulated.
	/// </summary>
	private void InitParameterFromPassiveSkill()
	{
		m_penetrateType = PassiveSkill.PenetrateType.NONE;

		//No.185 Action Skill Buff 
		InitActionSkillCategoryBuff ();		
	}

	/// <summary>
	/// Folds every passive skill into the unit's totals. Most fields are added onto their current
	/// values, so the result depends on what they held before. With no passive list, the method
	/// returns before any reset or init step runs.
	/// </summary>
	private void SetupParameterFromPassiveSkill ()
	{
		if (PassiveSkills == null)
			return;
		
		InitParameterFromPassiveSkill ();
		
		InitBadStatusKiller ();
		
		InitKillGainParams ();
		InitKillBuff ();
		
		// Heal bonuses are summed as a float and converted once after the loop.
		float healValue = 0;
		foreach (PassiveSkill ps in PassiveSkills) {

			// ValueType
			switch ((Refer.ValueType)ps.ValueType) {
				case Refer.ValueType.Value: // Fix
					hpUpValue += ps.HpUpValue;
					spUpValue += ps.SpUpValue;
					atkUpValue += ps.AtkUpValue;
					defUpValue += ps.DefUpValue;
					hitUpValue += ps.HitUpValue;
				
					BuffTimeUpValue += ps.BuffTimeUpValue;
				
					healValue += ps.HealUpValue;
				
					sensorUpValue += ps.SensorUpValue;

					shieldUpValue += ps.ShieldUpValue;

					shieldSPRUpValue += ps.ShieldSPRUpValue;

					//973
					BackAttackDamageUpValue += ps.BackAttackDamageUpValue;

					//974
					if (!counterSPRUpValue.ContainsKey (ps.CounterSPRUpActionId)) {
						counterSPRUpValue.Add (ps.CounterSPRUpActionId, ps.CounterSPRUpValue);
					} else {
						counterSPRUpValue [ps.CounterSPRUpActionId] += ps.CounterSPRUpValue;
					}
					break;
				case Refer.ValueType.Rate: // Rate
                    hpUpRate += ps.HpUpRate;
					spUpRate += ps.SpUpRate;
					atkUpRate += ps.AtkUpRate;
					defUpRate += ps.DefUpRate;
					hitUpRate += ps.HitUpRate;
					
					BuffTimeUpRate += ps.BuffTimeUpRate;
					BuffBoostRate += ps.BuffBoostRate;
					OrchestraBuffBoostRate += ps.OrchestraBuffBoostRate;
					HealUpRate += ps.HealUpRate;
					
					sensorUpRate += ps.SensorUpRate;

					shieldUpRate += ps.ShieldUpRate;
					//973
					BackAttackDamageUpRate += ps.BackAttackDamageUpRate;
					break;
			}
			
			// SP cost reduction is SP-off minus SP-leak and may go negative. Only the upper end is
			// capped, after the loop.
			SpCostReductionRate += ps.SpOffRate;
			SpCostReductionRate -= ps.SpLeakRate;
			
			damageTakenOffRate += ps.DamageOffRate;
			
			DamageHpAbsorptionRate += ps.HpAbsorptionRate;
			
			CounterRate += ps.CounterRate;
			CounterSpRecoverValue += ps.CounterSpRecoverValue;

			switch ((Refer.ValueType)ps.ValueType) {
				case Refer.ValueType.Value: // Fix
					AddHatePlus += ps.HateAddValue;
					break;
				case Refer.ValueType.Rate: // Rate
					AddHateRatio += ps.HateAddRate;
					break;
			}

			switch ((Refer.ValueType)ps.ValueType) {
				case Refer.ValueType.Value: // Fix
					hpRegenerationValue += ps.HpRegenerationValue;
					break;
				case Refer.ValueType.Rate: // Rate
					hpRegenerationRate += ps.HpRegenerationRate;
					break;
			}

			ActionSkillBuffRate += ps.ActionSkillBuffRate;

			AttackSpeedRate += ps.AttackSpeedUp;
			// Rewritten on every pass, so after the loop it equals the final accumulated attack
			// speed rate.
			DefaultAttackSpeedRate = AttackSpeedRate;
			AddSpeedRate += ps.MoveSpeedUp;

			// The flag turns on if any passive has a guard, and the guard rates of all such
			// passives add up.
			if (ps.HasGuard) {
                hasGuard = true;
                guardRate += ps.GuardRate;
            }

			if (ps.HasInstantDeath) {
				HasInstantDeath = true;
				InstantDeathRate += ps.InstantDeathRate;
			}

			if (ps.EnableSpreadBuff)
			{
				m_EnableSpreadReinforcement |= ps.EnableSpreadBuff;
			}

			if (ps.penetrateType != PassiveSkill.PenetrateType.NONE) {
				UpdatePassiveSkillPenetrate(ps);
			}

			// Each passive with a pinch adds its own condition. The HP thresholds stay unset until
			// the enemy path converts invokeHpRate.
			if (ps.HasPinch) {
				var pinch = new PassiveSkillCondition();
				pinch.invokeHpRate = ps.PinchHpRate;
				pinch.boostRate = ps.PinchStatusBoostRate;
				hpPinchConditions.Add (pinch);
			}

			if (ps.HasMultiPinch) {
				var multiPinch = new PassiveSkillMultiCondition();
				multiPinch.invokeHpRate = ps.MultiPinchHpRate;
				multiPinch.boostRate = ps.MultiPinchStatusBoostRate;
				multiPinch.atkBoostRate = ps.MultiPinchAtkBoostRate;
				multiPinch.defBoostRate = ps.MultiPinchDefBoostRate;
				multiPinch.hitBoostRate = ps.MultiPinchHitBoostRate;
				multiPinch.atkSpeedBoostRate = ps.MultiPinchAtkSpeedBoostRate;
				multiPinch.moveSpeedBoostRate = ps.MultiPinchMoveSpeedBoostRate;
				multiPinch.spBoostRate = ps.MultiPinchSpBoostRate;
				multiHpPinchConditions.Add(multiPinch);
			}

			// SP-based conditions keep only a rate. Nothing in this code converts them to absolute
			// SP.
			if (ps.HasMultiSpPinch) {
				var multiPinch = new PassiveSkillMultiSpCondition();
				multiPinch.invokeSpRate = ps.MultiPinchSpRate;
				multiPinch.attackBoostRate = ps.MultiSpPinchAttackBoostRate;
				multiPinch.actionBoostRate = ps.MultiSpPinchActionBoostRate;
				multiSpPinchConditions.Add(multiPinch);
			}

			if (ps.HasStatusAilmentUp) {
				var cond = new StatusAilmentCondition(ps);
				statusAilmentCondtions.Add(cond);
			}

			if (ps.HasStatusAilmentDown) {
				var cond = new StatusAilmentConditionDown(ps);
				statusAilmentCondtionsDown.Add(cond);
			}

			// 種族キラー
			if (ps.HasRaceKiller)
			{
				var raceKillerSkillData = new RaceKillerSkillData();
				raceKillerSkillData.groupId = ps.RaceKillerGroupId;
				psRaceKillerSkillData.Add(raceKillerSkillData);
			}

			// 状態異常キラー
			if (ps.BadStatusKiller != null && ps.BadStatusKiller.IsActive) {
				// Only target indexes below Refer.Status.Num are counted. Other targets are
				// ignored silently.
				int status = ps.BadStatusKiller.TargetStatus;
				// Ratios for the same status from several passives add up in BadStatusKiller.
				if(status < (int)Refer.Status.Num){
					HasBadStatusKiller = true;
					BadStatusKiller[status] += ps.BadStatusKiller.Ratio;
				}
			}
			// マルチ用状態異常キラー
			if (ps.MultiBadStatusKiller != null && ps.MultiBadStatusKiller.IsActive) {
				// The multi version applies one ratio to each listed status, with the same range
				// check as above.
				foreach(int status in ps.MultiBadStatusKiller.TargetStatuses){
					if(status < (int)Refer.Status.Num){
						HasBadStatusKiller = true;
						BadStatusKiller[status] += ps.MultiBadStatusKiller.Ratio;
					}
				}
			}

			// Kill時の値上昇
			if (ps.HasKillGain)
			{
				this.hasKIllGain |= true;
				hpKillGainRate += ps.HPKillGainRate;
				hpKillGainValue += ps.HPKillGainValue;
				spKillGainRate += ps.SPKillGainRate;
				spKillGainValue += ps.SPKillGainValue;
			}

			// Kill時の上がるステータスパラメータ
			if (this.OnKillBuff != null)
			{
				if (ps.HasKillBuff && ps.OnKillBuff != null)
				{
					this.hasKillBuff = true;
					var tmp = this.OnKillBuff;
					KillBuffParamUnit unit;

					unit = new KillBuffParamUnit();
					unit.BuffCountMax = ps.OnKillBuff.buffLimitCount;
					unit.addAtkRateUnit = ps.OnKillBuff.atkUpRate;
					unit.addDefRateUnit = ps.OnKillBuff.defUpRate;
					unit.addHitRateUnit = ps.OnKillBuff.hitUpRate;
					unit.addAtkValueUnit = ps.OnKillBuff.atkUpValue;
					unit.addDefValueUnit = ps.OnKillBuff.defUpValue;
					unit.addHitValueUnit = ps.OnKillBuff.hitUpValue;
					unit.addAtkSpeedRateUnit = ps.OnKillBuff.atkSpeedUpRate;
					unit.addMoveSpeedRateUnit = ps.OnKillBuff.moveSpeedUpRate;

					tmp.AddBuffParam(unit);
				}

				if (ps.HasKillSpecialBuff && ps.OnKillSpecialBuff != null)
				{
					this.hasKillBuff = true;
					var tmp = this.OnKillBuff;
					KillBuffParamUnit unit;
					
					unit = new KillBuffParamUnit();
					unit.BuffCountMax = ps.OnKillSpecialBuff.buffLimitCount;
					unit.addDamageCutRateUnit = ps.OnKillSpecialBuff.damageCutRate;
					unit.addHealUpRateUnit = ps.OnKillSpecialBuff.healUpRate;
					unit.addAttackSkillBuffRateUnit = ps.OnKillSpecialBuff.attackSkillBuffRate;
					unit.addSpOffRateUnit = ps.OnKillSpecialBuff.spOffRate;

					tmp.AddBuffParam(unit);
				}

				if (ps.HasKillElementParam && ps.OnKillElementParam != null)
				{
					this.hasKillBuff = true;
					KillBuffParamUnit unit;
					
					unit = new KillBuffParamUnit();
					unit.BuffCountMax = ps.OnKillElementParam.buffLimitCount;
					// All six per-element rates are copied for both normal attacks and action
					// skills.
					for(int i = 0;i < 6;i ++)
					{
						unit.addElementNormalUpRateUnitArray[i] = ps.OnKillElementParam.ElementNormalUpRateArray[i];
						unit.addElementActionSkillUpRateUnitArray[i] = ps.OnKillElementParam.ElementActionSkillUpRateArray[i];
					}
					OnKillBuff.AddBuffParam(unit);
				}

			}

			if (ps.HasHpEnough) {
				var enough = new PassiveSkillCondition();
				enough.invokeHpRate = ps.EnoughHpRate;
				enough.boostRate = ps.EnoughStatusBoostRate;
				hpEnoughConditions.Add (enough);
			}

			if (ps.HasMultiHpEnough) {
				var cond = new PassiveSkillMultiCondition();
				cond.invokeHpRate = ps.MultiEnoughHpRate;
				cond.boostRate = ps.MultiEnoughStatusBoostRate;
				cond.atkBoostRate = ps.MultiEnoughAtkBoostRate;
				cond.defBoostRate = ps.MultiEnoughDefBoostRate;
				cond.hitBoostRate = ps.MultiEnoughHitBoostRate;
				cond.atkSpeedBoostRate = ps.MultiEnoughAtkSpeedBoostRate;
				cond.moveSpeedBoostRate = ps.MultiEnoughMoveSpeedBoostRate;
				cond.spBoostRate = ps.MultiEnoughSpBoostRate;
				multiHpEnoughConditions.Add(cond);
			}

			if (ps.HasMultiSpEnough) {
				var spEnough = new PassiveSkillMultiSpCondition();
				spEnough.invokeSpRate = ps.MultiEnoughSpRate;
				spEnough.attackBoostRate = ps.MultiSpEnoughAttackBoostRate;
				spEnough.actionBoostRate = ps.MultiSpEnoughActionBoostRate;
				multiSpEnoughConditions.Add(spEnough);
			}
			//970
			if (ps.HasPatience) {
				HasPatience = true;
				if (ps.PatienceRate < patienceRate) {
					patienceRate = ps.PatienceRate;
				}
			}

			// The bonus scales with how many party units belong to the tribe. In two-player co-op,
			// a unit whose card is in the local stock counts the local hand, and any other unit
			// counts the buddy's units. In four-player co-op, slots count only when applied and
			// with both client info and a unit param. Solo play counts the hand plus the helper.
			if (ps.HasTribeGroupUp) {
				var additional = 0;
				if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop2p) {
					bool tmpb = Singleton<GlobalDataManager>.I.m_Player.stockCards.Where(c=>c.ucId == unit.Card.ucId).Count() > 0;
					if (tmpb) {
						foreach (var u in Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits) {
							if (u.Card.IsTribe(ps.TribeGroupUpTribe)) {
								additional++;
							}
						}
					} else {
						foreach (var u in Singleton<CoopManager>.I.buddyInfo.UnitParams) {
							if (u.Card.IsTribe(ps.TribeGroupUpTribe)) {
								additional++;
							}
						}
					}
				} else if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop4) {
					for (int i = 0; i < 4; i++) {
						if (Singleton<CoopManager>.I.SlotList[i].status != RoomModel.SlotInfo.Status.APPLIED)
							continue;
						var clientInfo = Singleton<CoopManager>.I.SlotList[i].clientInfo;
						if (clientInfo == null)
							continue;
						var u = clientInfo.UnitParam;
						if (u == null)
							continue;
						if (u.Card.IsTribe(ps.TribeGroupUpTribe)) {
							additional++;
						}
					}
				} else {
					foreach (var u in Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits) {
						if (u.Card.IsTribe(ps.TribeGroupUpTribe)) {
							additional++;
						}
					}
					var helper = Singleton<GlobalDataManager>.I.m_Helper;
					if (helper != null && helper.Card.IsTribe(ps.TribeGroupUpTribe)) {
						additional++;
					}
				}

                // Values are added per matching unit. Rates are treated as percentages: an attack
                // bonus of 10 with 3 matching units adds 0.3 to atkUpRate.
                switch (ps.ValueType)
                {
                    case 0: // Value
                        hpUpValue += ps.TribeGroupUpHp * additional;
                        spUpValue += ps.TribeGroupUpSp * additional;
                        atkUpValue += ps.TribeGroupUpAtk * additional;
                        defUpValue += ps.TribeGroupUpDef * additional;
                        hitUpValue += ps.TribeGroupUpHit * additional;
                        break;
                    case 1: // Rate
                        hpUpRate += ps.TribeGroupUpHp / 100f * additional;
                        spUpRate += ps.TribeGroupUpSp / 100f * additional;
                        atkUpRate += ps.TribeGroupUpAtk / 100f * additional;
                        defUpRate += ps.TribeGroupUpDef / 100f * additional;
                        hitUpRate += ps.TribeGroupUpHit / 100f * additional;
                        break;
                }
            }

			// Same party sources as the tribe bonus, but the set counts distinct weapon types. For
			// example, hand types A, A and B plus a helper of type C give a count of 3.
			if (ps.HasJobGroupUp) {
				var weaponTypes = new HashSet<WeaponType> ();

				if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop2p) {
					bool tmpb = Singleton<GlobalDataManager>.I.m_Player.stockCards.Where(c=>c.ucId == unit.Card.ucId).Count() > 0;
					if (tmpb) {
						foreach (var u in Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits) {
							weaponTypes.Add (u.Card.WeaponType);
						}
					} else {
						foreach (var u in Singleton<CoopManager>.I.buddyInfo.UnitParams) {
							weaponTypes.Add (u.Card.WeaponType);
						}
					}

				} else if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop4) {

					for (int i = 0; i < 4; i++) {
						if (Singleton<CoopManager>.I.SlotList[i].status != RoomModel.SlotInfo.Status.APPLIED)
							continue;
						var clientInfo = Singleton<CoopManager>.I.SlotList[i].clientInfo;
						if (clientInfo == null)
							continue;
						var u = clientInfo.UnitParam;
						if (u == null)
							continue;
						weaponTypes.Add (u.Card.WeaponType);
					}

				} else {
					foreach (var u in Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits) {
						weaponTypes.Add (u.Card.WeaponType);
					}
					
					var helper = Singleton<GlobalDataManager>.I.m_Helper;
					if (helper != null) {
						weaponTypes.Add (helper.Card.WeaponType);
					}
				}

				switch (ps.ValueType)
				{
					case 0: // Value
						hpUpValue += ps.JobGroupUpHp * weaponTypes.Count;
						spUpValue += ps.JobGroupUpSp * weaponTypes.Count;
						atkUpValue += ps.JobGroupUpAtk * weaponTypes.Count;
						defUpValue += ps.JobGroupUpDef * weaponTypes.Count;
						hitUpValue += ps.JobGroupUpHit * weaponTypes.Count;
						break;
					case 1: // Rate
						hpUpRate += ps.JobGroupUpHp / 100f * weaponTypes.Count;
						spUpRate += ps.JobGroupUpSp / 100f * weaponTypes.Count;
						atkUpRate += ps.JobGroupUpAtk / 100f * weaponTypes.Count;
						defUpRate += ps.JobGroupUpDef / 100f * weaponTypes.Count;
						hitUpRate += ps.JobGroupUpHit / 100f * weaponTypes.Count;
						break;
				}
			}

			// Lone-wolf bonuses apply only when the party holds a single unit.
			if (ps.HasLoneWolfUp) {
				AddLoneWolfUp (ps);
			}
			
			// An invalid flag sets that block to 0, overriding the value from
			// SetupDefaultDefenceParam for the rest of the loop.
			if (ps.IsBurningInvalid) {
				defence.StatusAilmentsBlock.flame = 0;
			}
			if (ps.IsSlowInvalid) {
				defence.StatusAilmentsBlock.slow = 0;
			}
			if (ps.IsShockInvalid) {
				defence.StatusAilmentsBlock.shock = 0;
			}
			if (ps.IsPoisonInvalid) {
				defence.StatusAilmentsBlock.poison = 0;
			}
			if (ps.IsDarkInvalid) {
				defence.StatusAilmentsBlock.dark = 0;
			}
			if (ps.IsFreezeInvalid) {
				defence.StatusAilmentsBlock.freeze = 0;
			}
			if (ps.IsStunInvalid) {
				defence.StatusAilmentsBlock.faint = 0;
			}
			if (ps.IsSpPoisonInvalid) {
				defence.StatusAilmentsBlock.spPoison = 0;
			}
			if (ps.IsSkillBanInvalid) {
				defence.StatusAilmentsBlock.skillBan = 0;
			}
			if (ps.IsConversionInvalid) {
				defence.StatusAilmentsBlock.conversion = 0;
			}
			// Zeroes every ailment block set here except knock-back and sleep, and also marks the
			// defence as preventing ailments.
			if (ps.IsPreventStatusAilments) {
				defence.StatusAilmentsBlock.flame = 0;
				defence.StatusAilmentsBlock.slow = 0;
				defence.StatusAilmentsBlock.shock = 0;
				defence.StatusAilmentsBlock.poison = 0;
				defence.StatusAilmentsBlock.dark = 0;
				defence.StatusAilmentsBlock.freeze = 0;
				defence.StatusAilmentsBlock.faint = 0;
				defence.StatusAilmentsBlock.spPoison = 0;
				defence.StatusAilmentsBlock.skillBan = 0;
				defence.StatusAilmentsBlock.conversion = 0;
				defence.IsPreventStatusAilments = true;
			}
			
			if (ps.IsFireInvalid) {
				defence.ElementInvalid.IsFireInvalid = true;
			}
			if (ps.IsWaterInvalid) {
				defence.ElementInvalid.IsWaterInvalid = true;
			}
			if (ps.IsThunderInvalid) {
				defence.ElementInvalid.IsThunderInvalid = true;
			}

			// The per-element arrays of each passive are added onto the totals.
			AddElementUpRate(ps.ElementUpRateArray);
			AddElementUpFixed(ps.ElementUpFixedArray);
			AddElementActionSkillUpRate(ps.ElementActionSkillUpRateArray);
			AddElementActionSkillUpFixed(ps.ElementActionSkillUpFixedArray);
			AddElementNormalUpRate(ps.ElementNormalUpRateArray);
			AddElementNormalUpFixed(ps.ElementNormalUpFixedArray);

			//No.185 Action Skill Buff
			SetActionSkillCategoryBuff(ps.GetActionSkillCategoryBuffArray());

			// Outside a running InGameManager no regen component is attached. Otherwise each
			// passive with a regen description adds its own component to this object.
			if (Singleton<InGameManager>.IsValid() && ps.ConditionRegenDescription != null)
			{
				var comp = gameObject.AddComponent<PassiveSkillConditionRegen>();
				comp.Setup(this, ps.ConditionRegenDescription);
			}
		}
			
		HealUpValue = Util.Ftoi(healValue);

		// The cap keeps the SP cost reduction at 100% at most.
		if (SpCostReductionRate > 1.0F) {
			SpCostReductionRate = 1.0F;
		}
	}

	/// <summary>
	/// Adds the unit's level to the HP bar. When a boss bar exists, it also shows the stage enemy's
	/// monster name with that level.
	/// </summary>
	public override void SetupHpBar()
	{
		base.SetupHpBar ();

		if (hpBar != null)
		{
			hpBar.SetupLevel(true, unit.Card.level);
			if (hpBossBar != null)
			{
				//基礎ステータスは名前もレベルも敵のものを使う
				hpBossBar.SetupBossStatus(true, unit.Card.level, MonsterTable.Datas[(int)stageEnemyData.param.monsterId].monsterName);
			}
		}
	}

	//　武器屋一匹狼UP
	private void AddLoneWolfUp(PassiveSkill ps) {
		// Returns when the passive has no lone-wolf effect, so it can be called on any passive.
		if (!ps.HasLoneWolfUp) {
			return;
		}
		
		bool isUp = false;
		// In two-player co-op, the hand or buddy list is chosen the same way as for group bonuses,
		// and the bonus needs that list to hold exactly one unit.
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop2p) {
			bool tmpb = Singleton<GlobalDataManager>.I.m_Player.stockCards.Where(c=>c.ucId == unit.Card.ucId).Count() > 0;
			if (tmpb) {
				isUp = (Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits.Count == 1);
			} else {
				isUp = (Singleton<CoopManager>.I.buddyInfo.UnitParams.Length == 1);
			}
		} else if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop4) {
			//party ユニット数
			int count = 0;
			for (int i = 0; i < 4; i++) {
				if (Singleton<CoopManager>.I.SlotList[i].status != RoomModel.SlotInfo.Status.APPLIED)
					continue;
				var clientInfo = Singleton<CoopManager>.I.SlotList[i].clientInfo;
				if (clientInfo == null)
					continue;
				var u = clientInfo.UnitParam;
				if (u == null)
					continue;
				count++;
			}
			isUp = (count == 1);
			
		} else {
			// In solo play the bonus applies only if this unit's card is in the hand and the hand
			// holds exactly one unit.
			bool tmpb = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits.Count(x => x.UcId == unit.Card.UcId) == 0;
			if (!tmpb) {
				isUp = (Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits.Count == 1);
			}
		}

		if (!isUp) {
			return;
		}

		// Values are added as they are and rates as percentages: a lone-wolf HP bonus of 20 adds
		// 0.2 to hpUpRate.
		switch (ps.ValueType)
		{
			case 0: // Value
				hpUpValue += ps.LoneWolfUpHp;
				spUpValue += ps.LoneWolfUpSp;
				atkUpValue += ps.LoneWolfUpAtk;
				defUpValue += ps.LoneWolfUpDef;
				hitUpValue += ps.LoneWolfUpHit;
				break;
			case 1: // Rate
				hpUpRate += ps.LoneWolfUpHp / 100f;
				spUpRate += ps.LoneWolfUpSp / 100f;
				atkUpRate += ps.LoneWolfUpAtk / 100f;
				defUpRate += ps.LoneWolfUpDef / 100f;
				hitUpRate += ps.LoneWolfUpHit / 100f;
				break;
		}
	}

	/// <summary>
	/// Without a UI manager no label is created and nameOverhead is left unchanged.
	/// </summary>
	public void SetupName(string name)
	{
		if (!Singleton<UIManager>.IsValid()) return;

		// ネームラベル
		nameOverhead = ((GameObject)Instantiate(Resources.Load("UI/Prefabs/UI_Name"))).GetComponent<UI_Name>();
		nameOverhead.parent = this;
		// Parenting to the HP bar panel makes the label follow it, and the scale is then reset to
		// one.
		nameOverhead.transform.parent = hpBarParentPanel.transform;
		nameOverhead.transform.localScale = Vector3.one;
		nameOverhead.nameLabel.text = name;
	}

	/// <summary>
	/// Runs each time the component is enabled, so the sensor area is set up again after every
	/// re-enable.
	/// </summary>
	private void OnEnable()
	{
		SetupSensorArea();
	}
}
