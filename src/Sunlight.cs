using UnityEngine;

/// <summary>
/// The sunlight over the area map, stronger as the camera looks down: alpha is its opacity.
/// </summary>
public class Sunlight : MonoBehaviour
{
	[SerializeField] private UIWidget m_Widget;

	public float alpha
	{
		get { return m_Widget.alpha; }
		set { m_Widget.alpha = Mathf.Clamp01(value); }
	}
}
