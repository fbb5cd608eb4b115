// Stand-in for the Unity engine (UnityEngine.SerializeField): marks a private field as saved with its object.
namespace UnityEngine
{
	[System.AttributeUsage(System.AttributeTargets.Field | System.AttributeTargets.Class)]
	public class SerializeField : System.Attribute
	{
	}
}
