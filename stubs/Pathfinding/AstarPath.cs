// Stand-in for the A* Pathfinding Project (AstarPath): the component holding the graphs the game sets
// up. Nothing in the game asks it for a path, so Scan builds nothing.
using Pathfinding;
using UnityEngine;

public class AstarPath : MonoBehaviour
{
	private AstarData m_Data;

	public AstarData astarData
	{
		get { return m_Data ?? (m_Data = new AstarData(this)); }
	}

	public void Scan()
	{
	}
}
