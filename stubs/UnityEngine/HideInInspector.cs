// Stand-in for the Unity engine (UnityEngine.HideInInspector): hides a field from the editor.
namespace UnityEngine
{
	[System.AttributeUsage(System.AttributeTargets.Field)]
	public class HideInInspector : System.Attribute
	{
	}
}
