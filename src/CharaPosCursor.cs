using UnityEngine;

/// <summary>
/// A character's cursor on the mini-map, following the character's position and heading.
/// </summary>
public class CharaPosCursor : MiniMapCursorBase
{
	public Character ParentCharacter { get; set; }

	void Update()
	{
		if (ParentCharacter == null)
		{
			return;
		}
		// Kept one depth above the map texture so the cursor draws on top of it.
		spr.depth = parentMap.tex.depth + 1;
		UpdatePosture(ParentCharacter.gameObject);
	}
}
