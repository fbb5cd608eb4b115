/*
 * Each frame turns the object to face the 3D camera root horizontally: the target's height is set
 * to the object's own, so only yaw changes. It does nothing while CameraManager or its root is
 * missing.
 */
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// ビルボードY回転のみ.
/// </summary>
public class BillBoardY : MonoBehaviour {
	/// <summary>
	/// 初期化.
	/// </summary>
	private void Start() {
	}

	/// <summary>
	/// 更新.
	/// </summary>
	private void Update() {
		CameraManager cameraManager = Singleton<CameraManager>.I;
		if (cameraManager == null || cameraManager.root3D == null) {
			return;
		}
		Vector3 target = cameraManager.root3D.transform.position;

		// Y軸は合わせて水平回転にする.
		target.y = transform.position.y;
		
		transform.rotation = Util.LookRotation(target - transform.position);
	}
}
