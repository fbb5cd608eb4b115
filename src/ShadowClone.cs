/*
 * Keeps a shadow clone attached to an owner and destroys it when the owner dies, when it touches
 * stage geometry, or when it is hit by a non-friendly object or attack. A guarantee time set
 * through Setup counts down each frame, and collisions are ignored while it lasts. Collisions are
 * also ignored outside the stage playing state and for puppet owners in co-op. On destruction the
 * clone releases its effect and, in co-op, the original owner broadcasts a crush event carrying
 * id.
 */
using System;
using UnityEngine;

public class ShadowClone : MonoBehaviour {
	public Transform shootTransform;
	public Character owner = null;
	public EffectController effectController = null;
	public int id;
	// 保証時間の残り
	private float		m_GuaranteeTimeRemain;
	// 保証時間
	private float		m_GuaranteeTime = 0.0f;
	
	void Start() {
		shootTransform = transform.FindChild("ShootPos");
	}
	
	void Update() {
		UpdateGuaranteeTime();
		if (owner.IsDead()) {
			Destroy(gameObject);
			return;
		}
	}

	void OnTriggerEnter(Collider collider) {
		if( IsInGuaranteeTime() == true ){
			return;
		}
		
		if( Singleton<StageManager>.IsValid() == true ){
			if((Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying) == false) {
				return;
			}
		}

		if(Singleton<CoopManager>.IsValid() == true){
			if( Singleton<CoopManager>.I.IsCoop == true && owner.IsPuppet == true ){
				return;
			}
		}
		// Touching any stage-layer collider vanishes the clone, before object or attack checks.
		if (collider.gameObject.layer == LayerMask.NameToLayer("Stage")) {
			Vanish();
			return;
		}

		StageObject stageObj = collider.GetComponent<StageObject>();
		if (stageObj != null) {
			PlacementObject placementObj = stageObj as PlacementObject;
			if (null != placementObj && null != placementObj) {
				// Placement objects flagged not to hit shadow clones are ignored entirely, before
				// the friend check.
				if (placementObj.IsHitShadowClone == false) {
					return;
				}
			}
			if (!owner.IsMatchedRerationShip(stageObj, Relationship.Type.Friend)) {
				Vanish();
				return;
			}
		}
		AttackCollision attack = collider.GetComponent<AttackCollision>();
		if (attack != null) {
			if( attack.Attacker != null ){
				// Attacks from placement objects destroy the clone only when DoesKillShadowClone
				// is set.
				if( attack.Attacker is PlacementObject ){
					PlacementObject placeObj = attack.Attacker as PlacementObject;
					if( placeObj != null ){
						if( placeObj.DoesKillShadowClone == false ){
							return;
						}
					}
				}
			}

			if (!owner.IsMatchedRerationShip(attack.Attacker, Relationship.Type.Friend)) {
				Vanish();
			}
		}
	}

	private void Vanish() {
		Singleton<EffectManager>.I.Create(EffectManager.Effect.Death, transform);
		Destroy(gameObject);
	}

	private void	OnDestroy()
	{
		if( effectController != null ){
			if( Singleton<EffectManager>.IsValid() == true ){
				Singleton<EffectManager>.I.Destroy(effectController,true);
			}
			else{
				GameObject.Destroy(effectController.gameObject);
			}
			effectController = null;
		}

		// 自分が本人であれば、コラボ通知
		if(Singleton<CoopManager>.IsValid() == true){
			// Only the original owner's side broadcasts, identifying the clone by id and its owner
			// by stage object id.
			if( Singleton<CoopManager>.I.IsCoop == true && owner.IsOriginal == true ){
				Coop_Model_ShadowCloneCrush crushEvent = new Coop_Model_ShadowCloneCrush();
				crushEvent.bodyId = id;
				crushEvent.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(owner);
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_ShadowCloneCrush>(crushEvent);
			}
		}
	}

	// 保証時間設定
	public void Setup( float guaranteeTime )
	{
		m_GuaranteeTime = guaranteeTime;
		InitGuaranteeTime();
	}
	// 保証時間初期化
	private void	InitGuaranteeTime()
	{
		// Negative times clamp to 0, which means no guarantee.
		m_GuaranteeTimeRemain = Mathf.Max( 0.0f, m_GuaranteeTime );
	}

	// 保証時間更新
	private void	UpdateGuaranteeTime()
	{
		if( Singleton<TimeManager>.IsValid() == true ){
			m_GuaranteeTimeRemain -= Singleton<TimeManager>.I.DeltaTime3D;
		}
		else{
			// Without a TimeManager, the guarantee ends at once.
			m_GuaranteeTimeRemain = 0.0f;
		}
			

		if( m_GuaranteeTimeRemain < 0.0f ){
			m_GuaranteeTimeRemain = 0.0f;
		}
	}

	// 保証時間中かどうか
	public bool		IsInGuaranteeTime()
	{
		return ( m_GuaranteeTimeRemain > 0.0f ) ? true : false;
	}
}
