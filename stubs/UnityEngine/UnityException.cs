// Stand-in for the Unity engine (UnityEngine.UnityException): the exception the engine throws.
namespace UnityEngine
{
	public class UnityException : System.Exception
	{
	}
}
