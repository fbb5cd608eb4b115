// Stand-in for the Unity engine (UnityEngine.RenderTextureFormat): pixel formats of render textures.
namespace UnityEngine
{
	public enum RenderTextureFormat
	{
		ARGB32,
	}
}
