// Stand-in for the Unity engine (UnityEngine.SystemInfo): facts about the machine.
namespace UnityEngine
{
	public static class SystemInfo
	{
		public static int processorCount { get { return System.Environment.ProcessorCount; } }
	}
}
