// Stand-in for ex2D (exAtlas): the names of the sprites an atlas holds, found by name.
using System.Collections.Generic;
using UnityEngine;

public class exAtlas : ScriptableObject
{
	public List<string> elementNames = new List<string>();

	/// <summary>The index of the named sprite, -1 when the atlas has none of that name.</summary>
	public int GetIndexByName(string name)
	{
		return elementNames.IndexOf(name);
	}
}
