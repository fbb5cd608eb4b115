using UnityEngine;

/// <summary>
/// 浮遊する弾: it floats defaultDistance in front of its shooter, at the height it was fired, until
/// it bursts.
/// </summary>
public class HoveringBulletController : BulletController
{
	public float defaultDistance = 1.0f;	//!< 撃った者からの距離

	private float height = float.NaN;

	protected override void Update()
	{
		CalcTime();
		if (shooter == null)
		{
			return;
		}
		if (float.IsNaN(height))
		{
			height = myTransform.position.y - shooter.myTransform.position.y;
		}
		Vector3 position = shooter.myTransform.position + shooter.myTransform.forward * defaultDistance;
		position.y += height;
		myTransform.position = position;
		myTransform.rotation = shooter.myTransform.rotation;
	}
}
