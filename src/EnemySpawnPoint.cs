using UnityEngine;

/// <summary>
/// 敵の出現位置 (a point of the stage's map that the stage manager puts on the field).
/// Enemies of its spawnId appear around it, within radius.
/// </summary>
public class EnemySpawnPoint : MonoBehaviour
{
	public int spawnId;
	public float radius = 1.0f;

	/// <summary>
	/// 出現する位置: the index-th of count places spread on a circle around the point.
	/// </summary>
	public Vector3 GetSpawnPosition(int index, int count)
	{
		if (count <= 1)
		{
			return transform.position;
		}
		float angle = 360.0f * index / count;
		return transform.position + transform.rotation * (Quaternion.Euler(0.0f, angle, 0.0f) * Vector3.forward * radius);
	}
}
