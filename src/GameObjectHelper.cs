using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Helpers over a whole object hierarchy.
/// </summary>
public static class GameObjectHelper
{
	/// <summary>
	/// Puts obj and everything under it on layer.
	/// </summary>
	public static void SetLayerRecursively(GameObject obj, int layer)
	{
		obj.layer = layer;
		foreach (Transform child in obj.transform)
		{
			SetLayerRecursively(child.gameObject, layer);
		}
	}

	/// <summary>
	/// Every T on root's object and under it, inactive ones included.
	/// </summary>
	public static T[] GetComponentsInChildrenRecursively<T>(Component root) where T : Component
	{
		return root.GetComponentsInChildren<T>(true);
	}
}
