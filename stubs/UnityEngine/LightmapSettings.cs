// Stand-in for the Unity engine (UnityEngine.LightmapSettings): the scene's lightmaps, kept as set.
namespace UnityEngine
{
	public static class LightmapSettings
	{
		public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
		public static LightmapsMode lightmapsMode { get; set; }
		public static ColorSpace bakedColorSpace { get; set; }
	}
}
