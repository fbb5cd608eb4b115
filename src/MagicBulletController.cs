using UnityEngine;

/// <summary>
/// 魔法の弾: it turns toward the shooter's live target as it flies.
/// </summary>
public class MagicBulletController : BulletController
{
	private const float TurnRate = 3.0f;		//!< 向きを変える速さ (1秒あたりの補間率)

	protected override void Update()
	{
		if (shooter != null && shooter.TargetObject != null && shooter.TargetObject.IsAlive())
		{
			Vector3 toTarget = shooter.TargetObject.GetCenterPosition() - myTransform.position;
			if (toTarget.sqrMagnitude > 0.0f)
			{
				Quaternion look = Util.LookRotation(toTarget);
				myTransform.rotation = Quaternion.Lerp(myTransform.rotation, look, TurnRate * Singleton<TimeManager>.I.DeltaTime3D);
			}
		}
		base.Update();
	}
}
