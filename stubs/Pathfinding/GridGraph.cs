// Stand-in for the A* Pathfinding Project (Pathfinding.GridGraph): keeps the grid settings the game sets.
using UnityEngine;

namespace Pathfinding
{
	public class GridGraph : NavGraph
	{
		public class TextureData
		{
			public enum ChannelUse
			{
				None,
				Penalty,
			}

			public bool enabled;
			public Texture2D source;
			public ChannelUse[] channels = new ChannelUse[3];
			public float[] factors = new float[3];

			/// <summary>Reads the texture into node data; no nodes are built, so nothing is read.</summary>
			public void Initialize()
			{
			}
		}

		public float nodeSize = 1f;
		public int width;
		public int depth;
		public Vector3 center;
		public int erodeIterations;
		public float maxClimb;
		public NumNeighbours neighbours = NumNeighbours.Eight;
		public bool cutCorners;
		public uint initialPenalty;
		public GraphCollision collision = new GraphCollision();
		public TextureData textureData = new TextureData();

		/// <summary>Grid size in world units, from width, depth and node size.</summary>
		public Vector2 size;

		public void UpdateSizeFromWidthDepth()
		{
			size = new Vector2(width * nodeSize, depth * nodeSize);
		}
	}
}
