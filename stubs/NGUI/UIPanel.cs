// Stand-in for NGUI (UIPanel): keeps the clip offset the game sets; its size is the screen's; draws nothing.
using UnityEngine;

public class UIPanel : UIRect
{
	public Vector2 clipOffset;

	public float width
	{
		get { return Screen.width; }
	}

	public float height
	{
		get { return Screen.height; }
	}

	// nothing is drawn, so there is nothing to rebuild
	public void SetDirty()
	{
	}

	public void Refresh()
	{
	}
}
