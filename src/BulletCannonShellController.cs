using UnityEngine;

/// <summary>
/// Shell that falls under its own gravity and only collides with the Stage layer.
/// </summary>
public class BulletCannonShellController : BulletController 
{
	private EffectController dropPointEffect = null;

	// 重力加速度
	private float gravity = 9.81f;
	public float Gravity{
		get{ return gravity; }
		set{ gravity = value; }
	}

	public BulletCannonShellController()
	{
	}

	void Update()
	{
		// Gravity is applied by hand each frame with the game's 3D delta time, so the shell stops
		// falling when that time is paused.
		CalcTime();

		// 重力加速度を適応させる
		rigidbody.velocity += (Vector3.down * gravity) * Singleton<TimeManager>.I.DeltaTime3D;
	}

	/// <summary>
	/// 飛ばす方向を指定する最高到達点を指定します
	/// </summary>
	public void SetupTidemark( float _tidemark , Vector3 _endPos ){
		// 垂直方向の距離(m)
		Vector3 position = myTransform.position;

		// 水平方向の距離(m)
		Vector3 distance = _endPos - position;
		float tideDistance = _tidemark;
		float floorDistance = Mathf.Abs( position.y + tideDistance );

		// 水平方法の向き  saquareroot( 2 * 重力加速度 * 高さ )
		Vector3 shootDir = new Vector3( distance.x , 0.0f , distance.z );
		// Flight time is rise time to the peak plus fall time from the peak to y = 0. This assumes
		// the ground is at y = 0. Example: gravity 9.81, tidemark 4.905 and start height 4.905
		// give 1 + 1.414 = 2.414 s, so a 10 m gap gives about 4.14 m/s horizontal speed.
		shootDir /= Mathf.Sqrt( 2.0f / gravity * tideDistance ) + Mathf.Sqrt( 2.0f / gravity * floorDistance );
		
		// 垂直方向の初速度
		Vector3 xDir = new Vector3( 0.0f , gravity * Mathf.Sqrt( 2.0f / gravity * tideDistance ) , 0.0f );

		// Starting vertical speed is g times the rise time, which reaches exactly the tidemark
		// height above the start. A zero tidemark and a start at y = 0 give a zero divisor.
		rigidbody.velocity = shootDir + xDir;

		// 着弾地点にエフェクト
		if(null == dropPointEffect){
			// The drop marker is placed on the ground plane, y = 0, and is created only once per
			// shell.
			Vector3 effectPosition = new Vector3(_endPos.x, 0.0f, _endPos.z);
			dropPointEffect = Singleton<EffectManager>.I.Create(
				EffectManager.Effect.BulletDropPoint, effectPosition, Quaternion.identity );
		}
	}

	/// <summary>
	/// 水平方向の角度と弾が飛ぶのにかかる時間を指定
	/// </summary>
	public void SetupSpecifiesXAngleFlyingTimeRate( float _xAngle , float _flyingTimeRate, Vector3 _endPos ){
		// Here the rate acts as a speed: straight-line distance divided by the rate gives the
		// flight time. A rate of 0 gives an infinite time.
		SetupSpecifiesXAngleFlyingTime(_xAngle, (_endPos - myTransform.position).magnitude / _flyingTimeRate, _endPos);
	}

	/// <summary>
	/// 水平方向の角度と弾が飛ぶのにかかる時間を指定
	/// </summary>
	public void SetupSpecifiesXAngleFlyingTime( float _xAngle , float _flyingTime ,
		Vector3 _endPos){
		// 垂直方向の距離(m)
		Vector3 position = myTransform.position;

		// 水平方向の距離(m)
		Vector3 distance = _endPos - position;
		
		// After this division the horizontal part is the velocity needed to cover the gap in
		// _flyingTime. Vertical speed comes only from the angle; the rule does not try to land at
		// _endPos.y.
		distance /= _flyingTime;
		
		// 水平方向の向き
		Vector3 shootDir = new Vector3( distance.x, 0, distance.z );
		// 垂直方向の初速度
		Vector3 xDir = new Vector3( 0.0f , shootDir.magnitude * Mathf.Tan( _xAngle ) , 0.0f );

		// 飛ばす方向
		Vector3 direction = shootDir + xDir;

		rigidbody.velocity = direction;
	}

	/// <summary>
	/// 飛ばすy軸の角度を制限する
	/// </summary>
	public Vector3 SetEndPositionYAngleLimit( float minYAngle , float maxYAngle , Vector3 endPos )
	{
		Vector3 startPos = myTransform.position;
		Vector3 startPos2D = new Vector3( startPos.x , 0.0f , startPos.z );
		Vector3 endPos2D = new Vector3( endPos.x , 0.0f , endPos.z );
		Vector3 toEndPos = endPos2D - startPos2D;

		Vector3 toEndPosNormal = toEndPos.normalized;



		Vector3 forward = myTransform.forward;
		Vector3 forwardNormal = new Vector3( forward.x , 0.0f , forward.z ).normalized;
		float angle = Vector3.Angle( forwardNormal , toEndPosNormal );
		Vector3 cross = Vector3.Cross( forwardNormal , toEndPosNormal );
		// Vector3.Angle has no sign. A negative cross y means the target is counter-clockwise from
		// forward, so the angle is made negative to clamp against min and max as a signed yaw.
		if( cross.y < 0.0f )
		{
			angle = -angle;
		}
		angle = Mathf.Clamp(angle, minYAngle, maxYAngle);
		// Keeps the horizontal distance and swings only the direction into the allowed range. The
		// height of endPos is kept as given.
		Vector3 endXZPos = Quaternion.Euler( 0.0f , angle , 0.0f ) * forwardNormal * toEndPos.magnitude+ startPos2D;
		return new Vector3( endXZPos.x , endPos.y , endXZPos.z );
	}


	/// <summary>
	/// ステージとの衝突のみ有効とする
	/// </summary>
	/// <returns><c>true</c> if the collider is on the stage layer; otherwise, <c>false</c>.</returns>
	protected override bool IsValidCollision(Collider collider)
	{
		if (IsStageCollision(collider))
		{
			return true;
		}
		
		return false;
	}
}
