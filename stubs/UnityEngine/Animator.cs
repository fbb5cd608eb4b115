// Stand-in for the Unity engine (UnityEngine.Animator): keeps the parameters and the state the game sets; runs no state machine.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		readonly Dictionary<string, int> ints = new Dictionary<string, int>();
		string stateName = string.Empty;

		public void SetBool(string name, bool value) { bools[name] = value; }

		public bool GetBool(string name)
		{
			bool b;
			return bools.TryGetValue(name, out b) && b;
		}

		public void SetInteger(string name, int value) { ints[name] = value; }

		public void Play(string stateName) { this.stateName = stateName ?? string.Empty; }

		// The current state is the one last played; the stand-in has no controller to move it on.
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo(stateName);
		}
	}
}
