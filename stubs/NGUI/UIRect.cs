// Stand-in for NGUI (UIRect): the base of widgets and panels.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	/// <summary>The nearest widget or panel above this one.</summary>
	public UIRect parent
	{
		get { return transform.parent != null ? transform.parent.GetComponentInParent<UIRect>() : null; }
	}

	/// <summary>Nothing is drawn, so there is nothing to rebuild.</summary>
	public void Update()
	{
	}
}
