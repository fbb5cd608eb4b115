// Stand-in for the Unity engine (UnityEngine.MeshRenderer): keeps the state the game sets on a renderer, draws nothing.
namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
	}
}
