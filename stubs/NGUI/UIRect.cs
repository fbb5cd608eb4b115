// Stand-in for NGUI (UIRect): the base of widgets and panels.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	/// <summary>The nearest widget or panel above this one (active or not).</summary>
	public UIRect parent
	{
		get
		{
			for (Transform t = transform.parent; t != null; t = t.parent)
			{
				UIRect rect = t.GetComponent<UIRect>();
				if (rect != null) return rect;
			}
			return null;
		}
	}

	/// <summary>Nothing is drawn, so there is nothing to rebuild.</summary>
	public void Update()
	{
	}
}
