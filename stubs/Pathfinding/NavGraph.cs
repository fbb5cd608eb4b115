// Stand-in for the A* Pathfinding Project (Pathfinding.NavGraph): a graph, knowing its AstarPath.
namespace Pathfinding
{
	public class NavGraph
	{
		public AstarPath active;
	}
}
