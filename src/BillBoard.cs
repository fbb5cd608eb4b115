using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// ビルボード.
/// </summary>
public class BillBoard : MonoBehaviour {

	/// <summary>
	/// カメラ.
	/// </summary>
	public Camera m_Camera;

	/// <summary>
	/// 初期化.
	/// </summary>
	private void Start() {
		if(m_Camera == null) {
			m_Camera = Camera.main;
		}
	}

	/// <summary>
	/// 更新.
	/// </summary>
	private void LateUpdate() {
		if(m_Camera == null) {
			return;
		}

		// Copying the camera's forward and up makes the sprite parallel to the view plane rather
		// than pointing at the camera position.
		transform.LookAt(transform.position + (m_Camera.transform.rotation * Vector3.forward), m_Camera.transform.rotation * Vector3.up);
	}
}
