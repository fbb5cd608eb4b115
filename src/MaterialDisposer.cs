using UnityEngine;

/// <summary>
/// Destroys the materials the object's renderers made for themselves when the object goes, so
/// they don't outlive it.
/// </summary>
public class MaterialDisposer : MonoBehaviour
{
	void OnDestroy()
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
		{
			foreach (Material m in r.materials)
			{
				Destroy(m);
			}
		}
	}
}
