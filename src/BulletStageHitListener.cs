using System;
using UnityEngine;

/// <summary>
/// 地形製BoxColliderヒット判定用リスナー
/// Bulletの地形判定有り無しでコンポーネントを分ける為のリスナー
/// 地形判定なしを本体判定に使用する為。
/// 
/// ## 注意点 ##
/// Colliderの大きさを変えた時に押し出されない為、
/// 地形判定があり更に押し出されるタイプは使用しない方がいい。
/// 例: BulletController(基本飛び道具、Box引っ張ると同じ大きさで地形判定を行う、
///     Boxの大きさ変えて爆発などは行ってない為対象外)
/// 
/// 現在対象
/// BulletControllerを利用している飛び道具のうち地形判定をBulletParabolaMovementで行っている飛び道具
/// BulletControllerを利用している飛び道具のうち地形判定をBulletParabolaHomingMovementで行っている飛び道具
/// 
/// 以下は全部あり(この仕組み作って終了)
/// ・RedBool.prefab(使っていない)
/// ・NormalPotion.prefab(地形判定まだいらないので設定しない)
/// ・Entei_bullet_saraly.prefab
/// ・MiracleWave_floor.prefab
/// ・MiracleWave_nose.prefab
/// ・MiracleWave_tail.prefab
/// ・FallFlashS.prefab
/// ・FLASH_S.prefab
/// ・RBParticle_Meteo.prefab
/// ・FireBrazierStrong.prefab
/// ・FireBrazierWeak.prefab
/// ・Entei_Meteo_pattern01.prefab(地形判定もいらないので設定しない)
/// </summary>
public class BulletStageHitListener : MonoBehaviour
{
	/// <summary>
	/// 当たり判定時のデリゲート
	/// </summary>
	private Action<Collider> onHitDelegete;
	
	/// <summary>
	/// 地形当たり判定用BoxColliderに触れた時のデリゲートを設定
	/// </summary>
	public void SetHitDelegete(Action<Collider> onHit)
	{
		onHitDelegete = onHit;
	}
	
	
	/// <summary>
	/// Hit時のコールバック
	/// </summary>
	void OnTriggerEnter(Collider collider)
	{
		// Hits before SetHitDelegete is called are dropped.
		if (onHitDelegete == null)
		{
			return;
		}
		
		// コライダーが指定した条件を許可するかどうか
		bool isStage = collider.gameObject.layer == LayerMask.NameToLayer("Stage");
		bool isStageObject = collider.gameObject.layer == LayerMask.NameToLayer("StageObject");
		
		// Only Stage and StageObject colliders reach the bullet; characters are left to the
		// bullet's own trigger.
		if ( isStage || isStageObject )
		{
			onHitDelegete(collider);
		}
	}
}
