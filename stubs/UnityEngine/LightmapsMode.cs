// Stand-in for the Unity engine (UnityEngine.LightmapsMode): how lightmaps are made.
namespace UnityEngine
{
	public enum LightmapsMode
	{
		NonDirectional,
		CombinedDirectional,
	}
}
