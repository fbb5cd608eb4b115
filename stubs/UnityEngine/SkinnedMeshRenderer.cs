// Stand-in for the Unity engine (UnityEngine.SkinnedMeshRenderer): a renderer of a skinned mesh; keeps its bounds, draws nothing.
namespace UnityEngine
{
	public class SkinnedMeshRenderer : Renderer
	{
		public Bounds localBounds { get; set; }
	}
}
