// Stand-in for the Unity engine (UnityEngine.Texture2D): blank art; holds nothing.
namespace UnityEngine
{
	public class Texture2D : Texture
	{
	}
}
