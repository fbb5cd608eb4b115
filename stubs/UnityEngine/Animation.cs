// Stand-in for the Unity engine (UnityEngine.Animation): keeps the clips, their states and which play; poses nothing.
// A state's time runs with Time.time and the clip plays once, so a blank clip (length 0) is over at once.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> states = new List<AnimationState>();
		AnimationClip defaultClip;

		public AnimationClip clip
		{
			get { return defaultClip; }
			set
			{
				defaultClip = value;
				if (value != null && this[value.name] == null) AddClip(value, value.name);
			}
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in states) if (s.running) return true;
				return false;
			}
		}

		public AnimationState this[string name]
		{
			get { return states.Find(s => s.name == name); }
		}

		public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null) return;
			AnimationState old = this[newName];
			if (old != null) states.Remove(old);
			states.Add(new AnimationState(clip, newName));
		}

		public void RemoveClip(string clipName)
		{
			states.RemoveAll(s => s.name == clipName);
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState s = this[name];
			return s != null ? s.clip : null;
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			return s != null && s.running;
		}

		public bool Play()
		{
			return defaultClip != null && Play(defaultClip.name);
		}

		// Stops the others and plays the named clip from its start.
		public bool Play(string animation)
		{
			AnimationState s = this[animation];
			if (s == null) return false;
			foreach (AnimationState o in states) if (o != s) o.Halt();
			s.Start(0f);
			return true;
		}

		// The fade is instant: the named clip goes on if it is playing, else starts; the others stop.
		public void CrossFade(string animation)
		{
			AnimationState s = this[animation];
			if (s == null) return;
			foreach (AnimationState o in states) if (o != s) o.Halt();
			if (!s.running) s.Start(0f);
		}

		// Starts the named clip when the ones playing now have ended.
		public AnimationState CrossFadeQueued(string animation)
		{
			AnimationState s = this[animation];
			if (s == null) return null;
			float wait = 0f;
			foreach (AnimationState o in states)
			{
				if (o == s || !o.running || o.speed <= 0f) continue;
				wait = Mathf.Max(wait, (o.length - o.time) / o.speed);
			}
			s.Start(wait);
			return s;
		}

		public void Stop()
		{
			foreach (AnimationState s in states) s.Halt();
		}
	}
}
