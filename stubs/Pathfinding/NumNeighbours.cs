// Stand-in for the A* Pathfinding Project (Pathfinding.NumNeighbours): four or eight ways out of a node.
namespace Pathfinding
{
	public enum NumNeighbours
	{
		Four,
		Eight,
	}
}
