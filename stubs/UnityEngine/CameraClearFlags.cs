// Stand-in for the Unity engine (UnityEngine.CameraClearFlags): what a camera clears its view to before drawing.
namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4,
	}
}
