/*
 * Attack hit volumes borrowed from CachedObjectManager. The factory methods load the hit prefab,
 * parent it to the attacker, pick its physics layer from the attacker's layer and the hit data's
 * target, and then fill it through SetupAttacker and SetCollisionData. Each Update ages the
 * volume; once lifeTime is passed it runs the end callback and can release itself.
 * CreateDamageData, CreateStatusData and the heal and SP builders package the attack values, the
 * hit data and the attacker position. SetCollisionData resets divergenceNum and recomputes the
 * player rate bonuses from hit and attacker, so set those two before it and call
 * SetDivergenceNumber after it.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// 当たり判定.
/// </summary>
[ExecuteInEditMode]
public class AttackCollision : CachedObject
{
	/// <summary>
	/// 当たり判定処理タイプ.
	/// </summary>
	public enum Flag
	{
		Blast = 1 << 0,	///< 爆発
		Stun = 1 << 1,	///< スタン
		Poison = 1 << 2,///< 毒
	
		/// <summary>
		/// The values above are single bits and can be combined with OR; Release resets the field
		/// to this value.
		/// </summary>
		None = 0,	///< なし
	}

	/// <summary>
	/// 攻撃データ.
	/// </summary>
	public class Attack
	{
		public int AttackValue { get; set; }				//!< 攻撃値.
		public int HitValue { get; set; }					//!< 命中値.
		public float DamageUpRate { get; set; }				//!< ダメージ増加率.
		public float SkillDamageUpRate { get; set; }		//!< 特技ダメージ増加率.
		public float ActionUpRate { get; set; }				//!< 行動数上昇率.
		public float ChargeActionUpRate { get; set; }		//!< チャージ時の行動数上昇率.
		public bool IsSurehit { get; set; }					//!< 必中属性を持つか.
		public bool IsFlying { get; set; }					//!< 飛行属性を持つか.
		public int TeamId { get; set; }						//!< チームID.
		public bool IsIgnoreDamage { get; set; }			//!< ダメージを無視するかどうか.

		/// <summary>
		/// 行動数上昇率を取得する.
		/// </summary>
		/// <returns></returns>
		public float GetActionUpRate()
		{
			// Sums the two rates: 0.2 normal plus 0.1 charge gives 0.3. CreateStatusData and the
			// heal and SP builders use this sum.
			return ActionUpRate + ChargeActionUpRate;
		}
	}

	// フラグ.
	public Flag flag;

	// 寿命時間.
	public float lifeTime;
	/// <summary>
	/// Seconds since the last reset. Update advances it by the 3D delta time and compares it with
	/// lifeTime. Release zeroes it and Init does not.
	/// </summary>
	private float attackingTime;

	// 当たり情報.
	private BoxCollider boxCollider;
	public SphereCollider sphereCollider;

	// 攻撃情報.
	public Attack attack = new Attack();
	/// <summary>
	/// Set by SetupAttacker and cleared by Release. InitUpRate and the Create methods read it, and
	/// the heal and SP builders call into it directly, so it must be set before they run.
	/// </summary>
	protected StageObject attacker;

	/// <summary>
	/// 攻撃者を取得する.
	/// </summary>
	public StageObject Attacker { get { return attacker; } }

	// スキルID.
	public int skillId = -1;

	// ライフタイム終了時に削除するかどうか.
	public bool isLifeTimeEndDestroy = true;

	// ライフタイム終了時に呼ばれるアクション.
	public Action onLifeTimeEnd;

	// ヒット情報.
	public AttackTable.HitData hit;

	// 強制的にSP加算をカットするかどうか.
	public bool isForcedCutSpAdd = false;

	// Gizmoを描画するかどうか.
	public bool isDrawGizmo;

	// 攻撃者の中心位置を攻撃位置とするかどうか.
	public bool isBurstCenterAttacker = true;

	// 距離による減衰を行うかどうか.
	public bool isDistanceAttenator = true;

	/// <summary>
	/// ヒットが確認された回数
	/// </summary>
	public int HitNum { get; set; }

	/**
	 * 初期化.
	 */
	override public void Init()
	{
		base.Init();

		attack.IsFlying = false;
		attack.TeamId = -1;
		attack.IsSurehit = false;

		attack.DamageUpRate = 0.0f;
		attack.SkillDamageUpRate = 0.0f;
		attack.ActionUpRate = 0.0f;
		attack.ChargeActionUpRate = 0.0f;

		attack.IsIgnoreDamage = false;

		if(boxCollider == null) {
			// Each collider is looked up only while its reference is null, so a reused instance
			// keeps the references found on its first Init.
			boxCollider = (BoxCollider)gameObject.GetComponent(typeof(BoxCollider));
		}
		if(sphereCollider == null) {
			sphereCollider = (SphereCollider)gameObject.GetComponent(typeof(SphereCollider));
		}

		HitNum = 0;

		isForcedCutSpAdd = false;
		// Init resets the rates, flags, HitNum and divergence count, but not AttackValue, HitValue
		// or lifeTime.
		divergenceNum = 1;
	}

	/// <summary>
	/// 攻撃者情報をセットアップする.
	/// </summary>
	/// <param name="attacker"></param>
	public void SetupAttacker(StageObject attacker)
	{
		this.attacker = attacker;
		if(attacker != null) {
			// With a null attacker the team id stays at the -1 set by Init.
			this.attack.TeamId = attacker.TeamID;
		}
	}

	/**
	 * 更新処理.
	 */
	void Update()
	{
		// 死亡時間を過ぎていたら.
		if((-1 < lifeTime) && (lifeTime < attackingTime)) {
			// A lifeTime of -1 or less never expires. The check runs before time is added, so with
			// lifeTime 0 the first Update sees 0 < 0 as false and the end fires on the second
			// Update, once attackingTime is positive.
			OnLifeTimeEnd();
		}

		attackingTime += Singleton<TimeManager>.I.DeltaTime3D;
	}

	/**
	 * 死亡時間を過ぎた時の処理.
	 */
	void OnLifeTimeEnd()
	{
		if(onLifeTimeEnd != null) {
			onLifeTimeEnd();
		}

		// When destruction is off, attackingTime keeps growing past lifeTime, so this method and
		// the callback run again on every later Update.
		if(isLifeTimeEndDestroy) {
			Release();
		}
	}

	/// <summary>
	/// 当たり判定を更新する.
	/// </summary>
	/// <param name="lifeTime"></param>
	/// <param name="center"></param>
	/// <param name="size"></param>
	/// <param name="attackValue"></param>
	/// <param name="hitValue"></param>
	public void SetCollisionData(float lifeTime, Vector3 center, Vector3 size, int attackValue, int hitValue)
	{
		this.lifeTime = lifeTime;
		if(boxCollider != null) {
			boxCollider.center = center;
			// This overload changes only the box collider; any sphere collider keeps its current
			// shape.
			boxCollider.size = size;
		}

		divergenceNum = 1;
		attack.AttackValue = attackValue;
		attack.HitValue = hitValue;
		
		// InitUpRate reads attacker and hit, so both must be assigned before this call; the
		// divergence reset above undoes any earlier SetDivergenceNumber.
		InitUpRate();
	}

	public void SetCollisionData(float lifeTime, Vector3 center, float radius, int attackValue, int hitValue)
	{
		this.lifeTime = lifeTime;
		if(sphereCollider != null) {
			sphereCollider.center = center;
			sphereCollider.radius = radius;
		}
		if(boxCollider != null) {
			boxCollider.center = center ;
			// The box is sized to the sphere's diameter, e.g. radius 0.5 gives a 1x1x1 box, so
			// both colliders span the same extent on each axis.
			boxCollider.size = new Vector3(radius * 2, radius * 2, radius * 2);
		}

		attack.AttackValue = attackValue;
		attack.HitValue = hitValue;
		
		divergenceNum = 1;
		
		InitUpRate();
	}

	/// <summary>
	/// This overload leaves both colliders as they are and sets only the lifetime and values.
	/// </summary>
	public void SetCollisionData(float lifeTime, int attackValue, int hitValue)
	{
		this.lifeTime = lifeTime;
		attack.AttackValue = attackValue;
		attack.HitValue = hitValue;
		
		divergenceNum = 1;
		
		InitUpRate();
	}

	/// <summary>
	/// 各種行動数アップ率を初期化する.
	/// </summary>
	private void InitUpRate()
	{
		attack.DamageUpRate = 0.0f;
		attack.SkillDamageUpRate = 0.0f;
		attack.ActionUpRate = 0.0f;
		attack.ChargeActionUpRate = 0.0f;

		// 攻撃情報が存在しなければ処理をとばす.
		if(attack == null) {
			return;
		}

		// プレイヤーじゃなければ処理をとばす.
		var player = attacker as Player;
		// For non-Player attackers, or when no InGameManager exists, all four rates stay at the
		// zero set above.
		if(null != player && Singleton<InGameManager>.IsValid()) {
			// リーダースキル効果適用
			if(player.EquipWeapon != null && player.unit != null) {
				// The leader skill bonus depends on the weapon type and the unit card's tribe
				// types, and is skipped when either the weapon or the unit is missing.
				attack.DamageUpRate = Singleton<InGameManager>.I.InGameLeaderSkill.GetDamageUpRate(player.EquipWeapon.type, player.unit.Card.TribeTypes);
			}
			if(hit != null) {
				attack.SkillDamageUpRate = player.GetSkillAtkUpTimesRate(hit);
			}
			attack.ActionUpRate = player.ActionUpRate;
			attack.ChargeActionUpRate = player.ChargeActionUpRate;
		}
	}

	/**
	 * Gizmo描画.
	 */
	private void OnDrawGizmos()
	{
		if(isDrawGizmo) {
			// Draws a red wire cube sized by localScale, which matches the unit box scaled by the
			// transform in CreateAttackBoxCollision.
			Gizmos.color = Color.red;
			Gizmos.DrawWireCube(transform.position, transform.localScale);
		}
	}

	#region  複数回判定用

	/// <summary>
	/// Hit count passed to ApplyDivergenceDamage; 1 means no split. Init, Release and every
	/// SetCollisionData reset it to 1.
	/// </summary>
	private int divergenceNum = 1;

	/// <summary>
	/// 何回判定可能かを設定する ヒット効果が複数回判定でなければ処理を行わない
	/// </summary>
	/// <param name="divNum"></param>
	public void SetDivergenceNumber(int divNum)
	{
		if(divNum < 1) {
			return;
		}

		if(hit == null) {
			return;
		}

		// The count is changed only when hit.effect equals 63; any other effect keeps the current
		// count.
		if(hit.effect != 63) {
			return;
		}

		this.divergenceNum = divNum;
	}

	#endregion

	//--------------------------------------------------------
	// ダメージ情報をクリエイトして返す
	//--------------------------------------------------------
	public DamageData CreateDamageData(StageObject.Defence defence, bool isBackAttack = false)
	{
		var color = DamageFont.ColorType.ToUser;
		// Damage numbers use the enemy color only when InGameManager exists and reports the
		// defender as an enemy; otherwise they use the user color.
		if(Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsEnemy(defence.defencer)) {
			color = DamageFont.ColorType.ToEnemy;
		}
		DamageData dmgData = new DamageData();
		dmgData.Setup(attack, attacker, skillId, defence, hit, isBackAttack, false, isForcedCutSpAdd, color, isDistanceAttenator);

		// ヒット数.
		dmgData.HitNum = HitNum;
		// The index is recorded before the increment: the first call gets 0 and the second gets 1.
		// Only Init resets it.
		HitNum++;

		// 連撃効果を加味する.
		if(divergenceNum > 1) {
			// The split is applied only for counts above 1, so a count of 1 leaves the damage
			// unchanged.
			dmgData.ApplyDivergenceDamage(divergenceNum);
		}

		dmgData.AttackerPosition = GetAttackerPosition();

		// 距離減算値を入れる
		if(null != defence.defencer && isDistanceAttenator) {
			// Distance from the attacker position (center or collider, see GetAttackerPosition) to
			// the defender; it is filled only when attenuation is on.
			dmgData.Distance = Vector3.Distance(dmgData.AttackerPosition, defence.defencer.myTransform.position);
		}
		return dmgData;
	}

	//--------------------------------------------------------
	// ステータス値入り攻撃情報をクリエイトする
	//--------------------------------------------------------
	public StatusData CreateStatusData()
	{
		StatusData statusData = new StatusData();
		statusData.Setup(attack, hit);
		statusData.AttackerPosition = GetAttackerPosition();
		statusData.Attacker = attacker;
		statusData.SkillId = skillId;
		if(attack != null) {
			statusData.ActionUpRate = attack.GetActionUpRate();
		}
		return statusData;
	}

	#region コンストラクタ

	/// <summary>
	/// 四角の攻撃判定を作成する.
	/// </summary>
	/// <param name="attacker"></param>
	/// <param name="attack"></param>
	/// <param name="hit"></param>
	/// <returns></returns>
	public static AttackCollision CreateAttackBoxCollision(StageObject attacker, AttackTable.Data attack, ActionObject.Hit hit)
	{
		// Unpacks an ActionObject.Hit into the overload that takes a string hit id.
		return CreateAttackBoxCollision(attacker, attack, hit.type, hit.offset, hit.size, hit.parent, hit.time);
	}

	/// <summary>
	/// 四角の攻撃判定を作成する.
	/// </summary>
	/// <param name="attacker"></param>
	/// <param name="attack"></param>
	/// <param name="hitId"></param>
	/// <param name="center"></param>
	/// <param name="size"></param>
	/// <param name="parent"></param>
	/// <param name="time"></param>
	/// <returns></returns>
	public static AttackCollision CreateAttackBoxCollision(StageObject attacker, AttackTable.Data attack, string hitId, Vector3 center, Vector3 size, string parent, float time)
	{
		// Parents the volume to attacker.gameObject, so attacker must not be null. A bad string id
		// becomes -1, which makes the final overload return null.
		return CreateAttackBoxCollision(attacker, attacker.gameObject, attack, GetHitId(attack, hitId), center, size, parent, time);
	}

	/// <summary>
	/// ヒットデータのIDを取得する.
	/// </summary>
	/// <param name="attack"></param>
	/// <param name="hitId"></param>
	/// <returns></returns>
	private static int GetHitId(AttackTable.Data attack, string hitId)
	{
		if(attack != null) {
			int result = -1;
			// With three hit datas, "2" gives 2, "3" or "-1" gives -1 with no log, and "abc" logs
			// an error and gives -1.
			if(!int.TryParse(hitId, out result)) {
				Debug.LogError("hitId int.TryParse Error");
			} else if(0 <= result && result < attack.hitDatas.Count){
				return result;
			}
		}
		return -1;
	}

	/// <summary>
	/// 攻撃判定を作成する.
	/// </summary>
	/// <param name="attacker"></param>
	/// <param name="attackerObj"></param>
	/// <param name="attack"></param>
	/// <param name="hitId"></param>
	/// <param name="center"></param>
	/// <param name="size"></param>
	/// <param name="parent"></param>
	/// <param name="time"></param>
	/// <returns></returns>
	public static AttackCollision CreateAttackBoxCollision(StageObject attacker, GameObject attackerObj, AttackTable.Data attack, int hitId = 0)
	{
		// A unit box on the attacker object with no lifetime (one hit at once).
		return CreateAttackBoxCollision(attacker, attackerObj, attack, hitId, Vector3.zero, Vector3.one, string.Empty, 0.0f);
	}

	public static AttackCollision CreateAttackBoxCollision(StageObject attacker, GameObject attackerObj, AttackTable.Data attack, int hitId, Vector3 center, Vector3 size, string parent, float time = 0.0f)
	{
		// 渡されたhitIdに対応するデータがあるか
		if(hitId < 0 || attack.hitDatas.Count <= hitId) {
			// A bad id returns null instead of throwing, so callers must check the result.
			return null;
		}

		var hitData = attack.hitDatas[hitId];
		if(hitData == null) {
			return null;
		}
		
		var hit = CreateHitObject(attackerObj, hitData);
		hit.SetupAttacker(attacker);

		// Only Character attackers get SetCollisionData, with the attack value taken at creation.
		// The box is set to a unit cube at the origin, and the transform below gives the real
		// placement and size. Other attackers keep whatever values the borrowed object already
		// has.
		if((attacker as Character) != null) {
			var character = (Character)attacker;
			// 攻撃時に攻撃力を取得しておく
			hit.SetCollisionData(time, Vector3.zero, Vector3.one, character.GetAttackValue(hit.hit), character.Hit);
		}

		if(!string.IsNullOrEmpty(parent)) {
			// The named transform is searched on the attacker; if it is not found, the volume
			// stays parented to attackerObj.
			Transform parentTransform = attacker.SearchTransform(parent);
			if(parentTransform != null) {
				hit.transform.parent = parentTransform;
			}
		}

		// center and size are local to the final parent, and the unit box collider is scaled by
		// this localScale.
		hit.transform.localPosition = center;
		hit.transform.localRotation = Quaternion.identity;
		hit.transform.localScale = size;
		return hit;
	}
	
	/// <summary>
	/// ヒットオブジェクトを作成する.
	/// </summary>
	/// <param name="attackerObj"></param>
	/// <param name="hitData"></param>
	/// <returns></returns>
	private static AttackCollision CreateHitObject(GameObject attackerObj, AttackTable.HitData hitData)
	{
		// Loads the prefab through Resources on each call, borrows an instance, places it at the
		// attacker object's origin and re-enables its collider.
		GameObject hit = Singleton<CachedObjectManager>.I.BorrowObject(Resources.Load("Character/Prefabs/CharacterHit") as GameObject).gameObject;
		hit.transform.parent = attackerObj.transform;
		hit.transform.localPosition = Vector3.zero;
		hit.transform.localRotation = Quaternion.identity;
		hit.collider.enabled = true;
		
		var isAllyAction = false;
		var isEnemyAction = false;
		if(attackerObj != null && hitData != null) {
			// Player or Friend attacker: target 1 gives MonsterAction and other targets give
			// PlayerAction. Monster attacker: target 1 gives PlayerAction and other targets give
			// MonsterAction. Any other layer, or null inputs, gives StageAction.
			if(attackerObj.layer == LayerMask.NameToLayer("Player") || attackerObj.layer == LayerMask.NameToLayer("Friend")) {
				if(hitData.target == 1) {
					isAllyAction = true;
				} else {
					isEnemyAction = true;
				}
			} else if(attackerObj.layer == LayerMask.NameToLayer("Monster")) {
				if(hitData.target == 1) {
					isEnemyAction = true;
				} else {
					isAllyAction = true;
				}
			}
		}

		if(isAllyAction && isEnemyAction != false) {
			hit.layer = LayerMask.NameToLayer("StageAction");
		} else if(isAllyAction) {
			hit.layer = LayerMask.NameToLayer("MonsterAction");
		} else if(isEnemyAction) {
			hit.layer = LayerMask.NameToLayer("PlayerAction");
		} else {
			hit.layer = LayerMask.NameToLayer("StageAction");
		}
		
		AttackCollision prefabHit = hit.GetComponent<AttackCollision>();
		// The hit data is stored before returning, because SetCollisionData and the Create methods
		// read it.
		prefabHit.hit = hitData;
		
		return prefabHit;
	}

	#endregion

	#region 攻撃者位置

	/// <summary>
	/// 攻撃者の位置を取得する.
	/// </summary>
	/// <returns></returns>
	public Vector3 GetAttackerPosition()
	{
		Vector3 attackerPos = Vector3.zero;
		if(collider != null) {
			attackerPos = collider.transform.position;
		}

		// The attacker's center overrides the collider position when isBurstCenterAttacker is on
		// and an attacker is set; without a collider the base value is the world origin.
		if(isBurstCenterAttacker && attacker != null) {
			attackerPos = attacker.GetCenterPosition();
		}
		return attackerPos;
	}

	#endregion

	#region 解放

	/// <summary>
	/// 攻撃者を解放する.
	/// </summary>
	public override void Release()
	{
		// Clears the state of one use so the next borrow starts clean; HitNum is left for Init,
		// and lifeTime and collider shapes are left for SetCollisionData.
		attacker = null;
		skillId = -1;
		isLifeTimeEndDestroy = true;
		onLifeTimeEnd = null;
		flag = Flag.None;

		attack.AttackValue = 0;
		attack.HitValue = 0;
		attack.SkillDamageUpRate = 0;
		attack.DamageUpRate = 0;
		attack.ActionUpRate = 0.0f;
		attack.ChargeActionUpRate = 0.0f;

		hit = null;
		attackingTime = 0f;

		divergenceNum = 1;

		isForcedCutSpAdd = false;

		// Only the local pose is reset; the parent set at creation is not changed here.
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;

		base.Release();
	}

	#endregion

	/// <summary>
	/// ヒールダメージ情報を作成する.
	/// </summary>
	/// <param name="isDrawFont"></param>
	/// <returns></returns>
	public HealData CreateHealData(bool isDrawFont)
	{
		// Passes the hit data and the summed action rate, or 0 when attack is null, to the
		// attacker's builder.
		return attacker.CreateHealData(hit, attack != null ? attack.GetActionUpRate() : 0.0f, isDrawFont);
	}

	/// <summary>
	/// Spヒールダメージ情報を作成する.
	/// </summary>
	/// <param name="isDrawFont"></param>
	/// <returns></returns>
	public SpHealData CreateSpHealData(bool isDrawFont)
	{
		return attacker.CreateSpHealData(hit, attack != null ? attack.GetActionUpRate() : 0.0f, isDrawFont, Attacker);
	}

	/// <summary>
	/// Sp消費情報を作成する.
	/// </summary>
	/// <param name="isDrawFont"></param>
	/// <returns></returns>
	public SpDamageData CreateSpDamageData(bool isDrawFont)
	{
		// SP damage also receives the attacker position from GetAttackerPosition.
		return attacker.CreateSpDamageData(hit, attack != null ? attack.GetActionUpRate() : 0.0f, isDrawFont, GetAttackerPosition());
	}
}
