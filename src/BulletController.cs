/*
 * Base projectile. It moves along its forward axis, filters trigger contacts by layer pairs,
 * counts hits, and either removes itself at the hit limit or bursts. Setup stores the weapon data
 * and, for burst weapons, routes the end of the attack collision's life, or a lifeTime timer, into
 * OnBurst. SetupBulletController stores the shooter, the speed and the player's damage bonuses. A
 * contact passes from OnTriggerEnter, or from OnHitStage via the StageColider child, through
 * IsValidCollision to OnHit, OnHitImpl and Burst. Burst either grows the bullet's own box once or
 * spawns one attack box per Bursts entry, and both end with the bullet destroyed.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 基本Bullet
/// </summary>
public class BulletController : MonoBehaviour
{
	/// <summary>
	/// A PlayerAction bullet ignores any StageObject-layer collider carrying one of these
	/// components.
	/// </summary>
	protected Type[] InvalidPlayerActionCollisionStageObjects =
		new Type[] {
			typeof(BearTrap),
			typeof(Pitfall),
			typeof(RuleFloorObject),
			typeof(BeltConveyor),
			typeof(QuickSand),
			typeof(Fountain)
		};
	
	
	/// <summary>
	/// Same rule for MonsterAction bullets, with a shorter list.
	/// </summary>
	protected Type[] InvalidMonsterActionCollisionStageObjects =
		new Type[] {
			typeof(RuleFloorObject),
			typeof(QuickSand),
			typeof(Fountain)
		};

	/// <summary>
	/// When null, BurstMulti fires every Bursts entry in order; otherwise it fires only these
	/// indices in the given order, skips out-of-range ones, and fires duplicates again.
	/// </summary>
	public List<int> burstIndexs;

	public int bulletId = -1;
	protected float speed;
	protected StageObject shooter;
	protected Transform myTransform;
	protected Vector3 prevPosition;

	[HideInInspector]
	public AttackCollision attackCollision;

	[HideInInspector]
	public GlobalDataManager.ProjectileWeapon weaponData;
	public int SkillId;
	public int AttackId;
	public float chargeActionUpRate;
	public float skillDamageUpRate;
	/// <summary>
	/// Seconds summed from TimeManager's 3D delta in CalcTime and compared against burstLimitTime.
	/// </summary>
	public float timer;

	/// <summary>
	/// 爆発したとき移動させるか
	/// </summary>
	protected bool isBurstedMove;
	/// <summary>
	/// Set as soon as a burst starts, so Burst returns early afterwards and a bullet bursts at most
	/// once.
	/// </summary>
	protected bool isBursted;

	/// <summary>
	/// 爆発の当たり判定
	/// </summary>
	protected BoxCollider boxCollider;


	protected BoxCollider stageHitBoxCollider;

	protected int hitCount;

	// OnBurstの発動を一回に限定するプロパティ
	protected bool IsInvokedOnBurst = false;

	// チャージ段階が上がっている場合のattack上昇値
	// skillでAttack値が変えることが有るの考えてFixUpDataTableの値をベースに計算している
	private int attackBoostValue;

	/// <summary>
	/// 指定した時間で爆発.
	/// burstEndTimeで消滅ではなく爆発する時間の指定
	/// これ指定したあともhitCountは処理される.
	/// </summary>
	public float burstLimitTime = -1;

	public float Speed
	{
		get{ return speed; }
		set{ speed = value; }
	}

	public StageObject Shooter
	{
		get{ return shooter; }
		set{ shooter = value; }
	}

	/// <summary>
	/// Updated in LateUpdate by comparing the position with the previous frame's; false until the
	/// position first changes.
	/// </summary>
	public bool IsMoving { protected set; get; }

	public bool IsBursted {
		get {
			return isBursted;
		}
	}

	protected virtual Vector3 GetBurstSize() {
		// The box is burstRange wide on X and Z and keeps its current Y size; boxCollider must
		// already be assigned, which BurstOne does just before calling this.
		return new Vector3(weaponData.burstRange, boxCollider.size.y, weaponData.burstRange);
	}

	protected virtual void Awake()
	{
	    myTransform = transform;
		prevPosition = myTransform.position;
		IsMoving = false;
		
		stageHitBoxCollider = null;
		// A child named StageColider is optional. When it has a BoxCollider, a listener forwards
		// its Stage and StageObject contacts to OnHitStage, and IsInvalidStageCollision then makes
		// the main collider skip those layers.
		var stageHitCollider = myTransform.Find("StageColider");
		if (null != stageHitCollider) {
			stageHitBoxCollider = stageHitCollider.GetComponent<BoxCollider>();
			if (null != stageHitBoxCollider) {
				BulletStageHitListener stageHitLinstener = stageHitBoxCollider.gameObject.AddComponent<BulletStageHitListener>();
				stageHitLinstener.SetHitDelegete((collider) => {
				    OnHitStage(collider);
				});
			}
		}
	}

	protected virtual void OnDestroy()
	{
		// Keeps the shooter's bullet list free of destroyed bullets.
		if( null != shooter && shooter.bullets.Contains( gameObject ) )
		{
			shooter.bullets.Remove( gameObject);
		}
	}

	/// <summary>
	/// データから爆発情報などをセットアップ
	/// </summary>
	/// <param name="weaponData">Weapon data.</param>
	public virtual void Setup(GlobalDataManager.ProjectileWeapon weaponData, Transform startTransform) {
		this.weaponData = weaponData;

		if( attackCollision != null )
		{
			attackCollision.isDistanceAttenator = weaponData.isDistanceAttenator;
		}

		// Same test as IsBurst: a positive burstRange or any Bursts entry.
		var hasBurst = weaponData.burstRange > 0.0f || weaponData.Bursts.Any();
		if( hasBurst ) {
			// 当たり判定削除を止める為にフラグ管理
			if (attackCollision != null) {
				// 当たり判定時間で削除しない
				attackCollision.isLifeTimeEndDestroy = false;
				// The attack collision no longer destroys itself at the end of its life and calls
				// OnBurst instead, which bursts or destroys the bullet once.
				attackCollision.onLifeTimeEnd = this.OnBurst;
			} else {
				// ヒットとは関係なく寿命切れたら爆発
				burstLimitTime = weaponData.lifeTime;
			}
		}
	}

	/// <summary>
	/// 協力プレイ時は弾の色を変更(敵と味方の識別の為)
	/// </summary>
	public void SetupPuppetColor(string colorPropertyName, Color blendColor) {		
		// Recolors only during coop when the shooter is a puppet; shooter must be set by
		// SetupBulletController before this runs.
		if ( Singleton<CoopManager>.IsValid() == false
			|| Singleton<CoopManager>.I.IsCoop == false
			|| shooter.IsPuppet == false ) {
			return;
		}

		// 協力プレイ時は弾の色を変えて見やすくする
		Renderer[] renderer = GetComponentsInChildren<Renderer>();
		foreach (Renderer r in renderer) {
			foreach (Material material in r.materials) {
				// Renderer.materials returns per-renderer material instances, so the shared
				// materials keep their color.
				material.SetColor(colorPropertyName, blendColor);
			}
		}
	}

	protected virtual void Update()
	{
		CalcTime();

		// 移動方向を設定する
		if (!rigidbody.isKinematic && speed > 0.0f) {
			// Velocity is rewritten each frame only for a non-kinematic body with positive speed;
			// at zero speed, as after a burst, the current velocity is left as it is.
			rigidbody.velocity = myTransform.forward * this.speed;
		}
	}

	protected void CalcTime() {
		timer += Singleton<TimeManager>.I.DeltaTime3D;

		// 指定した時間で爆発処理
		if (0 < burstLimitTime && burstLimitTime < this.timer ) {
			// A burstLimitTime of -1 turns this off. Example: with a limit of 2.0, this fires on
			// the first frame the timer passes 2.0; OnBurst ignores the calls on later frames.
			OnBurst();
		}
	}

	private void LateUpdate() {
		if (null != myTransform) {
			IsMoving = prevPosition != myTransform.position;
			prevPosition = myTransform.position;
		}
	}

	/// <summary>
	/// BulletControllerのパラメータをセットアップ.</summary>
	public virtual void SetupBulletController( StageObject shooter, float speed, int nowAttackValue, AttackTable.HitData hitData ){
		this.shooter = shooter;
		this.speed = speed;
		skillDamageUpRate = 0f;
		// Bonuses are cleared first so a non-player shooter ends up with no skill rate and no
		// boost.
		attackBoostValue = 0;

		// 弾を出している人がプレイヤーであった場合
		Player player = this.shooter as Player;
		if( null != player ){
			// チャージ行動上昇によるダメージ倍率加算
			chargeActionUpRate = player.ChargeActionUpRate;
			if (hitData != null) {
				// スキルダメージ倍率加算
				skillDamageUpRate = player.GetSkillAtkUpTimesRate(hitData);
			}
			// チャージ段階が上がっている場合
			if (0 < player.AttackValue && 0 < nowAttackValue) {
				// The boost is how far the current attack exceeds the base attack, clamped at 0.
				// Example: nowAttackValue 150 and AttackValue 120 give 30, which CreateBurst adds
				// to the shooter's attack.
				attackBoostValue = nowAttackValue - player.AttackValue;
				attackBoostValue = Math.Max(0, attackBoostValue);
			}
		}else{
			chargeActionUpRate = 0f;
		}
	}

	/// <summary>
	/// StageObject以外のStageHitは無視して良いか.
	/// 敵などStageObjectを踏んだらcollisionが発生してしまう為存在するメソッド.
	/// 任意の実装をしている場合は無視される.
	/// </summary>
	protected virtual bool IsInvalidStageCollision(Collider collider)
	{
		// Without a StageColider child, every contact goes on to IsValidCollision; with one, the
		// child handles Stage and StageObject contacts instead.
		if (null == stageHitBoxCollider) {
			return false;
		}
		
		// コライダーが指定した条件を許可するかどうか
		var isStage = collider.gameObject.layer == LayerMask.NameToLayer("Stage");
		var isStageObject = collider.gameObject.layer == LayerMask.NameToLayer("StageObject");
		if ( isStage || isStageObject )
		{
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// StageのみのHitならtrue.
	/// 等地面用の当たり判定に使う.
	/// </summary>
	protected virtual bool IsStageCollision(Collider collider)
	{
		// コライダーが指定した条件を許可するかどうか
		bool isStage = collider.gameObject.layer == LayerMask.NameToLayer("Stage");
		
		if ( isStage )
		{
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Playerの攻撃でのヒットを無視する対象かどうか
	/// </summary>
	protected virtual bool IsInvalidPlayerActionCollisionStageObjects(Collider collider)
	{
		// コライダーが指定した条件を許可するかどうか
		bool isStageObject = collider.gameObject.layer == LayerMask.NameToLayer("StageObject");

		if (!isStageObject)
		{
			return false;
		}
		
		GameObject targetObject = collider.gameObject;
		
		// One listed component on the object is enough to ignore it.
		foreach (Type stageObjectType in InvalidPlayerActionCollisionStageObjects)
		{
			Component exists = targetObject.GetComponent (stageObjectType);
			if (null != exists)
			{
				return true;
			}
		}
		
		return false;
	}
	
	
	/// <summary>
	/// Monsterの攻撃でのヒットを無視する対象かどうか
	/// </summary>
	protected virtual bool IsInvalidMonsterActionCollisionStageObjects(Collider collider)
	{
		// コライダーが指定した条件を許可するかどうか
		bool isStageObject = collider.gameObject.layer == LayerMask.NameToLayer("StageObject");
		
		if (!isStageObject)
		{
			return false;
		}
		
		GameObject targetObject = collider.gameObject;
		
		foreach (Type stageObjectType in InvalidMonsterActionCollisionStageObjects)
		{
			Component exists = targetObject.GetComponent (stageObjectType);
			if (null != exists)
			{
				return true;
			}
		}
		
		return false;
	}
	

	/// <summary>
	/// 有効な当たり判定かどうか取得
	/// </summary>
	/// <returns><c>true</c> if the collider is a valid hit target; otherwise, <c>false</c>.</returns>
	protected virtual bool IsValidCollision(Collider collider)
	{
		// The Stage layer is a hit for every bullet layer, so it is checked before the per-layer
		// tables below.
		if (IsStageCollision(collider))
		{
			return true;
		}
		
		// コライダーが指定した条件を許可するかどうか
		int layerTarget = collider.gameObject.layer;
		// Which targets count depends on the bullet's own layer. MonsterAction hits Player,
		// StageObject and Friend; PlayerAction hits Monster, StageObject and BreakableStageObject;
		// StageAction hits Player, StageObject, BreakableStageObject and Friend. Any other layer
		// hits only Stage.
		if ( gameObject.layer == LayerMask.NameToLayer("MonsterAction") )
		{
			if ( layerTarget == LayerMask.NameToLayer("Player") || layerTarget == LayerMask.NameToLayer("StageObject") || layerTarget == LayerMask.NameToLayer("Friend") )
			{
				// 敵の攻撃でのヒットできないものが当たった場合ヒットとしない
				if (IsInvalidMonsterActionCollisionStageObjects(collider) == true)
				{
					return false;
				}
				return true;
			}
		}
		else if ( gameObject.layer == LayerMask.NameToLayer("PlayerAction") )
		{
			if ( layerTarget == LayerMask.NameToLayer("Monster") || layerTarget == LayerMask.NameToLayer("StageObject") || layerTarget == LayerMask.NameToLayer("BreakableStageObject") )
			{
				// プレイヤーの攻撃でのヒットできないものが当たった場合ヒットとしない
				if (IsInvalidPlayerActionCollisionStageObjects(collider) == true)
				{
					return false;
				}
				return true;
			}
		}
		else if ( gameObject.layer == LayerMask.NameToLayer("StageAction") )
		{
			if ( layerTarget == LayerMask.NameToLayer("Player") || layerTarget == LayerMask.NameToLayer("StageObject") || layerTarget == LayerMask.NameToLayer("BreakableStageObject") || layerTarget == LayerMask.NameToLayer("Friend"))
			{
				// プレイヤーが落とし穴を設置して自分自身が穴に落ちた場合を想定
				if ( shooter.gameObject != collider.gameObject )
				{
					return true;
				}
			}
		}
		
		return false;
	}

	/// <summary>
	/// Hit時のコールバック
	/// </summary>
	protected virtual void OnTriggerEnter(Collider collider)
	{
		if (IsInvalidStageCollision(collider))
		{
			return;
		}

		if (IsValidCollision(collider))
		{
			OnHit(collider);
		}
	}

	/// <summary>
	/// 地形判定hit
	/// </summary>
	protected virtual void OnHitStage(Collider collider)
	{
		if (IsValidCollision(collider))
		{
			OnHit(collider);
		}
	}


	/// <summary>
	/// 通常当たり判定hit
	/// </summary>
	protected virtual void OnHit(Collider colliHitOther)
	{
		OnHitImpl(colliHitOther);
	}

	/// <summary>
	/// Every call counts a hit, even for burst bullets and for a null collider. A non-burst bullet
	/// is destroyed once hitCount reaches weaponData.hitCount: with a limit of 3, the third hit
	/// removes it, and with a limit of 0, the first hit does.
	/// </summary>
	public void OnHitImpl(Collider colliHitOther)
	{
		// 当たった場合成功(Some to single onHit is called multi time)
		hitCount++;

		// 爆発か
		if (!IsBurst())
		{
			// ヒット回数が上限ならbulletを削除する
			if (IsHitEnd())
			{
				RemoveBullet();
			}

			return;
		}

		Burst(colliHitOther);
	}

	public void Burst(Collider colliHitOther) {
		if (isBursted) {
			return;
		}

		// With Bursts entries, the coroutine spawns separate attack boxes; otherwise the bullet's
		// own box is enlarged.
		if( weaponData.Bursts.Any() )
		{
			StartCoroutine ("BurstMulti");
		}
		else
		{
			BurstOne(colliHitOther);
		}
	}

	/// <summary>
	/// burst setup.
	/// </summary>
	private void BurstOne(Collider colliHitOther) {
		isBursted = true;
		// 移動しない設定の場合停止
		if (!isBurstedMove) {
			speed = 0.0f;
		}
		
		// Rigidbodyの移動を止める
		rigidbody.velocity = Vector3.zero;


		// 爆発エフェクト表示
		if (weaponData.burstEffectId != -1) {
			Singleton<EffectManager>.I.Create((EffectManager.Effect)weaponData.burstEffectId, transform.position, Quaternion.identity);
		}

		// 爆発ダメージ用の当たり判定
		var attack = GetComponent<AttackCollision>();
		// The bullet's own BoxCollider and its rigidbody become the burst hitbox, so both must
		// exist on this object.
		boxCollider = GetComponent<BoxCollider>();

		// 形を変えても当たり判定が正しく判定されない為一度削除
		boxCollider.rigidbody.Sleep();

		// 爆発の当たり判定を大きくする
		boxCollider.size = GetBurstSize();

		// 当たり判定更新を有効にするために一度呼び出し
		boxCollider.rigidbody.WakeUp();

		if (skillDamageUpRate > 0f && attack != null) {
			attack.attack.SkillDamageUpRate = skillDamageUpRate;
		}

		OnBursted();

		// The enlarged hitbox lives for 0.5 s before the bullet is destroyed.
		RemoveBullet(0.5f);
	}

	/// <summary>
	/// burst setup.
	/// </summary>
	private IEnumerator BurstMulti() {
		// StartCoroutine runs this body up to the first yield at once, so isBursted is already
		// true when Burst returns.
		isBursted = true;
		
		// 移動しない設定の場合停止
		if (!isBurstedMove) {
			speed = 0.0f;
		}
		
		// 当たり判定を 形を変えても当たり判定が正しく判定されない為一度削除
		boxCollider = GetComponent<BoxCollider>();
		boxCollider.rigidbody.Sleep();

		
		// Rigidbodyの移動を止める
		rigidbody.velocity = Vector3.zero;

		// AttackId must be a key in AttackTable.Datas; each burst takes its hit data from this
		// entry by OrderId.
		AttackTable.Data atkData = AttackTable.Datas[this.AttackId];

		if (burstIndexs == null) {
			foreach (var burst in weaponData.Bursts) {
				var ret = CreateBurst(atkData, burst, boxCollider);
				// Waits only after a burst that was actually created and only for a positive
				// Interval, so skipped bursts add no delay.
				if (ret && 0 < burst.Interval) {
					yield return new WaitForSeconds(burst.Interval);
				}
			}
		} else {
			foreach (var index in burstIndexs) {
				if (index < 0 || weaponData.Bursts.Count <= index) {
					continue;
				}
				var burst = weaponData.Bursts[index];
				var ret = CreateBurst(atkData, burst, boxCollider);
				if (ret && 0 < burst.Interval) {
					yield return new WaitForSeconds(burst.Interval);
				}
			}
		}

		// Destroyed right after the last burst is spawned, with no delay of its own.
		RemoveBullet();
	}

	private bool CreateBurst(AttackTable.Data atkData, GlobalDataManager.ProjectileWeapon.Burst burst, BoxCollider boxCollider) {
		// A burst whose OrderId has no hit data is skipped and returns false.
		if (atkData.hitDatas.Count <= burst.OrderId) {
			return false;
		}

		AttackTable.HitData hitData = atkData.hitDatas[burst.OrderId];

		// 爆発判定作成
		AttackCollision attackCollision = AttackCollision.CreateAttackBoxCollision(
			shooter,
			gameObject,
			atkData,
			burst.OrderId,
			Vector3.zero,
			Vector3.one,
			string.Empty,
			burst.LifeTime);

		// 爆発の当たり判定の大きさ
		Vector3 boxSize = GetBurstMultiSize(burst);

		// Uses the shooter's attack at burst time plus the boost from setup; for example, 120 + 30
		// gives 150.
		var burstAttackValue = shooter.AttackValue + attackBoostValue;
		attackCollision.SetCollisionData(burst.LifeTime, boxCollider.center, boxSize, burstAttackValue, hitData.value);
		attackCollision.skillId = this.SkillId;
		if( null != attackCollision.attack )
		{
			attackCollision.attack.IsFlying = true;
			attackCollision.attack.ChargeActionUpRate = this.chargeActionUpRate;
			attackCollision.attack.SkillDamageUpRate = this.skillDamageUpRate;
		}
		
		// 敵の弾か味方の弾か見分けるためにレイヤーを移動
		if( gameObject.layer == LayerMask.NameToLayer("MonsterAction") )
		{
			attackCollision.gameObject.layer = LayerMask.NameToLayer("MonsterAction");
		}
		else if( gameObject.layer == LayerMask.NameToLayer("PlayerAction") )
		{
			attackCollision.gameObject.layer = LayerMask.NameToLayer("PlayerAction");
		}
	
		// 爆発エフェクト
		if (burst.EffectId != -1) {
			Singleton<EffectManager>.I.Create((EffectManager.Effect)burst.EffectId, transform.position, Quaternion.identity);
		}
		// 爆発SE
		if( !string.IsNullOrEmpty( burst.SE ) )
		{
			Singleton<SoundManager>.I.PlaySE( burst.SE , false , 0.0f , false );
		}

		OnBursted();

		return true;
	}

	protected virtual Vector3 GetBurstMultiSize(GlobalDataManager.ProjectileWeapon.Burst burst) {
		return new Vector3(burst.Range, boxCollider.size.y, burst.Range);
	}

	protected virtual void OnBursted() {}

	/// <summary>
	/// 爆発弾かどうか
	/// </summary>
	public bool IsBurst()
	{
		if (weaponData.burstRange > 0.0f || weaponData.Bursts.Any()) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// 最終HITだったらtrueを返す
	/// </summary>
	public bool IsHitEnd()
	{
		// Compares the limit with hits counted so far; a limit of 0 is already met on the first
		// hit.
		return (weaponData.hitCount <= hitCount);
	}


	/// <summary>
	/// Bulletを削除する
	/// </summary>
	public void RemoveBullet(float t = 0.0f)
	{
		Destroy (gameObject, t);
	}

	protected virtual void OnBurst()
	{
		// Runs once per bullet; later calls from the timer or from the collision's life end stop
		// here.
		if (IsInvokedOnBurst) {
			return;
		}

		IsInvokedOnBurst = true;

		if (IsBurst()) {
			if (!isBursted) {
				// A burst bullet that has not burst yet goes through the virtual OnHit with no
				// collider; a non-burst bullet is destroyed at once.
				OnHit(null);
			}
		} else {
			Destroy(this.gameObject);
		}
	}

    // 遠隔攻撃ジャストタイム回避可能か?
    public virtual bool IsValidJustTime()
    {
        return true;
    }
}
