// Stand-in for the Unity engine (UnityEngine.Ray): a half line from an origin along a unit direction.
namespace UnityEngine
{
	public struct Ray
	{
		internal Vector3 origin;
		internal Vector3 direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction.normalized;
		}
	}
}
