/*
 * Plays a camera animation by copying an animated object onto the camera. Play saves the camera's
 * pose, clip planes, field of view and the stage obliqueness, then stores the object. Each
 * LateUpdate copies the object's pose onto the camera, reads near, far and field of view from its
 * scale and zeroes the obliqueness. When auto-destroy is on, the component removes itself once the
 * animation stops. OnDestroy then destroys the object and restores the saved settings. LateUpdate
 * and IsPlaying read currentData without a null check, so Play must run before the first frame
 * update.
 */
using UnityEngine;

/// <summary>
/// アニメ再生制御.
/// </summary>
class CameraAnimePlayer : MonoBehaviour
{
	private Camera targetCamera;

	private GameObject currentData;

	private float backupNear;
	private float backupFar;
	private float backupFov;

	private Vector3 backupPosition = Vector3.zero;
	private Quaternion backupRotation = Quaternion.identity;
	private Vector3 backupScale = Vector3.one;

	private bool isReturnBackCameraTransform = true;

	private bool isAutoDestroy = true;

	private Vector2 backupObliqueness = Vector2.zero;

	/// <summary>
	/// 戻すカメラ設定を有効にするか.
	/// </summary>
	public bool IsReturnBackCameraTransform
	{
		set
		{
			isReturnBackCameraTransform = value;
		}
	}

	/// <summary>
	/// 自動破棄フラグ.
	/// </summary>
	public bool IsAutoDestroy
	{
		set
		{
			isAutoDestroy = value;
		}
	}

	// Use this for initialization
	void Awake()
	{
		targetCamera = GetComponentInChildren<Camera>();
	}
	
	// Use this for initialization
	void Start()
	{
		
	}
	
	/// <summary>
	/// 再生.
	/// </summary>
	/// <param name="anime_obj"></param>
	public void Play(GameObject anime_obj)
	{
		backupPosition = targetCamera.transform.position;
		backupRotation = targetCamera.transform.rotation;
		backupScale = targetCamera.transform.localScale;

		backupNear = targetCamera.nearClipPlane;
		backupFar = targetCamera.farClipPlane;
		backupFov = targetCamera.fieldOfView;

		backupObliqueness = Singleton<StageManager>.I.baseObliqueness;

		currentData = anime_obj;
	}

	/// <summary>
	/// 更新.
	/// </summary>
	void Update() 
	{
	}

	/// <summary>
	/// gui.
	/// </summary>
	void OnGUI()
	{
	}
	
	/// <summary>
	/// 遅い更新.
	/// </summary>
	void LateUpdate()
	{
		targetCamera.transform.position = currentData.transform.position;
		// The extra 180-degree turn about Y flips the object's forward axis so the camera looks
		// the other way from the object's Z axis.
		targetCamera.transform.rotation = currentData.transform.rotation * Quaternion.Euler(0f, 180f, 0f); //Unity上の作業でオブジェクトのZ軸を前方にするために、-1しています.
		// The object's scale carries the lens values: a scale of (0.3, 1000, 60) gives near 0.3,
		// far 1000 and a field of view of 60.
		targetCamera.camera.nearClipPlane = currentData.transform.localScale.x;
		targetCamera.camera.farClipPlane = currentData.transform.localScale.y;
		targetCamera.camera.fieldOfView = currentData.transform.localScale.z;

		// カメラセットに依存する計算が合わない為、カメラに対しての歪みを消しておく
		Singleton<StageManager>.I.baseObliqueness = Vector2.zero;

		if(isAutoDestroy && currentData.animation.isPlaying == false)
		{
			// Destroys only this component; OnDestroy then removes the animation object and,
			// unless turned off, restores the camera.
			GameObject.Destroy(this);
		}
	}

	/// <summary>
	/// アニメーションが再生中かどうか.
	/// </summary>
	/// <returns></returns>
	public bool IsPlaying()
	{
		return currentData.animation.isPlaying;
	}

	/// <summary>
	/// カメラの設定を戻します.
	/// </summary>
	public void ReturnBackCameraTransform()
	{
		targetCamera.transform.position = backupPosition;
		targetCamera.transform.rotation = backupRotation;
		targetCamera.transform.localScale = backupScale;

		targetCamera.nearClipPlane = backupNear;
		targetCamera.farClipPlane = backupFar;
		targetCamera.fieldOfView = backupFov;

		// リザルトは生成しないのでどうしてもチェックがいる
		if(Singleton<StageManager>.IsValid()) {
			Singleton<StageManager>.I.baseObliqueness = backupObliqueness;
		}
	}

	/// <summary>
	/// 解放.
	/// </summary>
	void OnDestroy()
	{
		// 生成したアニメデータを削除.
		if(currentData != null)
		{
			GameObject.Destroy(currentData);
			currentData = null;
		}

		if (isReturnBackCameraTransform) {
			ReturnBackCameraTransform();
		}
	}
}
