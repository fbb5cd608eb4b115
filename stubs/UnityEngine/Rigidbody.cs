// Stand-in for the Unity engine (UnityEngine.Rigidbody): keeps the velocity and flags the game sets;
// Physics.Step moves an awake, non-kinematic body by its velocity each frame (no forces, no gravity, no collisions).
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		static Rigidbody() { EngineLoop.s_PhysicsStep = Physics.Step; }

		public Vector3 velocity { get; set; }
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		internal bool sleeping;

		public void Sleep() { sleeping = true; }
		public void WakeUp() { sleeping = false; }
	}
}
