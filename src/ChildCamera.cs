/*
 * Makes this camera follow a parent camera's lens every LateUpdate. Setting eventMask to 0 stops
 * the camera from sending mouse events. When both parents are set, the FieldCamera branch runs
 * second and wins.
 */
using UnityEngine;

/// <summary>
/// カメラの子供.
/// </summary>
public class ChildCamera : MonoBehaviour
{
	/// <summary>
	/// 親カメラ(FieldCamera).
	/// </summary>
	[SerializeField] private FieldCamera parentFieldCamera;
	
	/// <summary>
	/// 親カメラ（旧仕様）
	/// </summary>
	[SerializeField] private Camera parentCamera;

	/// <summary>
	/// 初期化.
	/// </summary>
	private void Awake()
	{
		GetComponent<Camera>().eventMask = 0;
	}

	/// <summary>
	/// 遅い更新.
	/// </summary>
	private void LateUpdate()
	{
		if(parentCamera != null)
		{
			GetComponent<Camera>().nearClipPlane = parentCamera.nearClipPlane;
			GetComponent<Camera>().farClipPlane = parentCamera.farClipPlane;
			GetComponent<Camera>().fieldOfView = parentCamera.fieldOfView;
			GetComponent<Camera>().projectionMatrix = parentCamera.projectionMatrix;
		}

		if(parentFieldCamera != null)
		{
			GetComponent<Camera>().nearClipPlane = parentFieldCamera.GetComponent<Camera>().nearClipPlane;
			GetComponent<Camera>().farClipPlane = parentFieldCamera.GetComponent<Camera>().farClipPlane;
			GetComponent<Camera>().fieldOfView = parentFieldCamera.GetComponent<Camera>().fieldOfView;
			GetComponent<Camera>().projectionMatrix = parentFieldCamera.GetComponent<Camera>().projectionMatrix;

			// The reset discards the copied matrix and rebuilds it from the copied near, far and
			// field of view, before the parent's obliqueness is applied on top.
			GetComponent<Camera>().ResetProjectionMatrix();

			// 歪み率を設定.
			FieldCamera.SetObliqueness(GetComponent<Camera>(), this.parentFieldCamera.obliqueness.x, this.parentFieldCamera.obliqueness.y);
		}
	}
}
