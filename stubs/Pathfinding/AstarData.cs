// Stand-in for the A* Pathfinding Project (Pathfinding.AstarData): the graphs of an AstarPath.
using System;
using System.Collections.Generic;

namespace Pathfinding
{
	public class AstarData
	{
		private readonly AstarPath m_Owner;
		private readonly List<NavGraph> m_Graphs = new List<NavGraph>();

		public GridGraph gridGraph;

		public AstarData(AstarPath owner)
		{
			m_Owner = owner;
		}

		public NavGraph[] graphs
		{
			get { return m_Graphs.ToArray(); }
		}

		public NavGraph AddGraph(Type type)
		{
			var graph = (NavGraph)Activator.CreateInstance(type);
			graph.active = m_Owner;
			m_Graphs.Add(graph);
			return graph;
		}
	}
}
