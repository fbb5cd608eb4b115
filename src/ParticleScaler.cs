using UnityEngine;

/// <summary>
/// Sizes an effect placed in a small space (the area map): SetScale scales the whole effect.
/// </summary>
public class ParticleScaler : MonoBehaviour
{
	public void SetScale(float scale)
	{
		transform.localScale = Vector3.one * scale;
	}
}
