using UnityEngine;

/// <summary>
/// キャラクターのスキンメッシュをまとめる. The combined renderers are the skinned renderers of
/// the character, which then share the character's layer and bounds settings.
/// </summary>
public class SkinnedMeshCombiner : MonoBehaviour
{
	private SkinnedMeshRenderer[] combinedRenderers = new SkinnedMeshRenderer[0];

	public SkinnedMeshRenderer[] CombinedRenderers
	{
		get { return combinedRenderers; }
	}

	public void Combine()
	{
		combinedRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
	}
}
