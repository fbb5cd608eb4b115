/*
 * Sets up and holds a player character's combat stats, and handles a character change in both
 * directions. Awake resets every stat to a default, with HP at int.MaxValue.
 * SetupParameterFromUnitModel then computes HP, SP, attack, defense, shield, hit and agility from
 * the unit's card, weapon, town, guild and leader-skill rates, and scales the HP and SP trigger
 * thresholds of passive conditions from the result. Per-element bonus arrays grow through the Add
 * methods and are read through the Get methods. The normal and action-skill rate getters also add
 * the kill-buff stacks. A character change calls OnCompleteCharaChangeApper on the incoming player
 * and OnCompleteCharaChangeReturn on the outgoing one.
 */
using System;
using System.Collections.Generic;
using Galvitia;
using App.Network;
using ProtoType;
using UnityEngine;
using XsJson;

public partial class Player : Character {
	/// <summary>
	/// Fallback speeds, used when the per-weapon speed lists in the player info have no entry for
	/// this weapon type.
	/// </summary>
	private const float DefaultWalkSpeed = 2.5f;
	private const float DefaultRunSpeed = 3.5f;

	public static readonly XorFloat ShieldRecoverRate = (XorFloat)0.033333335f;
	public static readonly XorFloat ShieldBreakTimeMax = (XorFloat)0.0f;

	public const float DeadChangeNoDamageTime = 2.0f;

	private const float TIME_REGENERATION = 5f;

	/// <summary>
	/// Awake resets these to the defaults. SetupParameterFromUnitModel replaces each one only when
	/// its speed list is long enough.
	/// </summary>
	private float baseWalkSpeed = DefaultWalkSpeed;
	private float baseRunSpeed = DefaultRunSpeed;
	private int puppetRingleaderObjectId = -1; //!< ぬいぐるみの持ち主のスロット番号

	// SE
	public int motionType;

	public CardModel.Param.JobStyleScene jobStyleScene;

	private static readonly int MISS_ACTION_INDEX = 0;

	/// <summary>
	/// Found by bone name in Awake. Each stays null when the model has no bone with that name.
	/// </summary>
	private Transform attachHandR = null;
	private Transform attachHandL = null;
	private Transform footR = null;
	private Transform footL = null;
	private bool isSkillUsable = false;
	public Transform AttachHandR { get { return attachHandR; } }

	public int PlayerSlotNo {
		get;
		set;
	}

	public bool IsFirstAttack { get; set; }

	public bool IsHelper { get; set; }

	public bool IsEventHelper = false;
	public bool IsEventHelperAppearBoss = false;
	public UnitModel.Param unit = null;
	public ControllerBase prevPlayerController = null;
	public System.Collections.Generic.List<PassiveSkill> PassiveSkills { get; private set; }

	// ぬいぐるみフラグ
	public bool IsEnemyPuppet { get; set; }

	EffectController puppetEffectCtrl = null;

	#region シールド関連
	EffectController m_ShieldEffect;
	private Color m_ShieldEffectDefaultColor = Color.white;
	private float m_ShieldEffectDefaultAlphaPower = 1.571429f;	// シールドを張る前の状態のシールドエフェクトの見た目を調整します
	private bool isShielding = false;
	private float shieldGenerateEffectTimer = 0.0f;
	private float shieldHitEffectTimer = 0.0f;
	private float shieldHitEffectTimerMax = 0.33f;

	/// <summary>
	/// シールド値(耐久力)
	/// </summary>
	private XorFloat ShieldValueFloat { get; set; }

	/// <summary>
	/// シールド値(耐久力)
	/// </summary>
	public XorInt ShieldValue {
		// Reading truncates the float backing value toward zero, so 12.9 reads as 12. Writing
		// stores a whole number and drops any fraction held in the backing value.
		get {
			return (XorInt)((int)(float)ShieldValueFloat); 
		}
		set {
			ShieldValueFloat = (XorFloat)((int)value);
		}
	}

	/// <summary>
	/// シールド値(耐久力)の最大
	/// </summary>
	public XorInt ShieldValueMax { get; private set; }

	/// <summary>
	/// シールド破壊中?
	/// </summary>
	public bool IsShieldBreak { get; private set; }

	/// <summary>
	/// シールドブレイクタイム
	/// </summary>
	public XorFloat ShieldBreakTime { get; private set; }
	#endregion

	#region チャージ攻撃関連
	EffectController m_ChargeEffect = null;
	int chargeMode = -1;
	#endregion

	#region プレイヤーパッシブスキル適用
	public float SpCostReductionRate { get; private set; }
	private float spConditionRate = 0;
	private float spLeaderSkillRate = 0;

	/// <summary>
	/// Rate fields are fractional additions (0.1 means +10%) applied to the base stat. Value fields
	/// are flat amounts added after the rate. For example, attack 200 with atkUpRate 0.2 and
	/// atkUpValue 5 gives 245.
	/// </summary>
	private float hpUpRate = 0;
	private float spUpRate = 0;
	private float atkUpRate = 0;
	private float defUpRate = 0;
	private float hitUpRate = 0;
	private float hpUpValue = 0;
	private float spUpValue = 0;
	private float atkUpValue = 0;
	private float defUpValue = 0;
	private float hitUpValue = 0;

	public float DamageHpAbsorptionRate { get; private set; }
	public float CounterRate { get; private set; }
	private Dictionary<int, float> counterSPRUpValue = new Dictionary<int, float>();
	public float CounterSpRecoverValue { get; private set; }


	public float BackAttackDamageUpValue { get; private set; }
	public float BackAttackDamageUpRate { get; private set; }
	private float damageTakenOffRate = 0;
	public int hpRegenerationValue = 0;
	public float hpRegenerationRate = 0;
	private float hpRegenerationRateTimer = 0;

	private float sensorUpRate;
	private float sensorUpValue;

	private float hpKillGainValue;
	private float hpKillGainRate;
	private float spKillGainValue;
	private float spKillGainRate;
	private float shieldUpValue;
	private float shieldUpRate;
	private float shieldSPRUpValue;
	private bool hasKIllGain = false;
	/// <summary>
	/// Clears only the kill-gain HP and SP fields and the flag. The shield fields declared with
	/// them are left untouched.
	/// </summary>
	private void InitKillGainParams()
	{
		hpKillGainRate = 0;
		hpKillGainValue = 0;
		spKillGainRate = 0;
		spKillGainValue = 0;
		hasKIllGain = false;
	}

	PassiveSkill.PenetrateType m_penetrateType = PassiveSkill.PenetrateType.NONE;

	private bool isAttracted;
	private float attractRadius;
	private float attractSpeed;

	private bool hasKillBuff;
	private KillBuffParam OnKillBuff;
	public float tmpAttackSpeedUp = 0;
	private float killHealUpRate;
	private float killDamageCutRate;
	/// <summary>
	/// Creates the KillBuffParam only on the first call and reuses it afterwards. The element rate
	/// getters treat a null OnKillBuff as adding zero.
	/// </summary>
	private void InitKillBuff()
	{
		if (OnKillBuff == null)
		{
			OnKillBuff = new KillBuffParam();
		}
		OnKillBuff.Init();
		hasKillBuff = false;
	}

	public QuestGenerateModel.Handicap questHandicap = null;
	private int handicapSpr;
	public bool handicapSkillBanned = false; //!< 特性縛りが発動しているとき

	// スロットのアクションスキルを使わせない
	public List<int> HandicapBanSkillSlotList = new List<int>();

	// ステルス状態以外でターゲット可能か
	public override bool IsTargetable {
		// Stealth overrides the stored flag. Setting true while stealthed still reads false until
		// stealth ends, because the setter only writes the base value.
		get {
			if (IsStealth())
				return false;
			return base.IsTargetable;
		}
		set {
			base.IsTargetable = value;
		}
	}

	// 連動スキルを発動(自分を起点とした連動スキルの発動ができる)出来るか
	protected bool m_EnableSpreadReinforcement;
	public override bool EnableSpreadReinforcement {
		get {
			return m_EnableSpreadReinforcement;
		}
		protected set {
			m_EnableSpreadReinforcement = value;
		}
	}

	/// <summary>
	/// アクションスキル使用の反動上昇倍率 110%ならば0.1
	/// </summary>
	[SerializeField]private float _actionSkillBuffRate = 0f;
	public float ActionSkillBuffRate
	{
		get
		{
			return _actionSkillBuffRate;
		}
		// Every assignment clears the cached AI skill attack value first, including Awake's reset
		// to zero. A changed rate is therefore never read against a stale cache.
		private set
		{
			ClearCachedSkillAttackValueForAI();
			_actionSkillBuffRate = value;
		}
	}

	private float attackDamageUpRate = 0;//与ダメージ上昇% 110%なら0.1をかける
	public float AttackDamageUpRate
	{
		get
		{
			return attackDamageUpRate;
		}
		private set
		{
			attackDamageUpRate = value;
		}
	}

	private float actionUpRateTmp = 0f;
	/// <summary>
	/// アクションスキル使用の反動上昇倍率 110%ならば0.1
	/// </summary>
	public float ActionUpRate { get; set; }

	// チャージ中に獲得した方
	public float ChargeActionUpRate { get; set; }

	private float damageCutRateTmp = 0f;

	private bool hasGuard;
	private float guardRate;
	private float counterTime;
	private bool isGroundDamaged;
	private float groundDamageCounter;

	private readonly Color32 _spPoisonColor = new Color32(0, 120, 20, 255);

	/// <summary>
	/// Each array has one slot per name in Refer.ElementType and is indexed by the element's
	/// integer value. The Add methods index these arrays by the incoming array's positions, so the
	/// incoming array must not be longer.
	/// </summary>
	[SerializeField]private float[] elementUpRateArray = new float[Enum.GetNames(typeof(Refer.ElementType)).Length];
	public float[] ElementUpRateArray { get { return elementUpRateArray; } }
	[SerializeField]private int[] elementUpFixedArray = new int[Enum.GetNames(typeof(Refer.ElementType)).Length];
	public int[] ElementUpFixedArray { get { return elementUpFixedArray; } }
	[SerializeField]private float[] elementActionSkillUpRateArray = new float[Enum.GetNames(typeof(Refer.ElementType)).Length];
	public float[] ElementActionSkillUpRateArray { get { return elementActionSkillUpRateArray; } }
	[SerializeField]private int[] elementActionSkillUpFixedArray = new int[Enum.GetNames(typeof(Refer.ElementType)).Length];
	public int[] ElementActionSkillUpFixedArray { get { return elementActionSkillUpFixedArray; } }
	[SerializeField]private int[] elementNormalUpFixedArray = new int[Enum.GetNames(typeof(Refer.ElementType)).Length];
	public int[] ElementNormalUpFixedArray { get { return elementNormalUpFixedArray; } }
	[SerializeField]private float[] elementNormalUpRateArray = new float[Enum.GetNames(typeof(Refer.ElementType)).Length];
	public float[] ElementNormalUpRateArray { get { return elementNormalUpRateArray; } }

	/// <summary>
	/// 属性付与の割合(+10%なら0.1)
	/// </summary>
	public void AddElementUpRate(float[] upRateArray)
	{
		// Adds slot by slot. A shorter input leaves the remaining slots unchanged, so repeated
		// calls stack. For example, 0.1 then 0.05 for one element gives 0.15.
		for (int i = 0; i < upRateArray.Length; i++)
		{
			elementUpRateArray[i] += upRateArray[i];
		}
	}

	/// <summary>
	/// 属性アップの割合を取得する
	/// </summary>
	/// <param name="elementType">属性タイプ</param>
	/// <returns>属性付与の割合</returns>
	public float GetElementUpRate(int elementType)
	{
		return elementUpRateArray[elementType];
	}

	/// <summary>
	/// 属性付与をした際の攻撃力割合を取得する
	/// </summary>
	/// <param name="attackValue">属性付与のしてない攻撃力</param>
	/// <param name="elementType">属性タイプ</param>
	/// <returns>属性付与した攻撃力</returns>
	public int GetElementUpRateValue(int attackValue, int elementType)
	{
		float elementUpAttackRate = GetElementUpRate(elementType);
		// Returns only the bonus part, not attack plus bonus. For example, attack 1000 at rate 0.1
		// yields 100.
		return Util.Ftoi(attackValue * elementUpAttackRate);
	}

	/// <summary>
	/// 属性付与の固定値(+100なら100)
	/// </summary>
	/// <param name="upFixedArray"></param>
	public void AddElementUpFixed(int[] upFixedArray)
	{
		for (int i = 0; i < upFixedArray.Length; i++)
		{
			elementUpFixedArray[i] += upFixedArray[i];
		}
	}

	/// <summary>
	/// 属性アップの固定値を取得する
	/// </summary>
	/// <param name="elementType">属性タイプ</param>
	/// <returns>属性付与の固定値</returns>
	public int GetElementUpFixed(int elementType)
	{
		return elementUpFixedArray[elementType];
	}

	public void AddElementNormalUpRate(float[] upRateArray)
	{
		for (int i = 0; i < upRateArray.Length; i++)
		{
			elementNormalUpRateArray[i] += upRateArray[i];
		}
	}
	public float GetElementNormalUpRate(int elementType)
	{
		// Kill-buff stacks are added on top of the passive rate. For example, 0.1 from passives
		// plus 0.05 from kills gives 0.15.
		float killAdd = OnKillBuff == null ? 0 : OnKillBuff.addElementNormalUpRateArray[elementType];
		return elementNormalUpRateArray[elementType] + killAdd;
	}
	public int GetElementNormalUpRateValue(int attackValue, int elementType)
	{
		float elementNormalUpAttackRate = GetElementNormalUpRate(elementType);
		// As with the plain element rate, the result is the extra damage alone, with the base
		// attack not included.
		return Util.Ftoi(attackValue * (elementNormalUpAttackRate));
	}
	public void AddElementNormalUpFixed(int[] upFixedArray)
	{
		for (int i = 0; i < upFixedArray.Length; i++)
		{
			elementNormalUpFixedArray[i] += upFixedArray[i];
		}
	}
	public int GetElementNormalUpFixed(int elementType)
	{
		return elementNormalUpFixedArray[elementType];
	}

	public void AddElementActionSkillUpRate(float[] upRateArray)
	{
		for (int i = 0; i < upRateArray.Length; i++)
		{
			elementActionSkillUpRateArray[i] += upRateArray[i];
		}
	}
	public float GetElementActionSkillUpRate(int elementType)
	{
		// Action-skill element rates also include the kill-buff stacks, while the fixed-value
		// getters do not.
		float killAdd = OnKillBuff == null ? 0 : OnKillBuff.addElementActionSkillUpRateArray[elementType];
		return elementActionSkillUpRateArray[elementType] + killAdd;
	}
	public int GetElementActionSkillUpRateValue(int attackValue, int elementType)
	{
		float elementActionSkillUpAttackRate = GetElementActionSkillUpRate(elementType);
		return Util.Ftoi(attackValue * (elementActionSkillUpAttackRate));
	}
	public void AddElementActionSkillUpFixed(int[] upFixedArray)
	{
		for (int i = 0; i < upFixedArray.Length; i++)
		{
			elementActionSkillUpFixedArray[i] += upFixedArray[i];
		}
	}
	public int GetElementActionSkillUpFixed(int elementType)
	{
		return elementActionSkillUpFixedArray[elementType];
	}

	[SerializeField]private PassiveSkill.ActionSkillCategoryBuff[] actionSkillCategoryBuffArray = new PassiveSkill.ActionSkillCategoryBuff[Enum.GetNames(typeof(Refer.ActionSkillCategory)).Length];

	/// <summary>
	/// Fills every category slot with a fresh buff object. SetActionSkillCategoryBuff adds into
	/// these objects, so this must run before it, or it would dereference empty slots.
	/// </summary>
	private void InitActionSkillCategoryBuff()
	{
		var actionSkillCategoryTypeCount = Enum.GetNames(typeof(Refer.ActionSkillCategory)).Length;
		for (int i = 0; i < actionSkillCategoryTypeCount; i++)
		{
			actionSkillCategoryBuffArray[i] = new PassiveSkill.ActionSkillCategoryBuff();
		}
	}

	/// <summary>
	/// Accumulates rather than replaces, so several passive sources for one category add up.
	/// </summary>
	private void SetActionSkillCategoryBuff(PassiveSkill.ActionSkillCategoryBuff[] array)
	{
		for (int i = 0; i < array.Length; i++)
		{
			actionSkillCategoryBuffArray[i].atkUpRate += array[i].atkUpRate;
			actionSkillCategoryBuffArray[i].elementAtkUpRate += array[i].elementAtkUpRate;
		}
	}

	/// <summary>
	/// Looks the skill id up in ActionSkillTable.Datas and returns the accumulated attack rate of
	/// that skill's category. The id must exist in the table.
	/// </summary>
	public float GetActionSkillCategoryAtkBuffRate(int skillId)
	{
		ActionSkillTable.Data skillData = ActionSkillTable.Datas[skillId];
		return actionSkillCategoryBuffArray[(int)skillData.category].atkUpRate;
	}

	public float GetActionSkillCategoryElementAtkBuffRate(int skillId)
	{
		ActionSkillTable.Data skillData = ActionSkillTable.Datas[skillId];
		return actionSkillCategoryBuffArray[(int)skillData.category].elementAtkUpRate;
	}

	/// <summary>
	/// Action skills take their element from the hit data. Normal attacks use an active ElementUp
	/// status when present, and otherwise the equipped weapon's element.
	/// </summary>
	public Refer.ElementType GetElement(AttackTable.HitData hit, bool isActionSkill)
	{
		if (isActionSkill)
		{
			return (Refer.ElementType)hit.elem;
		}
		else
		{
			var elemUpGearEffect = GetStatus(Refer.Status.ElementUp) as CharacterStatusElementUp;
			if (elemUpGearEffect != null)
				return elemUpGearEffect.GetElement();

			return EquipWeapon.Element;
		}
	}

	/// <summary>
	/// Follows the same precedence as GetElement, so the element and its attack value always come
	/// from the same source.
	/// </summary>
	public int GetElementAttack(AttackTable.HitData hit, bool isActionSkill)
	{
		if (isActionSkill)
		{
			return hit.elemAtk;
		}
		else
		{
			var elemUpGearEffect = GetStatus(Refer.Status.ElementUp) as CharacterStatusElementUp;
			if (elemUpGearEffect != null)
				return elemUpGearEffect.GetElementAttack();

			return EquipWeapon.ElementAttack;
		} 
	}

	public XorInt PatienceHp { get; private set; }
	public bool HasPatience { get; private set; }

	public bool HasInstantDeath { get; private set; }
	public float InstantDeathRate { get; private set; }

	private float patienceRate = 100.0f;
	#endregion

	// プレイヤー個別の状態値
	public XorInt Sp { get; set; }
	public XorInt MaxSp { get; set; }
	public int ComboNum { get; private set; }
	public bool IsReturning { get; set; } //キャラチェンジのアニメーション中はtrue
	public bool IsAppearing { get; set; }
	public float NonTargetingTimer { get; set; }

	// 特殊ステータス切り替えの条件キャラスキル条件(HP)
	private List<PassiveSkillCondition> hpEnoughConditions = new List<PassiveSkillCondition> ();
	private List<PassiveSkillCondition> hpPinchConditions = new List<PassiveSkillCondition> ();
	// 特殊ステータス切り替えの条件キャラスキル条件(複合HP)
	private List<PassiveSkillMultiCondition> multiHpEnoughConditions = new List<PassiveSkillMultiCondition> ();
	private List<PassiveSkillMultiCondition> multiHpPinchConditions = new List<PassiveSkillMultiCondition> ();
	// 特殊ステータス切り替えの条件キャラスキル条件(複合SP)
	private List<PassiveSkillMultiSpCondition> multiSpEnoughConditions = new List<PassiveSkillMultiSpCondition> ();
	private List<PassiveSkillMultiSpCondition> multiSpPinchConditions = new List<PassiveSkillMultiSpCondition> ();

	// 状態異常による特殊ステータスの条件
	private List<StatusAilmentCondition> statusAilmentCondtions = new List<StatusAilmentCondition>();
	private List<StatusAilmentConditionDown> statusAilmentCondtionsDown = new List<StatusAilmentConditionDown>();

	/// <summary>
	/// Adds the kill-buff heal rate to whatever the base character computes.
	/// </summary>
	public override float GetHealUpRate()
	{
		float baseHealUpRate = base.GetHealUpRate();
		return baseHealUpRate + killHealUpRate;
	}

	/// <summary>
	/// The state machine is created and set to idle before any bone lookup, so a state exists even
	/// if later lookups find nothing.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		this.StateContext = new PlayerStateContext();
		this.StateContext.SetState(new CharacterStateIdle(this));

		attachHandR = this.SearchTransform("WepPos_R"); //アニメーション時の武器接続ボーン
		attachHandL = this.SearchTransform("WepPos_L"); //こちらも同様
		footR = this.SearchTransform("Foot_R");
		footL = this.SearchTransform("Foot_L");
		statusTransform = SearchTransform("Head");
		//nullならHPバーとSPバーの生成が出来なくなるので、無かったらキャラクター本体を使うようにしておく
		if (statusTransform == null) {
			statusTransform = myTransform;
		}

		// Matches renderers named exactly "head" or "body". If several share a name, the last one
		// found is kept.
		foreach (var smr in GetComponentsInChildren<SkinnedMeshRenderer>()) {
			if (smr.name == "head") {
				headRenderer = smr;
			} else if (smr.name == "body") {
				bodyRenderer = smr;
			}
		}


		IsFirstAttack = true;
		PassiveSkills = new List<PassiveSkill>();
		TeamID = 0;
		// Placeholder HP. It is replaced only when SetupParameterFromUnitModel runs with a valid
		// InGameManager.
		MaxHp = Hp = int.MaxValue;
		SpCostReductionRate = 0.0f;
		HasPatience = false;
		Height = 1.0f;
		DamageHpAbsorptionRate = 0.0f;
		CounterRate = 0;
		// Goes through the property setter, so the AI attack cache is also cleared here.
		ActionSkillBuffRate = 0;
		IsReturning = false;
		IsAppearing = false;
		IsNoDamage = false;
		NoDamageTimer = 0.0f;
		NonTargetingTimer = 0.0f;
		PlayerSlotNo = -1;
		HasInstantDeath = false;
		InstantDeathRate = 0.0f;
		IsTargetable = true;
		baseWalkSpeed = DefaultWalkSpeed;
		baseRunSpeed = DefaultRunSpeed;
		CounterSpRecoverValue = 0.0f;
	}

	/// <summary>
	/// The puppet effect is released through EffectManager and the field is nulled. The shield and
	/// charge effects are removed by their own helpers.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (null != puppetEffectCtrl)
		{
			Singleton<EffectManager>.I.Destroy(puppetEffectCtrl);
			puppetEffectCtrl = null;
		}

		DeleteShieldEffect();
		DeleteChargeEffect();
	}

	/// <summary>
	/// Both action rates are zeroed before the base handler runs. Attraction and the skill tap
	/// phase are ended only when an actual skill finished.
	/// </summary>
	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		ActionUpRate = 0;
		ChargeActionUpRate = 0;
		base.OnActionEnd(skill);
		if (skill != null)
		{
			Attracted(false, 0f);
			EndTapOnSkill2();
		}
	}

	private int weaponActionSkill1 = -1;
	private int weaponActionSkill2 = -1;

	public List<RaceKillerSkillData> psRaceKillerSkillData = new List<RaceKillerSkillData>();

	/// <summary>
	/// Takes weapon skill ids whose type flag is 1 and fills the slots in order. With wsType1 = 0
	/// and wsType2 = 1, wsId2 goes into weaponActionSkill1 and weaponActionSkill2 stays -1. Nothing
	/// changes when the unit or its weapon is null.
	/// </summary>
	private void InitWeaponActionSkill(UnitModel.Param unit)
	{
		if (unit == null)
			return;

		if (unit.Weapon == null)
			return;

		if (unit.Weapon.wsType1 == 1)
		{
			this.weaponActionSkill1 = unit.Weapon.wsId1;

			if (unit.Weapon.wsType2 == 1)
			{
				this.weaponActionSkill2 = unit.Weapon.wsId2;
			}
		}
		else if (unit.Weapon.wsType2 == 1)
		{
			this.weaponActionSkill1 = unit.Weapon.wsId2;
		}
	}

	/// <summary>
	/// Makes this player the user-controlled one. Kill-buff stacks are cleared, the AI controller
	/// is replaced by a UserController bound to the shared virtual stick, and the layer and camera
	/// target move to this character.
	/// </summary>
	public void OnCompleteCharaChangeApper(Character oldPlayer)
	{
		if (IsGainBuffValid())
		{
			OnKillBuff.ClearStack();
		}

		IsFirstAttack = true;
		characterController.enabled = true;
		var aiCtrl = this.gameObject.GetComponent<FriendAIController>();
		if (aiCtrl != null) {
			GameObject.Destroy(aiCtrl);
		}

		var userCtrl = this.gameObject.AddComponent<UserController>();
		userCtrl.virtualStick = Singleton<InGameManager>.I.virtualStick;

		gameObject.layer = LayerMask.NameToLayer("Player");

		Singleton<StageManager>.I.mainCamera.TargetCharacter = this;
		PlayVoice(SoundManager.VoiceType.Appear);
		LostTarget();
		Idle();
		//プレイヤーチェンジのエフェクト再生
		//元のコードのままだとLODによっては呼ばれない可能性があったので、騙しうち対応して良い感じになるようにした。
		if (Singleton<GlobalDataManager>.I.m_Config.graphicsMode == ConfigModel.Param.GraphicsModeType.Quality)
		{
			var effectCtrl = Singleton<EffectManager>.I.Create(EffectManager.Effect.PlayerAppear, myTransform);
			effectCtrl.Parent = myTransform;
			effectCtrl.PlayDefault();
		}

		// 野良連動の同期処理 -----
		foreach (Player fChara in Singleton<CharacterManager>.I.GetFriends())
		{
			if (fChara == this)
				continue;

			if (fChara.controller == null)
				continue;

			fChara.controller.SetLeaderCharacter(this);
		}
		// -------

		//【応急処置】
		//Playerがキャラチェンジインすると、そのPlayerが所持しているUISlotNoと、キャラチェンジインするPlayerのUISlotNoが異なることがある
		//それによりIsPlayerChangeableがfalseのままになり、キャラチェンジを行えなくなることがある
		//とりあえず、キャラチェンジインした時にPlayerのUISlotNoを再度取得し必ずtrueにしておく
		int uiSlotNo = Singleton<InGameManager>.I.InGameUI.GetUISlotNo(PlayerSlotNo);
		Singleton<InGameManager>.I.InGameUI.playerInfos[uiSlotNo].IsPlayerChangeable = true;

		IsAppearing = false;
		// Statuses are notified last, after IsAppearing is cleared, so they see the finished
		// appearance.
		ForEachStatus(s => s.OnCompleteCharaChangeApper());
	}

	/// <summary>
	/// Hands control away from this player. It returns to idle only if it was moving, and is then
	/// deactivated.
	/// </summary>
	public void OnCompleteCharaChangeReturn()
	{
		ResetColor();
		Destroy(gameObject.GetComponent<UserController>());
		LostTarget();
		gameObject.layer = LayerMask.NameToLayer("Friend");
		if (StateContext.CurrentState is PlayerStateMove) {
			Idle();
		}
		// The damage-reset coroutine is stopped and isDamage cleared by hand. Otherwise the flag
		// would stay set, since nothing would run to reset it once the object is inactive.
		StopCoroutine("ResetDamageFlag");
		isDamage = false;
		gameObject.SetActive(false);

		//【応急処置】
		//Playerがキャラチェンジインすると、そのPlayerが所持しているUISlotNoと、キャラチェンジインするPlayerのUISlotNoが異なることがある
		//それによりIsPlayerChangeableがfalseのままになり、キャラチェンジを行えなくなることがある
		//とりあえず、キャラチェンジインした時にPlayerのUISlotNoを再度取得し必ずtrueにしておく
		int uiSlotNo = Singleton<InGameManager>.I.InGameUI.GetUISlotNo(PlayerSlotNo);
		Singleton<InGameManager>.I.InGameUI.playerInfos[uiSlotNo].IsPlayerChangeable = true;

		IsReturning = false;
	}

	public SkinnedMeshRenderer headRenderer;
	public SkinnedMeshRenderer bodyRenderer;

	/// <summary>
	/// Passive skills and the weapon are set up before any stat is computed, because the formulas
	/// below read the rate and value fields and EquipWeapon.
	/// </summary>
	public virtual void SetupParameterFromUnitModel(UnitModel.Param unit) {
		this.unit = unit;
		unit.SetupPassiveSkill();
		PassiveSkills = unit.m_passiveSkills;

		SetupDefaultDefenceParam();
		SetupParameterFromPassiveSkill();

		SetupWeapon(this.unit.Weapon);

		// The town rate appears twice once the leader building bonus is added. With town 0.2,
		// guild 0 and building 0.5 the multiplier becomes 1 + 0.2 + 0.1 = 1.3.
		float hpMaxRate = 1f + unit.TownAddHPRate + unit.GuildAddHPRate;
		float spMaxRate = 1f + unit.TownAddSPRate + unit.GuildAddSPRate;

		if(Singleton<InGameManager>.IsValid())
		{
			hpMaxRate += unit.TownAddHPRate * Singleton<InGameManager>.I.InGameLeaderSkill.BuildingEffectUpRate;
			spMaxRate += unit.TownAddSPRate * Singleton<InGameManager>.I.InGameLeaderSkill.BuildingEffectUpRate;
		}

		// Find returns null when the player has no crusade card with this card id, and the flag
		// then stays false. Outside crusade mode the flag is always false.
		CrusadeCardModel crusadeCardData = new CrusadeCardModel();
		bool isCrusadeCardData = false;
		if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsCrusade)
		{
			crusadeCardData = Singleton<GlobalDataManager>.I.m_Player.crusadeCards.Find(c => c.CardId == unit.Card.cardId);
			isCrusadeCardData = (crusadeCardData != null);
		}

		// HP
		if (Singleton<InGameManager>.IsValid())
		{
			// Only the town rate is scaled by the leader building multiplier before the guild rate
			// adds; for example card hp 1000, addHp 200, town 0.1, guild 0.05 and building 0.2
			// give 1200 * (1 + 0.12 + 0.05) = 1404.
			var hp = Util.Ftoi(((int)unit.Card.hp + (int)unit.Card.addHp) * (hpMaxRate));
			// Passive and leader HP rates are added together and applied once to the already
			// scaled hp, then the flat hpUpValue is added; for example 1404 with rate 0.1 and
			// value 50 gives 1404 + 190 = 1594.
			var hpIncrement = hp + Util.DtoI(hp * (hpUpRate + Singleton<InGameManager>.I.InGameLeaderSkill.GetHpUpRate(EquipWeapon.type, unit.Card.TribeTypes)) + hpUpValue);
			// クルセイドカードだったら引き継がれるスキルの計算はしない
			if (isCrusadeCardData)
			{
				// For a crusade card, MaxHp is recomputed but current HP comes from the stored
				// card. MaxHp is kept at least 1.
				MaxHp = Mathf.Max(1, hpIncrement);
				Hp = crusadeCardData.hp;
			}
			else
			{
				int SetValue = Mathf.Max(1, hpIncrement);
				MaxHp = SetValue;
				Hp = SetValue;
			}
		}

		// Uses Hp after any crusade override, so a carried-over HP changes this value.
		PatienceHp = (XorInt)Util.Ftoi(Hp * patienceRate);
		
		// Thresholds scale from current Hp, not MaxHp. For example, Hp 800 with invokeHpRate 0.3
		// gives an invokeHp of 240.
		foreach (PassiveSkillCondition condition in hpPinchConditions)
		{
			condition.invokeHp = Util.Ftoi(Hp * condition.invokeHpRate);
		}

		foreach(PassiveSkillCondition condition in hpEnoughConditions)
		{
			condition.invokeHp = Util.Ftoi (Hp * condition.invokeHpRate);
		}

		foreach(PassiveSkillMultiCondition condition in multiHpPinchConditions)
		{
			condition.invokeHp = Util.Ftoi(Hp * condition.invokeHpRate);
		}
		
		foreach (PassiveSkillMultiCondition condition in multiHpEnoughConditions)
		{
			condition.invokeHp = Util.Ftoi(Hp * condition.invokeHpRate);
		}

		// SpeedRate
		int playerIndex = (int)unit.Card.WeaponType - 1;
		if (Singleton<GlobalDataManager>.I.m_Player.info.walkSpeed.Count > playerIndex)
		{
			baseWalkSpeed = Singleton<GlobalDataManager>.I.m_Player.info.walkSpeed[playerIndex];
		}

		if (Singleton<GlobalDataManager>.I.m_Player.info.runSpeed.Count > playerIndex)
		{
			baseRunSpeed = Singleton<GlobalDataManager>.I.m_Player.info.runSpeed[playerIndex];
		}

		// ComboNum
		ComboNum = (int)unit.Card.comboNum;

		if (Singleton<InGameManager>.IsValid())
		{
			// For example, sp 100 plus addSp 20 at spMaxRate 1.1 gives 132. With spUpRate 0.1 and
			// spUpValue 5 this becomes 132 + 18 = 150. Unlike HP, SP is only clamped at 0.
			float tmpSPF = (((int)unit.Card.sp + (int)unit.Card.addSp) * (spMaxRate));
			int tmpSP = Util.Ftoi(tmpSPF);
			// クルセイドカードだったら引き継がれるスキルの計算はしない
			if (isCrusadeCardData)
			{
				MaxSp = (XorInt)Mathf.Max(0, tmpSP + Util.DtoI(tmpSP * (spUpRate + Singleton<InGameManager>.I.InGameLeaderSkill.GetSpUpRate(EquipWeapon.type, unit.Card.TribeTypes)) + spUpValue));
				Sp = (XorInt)crusadeCardData.sp;
			}
			else
			{
				XorInt SetValue = (XorInt)Mathf.Max(0, tmpSP + Util.DtoI(tmpSP * (spUpRate + Singleton<InGameManager>.I.InGameLeaderSkill.GetSpUpRate(EquipWeapon.type, unit.Card.TribeTypes)) + spUpValue));
				MaxSp = SetValue;
				Sp = SetValue;
			}

			if (EquipWeapon != null)
			{
				// AP
				baseAttackValue = (XorInt)Util.DtoI(((int)unit.Card.atk + (int)unit.Card.addAtk + unit.Weapon.attack) * (1.0 + unit.TownAddAtkRate * (1.0 + Singleton<InGameManager>.I.InGameLeaderSkill.BuildingEffectUpRate)));

				AttackValue = Util.DtoI((int)baseAttackValue * (1.0 + (atkUpRate)) + atkUpValue);

				// DP
				baseDefenseValue = (XorInt)Util.DtoI(((int)unit.Card.def + (int)unit.Card.addDef + unit.Weapon.defense) * (1.0 + unit.TownAddDefRate * (1.0 + Singleton<InGameManager>.I.InGameLeaderSkill.BuildingEffectUpRate)));
				defence.DefenseValue = Util.DtoI((int)baseDefenseValue * (1.0 + (defUpRate)) + defUpValue);

				//シールド値計算(初期化)
				var shieldVitalDefenseRateList = Singleton<GlobalDataManager>.I.m_Player.info.shieldVitalRate;
				// A shield is set only when the list has an entry for the weapon type and that
				// rate is positive. Otherwise ShieldValue and ShieldValueMax keep their earlier
				// values. The int cast truncates.
				if (shieldVitalDefenseRateList != null && shieldVitalDefenseRateList.Count > ((int)EquipWeapon.type))
				{
					float shieldVitalDefenseRate = shieldVitalDefenseRateList[(int)EquipWeapon.type];
					if (shieldVitalDefenseRate > 0)
					{
						ShieldValue = ShieldValueMax = (XorInt)(int)(defence.DefenseValue * shieldVitalDefenseRate * GetShieldUpRate() + shieldUpValue);
					}
				}	

				if (Singleton<InGameManager>.IsValid())
				{
					// Hit
					baseHit = (XorInt)Util.DtoI(((int)unit.Card.hit + (int)unit.Card.addHit + unit.Weapon.hit) * (1.0 + unit.TownAddHitRate * (1.0 + Singleton<InGameManager>.I.InGameLeaderSkill.BuildingEffectUpRate)));
					// Hit gets both the leader and the passive rates, while agility below gets
					// only the leader rate.
					Hit = Util.DtoI((int)baseHit * (1.0 + Singleton<InGameManager>.I.InGameLeaderSkill.GetHitUpRate(EquipWeapon.type, unit.Card.TribeTypes) + hitUpRate) + hitUpValue);

					// Agi
					baseAgi = (XorInt)Util.DtoI(((int)unit.Card.agi + (int)unit.Card.addAgi + unit.Weapon.agi) * (1.0 + unit.TownAddAgiRate * (1.0 + Singleton<InGameManager>.I.InGameLeaderSkill.BuildingEffectUpRate)));
					Agi = Util.DtoI((int)baseAgi * (1.0 + Singleton<InGameManager>.I.InGameLeaderSkill.GetAgiUpRate(EquipWeapon.type)));

					// AttackSpeedRate
					AttackSpeedRate += Singleton<InGameManager>.I.InGameLeaderSkill.GetAttackSpeedUpRate(EquipWeapon.type);
					// 初期速度を保存
					DefaultAttackSpeedRate = AttackSpeedRate;
				}
			}

			spLeaderSkillRate = Singleton<InGameManager>.I.InGameLeaderSkill.GetSpRate(EquipWeapon.type, unit.Card.TribeTypes);
			// SpeedRate
			AddSpeedRate += Singleton<InGameManager>.I.InGameLeaderSkill.GetSpeedUpRate(EquipWeapon.type, unit.Card.TribeTypes);
		}

		// SP thresholds are computed outside the InGameManager check. Without a valid manager they
		// scale from whatever Sp already held.
		foreach(PassiveSkillMultiSpCondition condition in multiSpPinchConditions)
		{
            condition.invokeSp = Util.Ftoi((int)Sp * condition.invokeSpRate);
		}
		
		foreach (PassiveSkillMultiSpCondition condition in multiSpEnoughConditions)
		{
			condition.invokeSp = Util.Ftoi((int)Sp * condition.invokeSpRate);
		}

		// Block values are copied straight from the card, with no rate applied.
		defence.WeaponAttributeBlock.SlashBlock = (int)unit.Card.slashBlock;
		defence.WeaponAttributeBlock.BeatBlock = (int)unit.Card.beatBlock;
		defence.WeaponAttributeBlock.StabBlock = (int)unit.Card.stabBlock;
		defence.WeaponAttributeBlock.MagicBlock = (int)unit.Card.magicBlock;
		defence.AttributeBlock.FireBlock = (int)unit.Card.fireBlock;
		defence.AttributeBlock.WaterBlock = (int)unit.Card.waterBlock;
		defence.AttributeBlock.ThunderBlock = (int)unit.Card.thunderBlock;
		defence.AttributeBlock.DarkBlock = (int)unit.Card.darkBlock;
		defence.AttributeBlock.LightBlock = (int)unit.Card.lightBlock;

		// A new StatusAilments is built from the defence block on every setup.
		statusAilments = new StatusAilments(defence.StatusAilmentsBlock);
		
		InitWeaponActionSkill(unit);
		
		SetupHandicap();

        // 体力バーにターゲットを設定する処理
        SetHpInfo();
	}

    public System.Action OnStart;

	bool? _isHealer = null;

	#region ターゲットタップ処理
	bool IsTouchableOnSkill = false;

	int tapNumOnSkill = 0;
	int maxTapNumOnSkill = 0;
	float touchableLimitTime = 0.0f;
	float touchableTimer = 0.0f;
	float tapInvalidTimer = 0.0f;

	List<int> tapIndexes = new List<int>();
	List<float> tapInvalidLimitTimeList = new List<float>();
	float successTime = 0.0f;
	int tapNum = 0;
	int missNum = 0;
	#endregion

	private bool forceEndFlag = false;

	EffectController counterEffect = null;
}
