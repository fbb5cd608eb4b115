using UnityEngine;

/// <summary>
/// フィールドのカメラ.
/// Follows TargetCharacter from polar coordinates around it (endPolar: distance d, height angle
/// and turn angle in degrees), moving toward them smoothly; it can shake and its projection can be
/// skewed (obliqueness).
/// </summary>
public class FieldCamera : MonoBehaviour
{
	/// <summary>
	/// 極座標 (ターゲットからの距離と角度)
	/// </summary>
	[System.Serializable]
	public class Polar
	{
		public float d = 10.0f;			//!< 距離
		public float elevation = 35.0f;	//!< 見下ろす角度
		public float azimuth = 0.0f;	//!< 回る角度

		public void CopyFrom(Polar other)
		{
			d = other.d;
			elevation = other.elevation;
			azimuth = other.azimuth;
		}
	}

	public const float defaultZoomLerpTime = 0.2f;	//!< 距離の補間時間の標準

	public Character TargetCharacter;		//!< 追うキャラクター
	public Polar endPolar = new Polar();	//!< 目標の位置
	public float minDistance = 5.0f;		//!< 一番近い距離
	public float zoomLerpTime = defaultZoomLerpTime;
	public float posLerpTime = 0.1f;		//!< 位置の補間時間
	public bool isAutoZoomOutForTarget = true;	//!< ターゲットが映るように引くか
	public bool IsSlideValid = true;		//!< 操作でカメラを回せるか
	public bool isIgnoreShake;				//!< 揺れを無視するか
	public bool isFixStage;					//!< カメラが固定のステージか
	public Vector2 obliqueness = Vector2.zero;	//!< 投影の歪み

	private Polar currentPolar = new Polar();
	private Vector3 shakeAmplitude;
	private float shakeTime;
	private float shakeTimer;

	/// <summary>カメラ固定のステージか</summary>
	public bool IsCameraFixStage()
	{
		return isFixStage;
	}

	/// <summary>
	/// 揺らす: amplitude decays over time seconds. isForce shakes even when shaking is ignored.
	/// </summary>
	public void Shake(Vector3 amplitude, float time, bool isForce = false)
	{
		if (isIgnoreShake && !isForce)
		{
			return;
		}
		if (Singleton<GlobalDataManager>.IsValid() && Singleton<GlobalDataManager>.I.m_Config.cameraShake == 0 && !isForce)
		{
			return;
		}
		shakeAmplitude = amplitude;
		shakeTime = time;
		shakeTimer = 0.0f;
	}

	/// <summary>
	/// 演出などで動かした位置から、目標の位置 (endPolar) に戻す. A lerpTime of zero or less
	/// returns at once.
	/// </summary>
	public void ReturnPolarFromForced(float lerpTime)
	{
		if (lerpTime <= 0.0f)
		{
			currentPolar.CopyFrom(endPolar);
		}
		else
		{
			zoomLerpTime = lerpTime;
		}
	}

	/// <summary>
	/// The scene's camera is the 3D camera while its scene runs.
	/// </summary>
	private void Awake()
	{
		if (Singleton<CameraManager>.IsValid())
		{
			Singleton<CameraManager>.I.root3D = GetComponent<Camera>();
		}
	}

	private void LateUpdate()
	{
		float deltaTime = Time.deltaTime;
		float rate = (zoomLerpTime > 0.0f) ? Mathf.Clamp01(deltaTime / zoomLerpTime) : 1.0f;
		currentPolar.d = Mathf.Lerp(currentPolar.d, Mathf.Max(endPolar.d, minDistance), rate);
		currentPolar.elevation += Mathf.DeltaAngle(currentPolar.elevation, endPolar.elevation) * rate;
		currentPolar.azimuth += Mathf.DeltaAngle(currentPolar.azimuth, endPolar.azimuth) * rate;

		if (TargetCharacter != null)
		{
			Vector3 center = TargetCharacter.GetCenterPosition();
			Quaternion rotation = Quaternion.Euler(currentPolar.elevation, currentPolar.azimuth, 0.0f);
			Vector3 position = center - rotation * Vector3.forward * currentPolar.d;
			float posRate = (posLerpTime > 0.0f) ? Mathf.Clamp01(deltaTime / posLerpTime) : 1.0f;
			transform.position = Vector3.Lerp(transform.position, position, posRate);
			transform.rotation = rotation;
		}

		if (shakeTimer < shakeTime)
		{
			shakeTimer += deltaTime;
			float power = 1.0f - Mathf.Clamp01(shakeTimer / shakeTime);
			float wave = Mathf.Sin(shakeTimer * 60.0f);
			transform.position += shakeAmplitude * (wave * power);
		}

		Camera cam = GetComponent<Camera>();
		if (cam != null)
		{
			cam.ResetProjectionMatrix();
			SetObliqueness(cam, obliqueness.x, obliqueness.y);
		}
	}

	/// <summary>
	/// 投影を歪める (水平、垂直)
	/// </summary>
	public static void SetObliqueness(Camera camera, float horizontal, float vertical)
	{
		if (camera == null)
		{
			return;
		}
		Matrix4x4 mat = camera.projectionMatrix;
		mat[0, 2] = horizontal;
		mat[1, 2] = vertical;
		camera.projectionMatrix = mat;
	}
}
