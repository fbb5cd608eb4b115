using UnityEngine;

/// <summary>
/// The goal (warp box) cursor on the mini-map.
/// </summary>
public class GoalPosCursor : MiniMapCursorBase
{
	public TouchWarpBox ParentWarp { get; set; }

	void Update()
	{
		if (ParentWarp == null)
		{
			return;
		}
		spr.depth = parentMap.tex.depth + 1;
		UpdatePosture(ParentWarp.gameObject);
	}
}
