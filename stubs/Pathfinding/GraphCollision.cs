// Stand-in for the A* Pathfinding Project (Pathfinding.GraphCollision): keeps the obstacle test settings.
using UnityEngine;

namespace Pathfinding
{
	public class GraphCollision
	{
		public bool collisionCheck;
		public ColliderType type;
		public float diameter = 1f;
		public float height = 2f;
		public float collisionOffset;
		public LayerMask mask;
		public bool heightCheck;
		public float fromHeight = 100f;
		public LayerMask heightMask;
	}
}
