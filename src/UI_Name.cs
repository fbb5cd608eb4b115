using UnityEngine;

/// <summary>
/// A player's name above the head: the label follows its parent on screen (like the life gauge)
/// and hides while the parent is inactive.
/// </summary>
public class UI_Name : MonoBehaviour
{
	public UILabel nameLabel;
	public StageObject parent;

	//!< World-space offset above the parent, scaled by its Height; above the life gauge.
	private Vector3 labelOffset = Vector3.up * 1.2f;

	void LateUpdate()
	{
		if (parent == null || !Singleton<CameraManager>.IsValid() || Singleton<CameraManager>.I.root2D == null)
		{
			return;
		}
		bool visible = parent.gameObject.activeInHierarchy;
		nameLabel.enabled = visible;
		if (!visible)
		{
			return;
		}
		Vector3 pos2 = Singleton<CameraManager>.I.root3D.camera.WorldToViewportPoint(parent.myTransform.position + labelOffset * parent.Height);
		pos2 = Singleton<CameraManager>.I.root2D.camera.ViewportToWorldPoint(pos2);
		pos2.z = 0f;
		transform.position = pos2;
	}
}
