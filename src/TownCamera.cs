using UnityEngine;

/// <summary>
/// 街のカメラ (the 3D camera's object).
/// Looks at a point of the town from the polar position of its mode; a drag slides the point over
/// the ground, a pinch changes the distance. A new point is reached in posLerpTime seconds. In
/// walking mode it follows the walking character.
/// </summary>
public class TownCamera : MonoBehaviour
{
	public const float kMinDistance = 10.0f;	//!< 一番近い距離
	public const float kMaxDistance = 40.0f;	//!< 一番遠い距離

	public enum Mode
	{
		Normal,		//!< 街を見渡す
		Walking,	//!< 街歩き (キャラクターを追う)
	}

	public float posLerpTime = 0.5f;							//!< 注視点の移動にかかる時間
	public Polar normalPolar = new Polar(30.0f, 45.0f, 45.0f);	//!< 通常の位置
	public Polar walkingPolar = new Polar(15.0f, 30.0f, 45.0f);	//!< 街歩きの位置
	public bool isControlValid = true;							//!< ドラッグ・ピンチで動かせるか
	public Vector3 areaMin;										//!< 注視点の動ける範囲
	public Vector3 areaMax;

	private Mode mode = Mode.Normal;
	private Transform followTarget;
	private Vector3 lookPoint;
	private Vector3 lerpFrom;
	private Vector3 lerpTo;
	private float lerpTimer;
	private Vector2 dragPosition;

	public Vector3 LookPoint { get { return lookPoint; } }

	/// <summary>
	/// 今のモードの極座標
	/// </summary>
	public Polar GetCurrentModePolar()
	{
		return (mode == Mode.Walking) ? walkingPolar : normalPolar;
	}

	/// <summary>
	/// Walking follows target; Normal stays where the target was.
	/// </summary>
	public void SetMode(Mode nextMode, Transform target)
	{
		mode = nextMode;
		followTarget = (nextMode == Mode.Walking) ? target : null;
		if (target != null)
		{
			SetLookPoint(target.position, false);
		}
	}

	/// <summary>
	/// 注視点を変える. Without immediate the camera pans there in posLerpTime seconds.
	/// </summary>
	public void SetLookPoint(Vector3 point, bool immediate)
	{
		point = ClampToArea(point);
		lerpFrom = lookPoint;
		lerpTo = point;
		lerpTimer = immediate ? posLerpTime : 0.0f;
		if (immediate)
		{
			lookPoint = point;
		}
		UpdateTransform();
	}

	void OnEnable()
	{
		Gesture.onDraggingStartE += OnDraggingStart;
		Gesture.onDraggingE += OnDragging;
		Gesture.onPinchE += OnPinch;
	}

	void OnDisable()
	{
		Gesture.onDraggingStartE -= OnDraggingStart;
		Gesture.onDraggingE -= OnDragging;
		Gesture.onPinchE -= OnPinch;
	}

	void LateUpdate()
	{
		if (followTarget != null)
		{
			lerpTo = ClampToArea(followTarget.position);
		}
		if (lerpTimer < posLerpTime)
		{
			lerpTimer += Time.deltaTime;
			float t = Mathf.Clamp01(lerpTimer / posLerpTime);
			lookPoint = Vector3.Lerp(lerpFrom, lerpTo, t * t * (3.0f - 2.0f * t));
		}
		else
		{
			lookPoint = lerpTo;
		}
		UpdateTransform();
	}

	void UpdateTransform()
	{
		Polar polar = GetCurrentModePolar();
		Quaternion rotation = Quaternion.Euler(polar.elevation, polar.azimuth, 0.0f);
		transform.rotation = rotation;
		transform.position = lookPoint - rotation * Vector3.forward * polar.d;
	}

	Vector3 ClampToArea(Vector3 point)
	{
		point.x = Mathf.Clamp(point.x, areaMin.x, areaMax.x);
		point.z = Mathf.Clamp(point.z, areaMin.z, areaMax.z);
		point.y = 0.0f;
		return point;
	}

	void OnDraggingStart(DragInfo info)
	{
		dragPosition = info.pos;
	}

	/// <summary>
	/// The point slides against the finger: a drag across the whole screen height moves it by the
	/// camera distance.
	/// </summary>
	void OnDragging(DragInfo info)
	{
		Vector2 delta = info.pos - dragPosition;
		dragPosition = info.pos;
		if (!isControlValid || mode == Mode.Walking)
		{
			return;
		}
		float scale = GetCurrentModePolar().d / Screen.height;
		Vector3 move = Quaternion.Euler(0.0f, GetCurrentModePolar().azimuth, 0.0f) * new Vector3(-delta.x, 0.0f, -delta.y) * scale;
		SetLookPoint(lerpTo + move, true);
	}

	void OnPinch(PinchInfo info)
	{
		if (!isControlValid)
		{
			return;
		}
		Polar polar = GetCurrentModePolar();
		polar.d = Mathf.Clamp(polar.d - info.magnitude * 0.05f, kMinDistance, kMaxDistance);
		UpdateTransform();
	}
}
