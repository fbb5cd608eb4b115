// Stand-in for the Unity engine (UnityEngine.AudioClip): blank art; holds nothing.
namespace UnityEngine
{
	public class AudioClip : Object
	{
	}
}
