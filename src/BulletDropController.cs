/*
 * A dropping bullet that ignores all trigger contacts and instead hits when its height goes below
 * zero, snapping to y = 0 first.
 */
using UnityEngine;

/// <summary>
/// 高い場所から下にドロップする弾の挙動
/// </summary>
public class BulletDropController : MagicBulletController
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
		// Rotation is cleared so the burst box lies along world axes.
		myTransform.rotation = Quaternion.identity;

		return base.GetBurstSize();
	}
	#endregion // OVERRIDE_METHOD
}
