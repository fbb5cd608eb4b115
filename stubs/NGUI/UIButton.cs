// Stand-in for NGUI (UIButton): keeps the colours and the enabled state the game sets and reads; a
// disabled button turns its collider off, so presses no longer reach it.
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public Color defaultColor = Color.white;
	public Color hover = Color.white;
	public Color disabledColor = Color.grey;

	private bool m_IsEnabled = true;

	public bool isEnabled
	{
		get { return enabled && m_IsEnabled; }
		set
		{
			m_IsEnabled = value;
			Collider col = GetComponent<Collider>();
			if (col != null) {
				col.enabled = value;
			}
		}
	}
}
