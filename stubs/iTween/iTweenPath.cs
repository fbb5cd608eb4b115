// Stand-in for iTweenPath: a named list of points set on an object; GetPath gives the points of the
// path registered under that name while its object is enabled.
using System.Collections.Generic;
using UnityEngine;

public class iTweenPath : MonoBehaviour
{
	private static readonly Dictionary<string, iTweenPath> s_Paths = new Dictionary<string, iTweenPath>();

	[SerializeField] private string pathName = "Path";
	public List<Vector3> nodes = new List<Vector3>();

	void OnEnable()
	{
		s_Paths[pathName] = this;
	}

	void OnDisable()
	{
		if (s_Paths.TryGetValue(pathName, out var path) && path == this) {
			s_Paths.Remove(pathName);
		}
	}

	public static Vector3[] GetPath(string requestedName)
	{
		return s_Paths.TryGetValue(requestedName, out var path) ? path.nodes.ToArray() : null;
	}
}
