// Stand-in for the InputTouches plugin (DragInfo): a drag's screen position.
using UnityEngine;

public class DragInfo
{
	public Vector2 pos;
}
