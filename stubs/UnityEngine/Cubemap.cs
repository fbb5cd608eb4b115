// Stand-in for the Unity engine (UnityEngine.Cubemap): blank art; holds nothing.
namespace UnityEngine
{
	public class Cubemap : Texture
	{
	}
}
