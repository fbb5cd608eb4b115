using UnityEngine;

/// <summary>
/// "!" mark over an enemy that noticed the player: it follows the enemy on screen (under the HUD's
/// damage font root) for ShowTime seconds and then goes away.
/// </summary>
public class ExclamationIcon : MonoBehaviour
{
	//!< Seconds the mark is shown.
	protected virtual float ShowTime { get { return 1.0f; } }

	//!< World-space offset above the target.
	private Vector3 offset = Vector3.up * 2.0f;

	public Transform parent;

	private float m_Time;

	void LateUpdate()
	{
		m_Time += Singleton<TimeManager>.I.DeltaTimeUI;
		if (parent == null || m_Time >= ShowTime)
		{
			Destroy(gameObject);
			return;
		}
		if (!Singleton<CameraManager>.IsValid() || Singleton<CameraManager>.I.root2D == null)
		{
			return;
		}
		Vector3 pos = Singleton<CameraManager>.I.root3D.camera.WorldToViewportPoint(parent.position + offset);
		pos = Singleton<CameraManager>.I.root2D.camera.ViewportToWorldPoint(pos);
		pos.z = 0f;
		transform.position = pos;
	}
}
