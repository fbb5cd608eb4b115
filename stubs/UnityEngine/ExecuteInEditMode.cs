// Stand-in for the Unity engine (UnityEngine.ExecuteInEditMode): lets a behaviour run in the editor.
namespace UnityEngine
{
	[System.AttributeUsage(System.AttributeTargets.Class)]
	public class ExecuteInEditMode : System.Attribute
	{
	}
}
