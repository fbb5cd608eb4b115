// Stand-in for the Unity engine (UnityEngine.AnimationClip): a named clip with a length in seconds (0 for blank art).
namespace UnityEngine
{
	public class AnimationClip : Object
	{
		internal float length;
	}
}
