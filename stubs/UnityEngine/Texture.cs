// Stand-in for the Unity engine (UnityEngine.Texture): blank art; holds nothing.
namespace UnityEngine
{
	public class Texture : Object
	{
	}
}
