// Stand-in for the Unity engine (UnityEngine.Texture2D): blank art; its pixels are white.
namespace UnityEngine
{
	public class Texture2D : Texture
	{
		public Color GetPixel(int x, int y) { return Color.white; }
	}
}
