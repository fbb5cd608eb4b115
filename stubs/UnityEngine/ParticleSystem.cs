// Stand-in for the Unity engine (UnityEngine.ParticleSystem): keeps whether it plays; emits nothing.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		// How long one play lasts (a new system's five seconds).
		internal float duration = 5f;
		float playStart = float.NegativeInfinity;

		public bool isPlaying { get { return Time.time - playStart < duration; } }

		public void Play(bool withChildren)
		{
			playStart = Time.time;
			if (!withChildren || transform == null) return;
			foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
			{
				if (ps != this) ps.playStart = playStart;
			}
		}
	}
}
