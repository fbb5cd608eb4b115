// Stand-in for the A* Pathfinding Project (Pathfinding.ColliderType): the shape tested for obstacles.
namespace Pathfinding
{
	public enum ColliderType
	{
		Sphere,
		Capsule,
	}
}
