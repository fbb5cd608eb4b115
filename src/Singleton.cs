using UnityEngine;

/// <summary>
/// The base of every manager: the one live instance of T, registered when it wakes and dropped
/// when it is destroyed.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	// The registered instance, null while there is none.
	public static T I
	{
		get { return instance; }
	}

	// Whether an instance is registered and alive.
	public static bool IsValid()
	{
		return instance != null;
	}

	protected virtual void Awake()
	{
		instance = this as T;
	}

	protected virtual void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}
}
