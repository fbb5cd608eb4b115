// Stand-in for the Unity engine (UnityEngine.LightmapData): one lightmap's far and near textures.
namespace UnityEngine
{
	public class LightmapData
	{
		public Texture2D lightmapFar { get; set; }
		public Texture2D lightmapNear { get; set; }
	}
}
