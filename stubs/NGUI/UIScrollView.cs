// Stand-in for NGUI (UIScrollView): keeps the scrolled position (the panel's place and clip offset);
// a test or the game drags it with Press / MoveRelative; on release a UICenterOnChild below recentres.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	private Vector3 m_StartPosition;

	void Awake()
	{
		m_StartPosition = transform.localPosition;
	}

	public void Press(bool pressed)
	{
		if (!enabled || pressed) {
			return;
		}
		foreach (var center in GetComponentsInChildren<UICenterOnChild>()) {
			center.Recenter();
		}
	}

	/// <summary>Scrolls by the given amount: the content moves, the clip region stays.</summary>
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null) {
			panel.clipOffset -= new Vector2(relative.x, relative.y);
		}
	}

	/// <summary>Nothing is drawn, so the content has no bounds to leave; nothing moves.</summary>
	public bool RestrictWithinBounds(bool instant)
	{
		return false;
	}

	/// <summary>Back to where the scroll view started.</summary>
	public void ResetPosition()
	{
		MoveRelative(m_StartPosition - transform.localPosition);
	}
}
