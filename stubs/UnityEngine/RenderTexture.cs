// Stand-in for the Unity engine (UnityEngine.RenderTexture): a blank render target of a size.
namespace UnityEngine
{
	public class RenderTexture : Texture
	{
		// A render texture asset that a view references (the asset folder's blank placeholder).
		RenderTexture() { }

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			this.width = width;
			this.height = height;
		}

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
		{
			return new RenderTexture(width, height, depthBuffer, format);
		}

		public static void ReleaseTemporary(RenderTexture temp) { }
	}
}
