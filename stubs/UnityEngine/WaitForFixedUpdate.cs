// Stand-in for the Unity engine (UnityEngine.WaitForFixedUpdate): a coroutine goes on in the next frame.
namespace UnityEngine
{
	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}
}
