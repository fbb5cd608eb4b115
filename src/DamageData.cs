/*
 * Works out and shows the result of a single hit. The first Setup overload takes the attack,
 * attacker, defence and optional hit-table row. It records flags and distance, rolls for critical
 * and instant death, and builds the element attack and a table damage value from buffs and skill
 * block. It then picks efficacy, hit effect and sound before CalculateDamage and
 * CalculateElementDamage fill DamageValue and ElementDamageValue. The defender's weapon block,
 * element block and element-invalid data captured there are shared state that the guard,
 * correction and efficacy helpers read later, so Setup must run before them. PlayHitEffect then
 * spawns effects, plays the chosen sound and draws the damage numbers.
 */
using System;
using UnityEngine;

public class DamageData
{
	/// <summary>
	/// Lower values mean a more effective hit. SetupHitEfficacy chooses the value from the
	/// defender's block for the attack's weapon attribute, and SetupHitEffect maps it to an effect
	/// id and sound.
	/// </summary>
	public enum Efficacy
	{
		Excellent = 0,
		Great = 1,
		Normal = 2,
		Bad = 3,
	}

	/// <summary>
	/// These three divisors also appear as literals in CalcBaseDamage, one per defence band.
	/// </summary>
	private const float lowDefenceCoeff = 2f;

	private const float midDefenceCoeff = 3.5f;

	private const float highDefenceCoeff = 5f;

	/// <summary>
	/// The band edges in CalcBaseDamage are 130 and 130 + 70 = 200, written there as literals.
	/// </summary>
	private const float th1 = 130f;

	private const float th2 = 200f;

	/// <summary>
	/// Assigned only by the first Setup overload. GetGuardValue and GetWeaponAttributeCorrection
	/// read it.
	/// </summary>
	private WeaponAttributeBlock defenderWeaponAttributeBlock;

	private AttributeBlock defenderAttributeBlock;

	/// <summary>
	/// When a flag is set for an element, GetDefenseElementAttributeCorrection returns 0 for that
	/// element, so its element damage becomes zero unless the action up rate adds some.
	/// </summary>
	private ElementInvalid elementInvalid;

	/// <summary>
	/// PlayHitEffect spawns this effect when IsShieldBreak is set. It is a public field, so callers
	/// may replace it per instance.
	/// </summary>
	public int shieldBreakEffectId = 1309;

	private static readonly Color Color_Dark = new Color(0.60784316f, 0.50980395f, 1f, 1f);

	private static readonly Color Color_Light = new Color(1f, 0.8235294f, 0.54901963f, 1f);

	/// <summary>
	/// HitEffect, HitSE, ElementDamageValue, ShieldDamageValue, IsSlipDamage and
	/// AttackerWeaponAttribute are not assigned here and keep their type defaults until Setup runs.
	/// </summary>
	public DamageData()
	{
		DamageValue = 0;
		AttackerPosition = Vector3.zero;
		Attacker = null;
		SkillId = -1;
		HitObjName = string.Empty;
		HitEfficacy = Efficacy.Normal;
		HitId = 0;
		IsCritical = false;
		IsGuard = false;
		IsShield = false;
		IsShieldBreak = false;
		IsProjectileWeapon = false;
		IsBow = false;
		IsBackAttack = false;
		IsDestruct = false;
		IsInstantDeath = false;
		IsForcedCutSpAdd = false;
		IsBarrier = false;
		IsIgnoreDamage = false;
		Element = Refer.ElementType.None;
		ElementAttack = 0;
		FontColorType = DamageFont.ColorType.ToEnemy;
		HitNum = 0;
		Distance = 0f;
		ShieldValue = 0;
	}

	public int DamageValue
	{
		get;
		set;
	}

	public Refer.ElementType Element
	{
		get;
		private set;
	}

	public int ElementDamageValue
	{
		get;
		set;
	}

	public int ShieldDamageValue
	{
		get;
		set;
	}

	public Vector3 AttackerPosition
	{
		get;
		set;
	}

	public StageObject Attacker
	{
		get;
		set;
	}

	public int SkillId
	{
		get;
		set;
	}

	public string HitObjName
	{
		get;
		set;
	}

	public Efficacy HitEfficacy
	{
		get;
		private set;
	}

	public int HitEffect
	{
		get;
		set;
	}

	public int HitId
	{
		get;
		private set;
	}

	public SoundManager.SE HitSE
	{
		get;
		set;
	}

	public bool IsCritical
	{
		get;
		private set;
	}

	public bool IsGuard
	{
		get;
		set;
	}

	public bool IsShield
	{
		get;
		set;
	}

	public bool IsShieldBreak
	{
		get;
		set;
	}

	public int ShieldValue
	{
		get;
		set;
	}

	public bool IsProjectileWeapon
	{
		get;
		private set;
	}

	public bool IsBow
	{
		get;
		private set;
	}

	public bool IsBackAttack
	{
		get;
		private set;
	}

	public bool IsSlipDamage
	{
		get;
		private set;
	}

	public bool IsDestruct
	{
		get;
		set;
	}

	public bool IsInstantDeath
	{
		get;
		set;
	}

	public bool IsForcedCutSpAdd
	{
		get;
		set;
	}

	public bool IsBarrier
	{
		get;
		set;
	}

	public bool IsIgnoreDamage
	{
		get;
		set;
	}

	public DamageFont.ColorType FontColorType
	{
		get;
		set;
	}

	public int HitNum
	{
		get;
		set;
	}

	public float Distance
	{
		get;
		set;
	}

	public Refer.WeaponAttribute AttackerWeaponAttribute
	{
		get;
		private set;
	}

	/// <summary>
	/// Element attack before the defender's element correction. Setup builds it and
	/// CalculateElementDamage multiplies it.
	/// </summary>
	private int ElementAttack
	{
		get;
		set;
	}

	/// <summary>
	/// Defence becomes a reduction in three bands: half below 130, 65 plus a 3.5th of the excess up
	/// to 200, then 85 plus a fifth beyond. Defence 100 gives 50, 180 gives about 79.3, and 250
	/// gives 95. Attack 300 against defence 100 yields (300 - 50) / 2 = 125, never less than 1.
	/// </summary>
	private float CalcBaseDamage(float attackerBaseAttack, float defenderBaseDefense)
	{
		float attackValue = attackerBaseAttack;
		float defenseValue = defenderBaseDefense;
		float reduction = 0f;
		if (defenseValue < 130f)
		{
			reduction = defenseValue / 2f;
		}
		else
		{
			reduction += 65f;
			defenseValue -= 130f;
			if (defenseValue < 70f)
			{
				reduction += defenseValue / 3.5f;
			}
			else
			{
				reduction += 20f;
				defenseValue -= 70f;
				reduction += defenseValue / 5f;
			}
		}
		// A critical halves the reduction, so defence 100 only removes 25 and the result above
		// becomes 137.5.
		if (IsCritical)
		{
			reduction /= 2f;
		}
		return Mathf.Max(1f, (attackValue - reduction) / 2f);
	}

	/// <summary>
	/// Random.Range with ints returns 0 to 99, so a rate of 100 always crits and 0 never does. A
	/// back attack forces 100. IsGuard and IsBarrier are not set by Setup, so they must be set
	/// before it is called.
	/// </summary>
	private bool CheckCriticalOccur(int ciriticalRate, bool isBackAttack)
	{
		int rate = ciriticalRate;
		if (isBackAttack)
		{
			rate = 100;
		}
		return !IsGuard && !IsBarrier && UnityEngine.Random.Range(0, 100) < rate;
	}

	/// <summary>
	/// A Bad rating is raised to Normal only when the attacker both penetrates and penetrates
	/// weapon resistance for the current critical state.
	/// </summary>
	private void SetupHitEfficacyWithSkill()
	{
		SetupHitEfficacy();
		if (Attacker != null && Attacker.IsPenetrate(IsCritical) && Attacker.IsPenetrateWeaponRegist(IsCritical) && HitEfficacy == Efficacy.Bad)
		{
			HitEfficacy = Efficacy.Normal;
		}
	}

	private void SetupHitEfficacy()
	{
		if (IsCritical)
		{
			HitEfficacy = Efficacy.Excellent;
		}
		int guardValue = GetGuardValue(AttackerWeaponAttribute);
		// Block thresholds: -60 gives Excellent, -10 gives Great, 20 gives Normal and 21 gives
		// Bad. An attribute with no block entry reads 0, which is Normal.
		if (guardValue <= -50)
		{
			HitEfficacy = Efficacy.Excellent;
		}
		else if (guardValue <= -10)
		{
			HitEfficacy = Efficacy.Great;
		}
		else if (guardValue <= 20)
		{
			HitEfficacy = Efficacy.Normal;
		}
		else
		{
			HitEfficacy = Efficacy.Bad;
		}
	}

	/// <summary>
	/// Guard, barrier and ignore-damage hits deal 0. With no table type or value, the raw attack
	/// value is used. Every path that does not return early ends by adding the summed up-rates.
	/// </summary>
	private int CalculateDamage(AttackCollision.Attack attack, StageObject.Defence defense, Refer.ValueType? damageValueType, int? damageValue, float damageUpRate)
	{
		int damage = 0;
		if (IsGuard || IsBarrier || IsIgnoreDamage)
		{
			return damage;
		}
		if (damageValueType.HasValue && damageValue.HasValue)
		{
			// Rolled once per call, so each hit varies by up to ±5%.
			float randomRate = UnityEngine.Random.Range(0.95f, 1.05f);
			if (Attacker != null && Attacker.IsPenetrate(IsCritical))
			{
				// Penetration replaces whatever type the table gave, including fixed and HP-rate
				// types, with defence-ignoring damage.
				damageValueType = Refer.ValueType.DeffenseIgnore;
			}
			if (damageValueType.Value == Refer.ValueType.Rate || damageValueType.Value == Refer.ValueType.Rate10)
			{
				// Example: base 125, SlashBlock 20 giving a correction of -0.2, random 1.0, so
				// 100. Then a table value of 150 gives 150. Both casts truncate toward zero.
				float baseDamage = CalcBaseDamage(attack.AttackValue, defense.DefenseValue);
				damage = (int)(baseDamage * (1f + GetWeaponAttributeCorrection()) * randomRate);
				damage = (int)((float)damage * (float)damageValue.Value / 100f);
				if (damage <= 0)
				{
					damage = 1;
				}
			}
			else if (damageValueType.Value == default(Refer.ValueType))
			{
				// The zero-valued type treats the table value as flat damage, with no defence or
				// random roll.
				damage = damageValue.Value;
			}
			else if (damageValueType.Value == Refer.ValueType.DeffenseIgnore)
			{
				// Passing zero defence leaves only attack / 2, halving still applies, floored at
				// 1.
				float ignoreDefenseDamage = CalcBaseDamage(attack.AttackValue, 0f);
				if (Attacker != null && Attacker.IsPenetrateWeaponRegist(IsCritical))
				{
					float correction = GetWeaponAttributeCorrection();
					// Clamped at 0 so that resistance cannot lower this damage while a weakness (a
					// negative block) still raises it.
					correction = Mathf.Max(correction, 0f);
					damage = (int)(ignoreDefenseDamage * (1f + correction) * randomRate);
				}
				else
				{
					damage = (int)(ignoreDefenseDamage * (1f + GetWeaponAttributeCorrection()) * randomRate);
				}
				damage = (int)((float)damage * (float)damageValue.Value / 100f);
				if (damage <= 0)
				{
					damage = 1;
				}
			}
			else if (damageValueType.Value == Refer.ValueType.MaxHpRateFix)
			{
				if (defense.defencer != null)
				{
					// Rounded up: MaxHp 1000 with a value of 5 gives 50, and MaxHp 10 with a value
					// of 1 gives 1.
					damage = Mathf.CeilToInt(defense.defencer.MaxHp * ((float)damageValue.Value / 100f));
				}
				if (damage <= 0)
				{
					damage = 1;
				}
				// Same-team hits return here, before the up-rates are added below.
				if (attack.TeamId == defense.defencer.TeamID)
				{
					return damage;
				}
			}
			else if (damageValueType.Value == Refer.ValueType.NowHpRateFix)
			{
				if (defense.defencer != null)
				{
					damage = Mathf.CeilToInt((float)defense.defencer.Hp * ((float)damageValue.Value / 100f));
				}
				if (damage <= 0)
				{
					damage = 1;
				}
				if (attack.TeamId == defense.defencer.TeamID)
				{
					return damage;
				}
			}
			else
			{
				// An unrecognised type leaves damage at 0. The up-rate step then keeps it at 0.
				Debug.LogError("Unknown Value Type!!!");
			}
		}
		else
		{
			damage = attack.AttackValue;
		}
		// The rates are summed, then added as a fraction: damage 100 with rates 0.1, 0.2 and 0.05
		// becomes 135.
		damage += (int)((float)damage * (attack.DamageUpRate + attack.GetActionUpRate() + damageUpRate));
		return damage;
	}

	/// <summary>
	/// Result is ElementAttack × (action up rate + defender element correction). Example: 200
	/// attack against FireBlock 50 with no action rate gives 200 × 0.5 = 100. Only IsIgnoreDamage
	/// forces 0 here; guard and barrier do not.
	/// </summary>
	private int CalculateElementDamage(AttackCollision.Attack attack, StageObject.Defence defense)
	{
		if (IsIgnoreDamage)
		{
			return 0;
		}
		int result = Util.Ftoi((float)ElementAttack * (attack.GetActionUpRate() + GetDefenseElementAttributeCorrection(Element)));
		return result;
	}

	public void Setup(AttackCollision.Attack attack, StageObject attacker, int skillId, StageObject.Defence defence, AttackTable.HitData hitData, bool isBackAttack, bool isSlipDamage, bool isForcedCutSpAdd, DamageFont.ColorType fontColorType = DamageFont.ColorType.ToEnemy, bool isDistanceAttenator = true)
	{
		Attacker = attacker;
		SkillId = skillId;
		defenderWeaponAttributeBlock = defence.WeaponAttributeBlock;
		defenderAttributeBlock = defence.AttributeBlock;
		elementInvalid = defence.ElementInvalid;
		FontColorType = fontColorType;
		IsBackAttack = isBackAttack;
		IsSlipDamage = isSlipDamage;
		IsForcedCutSpAdd = isForcedCutSpAdd;
		IsProjectileWeapon = attack.IsFlying;
		IsIgnoreDamage = attack.IsIgnoreDamage;
		// Distance is measured only when both objects exist and attenuation is requested;
		// otherwise it is 0.
		if (null != attacker && null != defence.defencer && isDistanceAttenator)
		{
			Distance = Vector3.Distance(attacker.myTransform.position, defence.defencer.myTransform.position);
		}
		else
		{
			Distance = 0f;
		}
		// The critical roll happens only against Character defenders. Otherwise IsCritical keeps
		// the value it already had.
		if (defence.defencer != null && defence.defencer is Character)
		{
			// The hit value is divided by 10, kept between 1 and 100: HitValue 250 gives a 25%
			// chance.
			int hitRate = Mathf.Max(attack.HitValue / 10, 1);
			int ciriticalRate = Mathf.Min(100, hitRate);
			IsCritical = CheckCriticalOccur(ciriticalRate, isBackAttack);
		}
		// These stay null when there is no hitData, which makes CalculateDamage fall back to the
		// raw attack value.
		Refer.ValueType? valueType = null;
		int? damageValue = null;
		float damageUpRate = 0f;
		if (hitData != null)
		{
			HitId = hitData.orderId;
			IsDestruct = (hitData.effect == 33);
			// Hits whose table effect is 33 are marked as destruct and can never be critical.
			if (IsDestruct)
			{
				IsCritical = false;
			}
			Character character = attacker as Character;
			if (character != null)
			{
				if (character.EquipWeapon != null)
				{
					Player player = character as Player;
					// Action-skill hits take their element from the table in forced mode and may
					// add skill buff rates.
					if (character.IsActionSkill(skillId))
					{
						AttackerWeaponAttribute = GetActionWeaponAttribute(hitData.attribute, character.EquipWeapon.WeaponAttribute);
						Element = player.GetElement(hitData, true);
						int elementAttack = player.GetElementAttack(hitData, true);
						if (CanAddBuffRate(attacker, hitData, defence))
						{
							float elementBuffRate = player.ActionSkillBuffRate + player.GetActionSkillCategoryElementAtkBuffRate(SkillId);
							// Example: element attack 100 with a buff rate of 0.3 gives 130 before
							// the flat and rate bonuses in CalcElemetAttackForActionSkill.
							ElementAttack = elementAttack + Util.Ftoi((float)elementAttack * elementBuffRate);
							ElementAttack = CalcElemetAttackForActionSkill(ElementAttack, (int)Element, player);
							float attackBuffRate = player.ActionSkillBuffRate + player.GetActionSkillCategoryAtkBuffRate(SkillId) + attack.SkillDamageUpRate;
							damageValue = hitData.value + Util.Ftoi((float)hitData.value * attackBuffRate);
						}
						else
						{
							ElementAttack = elementAttack;
							damageValue = hitData.value;
						}
						float? blockedValue;
						if (damageValue.HasValue)
						{
							float rawValue = (float)damageValue.Value;
							// skillBlock is the percentage of the value kept: a value of 200 with
							// skillBlock 80 gives 160, and 100 leaves it unchanged.
							blockedValue = rawValue * (defence.skillBlock / 100f);
						}
						else
						{
							blockedValue = null;
						}
						float? skillBlockedValue = blockedValue;
						damageValue = (int)skillBlockedValue.Value;
					}
					else
					{
						AttackerWeaponAttribute = GetActionWeaponAttribute(hitData.attribute, character.EquipWeapon.WeaponAttribute);
						// Normal attacks use the table element only when the row's elem is
						// nonzero.
						Element = player.GetElement(hitData, 0 != hitData.elem);
						int normalElementAttack = player.GetElementAttack(hitData, 0 != hitData.elem);
						// The status bonus is added before CalcElementAttackForNormal, so that
						// helper's rate bonuses compound on it.
						ElementAttack = normalElementAttack + character.GetStatusUpValue(normalElementAttack, Refer.Status.ElementDamageUp);
						ElementAttack = CalcElementAttackForNormal(ElementAttack, (int)Element, player);
						damageValue = hitData.value;
						// The player's attack up-rate applies only to non-skill hits, and only
						// through the final up-rate step of CalculateDamage.
						damageUpRate += player.AttackDamageUpRate;
					}
					if (character.EquipWeapon.type == Refer.WeaponType.Bow)
					{
						IsBow = true;
					}
					if (IsBackAttack)
					{
						// A back attack adds a flat amount to the table value and a fraction to
						// the up-rate sum.
						damageValue = ((!damageValue.HasValue) ? null : new int?(damageValue.Value + (int)player.BackAttackDamageUpValue));
						damageUpRate += player.BackAttackDamageUpRate;
					}
				}
				else
				{
					// Characters without a weapon take element, element attack and damage value
					// straight from the table row.
					Element = (Refer.ElementType)hitData.elem;
					ElementAttack = hitData.elemAtk;
					damageValue = hitData.value;
				}
				Player attackerPlayer = character as Player;
				if (attackerPlayer != null && attackerPlayer.HasInstantDeath)
				{
					// Example: InstantDeathRate 0.1 sets IsInstantDeath on roughly one hit in ten.
					// It is only ever set to true here.
					float roll = UnityEngine.Random.Range(0f, 1f);
					if (roll < attackerPlayer.InstantDeathRate)
					{
						IsInstantDeath = true;
					}
				}
			}
			else
			{
				// Non-character attackers use the table value and keep the default element and
				// element attack.
				damageValue = hitData.value;
			}
			valueType = (Refer.ValueType)hitData.type;
		}
		// Order matters here. Efficacy needs AttackerWeaponAttribute and IsCritical,
		// SetupHitEffect needs HitEfficacy, and CalcBaseDamage reads IsCritical.
		SetupHitEfficacyWithSkill();
		SetupHitEffect();
		DamageValue = CalculateDamage(attack, defence, valueType, damageValue, damageUpRate);
		ElementDamageValue = CalculateElementDamage(attack, defence);
	}

	/// <summary>
	/// Integer division truncates: 100 split 3 ways gives 33. A count below 1 leaves both values
	/// unchanged.
	/// </summary>
	public void ApplyDivergenceDamage(int divisionNum)
	{
		if (divisionNum < 1)
		{
			return;
		}
		DamageValue /= divisionNum;
		ElementDamageValue /= divisionNum;
	}

	/// <summary>
	/// A nonzero table attribute overrides the equipped weapon's. Zero falls back to the weapon's
	/// attribute.
	/// </summary>
	private Refer.WeaponAttribute GetActionWeaponAttribute(int attribute, Refer.WeaponAttribute attackerEquipWeaponAttribute)
	{
		Refer.WeaponAttribute result = Refer.WeaponAttribute.None;
		if (attribute != 0)
		{
			result = (Refer.WeaponAttribute)attribute;
		}
		else
		{
			result = attackerEquipWeaponAttribute;
		}
		return result;
	}

	/// <summary>
	/// Assigns the result fields directly, with no calculation. The defender block data,
	/// ElementAttack and AttackerWeaponAttribute are not set here.
	/// </summary>
	public void Setup(int damageValue, Refer.ElementType element, int elementDamageValue, Vector3 attackerPosition, StageObject attacker, int skillId, string hitObjName, Efficacy hitEfficacy, int hitEffect, int hitId, SoundManager.SE hitSE, bool isCritical, bool isGuard, bool isProjectileWeapon, bool isBow, bool isBackAttack, bool isSlipDamage, bool isDestruct, bool isForcedCutSpAdd, int hitNum, bool isInstantDeath, DamageFont.ColorType fontColorType, float distance, bool isShield, bool isShieldBreak, int shieldValue, bool isBarrier, bool isIgnoreDamage)
	{
		DamageValue = damageValue;
		Element = element;
		ElementDamageValue = elementDamageValue;
		AttackerPosition = attackerPosition;
		Attacker = attacker;
		SkillId = skillId;
		HitObjName = hitObjName;
		HitEfficacy = hitEfficacy;
		HitEffect = hitEffect;
		HitId = hitId;
		HitSE = hitSE;
		IsCritical = isCritical;
		IsGuard = isGuard;
		IsProjectileWeapon = isProjectileWeapon;
		IsBow = isBow;
		IsBackAttack = isBackAttack;
		IsSlipDamage = isSlipDamage;
		IsDestruct = isDestruct;
		IsForcedCutSpAdd = isForcedCutSpAdd;
		IsBarrier = isBarrier;
		IsIgnoreDamage = isIgnoreDamage;
		FontColorType = fontColorType;
		HitNum = hitNum;
		IsInstantDeath = isInstantDeath;
		Distance = distance;
		IsShield = isShield;
		IsShieldBreak = isShieldBreak;
		ShieldValue = shieldValue;
	}

	public static bool IsHit(int baseHit, int baseAgi)
	{
		return true;
	}

	/// <summary>
	/// Returns the defender's block percentage for the attribute, or 0 for None and any other
	/// value. Relies on the block captured by the first Setup.
	/// </summary>
	protected int GetGuardValue(Refer.WeaponAttribute weaponAttribute)
	{
		switch (weaponAttribute)
		{
		case Refer.WeaponAttribute.Slash:
			return defenderWeaponAttributeBlock.SlashBlock;
		case Refer.WeaponAttribute.Beat:
			return defenderWeaponAttributeBlock.BeatBlock;
		case Refer.WeaponAttribute.Stab:
			return defenderWeaponAttributeBlock.StabBlock;
		case Refer.WeaponAttribute.Magic:
			return defenderWeaponAttributeBlock.MagicBlock;
		default:
			return 0;
		}
	}

	/// <summary>
	/// Guard or barrier hits keep effect 3 and no sound. Otherwise efficacy picks the effect, and
	/// the weapon attribute picks a sound family: large for Excellent or Great, ineffective for
	/// Bad, and a generic damage sound for other attributes.
	/// </summary>
	protected void SetupHitEffect()
	{
		HitEffect = 3;
		HitSE = SoundManager.SE.None;
		if (IsGuard || IsBarrier)
		{
			return;
		}
		if (HitEfficacy == Efficacy.Excellent)
		{
			HitEffect = 10;
		}
		else if (HitEfficacy == Efficacy.Great)
		{
			HitEffect = 4;
		}
		else if (HitEfficacy == Efficacy.Normal)
		{
			HitEffect = 3;
		}
		else
		{
			HitEffect = 9;
		}
		switch (AttackerWeaponAttribute)
		{
		case Refer.WeaponAttribute.Slash:
			HitSE = SoundManager.SE.sword_hit_small;
			if (HitEfficacy == Efficacy.Excellent || HitEfficacy == Efficacy.Great)
			{
				HitSE = SoundManager.SE.sword_hit_large;
			}
			else if (HitEfficacy == Efficacy.Bad)
			{
				HitSE = SoundManager.SE.ineffective;
			}
			break;
		case Refer.WeaponAttribute.Beat:
			HitSE = SoundManager.SE.hammer_hit_small;
			if (HitEfficacy == Efficacy.Excellent || HitEfficacy == Efficacy.Great)
			{
				HitSE = SoundManager.SE.hammer_hit_large;
			}
			else if (HitEfficacy == Efficacy.Bad)
			{
				HitSE = SoundManager.SE.ineffective;
			}
			break;
		case Refer.WeaponAttribute.Stab:
			HitSE = SoundManager.SE.lance_hit_small;
			if (HitEfficacy == Efficacy.Excellent || HitEfficacy == Efficacy.Great)
			{
				HitSE = SoundManager.SE.lance_hit_large;
			}
			else if (HitEfficacy == Efficacy.Bad)
			{
				HitSE = SoundManager.SE.ineffective;
			}
			break;
		case Refer.WeaponAttribute.Magic:
			HitSE = SoundManager.SE.magic_hit_small;
			if (HitEfficacy == Efficacy.Excellent || HitEfficacy == Efficacy.Great)
			{
				HitSE = SoundManager.SE.magic_hit_large;
			}
			else if (HitEfficacy == Efficacy.Bad)
			{
				HitSE = SoundManager.SE.ineffective;
			}
			break;
		default:
			HitSE = SoundManager.SE.damage;
			break;
		}
	}

	/// <summary>
	/// Fire, Water and Thunder pair Bad with Normal and Great with Excellent. None, Dark and Light
	/// reuse the same ids as SetupHitEffect. Any other element returns 3.
	/// </summary>
	protected int GetHitEffectId(Refer.ElementType element, Efficacy efficacy)
	{
		switch (element)
		{
		case Refer.ElementType.None:
			switch (efficacy)
			{
			case Efficacy.Bad:
				return 9;
			case Efficacy.Normal:
				return 3;
			case Efficacy.Great:
				return 4;
			case Efficacy.Excellent:
				return 10;
			}
			break;
		case Refer.ElementType.Fire:
			switch (efficacy)
			{
			case Efficacy.Bad:
				return 17;
			case Efficacy.Normal:
				return 17;
			case Efficacy.Great:
				return 18;
			case Efficacy.Excellent:
				return 18;
			}
			break;
		case Refer.ElementType.Water:
			switch (efficacy)
			{
			case Efficacy.Bad:
				return 19;
			case Efficacy.Normal:
				return 19;
			case Efficacy.Great:
				return 20;
			case Efficacy.Excellent:
				return 20;
			}
			break;
		case Refer.ElementType.Thunder:
			switch (efficacy)
			{
			case Efficacy.Bad:
				return 21;
			case Efficacy.Normal:
				return 21;
			case Efficacy.Great:
				return 22;
			case Efficacy.Excellent:
				return 22;
			}
			break;
		case Refer.ElementType.Dark:
		case Refer.ElementType.Light:
			switch (efficacy)
			{
			case Efficacy.Bad:
				return 9;
			case Efficacy.Normal:
				return 3;
			case Efficacy.Great:
				return 4;
			case Efficacy.Excellent:
				return 10;
			}
			break;
		}
		return 3;
	}

	public DamageFont PlayHitEffect(int value, int elementDamageValue, Vector3 fontStartPosition, Vector3 attackerPosition, StageObject parent, bool isDispFont = true)
	{
		// The visual hit effect appears only in Quality graphics mode, but the sound below plays
		// in every mode.
		if (Singleton<GlobalDataManager>.I.m_Config.graphicsMode == ConfigModel.Param.GraphicsModeType.Quality)
		{
			Singleton<EffectManager>.I.Create(HitEffect, parent.myTransform);
		}
		// A shield break replaces the chosen sound. A shield or barrier uses the shield sound
		// instead.
		if (IsShieldBreak)
		{
			Singleton<EffectManager>.I.Create(shieldBreakEffectId, parent.myTransform);
			HitSE = SoundManager.SE.shield_break;
		}
		else if (IsShield || IsBarrier)
		{
			HitSE = SoundManager.SE.shield;
		}
		if (HitSE != SoundManager.SE.None)
		{
			// SetupHitEffect leaves guarded hits silent, so the guard sound plays only when a
			// shield, barrier or break has set a sound first.
			if (IsGuard)
			{
				HitSE = SoundManager.SE.guard;
			}
			Singleton<SoundManager>.I.Play(HitSE, false, 0f);
		}
		// Returns null when fonts are off, or for barrier and ignore-damage hits, so callers must
		// handle a null font.
		if (!isDispFont || IsBarrier || IsIgnoreDamage)
		{
			return null;
		}
		DamageFont damageFont = null;
		if (IsGuard)
		{
			CachedObject guardObject = Singleton<CachedObjectManager>.I.BorrowObject(Resources.Load("Common/Prefabs/GuardFont") as GameObject);
			GameObject guardFont = guardObject.gameObject;
			guardFont.transform.parent = Singleton<InGameManager>.I.InGameUI.damageFontRoot;
			// The world point is projected to the screen through the 3D camera, then back into the
			// 2D UI camera's space. z is fixed so the font draws in front.
			Vector3 position = Singleton<CameraManager>.I.root2D.camera.ScreenToWorldPoint(Singleton<CameraManager>.I.root3D.camera.WorldToScreenPoint(parent.myTransform.position));
			position.z = -0.05f;
			guardFont.transform.position = position;
		}
		else
		{
			if (IsCritical)
			{
				CachedObject criticalObject = Singleton<CachedObjectManager>.I.BorrowObject(Resources.Load("Common/Prefabs/CriticalFont") as GameObject);
				GameObject criticalFont = criticalObject.gameObject;
				criticalFont.transform.parent = Singleton<InGameManager>.I.InGameUI.damageFontRoot;
				Vector3 criticalPosition = Singleton<CameraManager>.I.root2D.camera.ScreenToWorldPoint(Singleton<CameraManager>.I.root3D.camera.WorldToScreenPoint(parent.myTransform.position + Vector3.up * parent.Height));
				criticalPosition.z = -0.05f;
				criticalFont.transform.position = criticalPosition;
				// Setting HitEfficacy here makes the main number use the Excellent style, and the
				// change stays on this object.
				HitEfficacy = Efficacy.Excellent;
			}
			damageFont = DrawDamageText(isPlus: false, value, fontStartPosition, attackerPosition, Vector3.zero, HitEfficacy);
			if (elementDamageValue > 0)
			{
				// The element number sits half the main number's width plus 1 to the right, at
				// 0.75 scale, tinted by element. Element None keeps the default color.
				DamageFont elementFont = DrawDamageText(isPlus: true, elementDamageValue, fontStartPosition, attackerPosition, new Vector3(damageFont.GetWidth() * 0.5f + 1f, 0f, 0f), Efficacy.Normal);
				elementFont.transform.localScale = Vector3.one * 0.75f;
				switch (Element)
				{
				case Refer.ElementType.Fire:
					elementFont.SetColor(new Color(1f, 0.43137255f, 0.2784314f, 1f));
					break;
				case Refer.ElementType.Water:
					elementFont.SetColor(new Color(0.2f, 0.75f, 1f, 1f));
					break;
				case Refer.ElementType.Thunder:
					elementFont.SetColor(new Color(1f, 1f, 0.5f, 1f));
					break;
				case Refer.ElementType.Dark:
					elementFont.SetColor(Color_Dark);
					break;
				case Refer.ElementType.Light:
					elementFont.SetColor(Color_Light);
					break;
				}
			}
		}
		return damageFont;
	}

	/// <summary>
	/// Screen x is clamped so the font stays inside the panel: panelWidth 800, half width 40 and x
	/// 790 give 760. The start position uses the clamped point. The shown position adds offset2D in
	/// screen space and puts z at 0.
	/// </summary>
	protected virtual DamageFont DrawDamageText(bool isPlus, int damage_value, Vector3 fontStartPosition, Vector3 attacker_pos, Vector3 offset2D, Efficacy damageEfficacy)
	{
		CachedObject cachedObject = Singleton<CachedObjectManager>.I.BorrowObject(Resources.Load("Common/Prefabs/DamageFont") as GameObject);
		DamageFont damageFont = cachedObject.GetComponent<DamageFont>();
		float panelWidth = Singleton<InGameManager>.I.InGameUI.panelWidth;
		damageFont.panelWidth = panelWidth;
		damageFont.transform.parent = Singleton<InGameManager>.I.InGameUI.damageFontRoot;
		Vector3 screenPosition = Singleton<CameraManager>.I.root3D.camera.WorldToScreenPoint(fontStartPosition);
		float halfWidth = damageFont.GetWidth() * 0.5f;
		if (screenPosition.x < halfWidth)
		{
			screenPosition.x = halfWidth;
		}
		else if (panelWidth - halfWidth < screenPosition.x)
		{
			screenPosition.x = panelWidth - halfWidth;
		}
		Vector3 startPosition = Singleton<CameraManager>.I.root2D.camera.ScreenToWorldPoint(screenPosition);
		startPosition.z = -0.05f;
		screenPosition += offset2D;
		screenPosition = Singleton<CameraManager>.I.root2D.camera.ScreenToWorldPoint(screenPosition);
		screenPosition.z = 0f;
		damageFont.transform.position = screenPosition;
		damageFont.transform.localScale = Vector3.one;
		damageFont.Setup(isPlus, damage_value, startPosition, attacker_pos, offset2D, damageEfficacy, FontColorType);
		return damageFont;
	}

	/// <summary>
	/// Correction is 1 minus block / 100: block 50 gives 0.5, 0 gives 1, and 150 gives -0.5. It is
	/// clamped at -1, the value for block 200 and above. An invalid element or None gives 0.
	/// </summary>
	private float GetDefenseElementAttributeCorrection(Refer.ElementType type)
	{
		float correction = 0f;
		switch (type)
		{
		case Refer.ElementType.None:
			correction = 0f;
			break;
		case Refer.ElementType.Fire:
			if (elementInvalid.IsFireInvalid)
			{
				correction = 0f;
				break;
			}
			correction = 1f - (float)defenderAttributeBlock.FireBlock / 100f;
			break;
		case Refer.ElementType.Water:
			if (elementInvalid.IsWaterInvalid)
			{
				correction = 0f;
				break;
			}
			correction = 1f - (float)defenderAttributeBlock.WaterBlock / 100f;
			break;
		case Refer.ElementType.Thunder:
			if (elementInvalid.IsThunderInvalid)
			{
				correction = 0f;
				break;
			}
			correction = 1f - (float)defenderAttributeBlock.ThunderBlock / 100f;
			break;
		case Refer.ElementType.Dark:
			if (elementInvalid.IsDarkInvalid)
			{
				correction = 0f;
				break;
			}
			correction = 1f - (float)defenderAttributeBlock.DarkBlock / 100f;
			break;
		case Refer.ElementType.Light:
			if (elementInvalid.IsLightInvalid)
			{
				correction = 0f;
				break;
			}
			correction = 1f - (float)defenderAttributeBlock.LightBlock / 100f;
			break;
		}
		if (correction < -1f)
		{
			correction = -1f;
		}
		return correction;
	}

	/// <summary>
	/// Correction is the negative of block / 100 and is applied as (1 + correction): block 25 gives
	/// 0.75×, -50 gives 1.5×, and 100 gives 0. No clamp is applied.
	/// </summary>
	private float GetWeaponAttributeCorrection()
	{
		float result = 0f;
		switch (AttackerWeaponAttribute)
		{
		case Refer.WeaponAttribute.None:
			result = 0f;
			break;
		case Refer.WeaponAttribute.Slash:
			result = 0f - (float)defenderWeaponAttributeBlock.SlashBlock / 100f;
			break;
		case Refer.WeaponAttribute.Beat:
			result = 0f - (float)defenderWeaponAttributeBlock.BeatBlock / 100f;
			break;
		case Refer.WeaponAttribute.Stab:
			result = 0f - (float)defenderWeaponAttributeBlock.StabBlock / 100f;
			break;
		case Refer.WeaponAttribute.Magic:
			result = 0f - (float)defenderWeaponAttributeBlock.MagicBlock / 100f;
			break;
		}
		return result;
	}

	/// <summary>
	/// Enemy attackers never get buff rates. A Destruct status gets them only against an enemy
	/// Character. Every other case does.
	/// </summary>
	private bool CanAddBuffRate(StageObject attacker, AttackTable.HitData hitData, StageObject.Defence defence)
	{
		Character character = attacker as Character;
		if (character != null && character.IsEnemy())
		{
			return false;
		}
		Refer.Status status = (Refer.Status)hitData.effect;
		if (status == Refer.Status.Destruct)
		{
			Character defender = defence.defencer as Character;
			if (defender != null && defender.IsEnemy())
			{
				return true;
			}
			return false;
		}
		return true;
	}

	/// <summary>
	/// Flat bonuses from the player and the leader skill are added first, then each rate applies to
	/// the running total, so later rates compound. Example: 100 plus 20 flat is 120, and a leader
	/// rate of 0.1 adds 12 to make 132.
	/// </summary>
	private int CalcElemetAttackForActionSkill(int elementAttack, int element, Player attackerPlayer)
	{
		int value = elementAttack + attackerPlayer.GetElementActionSkillUpFixed(element);
		value += attackerPlayer.GetElementUpFixed(element);
		value += Singleton<InGameManager>.I.InGameLeaderSkill.GetElementActionSkillUpFixed(attackerPlayer.EquipWeapon.type, element);
		value += Singleton<InGameManager>.I.InGameLeaderSkill.GetElementUpFixed(attackerPlayer.EquipWeapon.type, element);
		value += attackerPlayer.GetElementActionSkillUpRateValue(value, element);
		value += attackerPlayer.GetElementUpRateValue(value, element);
		value += Util.Ftoi((float)value * Singleton<InGameManager>.I.InGameLeaderSkill.GetElementActionSkillUpRate(attackerPlayer.EquipWeapon.type, element));
		return value + Util.Ftoi((float)value * Singleton<InGameManager>.I.InGameLeaderSkill.GetElementUpRate(attackerPlayer.EquipWeapon.type, element, attackerPlayer.unit.Card.TribeTypes));
	}

	/// <summary>
	/// Same order as CalcElemetAttackForActionSkill, using the normal-attack bonus getters in place
	/// of the action-skill ones.
	/// </summary>
	private int CalcElementAttackForNormal(int elementAttack, int element, Player attackerPlayer)
	{
		int value = elementAttack + attackerPlayer.GetElementNormalUpFixed(element);
		value += attackerPlayer.GetElementUpFixed(element);
		value += Singleton<InGameManager>.I.InGameLeaderSkill.GetElementNormalUpFixed(attackerPlayer.EquipWeapon.type, element);
		value += Singleton<InGameManager>.I.InGameLeaderSkill.GetElementUpFixed(attackerPlayer.EquipWeapon.type, element);
		value += attackerPlayer.GetElementNormalUpRateValue(value, element);
		value += attackerPlayer.GetElementUpRateValue(value, element);
		value += Util.Ftoi((float)value * Singleton<InGameManager>.I.InGameLeaderSkill.GetElementNormalUpRate(attackerPlayer.EquipWeapon.type, element));
		return value + Util.Ftoi((float)value * Singleton<InGameManager>.I.InGameLeaderSkill.GetElementUpRate(attackerPlayer.EquipWeapon.type, element, attackerPlayer.unit.Card.TribeTypes));
	}
}
