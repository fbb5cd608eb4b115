/*
 * Base MonoBehaviour for anything placed on the stage. It keeps the basic stats, reads and writes
 * HP and team through baseData.questData, and each frame drives the state context and checks for
 * death. Damage goes through Damage, which uses the coop mode to decide whether to send a packet
 * and whether to apply the hit locally. It then calls EvaluateDamageData, which lowers HP and
 * updates the bars, and UpdateDie, which calls Death, which in turn spawns the stored drop items.
 * Bullets are built through three chained Shoot overloads that work out the position, then the
 * rotation, then create the object. Transforms by name, radii and AI skill attack values are
 * cached, and the skill cache is cleared whenever AttackValue changes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using App.Network;

/**
 * ステージ上に配置される要素のベースクラス
 */
[ExecuteInEditMode]
public class StageObject : MonoBehaviour
{

	/* パーソナリティ: ここから */
	[SerializeField]
	private IStateContext stateContext;		//!< キャラクターのステート
	/// <summary>
	/// Update runs only while this is set and has a current state, so an object with no context
	/// never ticks, falls or dies on its own.
	/// </summary>
	public IStateContext StateContext{
		get { return stateContext; }
		set { stateContext = value; }
	}

	[SerializeField]
	private bool isTargetable;
	
	public virtual bool IsTargetable {
		get { return isTargetable; }
		set { isTargetable = value; }
	}
	
	/// <summary>
	/// Goes through the virtual IsTargetable, so a subclass override of that property also sees
	/// this call.
	/// </summary>
	public void SetTargetable(bool enable) {
		IsTargetable = enable;
	}

	/// <summary>
	/// Both penetration checks return false here whatever the critical flag is; subclasses supply
	/// the real answer.
	/// </summary>
	public virtual bool IsPenetrate(bool IsCritical) {
		return false;
	}

	public virtual bool IsPenetrateWeaponRegist(bool IsCritical) {
		return false;
	}
	
	/// <summary>
	/// The setter is protected and empty, so assigning it has no effect unless a subclass overrides
	/// both accessors.
	/// </summary>
	public virtual bool EnableSpreadReinforcement
	{
		get
		{
			return false;
		}
		protected set
		{
		}
	}

	public virtual bool IsHighHateTarget()
	{
		return false;
	}

	/// <summary>
	/// As with EnableSpreadReinforcement, assignments are thrown away here and the getter always
	/// reports false, with an amp of 0 for any status id.
	/// </summary>
	public virtual bool HasBadStatusKiller { get { return false; } set { } }
	public virtual float GetBadStatusKillerAmp(int statudId) { return 0.0f; }

	/* パーソナリティ: ここまで */

	// 協力プレイ用のシステム群
	private PacketReceiver packetReceiver;
	private CoopEventDispatcher coopEventDispatcher;
	
	/// <summary>
	/// The mode sets who owns the outcome of a hit. ORIGINAL and STANDALONE apply damage locally
	/// and can fall to death. MIRROR forwards its damage to the host and applies none in Damage.
	/// PUPPET neither sends nor applies in Damage. Objects start as STANDALONE until someone
	/// assigns the mode.
	/// </summary>
	public enum CoopModeType
	{
		ORIGINAL,
		MIRROR,
		PUPPET,
		STANDALONE
	}
	private CoopModeType coopMode = CoopModeType.STANDALONE;
	public CoopModeType CoopMode {
		get {
			return coopMode;
		}
		set {
			coopMode = value;
		}
	}
	public bool IsOriginal
	{
		get { return ( coopMode == CoopModeType.ORIGINAL ); }
	}
	public bool IsMirror
	{
		get { return ( coopMode == CoopModeType.MIRROR ); }
	}
	public bool IsPuppet
	{
		get { return ( coopMode == CoopModeType.PUPPET ); }
	}
	public bool IsStandalone
	{
		get { return ( coopMode == CoopModeType.STANDALONE ); }
	}

	/// <summary>
	/// Created on first access when Awake did not already add one, so reading this outside coop
	/// still attaches a component.
	/// </summary>
	public PacketReceiver PacketReceiver {
		get {
			if( packetReceiver == null ) {
				packetReceiver = gameObject.AddComponent<PacketReceiver>();
			}
			return packetReceiver;
		}
	}
	/// <summary>
	/// Same lazy creation as PacketReceiver; in coop, Awake has normally filled the field already.
	/// </summary>
	public CoopEventDispatcher CoopEventDispatcher {
		get {
			if( coopEventDispatcher == null ) {
				coopEventDispatcher = gameObject.AddComponent<CoopEventDispatcher>();
			}
			return coopEventDispatcher;
		}
	}

	/// <summary>
	/// Exposed by reference, so callers change this same list rather than a copy.
	/// </summary>
	protected List<Renderer> toonRenderers = new List<Renderer>();
	public List<Renderer> ToonRenderers {
		get {
			return toonRenderers;
		}
	}
	
	// UI
	public InGameManager.Data baseData;
	protected UI_Life hpBar;
	protected GameObject hpBarParentPanel;
	protected UI_Name nameOverhead;
	protected UI_BossLife hpBossBar;

	// 基礎ステータス
	[SerializeField]
	private XorInt attackValue;
	[SerializeField]
	private XorInt hit;
	[SerializeField]
	private XorInt agi;
	[System.Serializable]
	public class QuestData{
		/// <summary>
		/// These defaults match the fallbacks of the Hp, MaxHp and TeamID accessors when there is
		/// no quest data.
		/// </summary>
		public XorInt hp = (XorInt)Int32.MaxValue;
		public XorInt maxHp = (XorInt)Int32.MaxValue;
		public int teamID = -1;
	}
	public virtual QuestData CreateQuestData(){
		return new QuestData();
	}
	/// <summary>
	/// Defensive profile of this object; it is passed by reference into every DamageData this
	/// object creates or receives.
	/// </summary>
	[System.Serializable]
	public class Defence {
		[SerializeField]
		private XorInt defenseValue;
		public int DefenseValue {
			get {
				return (int)defenseValue;
			}
			set {
				defenseValue = (XorInt)value;
			}
		}
		public StageObject defencer;
		[SerializeField]
		private WeaponAttributeBlock weaponAttributeBlock = new WeaponAttributeBlock();
		public WeaponAttributeBlock WeaponAttributeBlock {
			get {
				return weaponAttributeBlock;
			}
			set {
				weaponAttributeBlock = value;
			}
		}
		[SerializeField]
		private AttributeBlock attributeBlock = new AttributeBlock();
		public AttributeBlock AttributeBlock {
			get {
				return attributeBlock;
			}
			set {
				attributeBlock = value;
			}
		}
		[SerializeField]
		private ElementInvalid elementInvalid = new ElementInvalid();
		public ElementInvalid ElementInvalid {
			get {
				return elementInvalid;
			}
			set {
				elementInvalid = value;
			}
		}
		[SerializeField]
		private StatusAilmentsBlock statusAilmentsBlock = new StatusAilmentsBlock();
		public StatusAilmentsBlock StatusAilmentsBlock {
			get {
				return statusAilmentsBlock;
			}
			set {
				statusAilmentsBlock = value;
			}
		}
		public bool IsPreventStatusAilments { get; set; }
		public int skillBlock = 100;
	}
	public Defence defence = new Defence();
	protected List<Item> items = new List<Item>();
	public List<GameObject> bullets = new List<GameObject>();
	public StageObject targetObject;            //!< AIで攻撃の対象とするオブジェクト
	[SerializeField]
	private float defaultAttackSpeedRate = 1.0f;
	[SerializeField]
	private float attackSpeedRate = 1.0f;
	protected bool m_IsManualDirection;
	protected bool m_IsInOrderMove;
	public Transform myTransform;							//!< 頻繁にアクセスするのでTransformはキャッシュする
	public Camera dispCamera;								//!< フレーム撮影用に使うメインカメラ
	protected float outLineSize = 0.003f;
	protected bool isUpdateOutline;
	/// <summary>
	/// With no baseData or questData, reads give Int32.MaxValue and writes are dropped. Such an
	/// object keeps Hp above 0, so UpdateDie never reaches Death for it.
	/// </summary>
	public int Hp {
		get {
			if( baseData == null ) {
				return Int32.MaxValue;
			}
			if( baseData.questData == null ) {
				return Int32.MaxValue;
			}
			return (int)baseData.questData.hp;
		}
		set {
			if( baseData == null ) {
				return;
			}
			if( baseData.questData == null ) {
				return;
			}
			baseData.questData.hp = (XorInt)value;
		}
	}
	public virtual int MaxHp {
		get {
			if( baseData == null ) {
				return Int32.MaxValue;
			}
			if( baseData.questData == null ) {
				return Int32.MaxValue;
			}
			return (int)baseData.questData.maxHp;
		}
		set {
			if( baseData == null ) {
				return;
			}
			if( baseData.questData == null ) {
				return;
			}
			baseData.questData.maxHp = (XorInt)value;
		}
	}
	/// <summary>
	/// Example: Hp 250 and MaxHp 1000 give 0.25. Without quest data both sides are Int32.MaxValue,
	/// which gives 1.
	/// </summary>
	public float HpRate {
		get {
			return (float)Hp / (float)MaxHp;
		}
	}
	/// <summary>
	/// -1 means no team. SetupHpBar then leaves the bar color alone, and IsMatchedRerationShip
	/// compares this value directly.
	/// </summary>
	public int TeamID
	{
		get {
			if (baseData == null) {
				return -1;
			}
			if (baseData.questData == null) {
				return -1;
			}
			return baseData.questData.teamID;
		}
		set {
			if (baseData == null) {
				return;
			}
			if (baseData.questData == null) {
				return;
			}
			baseData.questData.teamID = value;
		}
	}
	public float Height { get; protected set; }
	/* 基礎ステータスへのアクセサ */
	public int AttackValue {
		get{
			return (int)attackValue;
		}
		// The cached AI skill values are computed from AttackValue, so they are cleared only when
		// the value really changes. Assigning the same value keeps the cache.
		set{
			if( (int)attackValue != value ) {
				ClearCachedSkillAttackValueForAI();
			}
			attackValue = (XorInt)value;
		}
	}
	public int Hit {
		get{
			return (int)hit;
		}
		protected set{
			hit = (XorInt)value;
		}
	}
	public int Agi {
		get{
			return (int)agi;
		}
		protected set{
			agi = (XorInt)value;
		}
	}
	public StageObject TargetObject
	{
		get {
			return this.targetObject;
		}
		set {
			this.targetObject = value;
		}
	}
	public bool IsShoot { get; protected set; }
	public bool IsManualDirection {
		// True only while both the manual-direction flag and the in-order-move flag are set. Shoot
		// then aims by facing instead of by target.
		get { return ( m_IsManualDirection && m_IsInOrderMove ); }
	}
	public float DefaultAttackSpeedRate {
		get {
			return this.defaultAttackSpeedRate;
		}
		protected set{
			this.defaultAttackSpeedRate = value;
		}
	}
	public float AttackSpeedRate {
		get {
			return this.attackSpeedRate;
		}
		set {
			// Without a valid InGameManager the assignment is ignored entirely, and the animation
			// speeds are not touched either.
			if( !Singleton<InGameManager>.IsValid() ) {
				return;
			}
			this.attackSpeedRate = value;
			this.SetupMotionSpeed( this.attackSpeedRate );
		}
	}


	/// <summary>
	/// Only clips that Motion.IsNormalAttackMotion accepts get the new speed; every other clip
	/// keeps its current speed. Does nothing when there is no legacy Animation component.
	/// </summary>
	public void SetupMotionSpeed( float speed ) {
		if( this.animation == null ) {
			return;
		}
		
		foreach( AnimationState animationState in animation ) {
			string motionName = animationState.name;
			if( Motion.IsNormalAttackMotion( motionName ) == false ) {
				continue;
			}
			animationState.speed = speed;
		}
	}
	public virtual void ResetAttackSpeedRate() {
		// Goes through the property, so it shares the InGameManager check and also reapplies the
		// motion speed.
		this.AttackSpeedRate = this.DefaultAttackSpeedRate;
	}


	/// <summary>
	/// Runs before Start. It adds the coop components only when a CoopManager exists and coop is
	/// active, and takes Height from the collider: a sphere's diameter, a capsule's height, or a
	/// box's y size. For example, a sphere with radius 0.4 gives Height 0.8. Any other collider
	/// type leaves Height at 0, and no collider gives 1. myTransform is cached last, and most
	/// positional methods read it.
	/// </summary>
	protected virtual void Awake() {
		this.TargetObject = null;
		this.IsShoot = false;
		
		if( Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop ) {
			this.coopEventDispatcher = this.gameObject.AddComponent<CoopEventDispatcher>();
			this.packetReceiver = this.gameObject.AddComponent<PacketReceiver>();
		}

		if( this.collider != null ) {
			System.Type colliderType = this.collider.GetType();
			if( colliderType == typeof(SphereCollider) ) {
				SphereCollider collider = this.collider as SphereCollider;
				Height = collider.radius * 2.0f;
			} else if( colliderType == typeof(CapsuleCollider) ) {
				CapsuleCollider collider = this.collider as CapsuleCollider;
				Height = collider.height;
			} else if( colliderType == typeof(BoxCollider) ) {
				BoxCollider collider = this.collider as BoxCollider;
				Height = collider.size.y;
			}
		} else {
			Height = 1.0f;
		}
		
		this.myTransform = this.transform;
		defence.IsPreventStatusAilments = false;
	}
	protected virtual void Start() {
		
	}
	/// <summary>
	/// Negative infinity marks the radius as not yet computed; GetRadius fills it the first time it
	/// is needed.
	/// </summary>
	private float _radius = float.NegativeInfinity;
	protected virtual void Update() {
		if( this.StateContext == null ) {
			return;
		}
		if( this.StateContext.CurrentState == null ) {
			return;
		}
		StateContext.Update();
		// The state update may clear the current state, so it is checked again before the fall and
		// death logic.
		if ( StateContext.CurrentState == null ){
			return;
		}
		
		// Falling below y -10 while alive zeroes HP only on the owning copy; mirrors and puppets
		// wait for that owner's result.
		if( myTransform.position.y < -10.0f && Hp > 0 ) {
			if( IsOriginal || IsStandalone ) {
				OnFallDown();
			}
		}
		// Called every frame with no damage, so deaths from falling or other HP changes take the
		// Death() path with no attacker. Repeated calls are held back only by CurrentStateCanDie.
		UpdateDie(null);
	}
	
	protected virtual void LateUpdate () {
	}

	protected virtual void OnFallDown()
	{
		this.Hp = 0;
	}

	protected virtual bool CurrentStateCanDie()
	{
		return ! this.IsDead();
	}

	/// <summary>
	/// Returns true only when Death was called on this pass. It needs CurrentStateCanDie to allow
	/// it and Hp to be 0 or below.
	/// </summary>
	protected virtual bool UpdateDie(DamageData damage)
	{
		if ( ! CurrentStateCanDie() ) {
			return false;
		}

		if ( this.Hp > 0 ) {
			return false;
		}

		// The attributed Death overload is used only when the damage carries a skill id other than
		// -1 and an attacker.
		if ( damage != null && damage.SkillId != -1 && damage.Attacker != null ) {
			this.Death(damage.SkillId, damage.Attacker);
		}
		else {
			this.Death();
		}

		return true;
	}

	protected virtual void OnDisable()
	{
	}
	
	protected virtual void OnDestroy () {
		// Destroys the bullet objects still tracked in bullets. Shoot removes the ones it discards
		// itself.
		foreach( GameObject bullet in bullets ) {
			if( this.bullets != null ) {
				// Bulletを削除
				Destroy( bullet );
			}
		}
	}
	public virtual void Death(int skillId, StageObject attacker)
	{
		// The base class ignores the skill and attacker, so both overloads end in the same drop
		// and UI cleanup.
		this.Death();
	}
	
	public virtual void Death() {
		// Passes a copy of the stored items. It then empties and hides the normal bar, resets and
		// hides the boss bar, and clears the icon.
		DropItems( items.ToArray() );
		if( hpBar != null ) {
			hpBar.fillAmount = 0.0f;
		}
		HideHpBar();
		if( hpBossBar != null ) {
			hpBossBar.ResetBarWidth();
			HideHpBossBar();
		}
		SetupIcon(UI_Life.IconType.None);
	}

	public virtual void SetupHpBar()
	{
		// Without a UIManager no bar is created, and every later bar call returns early because
		// hpBar stays null.
		if( Singleton<UIManager>.IsValid() == false ) {
			return;
		}
		hpBarParentPanel = Singleton<UIManager>.I.UIHpBars.gameObject;
		hpBar			 = ( UnityEngine.GameObject.Instantiate( Resources.Load( "UI/Prefabs/UI_Life" ) ) as GameObject ).GetComponent<UI_Life>();
		hpBar.parent	 = this;
		hpBar.transform.parent		= hpBarParentPanel.transform;
		hpBar.transform.localScale	= Vector3.one;
		// The team id is used as an index into TeamColors. For example, -1, or any id past the
		// array's end, leaves the prefab's own color.
		if ( 0 <= TeamID && TeamID < Singleton<GlobalDataManager>.I.TeamColors.Length ) {
			hpBar.color = Singleton<GlobalDataManager>.I.TeamColors[TeamID];
		}
		HideHpBar();		
	}

	/// <summary>
	/// Builds the boss bar at six times scale under the UIManager's boss bar root, shifted
	/// vertically by offset. On a boss map it stays inactive while the stage state id is not 3
	/// (BossHpBarStart can start it later); otherwise it starts animating at once. Either way
	/// InGameUI is told about it with the given index.
	/// </summary>
	public virtual void SetupBossHpBar( GameObject parent, int barNum, float offset, int index )
	{
		if( Singleton<UIManager>.IsValid() == false ) {
			return;
		}
		hpBossBar						= ( UnityEngine.GameObject.Instantiate( Resources.Load( "UI/Prefabs/UI_BossLife" ) ) as GameObject ).GetComponent<UI_BossLife>();
		hpBossBar.name					= "BossHp";
		hpBossBar.parent				= this;
		hpBossBar.transform.parent		= Singleton<UIManager>.I.BossHpBar.transform;
		hpBossBar.transform.localScale	= Vector3.one * 6.0f;
		hpBossBar.transform.localPosition	= new Vector3( 0.0f, offset, 0.0f );
		hpBossBar.UsingGaugeNum				= barNum;
		hpBossBar.init();
		if ( Singleton<StageManager>.I.Map.IsBoss && Singleton<StageManager>.I.StateContext.CurrentState.GetID() != 3 ) {
			hpBossBar.gameObject.SetActive( false );
		}
		else {
			hpBossBar.StartAnimetion( this.Hp, this.MaxHp );
		}
		Singleton<InGameManager>.I.InGameUI.OnBossHpBarInstantiated(hpBossBar, index);
	}

	/// <summary>
	/// Example: Hp 300 and MaxHp 1200 fill 0.25 of the bar. Hp at or below 0, or MaxHp 0, gives an
	/// empty bar instead of a division.
	/// </summary>
	protected virtual void SetHpSlider()
	{
		if( hpBar == null ) {
			return;
		}
		if( Hp <= 0 ) {
			hpBar.fillAmount = 0.0f;
		}
		else {
			hpBar.fillAmount = ( MaxHp > 0 ) ? ( (float)Hp / (float)MaxHp ) : 0.0f;
		}
		if( hpBossBar != null ) {
			hpBossBar.HpDecrease( MaxHp, Hp );
		}
	}

	public void HideHpBar()
	{
		if( hpBar == null ) {
			return;
		}
		hpBar.DispOff();
	}
	/// <summary>
	/// InGameUI is told after DispOff, so the bar is already hidden when it hears of the removal.
	/// </summary>
	public void HideHpBossBar()
	{
		if( hpBossBar == null ) {
			return;
		}
		hpBossBar.DispOff();
		Singleton<InGameManager>.I.InGameUI.OnBossHpBarDestroyed(hpBossBar);
	}
	public void BossHpBarStart() {
		if( hpBossBar == null ) {
			return;
		}
		hpBossBar.StartAnimetion( this.Hp, this.MaxHp );
	}

	/// <summary>
	/// Overshooting damage is clamped to 0 and does not show the bar. For example, Hp 50 and damage
	/// 80 end at 0 with the bar hidden, while damage of exactly 50 shows it. While a boss bar
	/// exists the small bar is never shown here.
	/// </summary>
	protected virtual void DecreaseHpAndShowHpBar( int damageValue, float displayTime )
	{
		this.Hp -= damageValue;
		if( this.Hp < 0 ) {
			this.Hp = 0;
		}
		else if( hpBar != null && hpBossBar == null ) {
			hpBar.DispOn( displayTime );
		}
		SetHpSlider();
	}

	public virtual DamageData CreateDamage()
	{
		return null;
	}

	/// <summary>
	/// Dry run: it builds a neutral attack (not flying, team -1, not a sure hit, no damage boost)
	/// against this object's own defence. It returns only CalculateDamage, so element damage, HP,
	/// effects and SP are all left alone.
	/// </summary>
	public virtual int TryCalcSelfDamageValue(AttackTable.HitData hitData)
	{
		AttackCollision.Attack attack = new AttackCollision.Attack();
		attack.IsFlying = false;
		attack.TeamId = -1;
		attack.IsSurehit = false;
		attack.DamageUpRate = 0.0f;

		DamageData damage = new DamageData();
		damage.Setup(attack, this, -1, this.defence, hitData,
			true, false, false, DamageFont.ColorType.ToEnemy, true );
		return CalculateDamage(damage);
	}

	protected virtual DamageData CreateDamageData(GameObject hitObj, AttackCollision ac, bool isBackAttack)
	{
		// The hit object's name is recorded on the damage after AttackCollision builds it from
		// this object's defence.
		DamageData damage = ac.CreateDamageData( this.defence, isBackAttack );
		damage.HitObjName = hitObj.name;
		return damage;
	}
	
	protected virtual int CalculateDamage(DamageData damage)
	{
		// The base passes the precomputed value through unchanged; subclasses override this to
		// apply their own modifiers.
		int damageValue = damage.DamageValue;
		return damageValue;
	}

	protected virtual int CalculateElementDamage(DamageData damage)
	{
		int damageValue = damage.ElementDamageValue;
		return damageValue;
	}

	/// <summary>
	/// Order matters. Both values are computed first, then the effect plays, then HP drops, then SP
	/// updates from the non-element part only. For example, 120 plus 30 element damage lowers HP by
	/// 150, shows the bar for 3 seconds, passes 120 to UpdatePlayerSp and returns 150.
	/// </summary>
	protected virtual int EvaluateDamageData(DamageData damage) {
		int damageValue = CalculateDamage(damage);
		int elementDamageValue = CalculateElementDamage(damage);

		PlayDamageEffect(this, damage, damageValue, elementDamageValue, damage.AttackerPosition );

		this.DecreaseHpAndShowHpBar( damageValue + elementDamageValue, 3.0f );

		UpdatePlayerSp( damage, damageValue );

		return damageValue + elementDamageValue;
	}
	
	protected virtual void UpdatePlayerSp( DamageData damage, int damageValue )
	{
	}

	public virtual int Damage(DamageData damage) {
		int resultDamage = 0;
		// In coop, every mode except puppet reports the hit: ORIGINAL and STANDALONE broadcast it,
		// and MIRROR sends it only to the host.
		if( Singleton<CoopManager>.I.IsCoop && IsPuppet == false ) {
			Coop_Model_Damage network_damage = new Coop_Model_Damage( damage );
			network_damage.dest_object_id = Singleton<StageManager>.I.GetStageObjectId( this );
			if( IsOriginal || IsStandalone ) {
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Damage>( network_damage, true, null );
			} else if( IsMirror ) {
				Singleton<CoopManager>.I.SendInGameEventPacketToHost<Coop_Model_Damage>( network_damage, true, null );
			}
		}
		
		// Only ORIGINAL and STANDALONE apply the hit here; MIRROR and PUPPET return 0.
		// OnDamageReaction fires only when this hit led UpdateDie to call Death.
		if( IsOriginal || IsStandalone ) {
			resultDamage = EvaluateDamageData( damage );

			if( UpdateDie(damage) ) {
				OnDamageReaction(damage);
			}
		}

		return resultDamage;
	}

	protected virtual DamageFont PlayDamageEffect(StageObject hitObj, DamageData damage, int damageValue, int elementDamageValue, Vector3 attackerPosition) {
		return damage.PlayHitEffect(damageValue, elementDamageValue, GetCenterPosition(), attackerPosition, hitObj, false);
	}
	protected virtual void OnDamageReaction(DamageData damage) {
		SetHitFlash();
	}
	/// <summary>
	/// The base object never counts as dead, so CurrentStateCanDie lets death through and
	/// EvaluateHeal always heals.
	/// </summary>
	public virtual bool IsDead()
	{
		return false;
	}
	public virtual bool IsAlive()
	{
		return ! IsDead();
	}

	/* 被ダメージ時のエフェクトセット */
	protected virtual void SetHitFlash()
	{
	
	}
	
	public virtual void ResetColor()
	{
	
	}
	
	/* 回復させる */
	public virtual void Heal( HealData healData ) {
		// Only the heal value and the font flag are read from healData.
		EvaluateHeal( healData.HealValue, healData.IsDrawFont );
	}
	protected virtual void EvaluateHeal( int healValue, bool isDrawFont ) {
		if( IsDead() ) {
			return;
		}
		// Capped at MaxHp. For example, Hp 900, MaxHp 1000 and heal 300 end at 1000, while the
		// font below still shows 300.
		this.Hp = Mathf.Min( this.MaxHp, this.Hp + healValue );
		if( isDrawFont ) {
			DrawHealText( healValue );
		}
	}

	protected HealFont healFont;
	protected SpHealFont spHealFont;
	/// <summary>
	/// One pooled font is borrowed the first time and reused after that. Each call reparents it
	/// under the damage font root and resets its value and position.
	/// </summary>
	protected void DrawHealText(int heal_value) {
		if( healFont == null ) {
			healFont = ( Singleton<CachedObjectManager>.I.BorrowObject( UnityEngine.Resources.Load( "Common/Prefabs/HealFont" ) as GameObject ) as CachedObject ).GetComponent<HealFont>();
		}
		healFont.transform.parent = Singleton<InGameManager>.I.InGameUI.damageFontRoot.transform;
		var FontPosition = GetHealFontPosition();
		FontPosition.z = -0.05f;
		healFont.transform.localScale = Vector3.one;
		healFont.ReSetup(heal_value, FontPosition);
	}

	protected virtual Vector3 GetHealFontPosition() {
		return Singleton<CameraManager>.I.Get2DPosition( GetCenterPosition() );
	}


	protected virtual void EvaluateSpHeal( int spHealValue, bool isDrawFont )
	{
	}


	protected virtual void EvaluateSpDamage( int spDamageValue, bool isDrawFont, Vector3 attackerPosition )
	{
	}


	protected void DrawSpHealText(int heal_value)
	{
		if( spHealFont == null ) {
			spHealFont = ( Singleton<CachedObjectManager>.I.BorrowObject( UnityEngine.Resources.Load( "Common/Prefabs/SpHealFont" ) as GameObject ) as CachedObject ).GetComponent<SpHealFont>();
		}
		spHealFont.transform.parent = Singleton<InGameManager>.I.InGameUI.damageFontRoot.transform;
		var FontPosition = GetHealFontPosition();
		FontPosition.z = -0.05f;
		spHealFont.transform.localScale = Vector3.one;
		// Adds to the value already shown, so a second heal before the font resets accumulates.
		// For example, 20 then 15 shows 35.
		int spHealFontValue = spHealFont.value + heal_value;
		spHealFont.Setup(spHealFontValue, FontPosition);
	}


	/// <summary>
	/// Unlike the heal fonts, each call borrows a fresh pooled object.
	/// </summary>
	protected void DrawSpDamageText( int damageValue, Vector3 attackerPosition )
	{
		CachedObject borrowedCachedObject = Singleton<CachedObjectManager>.I.BorrowObject( UnityEngine.Resources.Load( "Common/Prefabs/SpDamageFont" ) as GameObject );
		SpDamageFont spDamageFont = borrowedCachedObject.GetComponent<SpDamageFont>();
		spDamageFont.transform.parent = Singleton<InGameManager>.I.InGameUI.damageFontRoot.transform;
		var fontPosition = GetHealFontPosition();
		fontPosition.z = -0.05f;
		spDamageFont.transform.localScale = Vector3.one;
		Vector3 fontDirection = Vector3.down;
		// A zero attacker position means "no direction", so the text moves down; any other
		// position pushes it from the attacker through this object's center.
		if( attackerPosition != Vector3.zero ) {
			fontDirection = GetCenterPosition() - attackerPosition;
		}
		spDamageFont.Setup(damageValue, fontPosition, fontDirection);
	}
	
	/* 自身の座標を返す */
	public virtual Vector3 GetCenterPosition () {
		// Drops, fonts, effects and bullet starts all use this position, so an override moves all
		// of them.
		return myTransform.position;
	}


	// 弱点のtransformを返す
	public virtual Transform GetWeakPointTransform( StageObject attacker ) {
		// The base ignores the attacker and uses the root transform as the weak point.
		return this.myTransform;
	}

	// 弱点の座標を返す
	public virtual Vector3 GetWeakPointPosition( StageObject attacker ) {
		// Goes through the virtual GetWeakPointTransform, so an override there also moves bullet
		// aim.
		Transform weakPoint = GetWeakPointTransform( attacker );
		return weakPoint.position;
	}


	// ロックオンマーカの設置位置を返す
	public virtual Transform GetTargetCursorTransform() {
		// The lock-on marker goes on the root transform unless a subclass overrides this.
		return this.myTransform;
	}


	/// <summary>
	/// Name-to-transform cache filled lazily by SearchTransform.
	/// </summary>
	Dictionary<string, Transform> transforms = new Dictionary<string, Transform>();
	/// <summary>
	/// On a miss it walks every active descendant, including this root, adds names not yet cached
	/// and returns the last match in that walk, or null. A name that is never found triggers a full
	/// rescan each call. When names repeat, the cache keeps the first transform seen.
	/// </summary>
	public Transform SearchTransform( string name ) {
		if( transforms.Count == 0 || !transforms.ContainsKey( name ) ) {
			Transform transform = null;
			foreach( Transform t in this.myTransform.GetComponentsInChildren<Transform>() ) {
				if( !transforms.ContainsKey( t.name ) ) {
					transforms.Add( t.name, t );
				}
				if( t.name == name ) {
					transform = t;
				}
			}

			return transform;
		}
		else {
			return transforms[name];
		}
	}

	// キャラの半径を返す
	struct WeakPoint
	{
		public Transform trans;
		public Collider collider;
		public float radius;
		public int instanceID;

		public WeakPoint( Transform t, Collider c, float r, int instanceId )
		{
			this.trans = t;
			this.collider = c;
			this.radius = r;
			this.instanceID = instanceId;
		}
	}
	/// <summary>
	/// Keyed by the weak point transform's instance id; entries are never removed.
	/// </summary>
	Dictionary<int, WeakPoint> weakpoint_cache = new Dictionary<int, WeakPoint>();
	public float GetWeakPointRadius() {
		// Looked up with a null attacker, so the radius does not depend on who asks.
		Transform weak_point = GetWeakPointTransform( null );
		WeakPoint weakpoint;
		float weakPointRadius;
		int id = weak_point.GetInstanceID();
		if( weakpoint_cache.TryGetValue( id, out weakpoint ) ) {
			return weakpoint.radius;
		} else {
			// Reads the collider on the weak point transform itself. With none, it caches and
			// returns the root's GetRadius.
			Collider collider = weak_point.collider;
			if( collider == null ) {
				weakPointRadius = GetRadius();
				weakpoint_cache.Add( weak_point.GetInstanceID(), new WeakPoint( weak_point, collider, weakPointRadius, weak_point.GetInstanceID() ) );
				return weakPointRadius;
			}
			System.Type colliderType = collider.GetType();
			if( colliderType == typeof(CharacterController) ) {
				CharacterController characterController = collider as CharacterController;
				weakPointRadius = characterController.radius;
			} else if( colliderType == typeof(SphereCollider) ) {
				SphereCollider sphereCollider = collider as SphereCollider;
				weakPointRadius = sphereCollider.radius;
			} else if( colliderType == typeof(CapsuleCollider) ) {
				CapsuleCollider collider1 = collider as CapsuleCollider;
				weakPointRadius = collider1.radius;
			} else if( colliderType == typeof(BoxCollider) ) {
				// Box radius is half the horizontal diagonal. For example, size (2,5,2) zeroes y
				// to (2,0,2), with magnitude about 2.83, giving about 1.41.
				BoxCollider collider1 = collider as BoxCollider;
				var size = collider1.size;
				size.y = 0;
				weakPointRadius = size.magnitude * 0.5f;
			} else {
				weakPointRadius = GetRadius();
			}
			weakpoint_cache.Add( weak_point.GetInstanceID(), new WeakPoint( weak_point, collider, weakPointRadius, weak_point.GetInstanceID() ) );
			return weakPointRadius;
		}
	}


	// 衝突体も含めた自身の中心座標を返す
	public virtual Vector3 GetCollisionCenterPosition() {
		// Sphere, capsule and box add their center offset to the root position; other colliders,
		// or none, give the plain position.
		if( this.collider != null ) {
			System.Type colliderType = this.collider.GetType();
			if( colliderType == typeof(SphereCollider) ) {
				SphereCollider collider = this.collider as SphereCollider;
				return this.myTransform.position + collider.center;
			} else if( colliderType == typeof(CapsuleCollider) ) {
				CapsuleCollider collider = this.collider as CapsuleCollider;
				return this.myTransform.position + collider.center;
			} else if( colliderType == typeof(BoxCollider) ) {
				BoxCollider collider = this.collider as BoxCollider;
				return this.myTransform.position + collider.center;
			}
		}
		return this.myTransform.position;
	}

	/* 影の生成 */
	public virtual GameObject SetupShadow(float radius) {
		// Sized to the diameter (radius times two) and parented to the root, so it follows the
		// object.
		GameObject shadow = (GameObject)Instantiate(Resources.Load("Common/Prefabs/Shadow"));
		shadow.transform.parent = myTransform;
		shadow.transform.localScale = Vector3.one * radius * 2.0f;
		return shadow;
	}
	/// <summary>
	/// Adds to items, so calling it again stacks drops. Gold is split into random pieces and exp
	/// becomes one Soul item. itemType then adds at most one more entry; None and Other1 add
	/// nothing, and Gold uses itemNum.
	/// </summary>
	public void SetupItems(int gold, int exp, Refer.ItemType itemType, int itemNum, int cardId, int cardNum, int weaponId, int ornamentId, int itemId) {
		Item item = null;
		if(gold > 0) {
			items.AddRange(CreateGoldDropItems(gold));
		}
		if(exp > 0) {
			item = new Item();
			item.type = Refer.ItemType.Soul;
			item.num = exp;
			items.Add(item);
		}
		
		item = null;
		switch(itemType) {
			case Refer.ItemType.None:
			break;
			case Refer.ItemType.Gold:
			items.AddRange(CreateGoldDropItems(itemNum));
			break;
			case Refer.ItemType.Soul:
			item = new Item();
			item.type = Refer.ItemType.Soul;
			item.num = itemNum;
			break;
			case Refer.ItemType.Other1:
			break;
			case Refer.ItemType.Card:
			item = new Item();
			item.type = Refer.ItemType.Card;
			item.num = cardNum;
			item.id = cardId;
			break;
			case Refer.ItemType.Weapon:
			item = new Item();
			item.type = Refer.ItemType.Weapon;
			item.num = 1;
			item.id = weaponId;
			break;
			case Refer.ItemType.TownDecoration:
			item = new Item();
			item.type = Refer.ItemType.TownDecoration;
			item.num = 1;
			item.id = ornamentId;
			break;
			case Refer.ItemType.Item:
			item = new Item();
			item.type = Refer.ItemType.Item;
			item.num = 1;
			item.id = itemId;
			break;
		}
		
		if(item != null) {
			items.Add(item);
		}
	}

	/// <summary>
	/// Returns an empty list for 0 gold; otherwise the pieces add up to exactly the input.
	/// </summary>
	protected List<Item> CreateGoldDropItems(int gold){
		var _items = new List<Item>();
		if( gold == 0 ) {
			return _items;
		}
		// Unity's integer Random.Range excludes its maximum, so the divisor is 2 to 5.
		var split_gold = UnityEngine.Random.Range(2, 6);
		var chunkGold = gold / split_gold;
		// When gold is smaller than the split count, chunkGold is 0 and the whole amount becomes one
		// item. Without this guard the loop would never end.
		if(chunkGold > 0) {
			// Peels off equal chunks while a full chunk is still less than what is left, so the
			// last item takes the remainder. Example: gold 10, split 3 gives chunkGold 3 and items 3, 3,
			// then 4.
			while(chunkGold < gold) {
				var item = new Item ();
				item.type = Refer.ItemType.Gold;
				item.num = chunkGold;
				gold -= chunkGold;
				_items.Add (item);
			}
		}
		
		var last_item = new Item();
		last_item.type = Refer.ItemType.Gold;
		last_item.num = gold;
		_items.Add(last_item);
		
		return _items;
	}

	/// <summary>
	/// One Hp item of the given value per count; a count of 0 or less gives an empty list.
	/// </summary>
	protected List<Item> CreateHpDropItems (int hp, int num) {
		var _items = new List<Item>();
		for (int i = 0; i < num; i++) {
			var item = new Item();
			item.type = Refer.ItemType.Hp;
			item.num = hp;
			_items.Add(item);
		}
		return _items;
	}
	
	/// <summary>
	/// The target is stored as the enum's integer value and defaults to Friend.
	/// </summary>
	protected List<Item> CreateSpDropItems(int sp, int num, Refer.AttackTarget attackTarget = Refer.AttackTarget.Friend) {
		var _items = new List<Item>();
		for(var i = 0; i < num; i++) {
			var item = new Item();
			item.type = Refer.ItemType.Sp;
			item.num = sp;
			item.target = (int)attackTarget;
			_items.Add(item);
		}
		return _items;
	}

	/* 所持しているアイテムを捨てる */
	protected virtual void DropItems(Item[] items) {
		// Every item is spawned first, then the mode-specific score. In time attack the score is
		// added to the remaining time. In a crusade it is shown as points when positive. The base
		// score is 0.
		foreach(var item in items) {
			DropItem(item);
		}

		//タイムアタックの場合スコアをドロップする
		if (Singleton<InGameManager>.I.IsTimeAttack) {
			float score = GetTimeAttackScoreValue();
			DropTimeAttackScore (score, GetCenterPosition());
		}
		if (Singleton<InGameManager>.I.IsCrusade) {
			int score = (int)GetTimeAttackScoreValue();
			if( score > 0 ) {
				Singleton<InGameManager>.I.InGameUI.PlayAddCrusadePoint( score, GetCenterPosition() );
			}
		}
	}
	/// <summary>
	/// Gold, Soul, Card, Sp and Hp borrow pooled prefabs. Weapon and TownDecoration build a new
	/// root holding a DropItem, the model and a light. Item instantiates the model and adds a
	/// DropItem to it. Any other type spawns nothing.
	/// </summary>
	protected void DropItem(Item item) {
		if(item == null) {
			return;
		}
		GameObject inst = null;
		DropItem dropItem = null;
		switch(item.type) {
		case Refer.ItemType.Gold:
			GameObject coins = Resources.Load("Item/Prefabs/coins") as GameObject;
			inst = Singleton<CachedObjectManager>.I.BorrowObject( coins ).gameObject;
			inst.transform.position = GetCenterPosition();
			inst.transform.rotation = Quaternion.identity;
			break;	

		case Refer.ItemType.Soul:
			GameObject soul = Resources.Load("Item/Prefabs/soul") as GameObject;
			inst = Singleton<CachedObjectManager>.I.BorrowObject( soul ).gameObject;
			inst.transform.position = GetCenterPosition();
			inst.transform.rotation = Quaternion.identity;
			break;

		case Refer.ItemType.Card:
			GameObject cards = Resources.Load("Item/Prefabs/cards") as GameObject;
			inst = Singleton<CachedObjectManager>.I.BorrowObject( cards ).gameObject;
			inst.transform.position = GetCenterPosition();
			inst.transform.rotation = Quaternion.identity;
			break;

		case Refer.ItemType.Weapon:
			inst = new GameObject("DropWeapon");
			dropItem = inst.AddComponent<DropItem>() as DropItem;
			dropItem.Init();
			GameObject weaponObj = GameObject.Instantiate(Singleton<ResourceManager>.I.Load(WeaponModel.GetModelPath(item.id, false)), GetCenterPosition(), Quaternion.identity) as GameObject;
			weaponObj.transform.parent = inst.transform;
			weaponObj.transform.localPosition = Vector3.zero;
			weaponObj.transform.localScale = Vector3.one;
			dropItem.model = weaponObj;

			// The weapon type is the id divided by 10000 with the remainder dropped; for example,
			// id 30512 gives type 3.
			Refer.WeaponType weaponType = (Refer.WeaponType)(item.id / 10000);
			if (weaponType == Refer.WeaponType.DoubleSword) {
				// Double swords get a second model from the alternate path, and the two are
				// splayed to plus and minus 40 degrees of yaw.
				weaponObj.transform.localRotation = Quaternion.Euler(0.0f, 40.0f, 0.0f);
				GameObject weaponObj2 = GameObject.Instantiate(Singleton<ResourceManager>.I.Load(WeaponModel.GetModelPath(item.id, true)), GetCenterPosition(), Quaternion.identity) as GameObject;
				weaponObj2.transform.parent = inst.transform;
				weaponObj2.transform.localRotation = Quaternion.Euler(0.0f, -40.0f, 0.0f);
				weaponObj2.transform.localPosition = Vector3.zero;
				weaponObj2.transform.localScale = Vector3.one;
				dropItem.model2 = weaponObj2;
			}

			Vector3 dropPointLightForward = Vector3.forward;
			if (Singleton<CameraManager>.I.root3D != null) {
				dropPointLightForward = Singleton<CameraManager>.I.root3D.transform.forward;
			}
			GameObject lightup = GameObject.Instantiate(Resources.Load("Common/Prefabs/DropItemLightUp"), GetCenterPosition(), Quaternion.identity) as GameObject;
			lightup.transform.parent = inst.transform;
			// The light sits half a unit along the 3D camera root's forward, or along world
			// forward when that root is missing.
			lightup.transform.localPosition = dropPointLightForward * 0.5f;
			lightup.transform.localScale = Vector3.one;
			break;

		case Refer.ItemType.TownDecoration:
			inst = new GameObject("DropDecoration");
			dropItem = inst.AddComponent<DropItem>() as DropItem;
			dropItem.Init();
			// The id is padded to four digits, so id 7 loads the model for deco_0007.
			GameObject decoObj = GameObject.Instantiate(Singleton<ResourceManager>.I.Load(BuildingModel.BuildingInfo.GetModelPath("deco_" + item.id.ToString("0000"))), GetCenterPosition(), Quaternion.identity) as GameObject;
			decoObj.transform.parent = inst.transform;
			decoObj.transform.localPosition = Vector3.zero;
			decoObj.transform.localScale = Vector3.one;
			dropItem.model = decoObj;

			Vector3 dropPointLightForward2 = Vector3.forward;
			if (Singleton<CameraManager>.I.root3D != null) {
				dropPointLightForward2 = Singleton<CameraManager>.I.root3D.transform.forward;
			}
			GameObject lightup2 = GameObject.Instantiate(Resources.Load("Common/Prefabs/DropItemLightUp"), GetCenterPosition(), Quaternion.identity) as GameObject;
			lightup2.transform.parent = inst.transform;
			lightup2.transform.localPosition = dropPointLightForward2 * 0.5f;
			lightup2.transform.localScale = Vector3.one;
			break;

		case Refer.ItemType.Item:
			inst = GameObject.Instantiate(Singleton<ResourceManager>.I.Load(ItemModel.GetModelPath(item.id)), GetCenterPosition(), Quaternion.identity) as GameObject;
			dropItem = inst.AddComponent<DropItem>() as DropItem;
			dropItem.Init();
			dropItem.model = inst;
			break;

		case Refer.ItemType.Sp:
			GameObject sphereSP = Resources.Load("Item/Prefabs/SphereSP") as GameObject;
			inst = Singleton<CachedObjectManager>.I.BorrowObject( sphereSP ).gameObject;
			inst.transform.position = GetCenterPosition();
			inst.transform.rotation = Quaternion.identity;
			// Orbs worth 10 or more are drawn at twice their current scale.
			if (item.num >= 10) {
				inst.transform.localScale *= 2.0f;
			}
			break;

		case Refer.ItemType.Hp:
			GameObject sphereHP = Resources.Load("Item/Prefabs/SphereHP") as GameObject;
			inst = Singleton<CachedObjectManager>.I.BorrowObject( sphereHP ).gameObject;
			inst.transform.position = GetCenterPosition();
			inst.transform.rotation = Quaternion.identity;
			if (item.num >= 10) {
				inst.transform.localScale *= 2.0f;
			}
			break;
		}
		if(inst == null) {
			return;
		}
		// Every spawned drop is reparented under the game's object root and snapped to the center,
		// including pooled ones.
		inst.transform.parent = Singleton<InGameManager>.I.objectRoot.transform;
		inst.transform.position = GetCenterPosition();
		var idItem = inst.GetComponent<DropItem>();
		// Only drops carrying a DropItem component get the item record; pooled prefabs that have
		// no DropItem do not.
		if(idItem != null) {
			idItem.m_Item = item;
		}
		if( Singleton<StageManager>.IsValid() ) {
			Singleton<StageManager>.I.dropItems.Add( idItem );
		}
	}

	public virtual float GetTimeAttackScoreValue() {
		return 0;
	}

	public virtual float GetTimeAttackMinusScoreValue() {
		return 0;
	}

	public void DropTimeAttackScore( float addScore, Vector3 start3DPos ) {
		// The score is added straight to the remaining time, so a negative value would shorten it.
		Singleton<InGameManager>.I.TimeAttackRestTime += addScore;
		Singleton<InGameManager>.I.InGameUI.PlayTimeAttackScoreTime( addScore, start3DPos );
	}

	public virtual float GetRadius() {
		// With no collider it returns 0 each time and caches nothing.
		if( this.collider != null ) {
			// _radius starts at negative infinity, which acts as the not-computed marker. Other
			// collider types use the horizontal extent of their bounds.
			if (_radius > -0.01f)
			{
				return _radius;
			}
			System.Type colliderType = this.collider.GetType();
			if( colliderType == typeof(SphereCollider) ) {
				SphereCollider collider = this.collider as SphereCollider;
				_radius = collider.radius;
			} else if( colliderType == typeof(CapsuleCollider) ) {
				CapsuleCollider collider = this.collider as CapsuleCollider;
				_radius = collider.radius;
			} else if( colliderType == typeof(BoxCollider) ) {
				BoxCollider collider = this.collider as BoxCollider;
				Vector3 size = collider.size;
				size.y = 0;
				// Same horizontal half-diagonal as GetWeakPointRadius: size (2,5,2) gives about
				// 1.41.
				_radius = ( size ).magnitude * 0.5f;
			} else if( colliderType == typeof(CharacterController) ) {
				CharacterController collider = this.collider as CharacterController;
				_radius = collider.radius;
			} else {
				Vector3 extents = this.collider.bounds.extents;
				extents.y = 0;
				_radius = extents.magnitude;
			}
			return _radius;
		} else {
			return 0.0f;
		}
	}

	/// <summary>
	/// 子供の중에서 해당하는 Transform을 찾는다
	/// </summary>
	public static Transform FindTransformInChildren( Transform parent, string name ) {		
		// Returns the first descendant with the name in GetComponentsInChildren order, skipping
		// parent itself, or null. Inactive objects are not included.
		foreach( Transform child in parent.GetComponentsInChildren<Transform>() ) {
			if( parent == child ) {
				continue;
			}
			if( child.name == name ) {
				return child;
			}
			Transform find = FindTransformInChildren( child, name );
			if( find != null ) {
				return find;
			}
		}
		return null;
	}
	
	/// <summary>
	/// 受けるダメージの武器属性相性を計算する
	/// </summary>
	/// <param name='weaponType'>
	///	攻撃しかけた武器の属性値
	/// </param>
	public virtual DamageData.Efficacy GetDamageEfficary(Refer.WeaponAttribute weaponType)
	{
		// The base treats every weapon attribute as normal efficacy.
		return DamageData.Efficacy.Normal;
	}

	public virtual void OnHitAttack( StageObject other )
	{
	}

	public virtual void SetupDefaultShader() {
	}

	public virtual void SetupTargetShader() {
	}
	public virtual void SetupManualTargetShader() {
	}
	
	public virtual void SetupStealthShader() {
	}


	/// <summary>
	/// Only damage packets are handled; any other type returns false. The original runs the full
	/// Damage path, which sends a new broadcast. Other copies apply HP locally without sending,
	/// then check for death. Both pass the resulting value to drain.
	/// </summary>
	public virtual bool HandleCoopEvent( Coop_Model_Base model ) {
		switch( model.packet_type )
		{
		case PACKET_TYPE.DAMAGE:
			Coop_Model_Damage network_damage = (Coop_Model_Damage)model;
			DamageData damage = network_damage.ConvertToDamageData();

			if( IsOriginal ) {
				int resultDamage = this.Damage( damage );
				this.HandleCoopUpdateDorain( damage, resultDamage );
			} else {
				int damageValue = this.EvaluateDamageData( damage );
				this.HandleCoopUpdateDorain( damage, damageValue );

				this.UpdateDie( damage );
			}

			break;

		default:
			return false;
		}
		return true;
	}


	void HandleCoopUpdateDorain( DamageData damage, int damageValue )
	{
		if( !ActionSkillTable.Datas.ContainsKey( damage.SkillId ) ) {
			return;
		}
		ActionSkillTable.Data asData = ActionSkillTable.Datas[damage.SkillId];
		if( !AttackTable.Datas.ContainsKey( asData.attackIds[0] ) ) {
			return;
		} 
		AttackTable.Data attackData = AttackTable.Datas[asData.attackIds[0]];
		if( damage.HitId < attackData.hitDatas.Count ) { 
			this.UpdateDrain(damage.Attacker, attackData.hitDatas[damage.HitId], damageValue);
		}
	}


	/// <summary>
	/// No-op in the base; subclasses receive the attacker, hit data and damage dealt.
	/// </summary>
	protected virtual void UpdateDrain(StageObject attacker, AttackTable.HitData hit, int damageValue)
	{
	}


	/* 
	 * Bullet発射し、生成したオブジェクトへの参照を渡す
	 * hitData: 当たり判定データ。弾から出す判定にどのコリジョンを使うかを設定するために渡す。
	 * type   : 弾の種類
	 * speed  : 弾の速度
	 * rotateY: 弾の発射時の角度
	 * name   : 弾を出現させるTransformの名前
	 * offset : 出現位置の差分
	 * attackValue: 攻撃力
	 * hit		  : 当てやすさ
	 */
	public BulletController Shoot(AttackTable.HitData hitData, int type, float speed, float rotateY, string name, Vector3 offset,
	                              int attackValue, int hit, bool chaseFlag = false) {
		// Without an InGameManager or known bullet data nothing spawns, and the caller gets null.
		if( Singleton<InGameManager>.IsValid() == false ) {
			return null;
		}

		// 発射する弾の情報を取得
		GlobalDataManager.ProjectileWeapon burretData = Singleton<GlobalDataManager>.I.projectileWeapons.Find(o => o.burretId == type);
		if( burretData == null ) {
			return null;
		}

		// 発射位置、発射時のTransformを取得
		Vector3 startPos = Vector3.zero;
		Transform startTransform = myTransform;

		// With no name, the offset is turned into world space as a direction (w 0, no translation)
		// and added to the center or the root position. With a name, it is a point (w 1) in that
		// child's space.
		if( string.IsNullOrEmpty( name ) ) {
			Vector4 targetOffset = ( myTransform.localToWorldMatrix ) * new Vector4( offset.x, offset.y, offset.z, 0.0f );
			if( burretData.isStartCenter ) {
				startPos = this.GetCenterPosition() + new Vector3( targetOffset.x, targetOffset.y, targetOffset.z );
			}
			else {
				startPos = myTransform.position + new Vector3( targetOffset.x, targetOffset.y, targetOffset.z );
			}
		} else {
			startTransform = this.SearchTransform( name );
			Vector4 targetName = ( startTransform.localToWorldMatrix ) * new Vector4( offset.x, offset.y, offset.z, 1.0f );
			startPos = new Vector3( targetName.x, targetName.y, targetName.z );
		}

		// 弾を生成
		return this.Shoot( hitData, type, speed, startPos, rotateY, attackValue, hit, startTransform, chaseFlag );
	}


	/*
	 * 発射パラメータが決定している際の処理Body
	 */
	public BulletController Shoot(AttackTable.HitData hitData, int type, float speed, Vector3 startPos, float rotateY,
	                              int attackValue, int hit, Transform startTransform, bool chaseFlag = false) {
		// 発射する弾の情報を取得
		GlobalDataManager.ProjectileWeapon burretData = Singleton<GlobalDataManager>.I.projectileWeapons.Find(o => o.burretId == type);
		// Rotation rules: manual direction uses the facing, and a living target lets the bullet
		// aim at its weak point (flattened when horizontal) if the data allows. Otherwise the
		// facing is used. rotateY is always added as extra yaw, so 15 turns the shot 15 degrees
		// from that base.
		if( burretData == null ) {
			return null;
		}


		// 初期角度を計算
		Quaternion startRotation = Quaternion.identity;

		bool valid_target = false;
		if( this.TargetObject != null && this.TargetObject.IsAlive() ) {
			valid_target = true;
		}
		if( this.IsManualDirection ) {
			startRotation = myTransform.rotation * Quaternion.Euler( 0, rotateY, 0 );
		} else if( valid_target ){
			Vector3 targetPos = TargetObject.GetWeakPointPosition( this );
			Vector3 front = targetPos - startPos;
			if( burretData.isHorizontal ) {
				front.y = 0;
			}
			Quaternion rotation = ( burretData.isTargetDirection ) ? Util.LookRotation( front ) : myTransform.rotation;			
			startRotation = rotation * Quaternion.Euler( 0, rotateY, 0 );
		}
		else {
			startRotation = myTransform.rotation * Quaternion.Euler( 0, rotateY, 0 );
		}
		return this.Shoot( hitData, type, speed, startPos, startRotation, attackValue, hit, startTransform, chaseFlag );
	}


	// 弾を生成する処理Body
	public BulletController Shoot(AttackTable.HitData hitData, int type, float speed, Vector3 startPos, Quaternion startDirection,
								  int attackValue, int hit, Transform startTransform, bool chaseFlag = false)
	{
		// 発射する弾の情報を取得
		GlobalDataManager.ProjectileWeapon burretData = Singleton<GlobalDataManager>.I.projectileWeapons.Find(o => o.burretId == type);
		// Loads the prefab from Resources, or from the union bundle when asset bundles are in use.
		// A missing bundle or prefab logs an error and returns null before anything is created.
		if( burretData == null ) {
			return null;
		}
		
		// 弾のPrefab生成
		UnityEngine.Object burretObject = null;
		if( ! NetworkManager.UseAssetBundle ) {
			string path = AssetModel.WeaponBullet.GetAssetPath( burretData.prefabId );
			burretObject = Singleton<ResourceManager>.I.Load( path );
		}else {
			AssetModel assetModel = Singleton<ResourceManager>.I.GetAssetModel( AssetModel.WeaponBullet.GetUnionAssetPath() );
			if( assetModel == null ) {
				Debug.LogError( "Bundle: " + AssetModel.WeaponBullet.GetUnionAssetPath() + " is not found." );
				return null;
			}
			burretObject = assetModel.assetBundle.Load( AssetModel.WeaponBullet.GetAssetPath( burretData.prefabId ) );
		}
		if( burretObject == null ) {
			Debug.LogError( "Invalid Object! : " + burretData.prefabId );
			return null;
		}
		GameObject burretModel = Instantiate(burretObject, startPos, startDirection) as GameObject;
		bullets.Add(burretModel);
		
		// 弾の親を設定
		if( Singleton<InGameManager>.IsValid() ) {
			burretModel.transform.parent = Singleton<InGameManager>.I.objectRoot.transform;
		}
			
		// レイヤーの設定
		int layer = this.gameObject.layer;
		// The bullet's layer follows the owner's layer: monsters, players and friends, and stage
		// objects each get their own action layer. Any other owner layer keeps the prefab's layer.
		if( layer == LayerMask.NameToLayer( "Monster" ) ) {
			burretModel.layer = LayerMask.NameToLayer( "MonsterAction" );
		} else if( layer == LayerMask.NameToLayer( "Player" ) ||
		           layer == LayerMask.NameToLayer( "Friend" ) ) {
			burretModel.layer = LayerMask.NameToLayer( "PlayerAction" );
		} else if( layer == LayerMask.NameToLayer( "StageObject" ) ||
				   layer == LayerMask.NameToLayer( "BreakableStageObject" ) ) {
			burretModel.layer = LayerMask.NameToLayer( "StageAction" );
		}
		
		//スクリプトをアタッチする
		BulletController bullet = null;
		// The bullet script is added by type name. Chase listeners are attached only when the
		// shooter is a Player.
		if(!string.IsNullOrEmpty(burretData.scriptName))
		{
			bullet = burretModel.AddComponent(burretData.scriptName) as BulletController;
			bullet.SetupBulletController(this, speed, attackValue, hitData);
			if( chaseFlag ) {
				Player player = this as Player;
				if( player != null ) {
					PlayerChaseBulletListener chaseBulletListener = this.gameObject.AddComponent<PlayerChaseBulletListener>();
					chaseBulletListener.Setup( player, bullet );
				}
			}
		}
		// When the bullet data has no script name, bullet stays null and the spawned model is removed.
		if( bullet == null ) {
			bullets.Remove(burretModel);
			Destroy(burretModel);
			return null;
		}
		// The skill id comes from the current action state, or -1 when there is none.
		bullet.SkillId = GetCurrentSkillId();
		bullet.AttackId = hitData.attackId;
		
		//単射の場合はNotuse
		if(!burretData.Bursts.Any())
		{
			// Bullets whose data lists no bursts get their own AttackCollision here, living for
			// the data's lifetime.
			AttackCollision ac = burretModel.AddComponent<AttackCollision>();
			bullet.attackCollision = ac;
			SetupShootAttackCollision(ac, burretData.lifeTime, hitData, attackValue, hit);
		}
		
		//SEを再生
		if( !string.IsNullOrEmpty(burretData.se) ) {
			Singleton<SoundManager>.I.PlaySE(burretData.se);
		}
		
		//トレイルを出す場合はトレイルのモデルを生成し、命令する
		if( burretData.isTrail ) {
			GameObject trail = Instantiate( Resources.Load("Common/Prefabs/ArrowTrail") ) as GameObject;
			trail.SetActive(true);
			trail.transform.parent = burretModel.transform;
			trail.transform.localPosition = Vector3.zero;
			trail.transform.localScale = Vector3.one;
		}

		// Setup runs last, after the collision, sound and trail are in place. IsShoot is only ever
		// set to true in this path.
		bullet.Setup( burretData, startTransform );
		IsShoot = true;
		
		return bullet;
	}
	

	/// <summary>
	/// -1 is the sentinel for no skill: no context, no state, or a state that is not a
	/// CharacterStateAction.
	/// </summary>
	protected int GetCurrentSkillId()
	{
		if ( StateContext == null ) {
			return -1;
		}
		if ( this.StateContext.CurrentState == null ) {
			return -1;
		}

		CharacterStateAction state = this.StateContext.CurrentState as CharacterStateAction;
		if ( state == null ) {
			return -1;
		}

		return state.SkillId;
	}


	// 弾発射時のAttackCollisionを設定する処理
	private void SetupShootAttackCollision(AttackCollision ac, float acLifeTime, AttackTable.HitData hitData, int attackValue, int hit)
	{
		// Bullet hits are marked as flying before the attacker and the collision data are set.
		ac.attack.IsFlying = true;
		ac.SetupAttacker( this );
		ac.hit = hitData;
		ac.SetCollisionData( acLifeTime, attackValue, hit );
	}

	public bool IsMatchedRerationShip( StageObject target, Relationship.Type type ) {
		return IsMatchedRerationShip( target, type, this.TeamID );
	}


	/// <summary>
	/// Only Character targets can match. The same team counts as Friend, any other as Enemy. For
	/// example, teamId 1 against a target on team 2 matches Enemy.
	/// </summary>
	public static bool IsMatchedRerationShip( StageObject target, Relationship.Type type, int teamId ) {
		Character character = target as Character;
		if( character != null && ( teamId == character.TeamID ? Relationship.Type.Friend : Relationship.Type.Enemy ) == type ) {
			return true;
		}
		return false;
	}

	protected virtual void OnDrawGizmos() {
		if ( this.StateContext != null ) {
			this.StateContext.OnDrawGizmos();
		}
	}

	public void SetActiveUIName(bool isVisible)
	{
		if(nameOverhead != null && nameOverhead.gameObject != null) {
			nameOverhead.gameObject.SetActive(isVisible);
		}
	}

	public virtual HealData CreateHealData(AttackTable.HitData hit, float upRate, bool isDrawFont)
	{
		// Uses the raw attack stat; hit data, up rate and font flag are passed through unchanged.
		return new HealData((int)this.attackValue, hit, upRate, isDrawFont );
	}

	public virtual SpHealData CreateSpHealData(AttackTable.HitData hit, float upRate, bool isDrawFont, StageObject attacker)
	{
		return new SpHealData((int)this.attackValue, hit, upRate, isDrawFont, attacker );
	}

	public virtual SpDamageData CreateSpDamageData(AttackTable.HitData hit, float upRate, bool isDrawFont, Vector3 attackerPosition)
	{
		return new SpDamageData((int)this.attackValue, hit, upRate, isDrawFont, attackerPosition);
	}

	protected Dictionary<int, int> _cachedSkillAttackValueDic = new Dictionary<int, int>();

	/// <summary>
	/// Computed once per skill id from the current AttackValue, with the other inputs at zero, then
	/// reused until the AttackValue setter clears the cache.
	/// </summary>
	public virtual int GetCachedSkillAttackValueForAI( ActionSkillTable.Data asData )
	{
		int key = asData.skillId;
		if (_cachedSkillAttackValueDic.ContainsKey( key )) {
			return _cachedSkillAttackValueDic[key];
		}
		int value = ActionSkillTable.CalculateAttackValueForAI( this.AttackValue, 0.0f, asData, 0.0f, 0 );
		_cachedSkillAttackValueDic[key] = value;
		return value;
	}
	public void ClearCachedSkillAttackValueForAI()
	{
		_cachedSkillAttackValueDic.Clear();
	}

	public virtual bool IsMimicry( Character finder ) {
		return false;
	}
	public virtual bool IsStealth() {
		return false;
	}

	/**
	 * Animationコンポーネントを返す.
	 */
	public Animation GetAnimation() {
		// Looks the component up on every call instead of caching it.
		return GetComponent<Animation>();
	}
	
	public void SetupIcon( UI_Life.IconType icon )
	{
		// Does nothing when no HP bar was set up.
		if( null == hpBar ) {
			return;
		} 
		hpBar.SetupIcon( icon );
	}

	/// <summary>
	/// 敵の優先度のスコアを返す
	/// </summary>
	/// <returns>The priority score.</returns>
	public virtual float GetPriorityScore()
	{
		// The base object has priority 0; subclasses raise it.
		return 0;
	}
}
