/// <summary>
/// 参照値. The master data's numbered kinds (hit effects, weapon types, skill categories, ...).
/// Values that the data or the code give a number are numbered to match it.
/// </summary>
public static class Refer
{
	// Status recovery modes (hit Num0 of a StatusRecovery hit). A value from 0 to Status.Num-1
	// recovers that one status, so the modes lie outside that range.
	public const int STATUS_RECOVERY_ALL = 100;		//!< 全て
	public const int STATUS_RECOVERY_BAD = 101;		//!< 悪い状態
	public const int STATUS_RECOVERY_GOOD = 102;	//!< 良い状態
	public const int STATUS_RECOVERY_ALL_BAD = 103;	//!< 全状態異常

	/// <summary>
	/// 効果 (hit effect, AttackTable.HitData.effect). Index of Character's status list, 74 long.
	/// </summary>
	public enum Status
	{
		Non = 0,
		Heal = 1,
		AtkUp = 2,
		DefUp = 3,
		HitUp = 4,
		SpeedUp = 5,
		AtkDown = 6,
		DefDown = 7,
		SpeedDown = 8,
		Poison = 9,
		SpPoison = 10,
		SpChangeIsolation = SpPoison,	//!< SP毒の攻撃 (SPダメージと状態異常)
		Freeze = 11,
		Sleep = 12,
		Stun = 13,
		KnockBack = 14,
		Conversion = 15,
		Regen = 16,
		Drain = 17,
		DrainMyself = Drain,		//!< 吸収 (自分)
		Drain_Party = 18,
		DrainFriend = Drain_Party,	//!< 吸収 (味方)
		Shock = 19,
		ElementUp = 20,
		ElementDamageUp = 21,
		Smart = 22,
		DamageCut = 23,
		AttackSpeedUp = 24,
		AttackSpeedDown = 25,
		Invincible = 26,
		StatusRecovery = 27,
		RecoveryStatus = StatusRecovery,
		SpHeal = 28,
		SpChange = 29,
		AttackDrain = 30,
		DamageDown = 31,
		DamageReflection = 32,
		Destruct = 33,
		BeeInfest = 34,
		Burning = 35,
		Darkness = 36,
		Stickiness = 37,
		SkillBan = 38,
		DebuffSpeedDown = 39,
		ForceTarget = 40,
		Stealth = 41,
		HealUp = 42,
		AtkUpTimes = 43,
		PartyRegen = 44,
		ShadowClone = 45,
		DamageBarrier = 46,
		SkillAtkUpTimes = 47,
		RuleNoSkill = 48,
		RuleNoRolling = 49,
		RuleNoRun = 50,
		PartySPRegen = 51,
		RaceKillerAdd = 52,
		RevengeBarrier = 53,
		RuleNoChange = 54,
		OrchestraBuff = 55,
		OrchestraAtkBuff = 56,
		OrchestraDefBuff = 57,
		OrchestraSpeedBuff = 58,
		OrchestraAtkSpeedBuff = 59,
		OrchestraDamageCutBuff = 60,
		// 63 is the multi-hit effect (AttackCollision.SetDivergenceNumber).

		Num = 74,
	}

	/// <summary>
	/// Hit effects that are no status, in the same numbering as Status.
	/// </summary>
	public enum AttackEffect
	{
		AlwaysHitCounter = 64,	//!< 木の実の爆弾 (当て逃げ対策)
	}

	/// <summary>
	/// 状態異常 (AttackTable.HitData.stat, WeaponModel.Param.stat).
	/// </summary>
	public enum AbnormalState
	{
		None = 0,
		Flame = 1,
		Slow = 2,
		Shock = 3,
		Poison = 4,
		Dark = 5,
		Freeze = 6,
		SpPoison = 7,
		Sleep = 8,
	}

	/// <summary>
	/// 武器種. The third digit of a card id, e.g. 10210200 is 2.
	/// </summary>
	public enum WeaponType
	{
		NONE = 0,
		Sword = 1,
		Glove = 2,
		Axe = 3,
		Spear = 4,
		Bow = 5,
		Rod = 6,
		DoubleSword = 7,
		RiderLance = 8,
	}

	/// <summary>
	/// 武器の攻撃属性. 0 on a hit means the weapon's own.
	/// </summary>
	public enum WeaponAttribute
	{
		None = 0,
		Slash = 1,
		Beat = 2,
		Stab = 3,
		Magic = 4,
	}

	/// <summary>
	/// 属性. Also the index of the per-element arrays, which are as long as this enum.
	/// </summary>
	public enum ElementType
	{
		None = 0,
		Fire = 1,
		Water = 2,
		Thunder = 3,
		Dark = 4,
		Light = 5,
		All = 6,
		AllOff = 7,
	}

	/// <summary>
	/// 値の種類 (AttackTable.HitData.type, passive skill value type). 1 and 5 are rates.
	/// </summary>
	public enum ValueType
	{
		Value = 0,
		Rate = 1,
		DeffenseIgnore = 2,
		MaxHpRateFix = 3,
		NowHpRateFix = 4,
		Rate10 = 5,
	}

	/// <summary>
	/// 効果対象 (AttackTable.HitData.target).
	/// </summary>
	public enum AttackTarget
	{
		Enemy = 0,
		Myself = 1,
		Friend = 2,
		FriendWithoutMyself = 3,
		All = 4,
		AllWithoutMyself = 5,
		FriendAndReservesWithoutMyself = 6,
	}

	/// <summary>
	/// エモーション. Index of the emotion names; action id 30 + value.
	/// </summary>
	public enum EmotionType
	{
		Handwaving = 0,
		Bowing = 1,
		Banzai = 2,
		HighFive = 3,
		Dogeza = 4,
		Distress = 5,

		NUM = 6,
	}

	/// <summary>
	/// アクションスキルの種類. Index of the per-category arrays, which are as long as this enum.
	/// </summary>
	public enum ActionSkillCategory
	{
		NonAlert = 0,
		NearAttack = 1,
		FarAttack = 2,
		Reinforcement = 3,
		Heal = 4,
		ThrowAttack = 5,
		AlwaysHitAttack = 6,
	}

	/// <summary>
	/// パッシブスキルの種類 (skill id / 100000).
	/// </summary>
	public enum PassiveSkillCategory
	{
		HPUP = 0,
		SPUP,
		ATKUP,
		DEFUP,
		HITUP,
		STATUSBLOCK,
		ELEMENTBLOCK,
		DAMAGECUT,
		HPABSORPTION,
		COUNTERATTACK,
		HPREGENERATION,
		SPOFF,
		CONDITION_SP_LEAK,
		CONDITIONBUFF,
		CONDITION_MULTI_BUFF,
		PATIENCE,
		ACTIONSKILLBUFF,
		PREVENT_STATUS_AILMENT,
		GUARD,
		INSTANTDEATH,
		FIRE_UP,
		WATER_UP,
		THUNDER_UP,
		ALL_ELEMENTS_UP,
		ALL_ELEMENTS_OFF,
		RACE_KILLER,
		ATTACKSPEED_UP,
		MOVESPEED_UP,
		HATE_ADD,
		BUFFTIME_UP,
		HEAL_UP,
		SHIELD_UP,
		SPOIL,
		STATUS_UP,
		STATUS_DOWN,
		TRIBE_GROUP_UP,
		BAD_STATUS_KILLER,
		MULTI_BAD_STATUS_KILLER,
		SENSOR_UP,
		KILL_GAIN,
		KILL_GUILTY,
		LONE_WOLF_UP,
		KILL_BUFF_UP,
		KILL_BUFF_DOWN,
		PENETRATE,
		SHIELD_SPR_UP,
		CONDITION_SP_OFF,
		JOB_GROUP_UP,
		COUNTER_SPR_UP,
		CONDITION_ACTIONSKILL_BUFF,
		BUFF_CASTER,
		CONDITION_REGEN,
		COUNTER_SP_RECOVER_UP,
		KILL_SPECIAL_BUFF_UP,
		EFFECT_BOOST,
		ACTIONSKILLCATEGORY_BUFF,
		BACK_ATTACK_DAMAGE_UP,
		KILL_ELEMENTUP,
	}

	/// <summary>
	/// STATUSBLOCK sub-category: the ailment made void.
	/// </summary>
	public enum StatusBlockCategory
	{
		BURNING = 0,
		SLOW,
		SHOCK,
		POISON,
		DARK,
		FREEZE,
		STUN,
		SPPOISON,
		SKILLBAN,
		CONVERSION,
	}

	/// <summary>
	/// ELEMENTBLOCK sub-category: the element made void.
	/// </summary>
	public enum ElementBlockCategory
	{
		FIRE = 0,
		WATER,
		THUNDER,
	}

	/// <summary>
	/// CONDITIONBUFF (and CONDITION_SP_OFF) sub-category: low or high HP.
	/// </summary>
	public enum ConditionBuffCategory
	{
		PINCH = 0,
		ENOUGH,
	}

	/// <summary>
	/// CONDITION_MULTI_BUFF sub-category.
	/// </summary>
	public enum ConditionMultiBuffCategory
	{
		MULTI_PINCH = 0,
		MULTI_ENOUGH,
	}

	/// <summary>
	/// Element up passive skills: the first value picks the attacks it raises.
	/// </summary>
	public enum PassiveSkillElementUpProperty
	{
		NORMALATTACK = 0,
		ACTIONSKILL,
		NORMALATTACK_AND_ACTIONSKILL,
	}

	/// <summary>
	/// PENETRATE passive skill: the first value picks when the defence is pierced.
	/// </summary>
	public enum PenetrateParamProperty
	{
		ALWAYS_NORMAL = 0,
		ONCRITICAL,
		ALWAYS_IGNORE_REGIST,
		ONCRITICAL_IGNORE_REGIST,
	}

	/// <summary>
	/// リーダースキルの対象 (leader skill sub-category).
	/// </summary>
	public enum LeaderSkillTargetType
	{
		AllMember = 0,
	}

	/// <summary>
	/// 建物の種類 (building master category).
	/// </summary>
	public enum BuildingCategory
	{
		House = 0,
		Laboratory,
		TrainingField,
		Resource,
		Decoration,
	}

	/// <summary>
	/// ドロップアイテムの種類 (enemy drop id).
	/// </summary>
	public enum ItemType
	{
		None = 0,
		Gold = 1,
		Soul = 2,
		Other1 = 3,
		Card = 4,
		Weapon = 5,
		TownDecoration = 6,
		Item = 7,
		Hp = 8,
		Sp = 9,
	}

	/// <summary>
	/// ステージの種類. With TimeZone and Weather it indexes the stage environment table.
	/// </summary>
	public enum StageCategory
	{
	}

	/// <summary>
	/// 時間帯, 6 of them (0 and 1 are the light ones). The dark ones light a stage's night objects.
	/// </summary>
	public enum TimeZone
	{
		Evening = 2,
		Night = 3,
		Dark = 4,
		Fushigi = 5,
	}

	/// <summary>
	/// 天候, 6 of them.
	/// </summary>
	public enum Weather
	{
	}
}
