// Stand-in for the Unity engine (UnityEngine.ColorSpace): colour spaces.
namespace UnityEngine
{
	public enum ColorSpace
	{
		Uninitialized = -1,
		Gamma = 0,
	}
}
