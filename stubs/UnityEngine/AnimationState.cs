// Stand-in for the Unity engine (UnityEngine.AnimationState): the play state of one clip in an Animation.
// Its time runs with Time.time while it plays; nothing is posed.
namespace UnityEngine
{
	public class AnimationState
	{
		internal AnimationClip clip;
		internal bool playing;
		float baseTime;		// time at the last sync
		float syncClock;	// Time.time at the last sync
		float speedValue = 1f;

		internal AnimationState(AnimationClip clip, string name)
		{
			this.clip = clip;
			this.name = name;
		}

		public string name { get; set; }

		public float length { get { return clip != null ? clip.length : 0f; } }

		public float time
		{
			get { return playing ? baseTime + (Time.time - syncClock) * speedValue : baseTime; }
			set { baseTime = value; syncClock = Time.time; }
		}

		public float speed
		{
			get { return speedValue; }
			set { Sync(); speedValue = value; }
		}

		// Still running: playing and not yet past its end (clips play once).
		internal bool running { get { return playing && time < length; } }

		void Sync()
		{
			baseTime = time;
			syncClock = Time.time;
		}

		// Starts from the beginning after the given delay in seconds.
		internal void Start(float delay)
		{
			playing = true;
			baseTime = 0f;
			syncClock = Time.time + delay;
		}

		internal void Halt()
		{
			playing = false;
			baseTime = 0f;
		}
	}
}
