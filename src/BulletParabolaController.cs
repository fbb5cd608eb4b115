/*
 * Lobs a bullet on a parabola to an end point under its own gravity. Awake records the start.
 * Setup sets gravity and peak height and computes the launch velocity, taking the end point from
 * SetEndPosition or building one from start, direction, distance and height offset. Update applies
 * gravity each frame and pins the bullet at the end point once it is at or below that height and
 * not rising. Any valid trigger contact takes the base hit path, without stage-layer skipping.
 */
using UnityEngine;

public class BulletParabolaController : BulletController
{
	[SerializeField]
	private Vector3 DIRECTION;
	[SerializeField]
	private float HEIGHT_OFFSET;
	[SerializeField]
	private float GRAVITY = 40;
	[SerializeField]
	private float HEIGHT = 10;
	[SerializeField]
	private float DISTANCE = 5;

	[SerializeField]
	private Vector3 _startPos;
	[SerializeField]
	private Vector3? _endPos;

	#region PROTECT_METHOD

	protected override void Awake()
	{
		base.Awake();
		_startPos = this.myTransform.position;
	}	
	
	/// <summary>
	/// 放物線軌道到達時の初速度
	/// </summary>
	private void SetInitialVelocity()
	{
		// Direction, distance and height offset matter only when no end point was given, and must
		// be set before Setup.
		if (_endPos == null) {
			// 通常
			var target = _startPos + DIRECTION * DISTANCE;
			var targetHeight = target.y - HEIGHT_OFFSET;
			if (targetHeight <= 0) {
				targetHeight = 0;
			}		
			_endPos = new Vector3(target.x, targetHeight, target.z);
		}

		// プレイヤー位置と移動先の距離取得
		var diff = _endPos.Value - this.myTransform.position;
		var distance = new Vector3 (diff.x, 0, diff.z).magnitude;

		// 水平方法の距離
		Vector3 startVerticalVelocity = myTransform.position;
		float heightGap = startVerticalVelocity.y - _endPos.Value.y;
		// HEIGHT is the peak above the end point and must be at least heightGap, or the square
		// root gives NaN. Example: gravity 40, HEIGHT 10, start 2 m above the end: rise speed
		// sqrt(640) ≈ 25.3, fall speed sqrt(800) ≈ 28.3, flight ≈ 1.34 s.
		float verticalStartVelocity = Mathf.Sqrt(2.0f * GRAVITY * (HEIGHT - heightGap));
		float verticalLandingVelocity = Mathf.Sqrt(2.0f * GRAVITY * HEIGHT);
		float flightTime = ((verticalStartVelocity + verticalLandingVelocity) / GRAVITY);  // 打出から着弾までの時間
		// This is the full launch speed, combining horizontal speed distance / flightTime with the
		// vertical rise speed; for 8 m in 1.34 s the horizontal part is about 5.97 m/s.
		float horizontalStartVelocity = Mathf.Sqrt( distance / flightTime * distance / flightTime + 2.0f * GRAVITY * ( HEIGHT - heightGap ) );
		float angle = Mathf.Rad2Deg * Mathf.Atan(flightTime * Mathf.Sqrt(2.0f * GRAVITY * (HEIGHT - heightGap)) / distance);	// ベクトルと水平線がなす角(初期速度ベクトルの角度)
		
		Vector3 horizontalDirection = new Vector3(diff.x, 0, diff.z).normalized; // 水平方向のベクトル(xz成分のみの単位ベクトル)
		// Tilts the horizontal unit vector upward by the launch angle about the axis perpendicular
		// to it.
		horizontalDirection = Quaternion.AngleAxis(angle, Vector3.Cross(horizontalDirection, Vector3.up)) * horizontalDirection; // 回転外積した垂直成分の追加
		Vector3 velocity = horizontalDirection.normalized * horizontalStartVelocity;
		// 初速度ベクトルを求める

		rigidbody.velocity = velocity;
	}

	protected override void Update()
	{
		CalcTime();

		Vector3 currentPos = myTransform.position;
		// Update needs _endPos, so Setup (or SetEndPosition) must run before the first frame. Once
		// at or below the end height while not rising, the bullet is pinned there.
		if (currentPos.y <= _endPos.Value.y && rigidbody.velocity.y <= 0) {
			rigidbody.velocity = Vector3.zero;
			myTransform.rotation = Quaternion.identity;
			myTransform.position = _endPos.Value;
		} else {
			// 重力加速度を適応させる
			rigidbody.velocity = new Vector3( rigidbody.velocity.x , rigidbody.velocity.y - GRAVITY * Time.deltaTime , rigidbody.velocity.z );
		}
	}	


	/// <summary>
	/// Hit時のコールバック
	/// </summary>
	protected override void OnTriggerEnter(Collider collider)
	{		
		if (!IsValidCollision(collider))
		{
			return;
		}

		// Calls the base OnHit directly, so IsInvalidStageCollision is never consulted here.
		base.OnHit(collider);
	}

	#endregion // PROTECT_METHOD
	#region PUBLIC_METHOD

    public void Setup(float gravity, float h)
	{
		GRAVITY = gravity;
		HEIGHT = h;
		SetInitialVelocity();
	}

	public void SetEndPosition(Vector3 endPos)
	{
		_endPos = endPos;
	}

	public void SetDistance(float distance)
	{
		DISTANCE = distance;
	}

	public void SetDirection(Vector3 direction)
	{
		DIRECTION = direction;
	}

	public void SetHeightOffset(float heightOffset) 
	{
		HEIGHT_OFFSET = heightOffset;
	}

	#endregion // PUBLIC_METHOD
}
