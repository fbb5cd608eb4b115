// Stand-in for the A* Pathfinding Project (DynamicGridObstacle): marks a moving collider as an obstacle;
// the graph keeps no nodes, so an update changes nothing.
using UnityEngine;

public class DynamicGridObstacle : MonoBehaviour
{
	public float updateError = 1f;

	public void DoUpdateGraphs()
	{
	}
}
