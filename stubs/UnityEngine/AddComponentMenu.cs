// Stand-in for the Unity engine (UnityEngine.AddComponentMenu): the editor menu path of a component.
namespace UnityEngine
{
	[System.AttributeUsage(System.AttributeTargets.Class)]
	public class AddComponentMenu : System.Attribute
	{
		public AddComponentMenu(string menuName) { }
	}
}
