/*
 * Splits hits between two colliders: stage contacts from the separate stage collider take the
 * normal counted hit path, while the main collider's hits only burst.
 */
using UnityEngine;


/// <summary>
/// 地形判定とサブ判定を分けて本体判定を飛ばす
/// </summary>
public class BulletColiderSeparateController : BulletController
{
	#region OVERRIDE_METHOD

	/// <summary>
	/// 地形判定hit
	/// </summary>
	protected override void OnHitStage(Collider collider)
	{
		if (IsValidCollision(collider))
		{
			OnHitImpl(collider);
		}
	}


	/// <summary>
	/// 通常当たり判定hit
	/// </summary>
	protected override void OnHit(Collider colliHitOther)
	{
		if (IsBurst())
		{
			Burst(colliHitOther);
		}
	}

	#endregion // OVERRIDE_METHOD
}
