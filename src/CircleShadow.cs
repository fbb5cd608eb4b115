using UnityEngine;

/// <summary>
/// 丸影: it stays under Parent on the ground (the height where it was put).
/// </summary>
public class CircleShadow : MonoBehaviour
{
	public Transform Parent;		//!< 影を落とす物

	private void LateUpdate()
	{
		if (Parent == null)
		{
			return;
		}
		Vector3 position = Parent.position;
		position.y = transform.position.y;
		transform.position = position;
	}
}
