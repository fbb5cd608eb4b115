/*
 * A dropping bullet that ignores trigger contacts and hits on crossing below y = 0. Its
 * multi-burst boxes stand upright.
 */
using UnityEngine;

/// <summary>
/// 高い場所から下にドロップする弾の挙動
/// </summary>
public class BulletDropFixedBurstController : MagicBulletController
{
	
	#region OVERRIDE_METHOD
	
	// 地形の着弾判定行わないように
	protected override void OnTriggerEnter(Collider collider) {
	}

	protected override void Update()
	{
		base.Update();

		Vector3 currentPos = myTransform.position;
		if (currentPos.y < 0f) {
			// 地面に接触した...と思われる瞬間に接触と近い位置に配置
			myTransform.position = new Vector3(myTransform.position.x, 0f, myTransform.position.z);
			// 爆発
			OnHit(null);
		}
	}	
	
	protected override Vector3 GetBurstSize() {
		myTransform.rotation = Quaternion.identity;

		return base.GetBurstSize();
	}

	protected override Vector3 GetBurstMultiSize(GlobalDataManager.ProjectileWeapon.Burst burst) {
		// Range fills X and Y while Z keeps the collider depth; for example, range 4 with depth 1
		// gives a 4 by 4 by 1 box.
		return new Vector3(burst.Range, burst.Range, boxCollider.size.z);
	}

	#endregion // OVERRIDE_METHOD
}
