/*
 * Builds one passive skill's effect values from a numeric skill id, a value-type code and up to
 * six integer parameters, and exposes them as properties and public fields for other game code.
 * The constructor resets each effect group, splits the id into a category (id / 100000) and a
 * subcategory ((id % 100000) / 100), and collects the parameters into nums up to the first -1.
 * SetupParameters then switches on the category and calls one Setup method, which fills only the
 * fields for that effect. Each Setup method reads nums by position and scales it its own way
 * (divide by 100, times 0.001, divide by 10000, or raw), so the same raw numbers mean different
 * amounts in different categories. Rate results can also depend on a player flag read from the
 * GlobalDataManager singleton while the skill is being built.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Setup methods are private and run only from the constructor. After that, values change only
/// through the public fields, the public Init methods, the two sensor setters, or writes into the
/// arrays the getters hand out.
/// </summary>
public class PassiveSkill
{
	#region 定数（ゲームで定義されていてモデルからしか参照しないもの）.

	/// <summary>
	/// 武器での貫通指定の種類(どの効果で貫通するか)
	/// </summary>
	public enum PenetrateType
	{
		NONE,					/// 無し.
		ALWAYS,					/// 常時貫通.
		ONCRITICAL,				/// 攻撃側クリティカルで発動.
		ALWAYS_IGNORE_REGIST,	/// 常時貫通・攻撃側ステータス異常成功率UPを無視.
		ONCRITICAL_IGNORE_REGIST,	/// 攻撃側クリティカルで発動・攻撃側ステータス異常成功率UPを無視.
	}
	#endregion

	/// <summary>
	/// Compared against Refer.ValueType.Rate and Refer.ValueType.Value. Categories that branch on
	/// it write nothing for any other code.
	/// </summary>
	private int valueType;	//割合か数値か
	/// <summary>
	/// skillId / 100000. This picks the case in SetupParameters.
	/// </summary>
	private int category;	//カテゴリー分け用
	/// <summary>
	/// Worked example: skillId 1234567 gives (1234567 % 100000) / 100 = 34567 / 100 = 345. It picks
	/// the inner switch of the status block, element block and condition setups.
	/// </summary>
	private int subCatecory;	//サブカテゴリ（主に100の位）

	/// <summary>
	/// The Rate fields hold fractions (parameters 12 and 5 give 0.17 in the summed branch), while
	/// the Value fields below hold summed raw numbers. valueType decides which member of each pair
	/// a category writes.
	/// </summary>
	private float hpUpRate;	//ＨＰ上昇
	private float spUpRate;	//ＳＰ上昇
	private float atkUpRate;	//与ダメージ上昇
	private float defUpRate;	//被ダメージ軽減
	private float hitUpRate;	//命中上昇

	private float hpUpValue;	//ＨＰ上昇
	private float spUpValue;	//ＳＰ上昇
	private float atkUpValue;	//与ダメージ上昇
	private float defUpValue;	//被ダメージ軽減
	private float hitUpValue;	//命中上昇

	private float backAttackDamageUpValue;    //背後与ダメージ上昇
	private float backAttackDamageUpRate;    //背後与ダメージ上昇
	private float sensorUpValue; //センサー範囲UP
	private float sensorUpRate; //センサー範囲UP

	//状態異常無効パラメータ
	//============================================
	/// <summary>
	/// 火傷の状態異常を無効
	/// </summary>
	public bool IsBurningInvalid { get; private set; }
	/// <summary>
	/// 鈍足の状態異常を無効
	/// </summary>
	public bool IsSlowInvalid { get; private set; }
	/// <summary>
	/// 麻痺の状態異常を無効
	/// </summary>
	public bool IsShockInvalid { get; private set; }
	/// <summary>
	/// 毒の状態異常を無効
	/// </summary>
	public bool IsPoisonInvalid { get; private set; }
	/// <summary>
	/// 暗闇の状態異常を無効
	/// </summary>
	public bool IsDarkInvalid { get; private set; }
	/// <summary>
	/// 凍結の状態異常を無効
	/// </summary>
	public bool IsFreezeInvalid { get; private set; }
	/// <summary>
	/// スタンの状態異常を無効
	/// </summary>
	public bool IsStunInvalid { get; private set; }

	/// <summary>
	/// 炎属性のダメージを無効
	/// </summary>
	public bool IsFireInvalid { get; private set; }
	/// <summary>
	/// 水属性のダメージを無効
	/// </summary>
	public bool IsWaterInvalid { get; private set; }
	/// <summary>
	/// 雷属性のダメージを無効
	/// </summary>
	public bool IsThunderInvalid { get; private set; }
	/// <summary>
	/// SP減少を無効
	/// </summary>
	public bool IsSpPoisonInvalid { get; private set; }
	/// <summary>
	/// スキル封印を無効
	/// </summary>
	public bool IsSkillBanInvalid { get; private set; }
	/// <summary>
	/// 魔力付与を無効
	/// </summary>
	public bool IsConversionInvalid { get; private set; }
	/// <summary>
	/// 状態異常無効スキル有効化
	/// </summary>
	public bool IsPreventStatusAilments { get; private set; }
	//============================================


	private float damageOffRate;	//被ダメージカット
	/// <summary>
	/// Always filled as a rate through GetRateFromNums, whatever valueType says; the same holds for
	/// counterRate below.
	/// </summary>
	private float hpAbsorptionRate;  //　与ダメージHP吸収
	private float counterRate;		//反撃率

	/// <summary>
	/// Raw first parameter when valueType is Value; hpRegenerationRate gets that parameter / 100
	/// when it is Rate.
	/// </summary>
	private int hpRegenerationValue;	//HP（値で回復）
	private float hpRegenerationRate;	//HP（割合で回復）

	private float spOffRate;	//SPコスト減少
	/// <summary>
	/// Filled only by CONDITION_SP_LEAK, as a rate from GetRateFromNums.
	/// </summary>
	private float spLeakRate; //ボスの消費SP
	private float actionSkillBuffRate;     //アクションスキルのバフ効果UP

	private float guardRate;	//ガード成功率
	private float instantDeathRate;	//即死成功率

	/// <summary>
	/// Set only when the first parameter is positive; InitParam writes 0 while no group is set.
	/// </summary>
	private int raceKillerGroupId;		//対象の部族

	/// <summary>
	/// Reset to NONE by InitParam and changed only when SetupPenetrateParam's selector matches one
	/// of its cases.
	/// </summary>
	public PenetrateType penetrateType;

	/// <summary>
	/// Set true only by the BUFF_CASTER category.
	/// </summary>
	public bool EnableSpreadBuff;

	//HATE値増減割合(各値参照で。増減判定はマイナスがつくかどうか)
	//============================================
	public float HateAddRate { get; private set; }
	/// <summary>
	/// Only one of HateAddRate and HateAddValue is written, chosen by valueType; the other stays 0.
	/// </summary>
	public float HateAddValue { get; private set; }
	//============================================



	//ピンチによるHP条件パラメータ
	//============================================
	public bool HasPinch { get; private set; }
	/// <summary>
	/// HP threshold as parameter / 100, so 30 becomes 0.3. HasPinch turns true only when the boost
	/// parameter is present as well.
	/// </summary>
	public float PinchHpRate { get; private set; }
	public float PinchStatusBoostRate { get; private set; }
	//============================================

	//HPが満タンのときのHP条件パラメータ
	//============================================
	public bool HasHpEnough { get; private set; }
	public float EnoughHpRate { get; private set; }
	public float EnoughStatusBoostRate { get; private set; }
	//============================================

	//マルチ戦術<ステータス>　ピンチによるHP条件パラメータ
	//============================================
	public bool HasMultiPinch { get; private set; }
	public float MultiPinchHpRate { get; private set; }
	public float MultiPinchStatusBoostRate { get; private set; }
	public float MultiPinchAtkBoostRate { get; private set; }
	public float MultiPinchDefBoostRate { get; private set; }
	public float MultiPinchHitBoostRate { get; private set; }
	public float MultiPinchAtkSpeedBoostRate { get; private set; }
	public float MultiPinchMoveSpeedBoostRate { get; private set; }
	/// <summary>
	/// Filled only by the CONDITION_SP_OFF category, which shares MultiPinchHpRate and
	/// HasMultiPinch with the multi condition buff.
	/// </summary>
	public float MultiPinchSpBoostRate { get; private set; }
	//============================================
	//マルチ戦術<ステータス>　HPが満タンのときのHP条件パラメータ
	//============================================
	public bool HasMultiHpEnough { get; private set; }
	public float MultiEnoughHpRate { get; private set; }
	public float MultiEnoughStatusBoostRate { get; private set; }
	public float MultiEnoughAtkBoostRate { get; private set; }
	public float MultiEnoughDefBoostRate { get; private set; }
	public float MultiEnoughHitBoostRate { get; private set; }
	public float MultiEnoughAtkSpeedBoostRate { get; private set; }
	public float MultiEnoughMoveSpeedBoostRate { get; private set; }
	/// <summary>
	/// Filled only by CONDITION_SP_OFF, which shares MultiEnoughHpRate and HasMultiHpEnough with
	/// the multi condition buff.
	/// </summary>
	public float MultiEnoughSpBoostRate { get; private set; }
	//============================================

	//マルチ戦術<アクションスキル>　ピンチによるSP条件パラメータ
	//============================================
	public bool HasMultiSpPinch { get; private set; }
	/// <summary>
	/// SP threshold fraction from the pinch subcategory of CONDITION_ACTIONSKILL_BUFF.
	/// </summary>
	public float MultiPinchSpRate { get; private set; }
	public float MultiSpPinchAttackBoostRate { get; private set; }
	public float MultiSpPinchActionBoostRate { get; private set; }
    //============================================
	//マルチ戦術<アクションスキル>　SPが満タンのときのSP条件パラメータ
	//============================================
	public bool HasMultiSpEnough { get; private set; }
	public float MultiEnoughSpRate { get; private set; }
	public float MultiSpEnoughAttackBoostRate { get; private set; }
	public float MultiSpEnoughActionBoostRate { get; private set; }
	//============================================

	//広域ステータス値変化パラメータ
	//============================================
	public PassiveSkillConditionRegen.Description ConditionRegenDescription { get; private set; }
	//============================================

	//待ち伏せパラメータ
	//============================================
	public bool HasPatience { get; private set; }
	public float PatienceRate { get; private set; }
	//============================================


	//ガード成功率
	//============================================
	public bool HasGuard { get; private set; }
	/// <summary>
	/// The backing field exists so that SetupParameters can pass it by ref to SetupRateUp; C#
	/// cannot pass a property as a ref argument. The same reason applies to the other backing
	/// fields used that way.
	/// </summary>
	public float GuardRate { get { return guardRate; } private set { guardRate = value; } }
	//============================================


	//即死成功率
	//============================================
	public bool HasInstantDeath { get; private set; }
	public float InstantDeathRate { get { return instantDeathRate; } private set { instantDeathRate = value; } }
	//============================================


	//部族特攻
	//============================================
	public bool HasRaceKiller { get; private set; }
	/// <summary>
	/// Written only by SetupRaceKiller, and only together with HasRaceKiller.
	/// </summary>
	public int RaceKillerGroupId { get { return raceKillerGroupId; } private set { raceKillerGroupId = value; } }
	//============================================


	//部族グループUp
	//============================================
	public bool HasTribeGroupUp { get; private set; }

	/// <summary>
	/// Holds -1 until set; InitParam writes -1 here while the stat amounts get 0.
	/// </summary>
	public int TribeGroupUpTribe { get; private set; }
	public int TribeGroupUpHp { get; private set; }
	public int TribeGroupUpSp { get; private set; }
	public int TribeGroupUpAtk { get; private set; }
	public int TribeGroupUpDef { get; private set; }
	public int TribeGroupUpHit { get; private set; }
	//============================================


	//職業グループUp
	//============================================
	public bool HasJobGroupUp { get; private set; }

	public int JobGroupUpHp { get; private set; }
	public int JobGroupUpSp { get; private set; }
	public int JobGroupUpAtk { get; private set; }
	public int JobGroupUpDef { get; private set; }
	public int JobGroupUpHit { get; private set; }
	//============================================


	//孤狼Up
	//============================================
	public bool HasLoneWolfUp { get; private set; }

	/// <summary>
	/// Reset in InitLoneWolf rather than InitParam. SetupLoneWolfUp fills these from parameters 2
	/// to 6 and skips the first.
	/// </summary>
	public int LoneWolfUpHp { get; private set; }
	public int LoneWolfUpSp { get; private set; }
	public int LoneWolfUpAtk { get; private set; }
	public int LoneWolfUpDef { get; private set; }
	public int LoneWolfUpHit { get; private set; }
	//============================================


	//属性上昇
	//============================================
	private float[] elementUpRateArray = new float[System.Enum.GetNames(typeof(Refer.ElementType)).Length];
	/// <summary>
	/// Each element array has one slot per name in Refer.ElementType and is indexed by the
	/// element's int value. This pair is written when the selector asks for both normal attacks and
	/// action skills.
	/// </summary>
	private int[] elementUpFixedArray = new int[System.Enum.GetNames(typeof(Refer.ElementType)).Length];

	/// <summary>
	/// These getters hand out the arrays themselves, so a caller's writes change this skill's
	/// values.
	/// </summary>
	public float[] ElementUpRateArray { get { return elementUpRateArray; } }
	public int[] ElementUpFixedArray { get { return elementUpFixedArray; } }
	//============================================


	//通常攻撃の属性上昇
	//============================================
	private float[] elementNormalUpRateArray = new float[System.Enum.GetNames(typeof(Refer.ElementType)).Length];
	/// <summary>
	/// Written by SetElementNormalUpValue when the first parameter selects normal attacks only.
	/// </summary>
	private int[] elementNormalUpFixedArray = new int[System.Enum.GetNames(typeof(Refer.ElementType)).Length];

	public float[] ElementNormalUpRateArray { get { return elementNormalUpRateArray; } }
	public int[] ElementNormalUpFixedArray { get { return elementNormalUpFixedArray; } }
	//============================================


	//アクションスキルの属性上昇
	//============================================
	private float[] elementActionSkillUpRateArray = new float[System.Enum.GetNames(typeof(Refer.ElementType)).Length];
	/// <summary>
	/// Written by SetElementActionSkillUpValue when the first parameter selects action skills only.
	/// </summary>
	private int[] elementActionSkillUpFixedArray = new int[System.Enum.GetNames(typeof(Refer.ElementType)).Length];

	public float[] ElementActionSkillUpRateArray { get { return elementActionSkillUpRateArray; } }
	public int[] ElementActionSkillUpFixedArray { get { return elementActionSkillUpFixedArray; } }
	//============================================


	//攻撃速度UP
	//============================================
	private float attackSpeedUp;

	/// <summary>
	/// Always a rate from GetRateFromNums, because the ATTACKSPEED_UP case does not check
	/// valueType.
	/// </summary>
	public float AttackSpeedUp { get { return attackSpeedUp; } private set { attackSpeedUp = value; } }
	//============================================


	//移動速度UP
	//============================================
	private float moveSpeedUp;

	/// <summary>
	/// Like AttackSpeedUp, always a rate, whatever valueType says.
	/// </summary>
	public float MoveSpeedUp { get { return moveSpeedUp; } private set { moveSpeedUp = value; } }
	//============================================


	//バフ効果時間UP
	//============================================
	private float buffTimeUpRate;
	private float buffTimeUpValue;

	/// <summary>
	/// Only one of the rate and value fields is written for BUFFTIME_UP, chosen by valueType.
	/// </summary>
	public float BuffTimeUpRate { get { return buffTimeUpRate; } private set { buffTimeUpRate = value; } }
	public float BuffTimeUpValue { get { return buffTimeUpValue; } private set { buffTimeUpValue = value; } }
	//============================================


	//回復量UP
	//============================================
	private float healUpRate;
	private float healUpValue;

	public float HealUpRate { get { return healUpRate; } private set { healUpRate = value; } }
	public float HealUpValue { get { return healUpValue; } private set { healUpValue = value; } }
	//============================================


	//バリアUP
	//============================================
	private float shieldUpRate;
	private float shieldUpValue;

	public float ShieldUpRate { get { return shieldUpRate; } private set { shieldUpRate = value; } }
	public float ShieldUpValue { get { return shieldUpValue; } private set { shieldUpValue = value; } }
	//============================================


	//バリアSPR増加
	//============================================
	private float shieldSPRUpValue;
	/// <summary>
	/// Copied straight from the first parameter with no scaling.
	/// </summary>
	public float ShieldSPRUpValue { get { return shieldSPRUpValue; } private set { shieldSPRUpValue = value; } }
	//============================================


	//反撃SPR増加
	//============================================
	private float counterSPRUpValue;
	/// <summary>
	/// Raw first parameter; the second parameter goes to CounterSPRUpActionId.
	/// </summary>
	public float CounterSPRUpValue { get { return counterSPRUpValue; } private set { counterSPRUpValue = value; } }

	private int counterSPRUpActionId;
	public int CounterSPRUpActionId { get { return counterSPRUpActionId; } private set { counterSPRUpActionId = value; } }
	//============================================

	//バフキル(攻撃したキャラがバフ数に応じて有利になる)
	public KillParam OnKillBuff;

	//HPが最大のときキル(攻撃したキャラがHPMAXのときだけ)
	public KillSpecialParam OnKillSpecialBuff;

	//属性キル(指定属性でキルしたとき有利になる)
	public KillElementParam OnKillElementParam;

	/// <summary>
	/// A per-category pair of fractions set by SetActionSkillCategoryBuff from parameters times
	/// 0.01, so 20 becomes 0.2.
	/// </summary>
	public class ActionSkillCategoryBuff
	{
		public float atkUpRate;
		public float elementAtkUpRate;

		public ActionSkillCategoryBuff()
		{ }
	}

	/// <summary>
	/// One slot per Refer.ActionSkillCategory name. The slots start null, so
	/// InitActionSkillCategoryBuff must fill them before SetActionSkillCategoryBuff writes into
	/// them.
	/// </summary>
	private ActionSkillCategoryBuff[] actionSkillCategoryBuffArray = new ActionSkillCategoryBuff[System.Enum.GetNames(typeof(Refer.ActionSkillCategory)).Length];

	//状態異常魅了確率変化
	//============================================
	public bool HasStatusAilmentUp { get; private set; }
	public int StatusAilmentUpTarget { get; private set; }
	public int StatusAilmentUpAttack { get; private set; }
	public int StatusAilmentUpDef { get; private set; }
	public int StatusAilmentUpHit { get; private set; }

	public bool HasStatusAilmentDown { get; private set; }
	public int StatusAilmentDownTarget { get; private set; }
	public int StatusAilmentDownAttack { get; private set; }
	public int StatusAilmentDownDef { get; private set; }
	public int StatusAilmentDownHit { get; private set; }
	//============================================

	public class BadStatusKillerInfo
	{
		public bool IsActive;
		public float Ratio;
		/// <summary>
		/// -1 marks that no status is targeted; InitBadStatusKiller restores this value.
		/// </summary>
		public int TargetStatus = -1;

		public BadStatusKillerInfo()
		{
		}
	}

	public class MultiBadStatusKillerInfo
	{
		public bool IsActive;
		public float Ratio;
		/// <summary>
		/// Built by SetupMultiBadStatusKiller with a leading 0, so entry i equals parameter i for i
		/// of 1 or more.
		/// </summary>
		public List<int> TargetStatuses = new List<int>();

		public MultiBadStatusKillerInfo()
		{
		}
	}

	/// <summary>
	/// Created when the object is created, so the null checks in the Init and Setup methods find an
	/// object unless outside code has set this public field to null.
	/// </summary>
	public BadStatusKillerInfo BadStatusKiller = new BadStatusKillerInfo();

	public MultiBadStatusKillerInfo MultiBadStatusKiller = new MultiBadStatusKillerInfo();


	//状態異常キル
	//============================================
	// 状態異常ダメージ割合UP

	private void InitActionSkillCategoryBuff()
	{
		// Uses the count of enum names, so every name gets an object even if its slot is never
		// written.
		int categoryCount = System.Enum.GetNames(typeof(Refer.ActionSkillCategory)).Length;
		for (int i = 0; i < categoryCount; ++i)
		{
			actionSkillCategoryBuffArray[i] = new ActionSkillCategoryBuff();
		}
	}

	/// <summary>
	/// Returns the internal array itself, not a copy.
	/// </summary>
	public ActionSkillCategoryBuff[] GetActionSkillCategoryBuffArray() { return actionSkillCategoryBuffArray; }

	/// <summary>
	/// Returns the shared info object to inactive with no target and zero ratio. After
	/// construction, IsActive is true only if SetupBadStatusKiller ran.
	/// </summary>
	private void InitBadStatusKiller()
	{
		if (BadStatusKiller != null)
		{
			BadStatusKiller.IsActive = false;
			BadStatusKiller.TargetStatus = -1;
			BadStatusKiller.Ratio = 0.0f;
		}
	}

	private void InitMultiBadStatusKiller()
	{
		if (MultiBadStatusKiller != null)
		{
			MultiBadStatusKiller.IsActive = false;
			// Clear is skipped on an empty list; either way the list ends up empty before any
			// setup adds to it.
			if (MultiBadStatusKiller.TargetStatuses.Count > 0)
			{
				MultiBadStatusKiller.TargetStatuses.Clear();
			}
			MultiBadStatusKiller.Ratio = 0.0f;
		}
	}

	//============================================


	//============================================
	// 生命力を吸収
	public bool HasKillGain { get; private set; }
	/// <summary>
	/// KILL_GAIN stores positive amounts here and KILL_GUILTY stores negative ones; both also set
	/// HasKillGain.
	/// </summary>
	public float HPKillGainValue { get; private set; }
	public float HPKillGainRate { get; private set; }
	public float SPKillGainValue { get; private set; }
	public float SPKillGainRate { get; private set; }


	// バフを得る
	public bool HasKillBuff { get; private set; }

	/// <summary>
	/// Clears the flag but keeps an existing OnKillBuff object and the values in it. Only a null
	/// field gets a fresh KillParam with every amount at 0.
	/// </summary>
	public void InitKillBuff()
	{
		HasKillBuff = false;
		if (OnKillBuff == null)
		{
			OnKillBuff = new KillParam();
		}
	}

	// 特定の状態の場合
	public bool HasKillSpecialBuff { get; private set; }
	/// <summary>
	/// Same pattern as InitKillBuff: the flag is cleared and an existing object is kept as it is.
	/// </summary>
	public void InitKillSpecialBuff()
	{
		HasKillSpecialBuff = false;
		if (OnKillSpecialBuff == null)
		{
			OnKillSpecialBuff = new KillSpecialParam();
		}
	}

	// 属性ダメージキル
	public bool HasKillElementParam { get; private set; }
	/// <summary>
	/// Same pattern again: only a null OnKillElementParam is replaced.
	/// </summary>
	public void InitKillElementParam()
	{
		HasKillElementParam = false;
		if (OnKillElementParam == null)
		{
			OnKillElementParam = new KillElementParam();
		}
	}

	/// <summary>
	/// SetupKillBuffUp fills these with positive amounts and SetupKillBuffDown with negative ones;
	/// buffLimitCount comes from the first parameter in both.
	/// </summary>
	public class KillParam
	{
		public float atkUpRate;
		public float atkUpValue;
		public float defUpRate;
		public float defUpValue;
		public float hitUpRate;
		public float hitUpValue;
		/// <summary>
		/// Always a fraction (parameter / 100), even when the skill's valueType is Value.
		/// </summary>
		public float atkSpeedUpRate;
		public float moveSpeedUpRate;

		public int buffLimitCount;
	}

	/// <summary>
	/// Filled only for Rate skills whose first parameter is positive. spOffRate is stored as a
	/// negative fraction.
	/// </summary>
	public class KillSpecialParam
	{
		public float damageCutRate;
		public float attackSkillBuffRate;
		public float healUpRate;
		public float spOffRate;

		public int buffLimitCount;
	}

	/// <summary>
	/// The arrays are sized like the skill's element arrays. SetupKillElementUp writes only slots 1
	/// to 5.
	/// </summary>
	public class KillElementParam
	{
		public int buffLimitCount;

		public float[] ElementNormalUpRateArray = new float[System.Enum.GetNames(typeof(Refer.ElementType)).Length];
		public float[] ElementActionSkillUpRateArray = new float[System.Enum.GetNames(typeof(Refer.ElementType)).Length];
	}

	//============================================


	//反撃SP回復上昇
	//============================================
	private float counterSpRecoverValue;
	public float CounterSpRecoverValue { get { return counterSpRecoverValue; } private set { counterSpRecoverValue = value; } }
	//============================================

	//効果上昇系
	//============================================
	private float buffBoostRate;
	public float BuffBoostRate { get { return buffBoostRate; } private set { buffBoostRate = value; } }

	private float orchestraBuffBoostRate;
	public float OrchestraBuffBoostRate { get { return orchestraBuffBoostRate; } private set { orchestraBuffBoostRate = value; } }
	//============================================

	List<int> nums = new List<int>();

	/// <summary>
	/// Set first in the constructor, because the Setup methods branch on it.
	/// </summary>
	public int ValueType
	{
		get { return valueType; }
		private set { valueType = value; }
	}

	public int Category
	{
		get { return category; }
		private set { category = value; }
	}

	public float HpUpRate
	{
		get { return hpUpRate; }
		private set { hpUpRate = value; }
	}

	public float SpUpRate
	{
		get { return spUpRate; }
		private set { spUpRate = value; }
	}

	public float AtkUpRate
	{
		get { return atkUpRate; }
		private set { atkUpRate = value; }
	}

	public float DefUpRate
	{
		get { return defUpRate; }
		private set { defUpRate = value; }
	}

	public float HitUpRate
	{
		get { return hitUpRate; }
		private set { hitUpRate = value; }
	}

	public float HpUpValue
	{
		get { return hpUpValue; }
		private set { hpUpValue = value; }
	}

	public float SpUpValue
	{
		get { return spUpValue; }
		private set { spUpValue = value; }
	}

	public float AtkUpValue
	{
		get { return atkUpValue; }
		private set { atkUpValue = value; }
	}

	public float DefUpValue
	{
		get { return defUpValue; }
		private set { defUpValue = value; }
	}

	public float HitUpValue
	{
		get { return hitUpValue; }
		private set { hitUpValue = value; }
	}

	public float BackAttackDamageUpValue
	{
		get { return backAttackDamageUpValue; }
		private set { backAttackDamageUpValue = value; }
	}

	public float BackAttackDamageUpRate
	{
		get { return backAttackDamageUpRate; }
		private set { backAttackDamageUpRate = value; }
	}

	/// <summary>
	/// Unlike most stat properties here, this setter is public.
	/// </summary>
	public float SensorUpValue
	{
		get {return sensorUpValue;}
		set{sensorUpValue = value;}
	}

	public float SensorUpRate
	{
		get { return sensorUpRate; }
		set { sensorUpRate = value; }
	}

	public float DamageOffRate
	{
		get { return damageOffRate; }
		private set { damageOffRate = value; }
	}

	public float HpAbsorptionRate
	{
		get { return hpAbsorptionRate; }
		private set { hpAbsorptionRate = value; }
	}

	public float CounterRate
	{
		get { return counterRate; }
		private set { counterRate = value; }
	}

	public int HpRegenerationValue
	{
		get { return hpRegenerationValue; }
		private set { hpRegenerationValue = value; }
	}

	public float HpRegenerationRate
	{
		get { return hpRegenerationRate; }
		private set { hpRegenerationRate = value; }
	}

	public float SpOffRate
	{
		get { return spOffRate; }
		private set { spOffRate = value; }
	}

	public float SpLeakRate
	{
		get { return spLeakRate; }
		private set { spLeakRate = value; }
	}

	public float ActionSkillBuffRate
	{
		get { return actionSkillBuffRate; }
		private set { actionSkillBuffRate = value; }
	}

	/// <summary>
	/// Order matters here. ValueType must be set and the Init methods must run before
	/// SetupParameters, because it reads valueType and writes into objects those methods create or
	/// reset. SetupNums must fill nums first, because every setup reads it.
	/// </summary>
	public PassiveSkill(int skillId, string name, string description, int valueType, int num1, int num2, int num3, int num4, int num5, int num6)
	{
		ValueType = valueType;
		InitParam();
		InitLoneWolf();
		InitBadStatusKiller();
		InitMultiBadStatusKiller();
		InitActionSkillCategoryBuff();
		// Worked example: skillId 1234567 gives category 12.
		category = skillId / 100000;
		// 1234567 % 100000 = 34567, and / 100 gives 345. The lowest two digits drop out.
		subCatecory = skillId % 100000 / 100;
		SetupNums(num1, num2, num3, num4, num5, num6);
		SetupParameters();
	}

	/// <summary>
	/// パラメータ初期化
	/// </summary>
	private void InitParam()
	{
		// 状態異常無効パラメータ初期化
		//============================================
		IsBurningInvalid    = false;
		IsSlowInvalid       = false;
		IsShockInvalid      = false;
		IsPoisonInvalid     = false;
		IsDarkInvalid       = false;
		IsFreezeInvalid     = false;
		IsStunInvalid       = false;
		
		IsFireInvalid       = false;
		IsWaterInvalid      = false;
		IsThunderInvalid    = false;

		IsPreventStatusAilments = false;
		//============================================

		// ピンチパラメータ初期化
		//============================================
		HasPinch             = false;
		PinchHpRate          = 0.0f;
		PinchStatusBoostRate = 0.0f;
		//============================================

		// Enoughパラメータ初期化
		//============================================
		HasHpEnough             = false;
		EnoughHpRate            = 0.0f;
		EnoughStatusBoostRate   = 0.0f;
		//============================================
		// ピンチパラメータ初期化
		//============================================
		HasMultiPinch = false;
		MultiPinchHpRate = 0.0f;
		MultiPinchStatusBoostRate = 0.0f;
		MultiPinchAtkBoostRate = 0.0f;
		MultiPinchDefBoostRate = 0.0f;
		MultiPinchHitBoostRate = 0.0f;
		MultiPinchAtkSpeedBoostRate = 0.0f;
		MultiPinchMoveSpeedBoostRate = 0.0f;
		//============================================

		// Enoughパラメータ初期化
		//============================================
		HasMultiHpEnough = false;
		MultiEnoughHpRate = 0.0f;
		MultiEnoughStatusBoostRate = 0.0f;
		MultiEnoughAtkBoostRate = 0.0f;
		MultiEnoughDefBoostRate = 0.0f;
		MultiEnoughHitBoostRate = 0.0f;
		MultiEnoughAtkSpeedBoostRate = 0.0f;
		MultiEnoughMoveSpeedBoostRate = 0.0f;
		//============================================

		// 待ち伏せ + ガード成功率初期化
		//============================================
		HasPatience     = false;
		PatienceRate    = 0.0f;
		HasGuard        = false;
		//============================================

		// 即死成功率初期化
		//============================================
		HasInstantDeath = false;
		//============================================

		// 部族特攻初期化
		//============================================
		HasRaceKiller = false;
		RaceKillerGroupId = 0;
		//============================================

		// 部族グループUp初期化
		//============================================
		HasTribeGroupUp   = false;
		TribeGroupUpTribe = -1;
		TribeGroupUpHp    = 0;
		TribeGroupUpSp    = 0;
		TribeGroupUpAtk   = 0;
		TribeGroupUpDef   = 0;
		TribeGroupUpHit   = 0;

		// キルゲットParam初期化
		// =============================================
		HasKillGain = false;
		HPKillGainRate = 0.0f;
		HPKillGainValue = 0.0f;
		SPKillGainRate = 0.0f;
		SPKillGainValue = 0.0f;
		// These calls only clear the kill flags and create missing kill objects. Values already
		// inside existing objects are kept.
		InitKillBuff();
		InitKillSpecialBuff();
		InitKillElementParam();
		//============================================

		// センサー値設定初期化
		// =============================================
		sensorUpRate = 0.0f;
		sensorUpValue = 0.0f;


		counterSpRecoverValue = 0.0f;
		//============================================
		penetrateType = PenetrateType.NONE;
		EnableSpreadBuff = false;
	}

	/// <summary>
	/// 孤狼用パラメータ初期化.
	/// </summary>
	private void InitLoneWolf()
	{
		// 孤狼Up初期化
		//============================================
		HasLoneWolfUp   = false;
		LoneWolfUpHp    = 0;
		LoneWolfUpSp    = 0;
		LoneWolfUpAtk   = 0;
		LoneWolfUpDef   = 0;
		LoneWolfUpHit   = 0;
		//============================================
	}
	/// <summary>
	/// A -1 ends the list. Arguments (5, 10, -1, 7, -1, -1) give nums = [5, 10], and the 7 is
	/// dropped.
	/// </summary>
	private void SetupNums(int num1, int num2, int num3, int num4, int num5, int num6)
	{
		if (!SetupNum(num1)) return;
		if (!SetupNum(num2)) return;
		if (!SetupNum(num3)) return;
		if (!SetupNum(num4)) return;
		if (!SetupNum(num5)) return;
		if (!SetupNum(num6)) return;
	}

	/// <summary>
	/// 配列に値をセットアップします
	/// </summary>
	/// <returns> 値を配列に格納したらtrue、値(-1)の場合はfalse </returns>
	private bool SetupNum(int num)
	{
		// -1 is the end marker and is never stored, so nums can hold zero to six entries.
		if (num != -1)
		{
			nums.Add(num);
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Runs exactly one case per skill. An unknown category reaches default and leaves every field
	/// at its reset value. Categories with Rate/Value pairs write nothing when valueType is
	/// neither.
	/// </summary>
	private void SetupParameters()
	{
		switch (category)
		{
		//HP上昇
		case (int)Refer.PassiveSkillCategory.HPUP:
			// Rate reads the parameters as a fraction through GetRateFromNums; Value sums them as
			// raw numbers.
			if (ValueType == (int)Refer.ValueType.Rate)
			{
				SetupRateUp(ref hpUpRate);
			}
			else if (ValueType == (int)Refer.ValueType.Value)
			{
				SetupValueUp(ref hpUpValue);
			}
			break;
		case (int)Refer.PassiveSkillCategory.SPUP:
			if (ValueType == (int)Refer.ValueType.Rate)
			{
				SetupRateUp(ref spUpRate);
			}
			else if (ValueType == (int)Refer.ValueType.Value)
			{
				SetupValueUp(ref spUpValue);
			}
			break;
		case (int)Refer.PassiveSkillCategory.ATKUP:
			if (ValueType == (int)Refer.ValueType.Rate)
			{
				SetupRateUp(ref atkUpRate);
			}
			else if (ValueType == (int)Refer.ValueType.Value)
			{
				SetupValueUp(ref atkUpValue);
			}
			break;
		//被ダメージ軽減
		case (int)Refer.PassiveSkillCategory.DEFUP:
			if (ValueType == (int)Refer.ValueType.Rate)
			{
				SetupRateUp(ref defUpRate);
			}
			else if (ValueType == (int)Refer.ValueType.Value)
			{
				SetupValueUp(ref defUpValue);
			}
			break;
		case (int)Refer.PassiveSkillCategory.HITUP:
			if (ValueType == (int)Refer.ValueType.Rate)
			{
				SetupRateUp(ref hitUpRate);
			}
			else if (ValueType == (int)Refer.ValueType.Value)
			{
				SetupValueUp(ref hitUpValue);
			}
			break;
		//状態異常ブロック
		case (int)Refer.PassiveSkillCategory.STATUSBLOCK:
			// The subcategory, not the parameters, decides which immunity is set.
			SetupStatusBlock();
			break;
		//属性ダメージブロック
		case (int)Refer.PassiveSkillCategory.ELEMENTBLOCK:
			SetupElementBlock();
			break;
		//被ダメージカット
		case (int)Refer.PassiveSkillCategory.DAMAGECUT:
			// Always a rate, whatever valueType says; the same holds for the other single
			// SetupRateUp cases below.
			SetupRateUp(ref damageOffRate);
			break;
		//与ダメージHP吸収
		case (int)Refer.PassiveSkillCategory.HPABSORPTION:
			SetupRateUp(ref hpAbsorptionRate);
			break;
		//反撃率
		case (int)Refer.PassiveSkillCategory.COUNTERATTACK:
			SetupRateUp(ref counterRate);
			break;
		//HP(値で回復)
		case (int)Refer.PassiveSkillCategory.HPREGENERATION:
			// Reads only the first parameter.
			SetupHpRegen();
			break;
		//SPコスト減少
		case (int)Refer.PassiveSkillCategory.SPOFF:
			SetupRateUp(ref spOffRate);
			break;		
		//ボスSP消費
		case (int)Refer.PassiveSkillCategory.CONDITION_SP_LEAK:
			SetupRateUp(ref spLeakRate);
			break;	
		//条件バフ
		case (int)Refer.PassiveSkillCategory.CONDITIONBUFF:
			SetupConditionBuff();
			break;
		//マルチ条件バフ
		case (int)Refer.PassiveSkillCategory.CONDITION_MULTI_BUFF:
			SetupMultiConditionBuff();
			break;
		//待ち伏せ
		case (int)Refer.PassiveSkillCategory.PATIENCE:
			SetupPatience();
			break;
		//アクションスキルのバフ効果UP
		case (int)Refer.PassiveSkillCategory.ACTIONSKILLBUFF:
			SetupRateUp(ref actionSkillBuffRate);
			break;
		case (int)Refer.PassiveSkillCategory.PREVENT_STATUS_AILMENT:	//状態異常防止
			// Needs no parameters.
			IsPreventStatusAilments = true;
			break;
		case (int)Refer.PassiveSkillCategory.GUARD:						//ガードスキル
			SetupRateUp(ref guardRate);
			// The flag is set even when the rate works out to 0.
			HasGuard = true;
			break;
		case (int)Refer.PassiveSkillCategory.INSTANTDEATH:				//即死成功率
			SetupRateUp(ref instantDeathRate);
			HasInstantDeath = true;
			break;
		//属性攻撃力上昇＞火属性攻撃力上昇
		case (int)Refer.PassiveSkillCategory.FIRE_UP:
			// The first parameter selects normal attacks, action skills or both; the remaining
			// parameters give the amount.
			SetElementUpData((int)Refer.ElementType.Fire);
			break;
		//属性攻撃力上昇＞水属性攻撃力上昇
		case (int)Refer.PassiveSkillCategory.WATER_UP:
			SetElementUpData((int)Refer.ElementType.Water);
			break;
		//属性攻撃力上昇＞雷属性攻撃力上昇
		case (int)Refer.PassiveSkillCategory.THUNDER_UP:
			SetElementUpData((int)Refer.ElementType.Thunder);
			break;
		//属性攻撃力上昇＞全体属性攻撃力上昇
		case (int)Refer.PassiveSkillCategory.ALL_ELEMENTS_UP:
			SetElementUpData((int)Refer.ElementType.All);
			break;
		//属性ダメージ軽減＞全体属性ダメージ軽減
		case (int)Refer.PassiveSkillCategory.ALL_ELEMENTS_OFF:
			// AllOff writes into the same up arrays, under its own element slot.
			SetElementUpData((int)Refer.ElementType.AllOff);
			break;
		//部族特攻
		case (int)Refer.PassiveSkillCategory.RACE_KILLER:
			SetupRaceKiller();
			break;
		// 攻撃速度UP
		case (int)Refer.PassiveSkillCategory.ATTACKSPEED_UP:
			SetupRateUp(ref attackSpeedUp);
			break;
		// 移動速度UP
		case (int)Refer.PassiveSkillCategory.MOVESPEED_UP:
			SetupRateUp(ref moveSpeedUp);
			break;
		// HATE値増減割合
		case (int)Refer.PassiveSkillCategory.HATE_ADD:
			SetupHateAdd();
			break;
		// バフ効果時間UP
		case (int)Refer.PassiveSkillCategory.BUFFTIME_UP:
			if (ValueType == (int)Refer.ValueType.Rate)
			{
				SetupRateUp(ref buffTimeUpRate);
			}
			else if (ValueType == (int)Refer.ValueType.Value)
			{
				SetupValueUp(ref buffTimeUpValue);
			}
			break;
		// 回復量UP
		case (int)Refer.PassiveSkillCategory.HEAL_UP:
			if (ValueType == (int)Refer.ValueType.Rate)
			{
				SetupRateUp(ref healUpRate);
			}
			else if (ValueType == (int)Refer.ValueType.Value)
			{
				SetupValueUp(ref healUpValue);
			}
			break;
		// バリアUP
		case (int)Refer.PassiveSkillCategory.SHIELD_UP:
			if (ValueType == (int)Refer.ValueType.Rate)
			{
				SetupRateUp(ref shieldUpRate);
			}
			else if (ValueType == (int)Refer.ValueType.Value)
			{
				SetupValueUp(ref shieldUpValue);
			}
			break;
		// 略奪効果
		case (int)Refer.PassiveSkillCategory.SPOIL:
			// Writes negated HP/SP amounts through the same HpUp/SpUp fields that HPUP and SPUP
			// use.
			SetupSpoilParam();
			break;
		// 状態異常魅了確率Up
		case (int)Refer.PassiveSkillCategory.STATUS_UP:
			SetupStatusAilmentUp();
			break;
		// 状態異常魅了確率Down
		case (int)Refer.PassiveSkillCategory.STATUS_DOWN:
			SetupStatusAilmentDown();
			break;
		// 部族グループUp
		case (int)Refer.PassiveSkillCategory.TRIBE_GROUP_UP:
			SetupTribeGroupUp();
			break;

		// BS異常キル
		// ステータス吸収効果(旧：BS異常キル)
		case (int)Refer.PassiveSkillCategory.BAD_STATUS_KILLER:
			SetupBadStatusKiller();
			break;

		// マルチBS異常キル
		// ステータス吸収効果(旧：BS異常キル)
		case (int)Refer.PassiveSkillCategory.MULTI_BAD_STATUS_KILLER:
			SetupMultiBadStatusKiller();
			break;

		//センサーUP
		case (int)Refer.PassiveSkillCategory.SENSOR_UP:
			if (ValueType == (int)Refer.ValueType.Rate)
			{
				SetupRateUp(ref sensorUpRate);
			}
			else if (ValueType == (int)Refer.ValueType.Value)
			{
				SetupValueUp(ref sensorUpValue);
			}
			break;
		//キル時生命力を吸収
		case (int)Refer.PassiveSkillCategory.KILL_GAIN:
			SetupKillGain();
			break;
		// キル時責任発生
		case (int)Refer.PassiveSkillCategory.KILL_GUILTY:
			// Shares the KILL_GAIN fields but stores negated values.
			SetupKillGuilty();
			break;
		//孤狼Up
		case (int)Refer.PassiveSkillCategory.LONE_WOLF_UP:
			SetupLoneWolfUp();
			break;
		// キル時バフUP
		case (int)Refer.PassiveSkillCategory.KILL_BUFF_UP:
			SetupKillBuffUp();
			break;
		// キル時デバフUP
		case (int)Refer.PassiveSkillCategory.KILL_BUFF_DOWN:
			// Shares OnKillBuff with KILL_BUFF_UP and stores negative amounts.
			SetupKillBuffDown();
			break;
		// 貫通効果（物理無効貫通）
		case (int)Refer.PassiveSkillCategory.PENETRATE:
			SetupPenetrateParam();
			break;


		case (int)Refer.PassiveSkillCategory.SHIELD_SPR_UP:
			SetupShieldSPRUp();
			break;
		case (int)Refer.PassiveSkillCategory.CONDITION_SP_OFF:
			// Writes into the multi pinch/enough fields also used by CONDITION_MULTI_BUFF.
			SetupCondSPOff();
			break;
		case (int)Refer.PassiveSkillCategory.JOB_GROUP_UP:
			SetupJobGroupUp();
			break;
		case (int)Refer.PassiveSkillCategory.COUNTER_SPR_UP:
			SetupCounterSPRUp();
			break;
		case (int)Refer.PassiveSkillCategory.CONDITION_ACTIONSKILL_BUFF:
			SetupCondActionSkillBuff();
			break;
		case (int)Refer.PassiveSkillCategory.BUFF_CASTER:
			SetupBaffCaster();
			break;
		case (int)Refer.PassiveSkillCategory.CONDITION_REGEN:
			SetupCondRegen();
			break;
		case (int) Refer.PassiveSkillCategory.COUNTER_SP_RECOVER_UP:
			// Always a summed raw value, whatever valueType says.
			SetupValueUp(ref counterSpRecoverValue);
			break;
		case (int) Refer.PassiveSkillCategory.KILL_SPECIAL_BUFF_UP:
			SetupKillSpecialBuffUp();
			break;
		// 「効果上昇」スキル
		case (int) Refer.PassiveSkillCategory.EFFECT_BOOST:
			SetupBuffBoostRate();
			break;
		case (int) Refer.PassiveSkillCategory.ACTIONSKILLCATEGORY_BUFF:
			SetActionSkillCategoryBuff();
			break;
		case (int)Refer.PassiveSkillCategory.BACK_ATTACK_DAMAGE_UP:
			if(ValueType == (int)Refer.ValueType.Rate){
				SetupRateUp(ref backAttackDamageUpRate);
			}else if(ValueType == (int)Refer.ValueType.Value){
				SetupValueUp(ref backAttackDamageUpValue);
			}
			break;
		case (int) Refer.PassiveSkillCategory.KILL_ELEMENTUP:
			SetupKillElementUp();
			break;

		default:
			break;
		}
	}

	private void SetupRateUp(ref float rate)
	{
		// Overwrites the target field, so any earlier value is lost.
		rate = GetRateFromNums();
	}

	/// <summary>
	/// Overwrites the target with the raw sum of all parameters.
	/// </summary>
	private void SetupValueUp(ref float value)
	{
		value = GetValueFromNums();
	}

	/// <summary>
	/// Keys on the subcategory only. An unknown subcategory sets nothing.
	/// </summary>
	private void SetupStatusBlock()
	{
		switch (subCatecory)
		{
		case (int)Refer.StatusBlockCategory.BURNING:
			IsBurningInvalid = true;
			break;
		case (int)Refer.StatusBlockCategory.SLOW:
			IsSlowInvalid = true;
			break;
		case (int)Refer.StatusBlockCategory.SHOCK:
			IsShockInvalid = true;
			break;
		case (int)Refer.StatusBlockCategory.POISON:
			IsPoisonInvalid = true;
			break;
		case (int)Refer.StatusBlockCategory.DARK:
			IsDarkInvalid = true;
			break;
		case (int)Refer.StatusBlockCategory.FREEZE:
			IsFreezeInvalid = true;
			break;
		case (int)Refer.StatusBlockCategory.STUN:
			IsStunInvalid = true;
			break;
		case (int)Refer.StatusBlockCategory.SPPOISON:
			IsSpPoisonInvalid = true;
			break;
		case (int)Refer.StatusBlockCategory.SKILLBAN:
			IsSkillBanInvalid = true;
			break;
		case (int)Refer.StatusBlockCategory.CONVERSION:
			IsConversionInvalid = true;
			break;
		default:
			break;
		}
	}

	private void SetupElementBlock()
	{
		// Same pattern as SetupStatusBlock, for the three element immunities.
		switch (subCatecory)
		{
		case (int)Refer.ElementBlockCategory.FIRE:
			IsFireInvalid = true;
			break;
		case (int)Refer.ElementBlockCategory.WATER:
			IsWaterInvalid = true;
			break;
		case (int)Refer.ElementBlockCategory.THUNDER:
			IsThunderInvalid = true;
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Needs at least two parameters, because the List indexer throws ArgumentOutOfRangeException
	/// past the end. nums[0] is the threshold and nums[1] the boost, both divided by 100: 30 and 20
	/// give 0.3 and 0.2.
	/// </summary>
	private void SetupConditionBuff()
	{
		switch (subCatecory)
		{
		case (int)Refer.ConditionBuffCategory.PINCH:
			if (nums[0] != -1)
			{
				PinchHpRate = nums[0] / 100.0f;

				if (nums[1] != -1)
				{
					PinchStatusBoostRate = nums[1] / 100.0f;
					HasPinch = true;
				}
			}
			break;
		case (int)Refer.ConditionBuffCategory.ENOUGH:
			if (nums[0] != -1)
			{
				EnoughHpRate = nums[0] / 100.0f;

				if (nums[1] != -1)
				{
					EnoughStatusBoostRate = nums[1] / 100.0f;
					HasHpEnough = true;
				}
			}
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Needs all six parameters. The flag turns on as soon as any one boost is present. Example:
	/// [25, 10, 0, 0, 0, 0] gives an HP threshold of 0.25, an attack boost of 0.1 and zero boosts
	/// elsewhere, with the flag on. MultiPinchStatusBoostRate is not written here.
	/// </summary>
	private void SetupMultiConditionBuff()
	{
		switch (subCatecory)
		{
		case (int)Refer.ConditionMultiBuffCategory.MULTI_PINCH:
			if (nums[0] != -1)
			{
				MultiPinchHpRate = nums[0] / 100.0f;

				if (nums[1] != -1)
				{
					MultiPinchAtkBoostRate = nums[1] / 100.0f;
					HasMultiPinch = true;
				}
				if (nums[2] != -1)
				{
					MultiPinchDefBoostRate = nums[2] / 100.0f;
					HasMultiPinch = true;
				}
				if (nums[3] != -1)
				{
					MultiPinchHitBoostRate = nums[3] / 100.0f;
					HasMultiPinch = true;
				}
				if (nums[4] != -1)
				{
					MultiPinchAtkSpeedBoostRate = nums[4] / 100.0f;
					HasMultiPinch = true;
				}
				if (nums[5] != -1)
				{
					MultiPinchMoveSpeedBoostRate = nums[5] / 100.0f;
					HasMultiPinch = true;
				}
			}
			break;
		case (int)Refer.ConditionMultiBuffCategory.MULTI_ENOUGH:
			if (nums[0] != -1)
			{
				MultiEnoughHpRate = nums[0] / 100.0f;

				if (nums[1] != -1)
				{
					MultiEnoughAtkBoostRate = nums[1] / 100.0f;
					HasMultiHpEnough = true;
				}
				if (nums[2] != -1)
				{
					MultiEnoughDefBoostRate = nums[2] / 100.0f;
					HasMultiHpEnough = true;
				}
				if (nums[3] != -1)
				{
					MultiEnoughHitBoostRate = nums[3] / 100.0f;
					HasMultiHpEnough = true;
				}
				if (nums[4] != -1)
				{
					MultiEnoughAtkSpeedBoostRate = nums[4] / 100.0f;
					HasMultiHpEnough = true;
				}
				if (nums[5] != -1)
				{
					MultiEnoughMoveSpeedBoostRate = nums[5] / 100.0f;
					HasMultiHpEnough = true;
				}

			}
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Copies four raw parameters without scaling, so at least four are needed; the flag is set
	/// unconditionally.
	/// </summary>
	private void SetupStatusAilmentUp()
	{
		HasStatusAilmentUp = true;
		StatusAilmentUpTarget = nums[0];
		StatusAilmentUpAttack = nums[1];
		StatusAilmentUpDef = nums[2];
		StatusAilmentUpHit = nums[3];
	}
	/// <summary>
	/// Mirror of SetupStatusAilmentUp for the Down fields.
	/// </summary>
	private void SetupStatusAilmentDown()
	{
		HasStatusAilmentDown = true;
		StatusAilmentDownTarget = nums[0];
		StatusAilmentDownAttack = nums[1];
		StatusAilmentDownDef = nums[2];
		StatusAilmentDownHit = nums[3];
	}

	private void SetupPatience()
	{
		// Example: 40 gives PatienceRate 0.4 with HasPatience set.
		if (nums[0] != -1)
		{
			HasPatience = true;
			PatienceRate = nums[0] / 100.0f;
		}
	}

	/// <summary>
	/// Two scalings, chosen by a player flag. With the flag set, only the first two positive
	/// parameters count, combined as first times 10 plus second, times 0.001. Otherwise every
	/// parameter is summed and divided by 100.
	/// </summary>
	private float GetRateFromNums()
	{
		// The flag is read while the skill is built. If the singleton, the player or its info is
		// missing, the summed branch is used.
		if (   Singleton<GlobalDataManager>.IsValid()
			&& null != Singleton<GlobalDataManager>.I.m_Player
			&& null != Singleton<GlobalDataManager>.I.m_Player.info
			&& Singleton<GlobalDataManager>.I.m_Player.info.psRateFlag)
		{
			int totalParam;

			totalParam = 0;
			// Example: nums [12, 5] gives 12 * 10 + 5 = 125, and 125 * 0.001 = 0.125. Zero or
			// negative entries are skipped, and parameters beyond the second are ignored.
			if (0 < nums.Count && 0 < nums[0])
			{
				totalParam += nums[0] * 10;
			}
			if (1 < nums.Count && 0 < nums[1])
			{
				totalParam += nums[1];
			}
			return totalParam * 0.001f;
		}
		else
		{
			// Adds every parameter, negatives included, and divides by 100: [12, 5] gives 17 / 100
			// = 0.17. An empty nums gives 0.
			int totalParam = 0;
			foreach (int param in nums)
			{
				totalParam += param;
			}
			return totalParam / 100.0f;
		}
	}

	private float GetValueFromNums()
	{
		// Sums every parameter and returns the total as a float: [100, 50] gives 150. An empty
		// nums gives 0.
		int totalParam = 0;

		foreach (int param in nums)
		{
			totalParam += param;
		}

		return totalParam;
	}

	private float GetRateFromNumsForElement()
	{
		int totalParam = 0;

		for(int i = 0; i < nums.Count; i++)
		{
			// Index 0 is the selector that SetElementUpData reads, so it is skipped.
			if(i == 0) continue;

			int param = nums[i];
			totalParam += param;
		}

		// Example: [3, 250, 50] gives (250 + 50) / 10000 = 0.03.
		return totalParam / 10000.0f;
	}

	/// <summary>
	/// Same skip of index 0, with no scaling: [3, 250, 50] gives 300.
	/// </summary>
	private float GetFixedValueFromNumsForElement()
	{
		int totalParam = 0;
		
		for(int i = 0; i < nums.Count; i++)
		{
			if(i == 0) continue;

			int param = nums[i];
			totalParam += param;
		}
		
		return totalParam;
	}

	private void SetElementUpData(int elementType)
	{
		// A selector with no case writes nothing.
		int switchValue = nums[0];
		switch (switchValue)
		{
			//通常攻撃の属性上昇
			case (int)Refer.PassiveSkillElementUpProperty.NORMALATTACK:
				SetElementNormalUpValue(elementType);
				break;
			//アクションスキルの属性上昇
			case (int)Refer.PassiveSkillElementUpProperty.ACTIONSKILL:
				SetElementActionSkillUpValue(elementType);
				break;
			//通常攻撃とアクションスキル属性上昇
			case (int)Refer.PassiveSkillElementUpProperty.NORMALATTACK_AND_ACTIONSKILL:
				SetElementUpValue(elementType);
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Writes one slot of the normal-attack arrays; other elements keep their values.
	/// </summary>
	private void SetElementNormalUpValue(int elementType)
	{
		//属性上昇割合
		if (ValueType == (int)Refer.ValueType.Rate)
		{
			float elementUpRate = GetRateFromNumsForElement();
			elementNormalUpRateArray[elementType] = elementUpRate;
		}
		//属性上昇数値
		else if (ValueType == (int)Refer.ValueType.Value)
		{
			// The integer sum passes through float and back through Util.Ftoi before it is stored.
			int elementUpFixed = Util.Ftoi(GetFixedValueFromNumsForElement());
			elementNormalUpFixedArray[elementType] = elementUpFixed;
		}
	}

	/// <summary>
	/// Same as SetElementNormalUpValue, but for the action-skill arrays.
	/// </summary>
	private void SetElementActionSkillUpValue(int elementType)
	{
		//属性上昇割合
		if (ValueType == (int)Refer.ValueType.Rate)
		{
			float elementUpRate = GetRateFromNumsForElement();
			elementActionSkillUpRateArray[elementType] = elementUpRate;
		}
		//属性上昇数値
		else if (ValueType == (int)Refer.ValueType.Value)
		{
			int elementUpFixed = Util.Ftoi(GetFixedValueFromNumsForElement());
			elementActionSkillUpFixedArray[elementType] = elementUpFixed;
		}
	}

	/// <summary>
	/// Same again, for the arrays that cover both normal attacks and action skills.
	/// </summary>
	private void SetElementUpValue(int elementType)
	{
		//属性上昇割合
		if (ValueType == (int)Refer.ValueType.Rate)
		{
			float elementUpRate = GetRateFromNumsForElement();
			elementUpRateArray[elementType] = elementUpRate;
		}
		//属性上昇数値
		else if (ValueType == (int)Refer.ValueType.Value)
		{
			int elementUpFixed = Util.Ftoi(GetFixedValueFromNumsForElement());
			elementUpFixedArray[elementType] = elementUpFixed;
		}
	}

	private void SetupRaceKiller()
	{
		// Zero or negative leaves HasRaceKiller false.
		if (nums[0] > 0)
		{
			raceKillerGroupId = nums[0];
			HasRaceKiller = true;
		}
	}

	private void SetupHpRegen()
	{
		// Value stores nums[0] as is; Rate divides it by 100, so 5 becomes 0.05.
		switch ((Refer.ValueType)valueType)
		{
		case Refer.ValueType.Value:
			HpRegenerationValue = nums[0];
			break;
		case Refer.ValueType.Rate:
			HpRegenerationRate = nums[0] / 100.0f;
			break;
		default:
			break;
		}
	}

	//  HATE値増減割合
	//============================================

	/// <summary>
	/// HATEの増減割合の値をセット
	/// 増減の判断はマイナスがつくかどうか。
	/// </summary>
	private void SetupHateAdd()
	{
		// Example: Rate with -20 gives HateAddRate -0.2. Value stores the number unscaled.
		switch ((Refer.ValueType)valueType)
		{
		case Refer.ValueType.Value:
			HateAddValue = nums[0];
			break;
		case Refer.ValueType.Rate:
			HateAddRate = nums[0] / 100.0f;
			break;
		default:
			break;
		}
	}
	//============================================


	//略奪効果
	//============================================
	private void SetupSpoilParam()
	{
		{
			// Both pairs are zeroed first, so the subtraction below starts from 0 and leaves the
			// negated parameter.
			float value = 0.0f;

			SpUpRate = value;
			HpUpRate = value;
		}

		{
			float value = 0.0f;

			SpUpValue = value;
			HpUpValue = value;
		}

		// Example: Rate with [10, 5] gives HpUpRate -0.1 and SpUpRate -0.05. This needs two
		// parameters.
		switch ((Refer.ValueType)valueType)
		{
		case Refer.ValueType.Value:
			HpUpValue -= nums[0];
			SpUpValue -= nums[1];
			break;
		case Refer.ValueType.Rate:
			HpUpRate -= nums[0] / 100.0f;
			SpUpRate -= nums[1] / 100.0f;
			break;
		default:
			break;
		}
	}
	//============================================


	// 部族グループUp
	//============================================
	private void SetupTribeGroupUp()
	{
		// Requires all six parameters; with fewer, nothing is set and HasTribeGroupUp stays false.
		// nums[0] picks the tribe, and the rest are raw stat amounts.
		if (nums.Count >= 6)
		{
			HasTribeGroupUp = true;
			TribeGroupUpTribe = nums[0];
			TribeGroupUpHp = nums[1];
			TribeGroupUpSp = nums[2];
			TribeGroupUpAtk = nums[3];
			TribeGroupUpDef = nums[4];
			TribeGroupUpHit = nums[5];

		}
	}
	//============================================


	// 孤狼Up
	//============================================
	private void SetupLoneWolfUp()
	{
		// Six parameters must be present, but nums[0] is not read.
		if (nums.Count >= 6)
		{
			HasLoneWolfUp = true;
			LoneWolfUpHp = nums[1];
			LoneWolfUpSp = nums[2];
			LoneWolfUpAtk = nums[3];
			LoneWolfUpDef = nums[4];
			LoneWolfUpHit = nums[5];

		}
	}
	//============================================

	private void SetupBadStatusKiller()
	{
		// nums[0] is the target and nums[1] a percentage: 25 becomes 0.25.
		if (BadStatusKiller != null)
		{
			BadStatusKiller.IsActive = true;
			BadStatusKiller.TargetStatus = nums[0];
			BadStatusKiller.Ratio = nums[1] / 100.0f;
		}
	}

	private void SetupMultiBadStatusKiller()
	{
		if (MultiBadStatusKiller != null)
		{
			MultiBadStatusKiller.IsActive = true;
			MultiBadStatusKiller.Ratio = nums[0] / 100.0f;
			// Example: nums [20, 3, 4] gives Ratio 0.2 and TargetStatuses [0, 3, 4]. This relies
			// on InitMultiBadStatusKiller having emptied the list.
			MultiBadStatusKiller.TargetStatuses.Add(0);
			for (int i = 1, max = nums.Count; i < max; ++i)
			{
				MultiBadStatusKiller.TargetStatuses.Add(nums[i]);
			}
		}
	}
	

	/// <summary>
	/// HasKillGain is set regardless of the values. Zero or negative parameters leave their field
	/// at 0, and valueTypes other than Rate and Value set only the flag. Needs two parameters.
	/// </summary>
	private void SetupKillGain()
	{
		HasKillGain = true;

		switch ((Refer.ValueType)valueType)
		{
		case Refer.ValueType.Value:
			if (nums[0] > 0)
			{
				HPKillGainValue = nums[0];
			}
			if (nums[1] > 0)
			{
				SPKillGainValue = nums[1];
			}
			break;
		case Refer.ValueType.Rate:
			if (nums[0] > 0)
			{
				HPKillGainRate = (nums[0] / 100.0f);
			}
			if (nums[1] > 0)
			{
				SPKillGainRate = (nums[1] / 100.0f);
			}
			break;
		}
	}

	// キル時ペナルティ効果
	private void SetupKillGuilty()
	{
		// Same checks as SetupKillGain with the values negated: Rate with 10 gives HPKillGainRate
		// -0.1.
		HasKillGain = true;

		switch ((Refer.ValueType)valueType)
		{
		case Refer.ValueType.Value:
			if (nums[0] > 0)
			{
				HPKillGainValue = -nums[0];
			}
			if (nums[1] > 0)
			{
				SPKillGainValue = -nums[1];
			}
			break;
		case Refer.ValueType.Rate:
			if (nums[0] > 0)
			{
				HPKillGainRate = (-nums[0] / 100.0f);
			}
			if (nums[1] > 0)
			{
				SPKillGainRate = (-nums[1] / 100.0f);
			}
			break;
		}
	}

	/// <summary>
	/// Needs six parameters. Zero or negative entries leave their fields as they were. Example:
	/// Value [3, 50, 0, 0, 10, 0] gives limit 3, atkUpValue 50 and atkSpeedUpRate 0.1.
	/// </summary>
	private void SetupKillBuffUp()
	{
		if (OnKillBuff != null)
		{
			HasKillBuff = true;

			if (nums[0] > 0)
			{
				OnKillBuff.buffLimitCount = nums[0];
			}
			switch ((Refer.ValueType)valueType)
			{
			case Refer.ValueType.Value:
				if (nums[1] > 0)
				{
					OnKillBuff.atkUpValue = nums[1];
				}
				if (nums[2] > 0)
				{
					OnKillBuff.defUpValue = nums[2];
				}
				if (nums[3] > 0)
				{
					OnKillBuff.hitUpValue = nums[3];
				}
				// Speed entries are divided by 100 in both branches.
				if (nums[4] > 0)
				{
					OnKillBuff.atkSpeedUpRate = (nums[4] / 100.0f);
				}
				if (nums[5] > 0)
				{
					OnKillBuff.moveSpeedUpRate = (nums[5] / 100.0f);
				}
				break;
			case Refer.ValueType.Rate:
				if (nums[1] > 0)
				{
					OnKillBuff.atkUpRate = nums[1] / 100.0f;
				}
				if (nums[2] > 0)
				{
					OnKillBuff.defUpRate = nums[2] / 100.0f;
				}
				if (nums[3] > 0)
				{
					OnKillBuff.hitUpRate = nums[3] / 100.0f;
				}
				if (nums[4] > 0)
				{
					OnKillBuff.atkSpeedUpRate = (nums[4] / 100.0f);
				}
				if (nums[5] > 0)
				{
					OnKillBuff.moveSpeedUpRate = (nums[5] / 100.0f);
				}
				break;
			default:
				break;
			}
		}
	}

	/// <summary>
	/// Mirror of SetupKillBuffUp. Parameters must still be positive, and the stored amounts are
	/// negated, so Rate 20 gives atkUpRate -0.2.
	/// </summary>
	private void SetupKillBuffDown()
	{
		if (OnKillBuff != null)
		{
			HasKillBuff = true;

			if (nums[0] > 0)
			{
				OnKillBuff.buffLimitCount = nums[0];
			}
			switch ((Refer.ValueType)valueType)
			{
			case Refer.ValueType.Value:
				if (nums[1] > 0)
				{
					OnKillBuff.atkUpValue = -nums[1];
				}
				if (nums[2] > 0)
				{
					OnKillBuff.defUpValue = -nums[2];
				}
				if (nums[3] > 0)
				{
					OnKillBuff.hitUpValue = -nums[3];
				}
				if (nums[4] > 0)
				{
					OnKillBuff.atkSpeedUpRate = (-nums[4] / 100.0f);
				}
				if (nums[5] > 0)
				{
					OnKillBuff.moveSpeedUpRate = (-nums[5] / 100.0f);
				}
				break;
			case Refer.ValueType.Rate:
				if (nums[1] > 0)
				{
					OnKillBuff.atkUpRate = -nums[1] / 100.0f;
				}
				if (nums[2] > 0)
				{
					OnKillBuff.defUpRate = -nums[2] / 100.0f;
				}
				if (nums[3] > 0)
				{
					OnKillBuff.hitUpRate = -nums[3] / 100.0f;
				}
				if (nums[4] > 0)
				{
					OnKillBuff.atkSpeedUpRate = (-nums[4] / 100.0f);
				}
				if (nums[5] > 0)
				{
					OnKillBuff.moveSpeedUpRate = (-nums[5] / 100.0f);
				}
				break;
			default:
				break;
			}
		}
	}

	// 貫通効果
	private void SetupPenetrateParam()
	{
		// A negative selector leaves penetrateType at NONE.
		if (nums[0] <= -1)
		{
			return;
		}

		int switchValue = nums[0];
		// A selector with no case also leaves NONE.
		switch (switchValue)
		{
		case (int)Refer.PenetrateParamProperty.ALWAYS_NORMAL:
			this.penetrateType = PenetrateType.ALWAYS;
			break;
		case (int)Refer.PenetrateParamProperty.ONCRITICAL:
			this.penetrateType = PenetrateType.ONCRITICAL;
			break;
		case (int)Refer.PenetrateParamProperty.ALWAYS_IGNORE_REGIST:
			this.penetrateType = PenetrateType.ALWAYS_IGNORE_REGIST;
			break;
		case (int)Refer.PenetrateParamProperty.ONCRITICAL_IGNORE_REGIST:
			this.penetrateType = PenetrateType.ONCRITICAL_IGNORE_REGIST;
			break;
		}
	}

	private void SetupShieldSPRUp()
	{
		// Raw first parameter, unscaled.
		ShieldSPRUpValue = nums[0];
	}

	/// <summary>
	/// Uses ConditionBuffCategory subcategories and the threshold fields shared with
	/// SetupMultiConditionBuff; only the SP boost fields belong to this category alone.
	/// </summary>
	private void SetupCondSPOff()
	{
		switch (subCatecory)
		{
			case (int)Refer.ConditionBuffCategory.PINCH:
				if (nums[0] != -1)
				{
					MultiPinchHpRate = nums[0] / 100.0f;

					if (nums[1] != -1)
					{
						MultiPinchSpBoostRate = nums[1] / 100.0f;
						HasMultiPinch = true;
					}
				}
				break;
			case (int)Refer.ConditionBuffCategory.ENOUGH:
				if (nums[0] != -1)
				{
					MultiEnoughHpRate = nums[0] / 100.0f;

					if (nums[1] != -1)
					{
						MultiEnoughSpBoostRate = nums[1] / 100.0f;
						HasMultiHpEnough = true;
					}
				}
				break;
			default:
				break;
		}
	}

	// 職業グループUp
	//============================================
	private void SetupJobGroupUp()
	{
		// Same shape as SetupLoneWolfUp: six parameters are required and the first is not read.
		if (nums.Count >= 6)
		{
			HasJobGroupUp = true;
			JobGroupUpHp = nums[1];
			JobGroupUpSp = nums[2];
			JobGroupUpAtk = nums[3];
			JobGroupUpDef = nums[4];
			JobGroupUpHit = nums[5];
		}
	}
	//============================================

	private void SetupCounterSPRUp()
	{
		// Needs two parameters; both are stored raw.
		CounterSPRUpValue = nums[0];
		CounterSPRUpActionId = nums[1];
	}

	/// <summary>
	/// アクション条件バフ.
	/// </summary>
	private void SetupCondActionSkillBuff()
	{
		switch (subCatecory)
		{
		case (int)Refer.ConditionBuffCategory.PINCH:
			if (nums[0] != -1)
			{
				MultiPinchSpRate = nums[0] / 100.0f;

				// Both boosts must be present for the flag to be set; the threshold is stored
				// either way.
				if (nums[1] != -1 && nums[2] != -1)
				{
					MultiSpPinchAttackBoostRate = nums[1] / 100.0f;
					MultiSpPinchActionBoostRate = nums[2] / 100.0f;
					HasMultiSpPinch = true;
				}
			}
			break;
		case (int)Refer.ConditionBuffCategory.ENOUGH:
			if (nums[0] != -1)
			{
				MultiEnoughSpRate = nums[0] / 100.0f;

				if (nums[1] != -1 && nums[2] != -1)
				{
					MultiSpEnoughAttackBoostRate = nums[1] / 100.0f;
					MultiSpEnoughActionBoostRate = nums[2] / 100.0f;
					HasMultiSpEnough = true;
				}
			}
			break;
		default:
			break;
		}
	}

	private void SetupBaffCaster()
	{
		// Needs no parameters.
		EnableSpreadBuff = true;
	}

	/// <summary>
	/// Needs five parameters. The subcategory is cast to the condition type, and nums[1] is cast to
	/// Refer.ValueType using that enum's numbering. Example: nums[0] = 50 gives conditionRate 0.5.
	/// </summary>
	private void SetupCondRegen()
	{
		ConditionRegenDescription = new PassiveSkillConditionRegen.Description();
		ConditionRegenDescription.conditionkType = (PassiveSkillConditionRegen.ConditionType)subCatecory;
		ConditionRegenDescription.conditionRate = nums[0] / 100.0f;
		ConditionRegenDescription.valueType = (Refer.ValueType)nums[1];
		ConditionRegenDescription.value = nums[2];
		// Interval and effect are set only when positive; otherwise they keep the Description's
		// initial values.
		if (nums[3] > 0)
		{
			ConditionRegenDescription.interval = nums[3];
		}
		if (nums[4] > 0)
		{
			ConditionRegenDescription.effect = (EffectManager.Effect)nums[4];
		}
    }

	private void SetupKillSpecialBuffUp()
	{
		if (OnKillSpecialBuff != null)
		{
			// Rate only. A first parameter of 0 or less leaves HasKillSpecialBuff false and writes
			// nothing.
			if (nums[0] <= 0 || valueType != (int)Refer.ValueType.Rate)
			{
				return;
			}

			HasKillSpecialBuff = true;

			//バフ回数
			OnKillSpecialBuff.buffLimitCount = nums[0];

			//被ダメージカット
			if (nums[1] > 0)
			{
				// Example: 20 times 0.01 gives 0.2. The next two rates follow the same scaling.
				OnKillSpecialBuff.damageCutRate = nums[1] * 0.01f;
			}

			//回復量UP
			if (nums[2] > 0)
			{
				OnKillSpecialBuff.healUpRate = nums[2] * 0.01f;
			}

			//アクションスキルのバフ効果UP
			if (nums[3] > 0)
			{
				OnKillSpecialBuff.attackSkillBuffRate = nums[3] * 0.01f;
			}

			//SPコスト減少
			if (nums[4] > 0)
			{
				// Stored negative: 15 becomes -0.15.
				OnKillSpecialBuff.spOffRate = nums[4] * -0.01f;
			}
		}
	}


	/// <summary>
	/// Needs six parameters. Example: [3, 50, 2, 1, 3, 9] gives limit 3 and 0.05 for elements 1 and
	/// 3 in both arrays, while element code 9 is ignored.
	/// </summary>
	private void SetupKillElementUp()
	{
		if (OnKillElementParam != null)
		{
			// バフ回数が0以下は無効
			if (nums[0] <= 0 || valueType != (int)Refer.ValueType.Rate)
			{
				return;
			}

			HasKillElementParam = true;

			// バフ回数
			OnKillElementParam.buffLimitCount = nums[0];
			// バフ値
			int buffvalue = nums[1];
			// 効果条件
			int ActionType = nums[2];

			// 属性タイプ（1〜5）
			for (int i = 3; i < 6; i++)
			{
				// Element codes outside 1 to 5 are skipped.
				if (nums[i] >= 1 && nums[i] < 6)
				{
					// 通常攻撃による属性攻撃力.UP
					if (ActionType == 0 || ActionType == 2)
					{
						// ActionType 0 writes normal attacks, 1 writes action skills and 2 writes
						// both; any other value writes nothing. buffvalue is scaled by 0.001, so
						// 50 becomes 0.05.
						OnKillElementParam.ElementNormalUpRateArray[(int)(nums[i])] = buffvalue * 0.001f;
					}
					// アクションスキルによる属性攻撃力UP
					if (ActionType == 1 || ActionType == 2)
					{
						OnKillElementParam.ElementActionSkillUpRateArray[(int)(nums[i])] = buffvalue * 0.001f;
					}
				}
			}
			
		}
	}

	/// <summary>
	/// 「効果上昇」スキルをセットアップ.
	/// </summary>
	private void SetupBuffBoostRate()
	{
		// Non-Rate skills leave both rates at 0.
		if (ValueType != (int)Refer.ValueType.Rate)
			return;

		// nums[0] is read without a count check, so at least one parameter is needed; 30 gives
		// 0.3.
		if (nums[0] > 0)
		{
			BuffBoostRate = nums[0] / 100.0f;
		}
		// The second parameter is optional and is checked against the count.
		if (nums.Count > 1 && nums[1] > 0)
		{
			OrchestraBuffBoostRate = nums[1] / 100.0f;
		}
	}

	/// <summary>
	/// Rate only; needs three parameters. Example: [2, 15, 10] gives slot 2 an atkUpRate of 0.15
	/// and an elementAtkUpRate of 0.1.
	/// </summary>
	private void SetActionSkillCategoryBuff()
	{
		if ((Refer.ValueType)valueType == Refer.ValueType.Rate)
		{
			int categoryIdx = nums[0];
			int count = System.Enum.GetNames(typeof(Refer.ActionSkillCategory)).Length;

			// An index outside the enum's name count writes nothing.
			if (categoryIdx >= 0 && categoryIdx < count)
			{
				actionSkillCategoryBuffArray[categoryIdx].atkUpRate = nums[1] * 0.01f;
				actionSkillCategoryBuffArray[categoryIdx].elementAtkUpRate = nums[2] * 0.01f;
			}
		}
	}
}
