// Stand-in for NGUI (UICenterOnChild): after a drag, brings the child nearest the panel's centre to the
// centre and tells onStart which child it is.
using System;
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public Action<GameObject> onStart;

	public void Recenter()
	{
		UIPanel panel = GetComponentInParent<UIPanel>();
		if (panel == null) {
			return;
		}
		Transform nearest = null;
		Vector3 offset = Vector3.zero;
		Vector3 center = new Vector3(panel.clipOffset.x, panel.clipOffset.y, 0f);
		foreach (Transform child in transform) {
			if (!child.gameObject.activeSelf) {
				continue;
			}
			Vector3 d = panel.transform.InverseTransformPoint(child.position) - center;
			d.z = 0f;
			if (nearest == null || d.sqrMagnitude < offset.sqrMagnitude) {
				nearest = child;
				offset = d;
			}
		}
		if (nearest == null) {
			return;
		}
		UIScrollView scroll = panel.GetComponent<UIScrollView>();
		if (scroll != null) {
			scroll.MoveRelative(-offset);
		}
		if (onStart != null) {
			onStart(nearest.gameObject);
		}
	}
}
