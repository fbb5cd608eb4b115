using UnityEngine;

/// <summary>
/// 衛星の弾: it circles its shooter at DefaultAngle (degrees from the shooter's front) plus the
/// turn so far, at the distance where it was made.
/// </summary>
public class SatelliteBulletController : BulletController
{
	private const float AngularSpeed = 90.0f;	//!< 1秒に回る角度 (速さ 1 あたり)

	public float DefaultAngle { get; set; }		//!< 回り始めの角度

	private float angle;
	private float radius = -1.0f;

	protected override void Update()
	{
		CalcTime();
		if (shooter == null)
		{
			Release();
			return;
		}
		if (radius < 0.0f)
		{
			Vector3 diff = myTransform.position - shooter.myTransform.position;
			diff.y = 0.0f;
			radius = diff.magnitude;
		}
		angle += AngularSpeed * speed * Singleton<TimeManager>.I.DeltaTime3D;
		Vector3 center = shooter.myTransform.position;
		Quaternion rotation = shooter.myTransform.rotation * Quaternion.Euler(0.0f, DefaultAngle + angle, 0.0f);
		Vector3 position = center + rotation * Vector3.forward * radius;
		position.y = myTransform.position.y;
		myTransform.position = position;
		myTransform.rotation = rotation;
	}

	/// <summary>弾を消す</summary>
	public void Release()
	{
		RemoveBullet();
	}
}
