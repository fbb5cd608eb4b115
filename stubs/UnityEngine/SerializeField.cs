// Stand-in for the Unity engine (UnityEngine.SerializeField): marks a private field as saved with its object.
namespace UnityEngine
{
	[System.AttributeUsage(System.AttributeTargets.Field)]
	public class SerializeField : System.Attribute
	{
	}
}
