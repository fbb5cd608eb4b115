/*
 * Shrinks the object as the camera moves away. Distance is measured only along the axes enabled in
 * m_AxisIdentity, and each component is clamped to 0..1 as a weight. Up to the minimum distance
 * the scale stays at the original. Past it, the scale falls linearly toward zero at the maximum,
 * but never below m_ScaleRateMin.
 */
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// カメラ距離でスケール変更する.
/// </summary>
public class CameraDistanceScale : MonoBehaviour {

	/// <summary>
	/// カメラ.
	/// </summary>
	public Camera m_Camera;

	/// <summary>
	/// カメラ距離.
	/// </summary>
	private float m_CameraDistance;

	/// <summary>
	/// カメラ距離（最小）.
	/// </summary>
	public float m_CameraDistanceMin;

	/// <summary>
	/// カメラ距離（最大）.
	/// </summary>
	public float m_CameraDistanceMax;

	/// <summary>
	/// 軸設定.
	/// </summary>
	public Vector3 m_AxisIdentity;

	/// <summary>
	/// スケール比（最小）.
	/// </summary>
	public float m_ScaleRateMin;

	/// <summary>
	/// もとのスケール.
	/// </summary>
	private Vector3 m_OriginalScale;
	
	/// <summary>
	/// 初期化.
	/// </summary>
	private void Start () {
		m_OriginalScale = transform.localScale;
	}
	
	/// <summary>
	/// 更新.
	/// </summary>
	private void Update () {
		float scale = 1.0f;
		if(m_Camera != null) {
			Vector3 myPosition = transform.position;
			// An axis value of (1, 0, 1) zeroes both heights, so height difference does not affect
			// the distance.
			myPosition.x *= Mathf.Clamp01(m_AxisIdentity.x);
			myPosition.y *= Mathf.Clamp01(m_AxisIdentity.y);
			myPosition.z *= Mathf.Clamp01(m_AxisIdentity.z);

			Vector3 camPosition = m_Camera.transform.position;
			camPosition.x *= Mathf.Clamp01(m_AxisIdentity.x);
			camPosition.y *= Mathf.Clamp01(m_AxisIdentity.y);
			camPosition.z *= Mathf.Clamp01(m_AxisIdentity.z);

			// カメラ距離計算.
			m_CameraDistance = (myPosition - camPosition).magnitude;

			// 範囲を超えていたらスケール変更.
			if(m_CameraDistance > m_CameraDistanceMin && m_CameraDistanceMax > m_CameraDistanceMin) {
				// With min 10 and max 30, a distance of 20 gives 10/20 = 0.5. A distance of 40
				// gives 0, raised to m_ScaleRateMin, e.g. 0.2.
				float upper = Mathf.Max(0.0f, m_CameraDistanceMax - m_CameraDistance);
				float lower = m_CameraDistanceMax - m_CameraDistanceMin;
				scale = Mathf.Clamp01(Mathf.Max(m_ScaleRateMin, upper / lower));
			}
		}

		// スケール変更.
		transform.localScale = m_OriginalScale * scale;
	}
}
