using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 使い回しオブジェクトの管理.
/// Keeps a pool of instances per prefab; BorrowObject hands out a released instance or
/// instantiates a new one.
/// </summary>
public class CachedObjectManager : Singleton<CachedObjectManager>
{
	Dictionary<GameObject, List<CachedObject>> m_Pools = new Dictionary<GameObject, List<CachedObject>>();

	/// <summary>
	/// オブジェクトを借りる. A prefab without a CachedObject component gets one on its instances.
	/// </summary>
	public CachedObject BorrowObject(GameObject prefab)
	{
		List<CachedObject> pool;
		if (!m_Pools.TryGetValue(prefab, out pool))
		{
			pool = new List<CachedObject>();
			m_Pools.Add(prefab, pool);
		}
		// Instances destroyed with their parents leave the pool.
		pool.RemoveAll(o => o == null);

		CachedObject cached = pool.Find(o => !o.IsBorrowed);
		if (cached == null)
		{
			GameObject obj = Instantiate(prefab) as GameObject;
			cached = obj.GetComponent<CachedObject>();
			if (cached == null)
			{
				cached = obj.AddComponent<CachedObject>();
			}
			pool.Add(cached);
		}
		cached.gameObject.SetActive(true);
		cached.Init();
		return cached;
	}
}
