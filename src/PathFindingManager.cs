/*
 * Builds one A* grid graph under a child object for pathfinding on a stage. Call SetupGridGraph to
 * configure nodes, collision and an optional penalty texture, then Scan to compute the graph,
 * which sets IsAstarValid. CleanupGridGraph destroys the child object and clears the flag, so
 * IsAstarValid is true only between Scan and cleanup.
 */
using UnityEngine;
using Pathfinding;

public class PathFindingManager : Singleton<PathFindingManager>
{
	private GameObject astar = null;
	public AstarPath path = null;

	private bool isAstarValid = false;
	public bool IsAstarValid { get { return isAstarValid; } }

	 /// <param name="size">ノードのサイズ</param>
	 /// <param name="width">幅</param>
	 /// <param name="depth">奥行き</param>
	 /// <param name="is_oct">八方向かどうか</param>
	 /// <param name="attributeTexture">属性テクスチャ</param>
	public void SetupGridGraph(int size, int width, int depth, bool is_oct, Texture2D attributeTexture)
	{
		// Each call creates a new child object and overwrites the reference to the previous one.
		astar = new GameObject("A*");
		astar.transform.parent = transform;
		path = astar.AddComponent<AstarPath>();
		
		// A grid graph is added only when the new component has no graphs.
		if(path.astarData.graphs.Length == 0){
			path.astarData.gridGraph = (GridGraph)path.astarData.AddGraph(typeof(GridGraph));
		}
		
		if (path != null && path.astarData != null && path.astarData.gridGraph != null)
		{
			path.astarData.gridGraph.nodeSize = size;
			//横幅
			path.astarData.gridGraph.width = width;
			//奥行き
			path.astarData.gridGraph.depth = depth;
			//中心
			path.astarData.gridGraph.center = new Vector3(0f, -0.5f, 0f);

			path.astarData.gridGraph.erodeIterations = 0;
			path.astarData.gridGraph.maxClimb = 0.2f;
			//八方向か4方向かどっち？
			path.astarData.gridGraph.neighbours = (is_oct) ? NumNeighbours.Eight : NumNeighbours.Four;
			path.astarData.gridGraph.cutCorners = false;
			path.astarData.gridGraph.collision.collisionCheck = true;
			path.astarData.gridGraph.collision.type = ColliderType.Capsule;
			
			path.astarData.gridGraph.collision.diameter = 0.32f;
			// Nodes touching characters, stage objects or breakable objects are blocked, while the
			// height mask also includes plain Stage so the height check finds the ground.
			path.astarData.gridGraph.collision.mask = 1 << LayerMask.NameToLayer("StageCharaHit") 
				| 1 << LayerMask.NameToLayer("StageObject") | 1 << LayerMask.NameToLayer("BreakableStageObject");

			path.astarData.gridGraph.collision.heightMask = 1 << LayerMask.NameToLayer("Stage") | 1 << LayerMask.NameToLayer("StageObject") |
				 1 << LayerMask.NameToLayer("StageCharaHit") | 1 << LayerMask.NameToLayer("BreakableStageObject");
			 path.astarData.gridGraph.collision.height = 1f;
			 path.astarData.gridGraph.collision.collisionOffset = 0.5f;
			 path.astarData.gridGraph.collision.heightCheck = true;
			 path.astarData.gridGraph.collision.fromHeight = 1f;

			if (attributeTexture != null)
			{
				path.astarData.gridGraph.textureData.enabled = true;
				path.astarData.gridGraph.textureData.source = attributeTexture;
				// Channel 0 of the texture becomes a node penalty with factor 256, and the initial
				// penalty is zero, so any penalty comes only from the texture.
				path.astarData.gridGraph.textureData.channels[0] = GridGraph.TextureData.ChannelUse.Penalty;
				path.astarData.gridGraph.textureData.factors[0] = 256.0f;
				path.astarData.gridGraph.textureData.Initialize();
				path.astarData.gridGraph.initialPenalty = 0;
			}
		}
		else if(path == null){
			Debug.Log ("Error Path Null!!!");
		}
		else if(path.astarData == null){
			Debug.Log ("Error PAstar Data Null!!!");
		}
		else{
			Debug.Log ("Error Grid Graph Null!!!");
		}
	}

	public void Scan()
	{
		// Recomputing the size first makes the width, depth and node size set earlier take effect
		// before scanning.
		path.astarData.gridGraph.UpdateSizeFromWidthDepth();
		path.astarData.gridGraph.active.Scan();
		Debug.Log("Scan Complete!!!");
		isAstarValid = true;
	}

	public void CleanupGridGraph()
	{
		Destroy(astar);
		isAstarValid = false;
	}
}
