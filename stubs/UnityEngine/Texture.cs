// Stand-in for the Unity engine (UnityEngine.Texture): blank art with a size (0 by 0 unless made with one).
namespace UnityEngine
{
	public class Texture : Object
	{
		public int width { get; internal set; }
		public int height { get; internal set; }
	}
}
