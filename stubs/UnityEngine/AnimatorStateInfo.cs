// Stand-in for the Unity engine (UnityEngine.AnimatorStateInfo): which state an Animator is in.
namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		readonly string stateName;

		internal AnimatorStateInfo(string stateName) { this.stateName = stateName; }

		public bool IsName(string name) { return stateName == name; }
	}
}
