/*
 * Pools game objects by prefab name. Alloc pops the last cached instance and refills an empty pool
 * with a batch whose size doubles from 1 up to 16. Free deactivates an object and pushes it back
 * if its name matches a pool, and destroys it otherwise. Pooled objects are hidden from the
 * hierarchy and kept across scene loads.
 */
using UnityEngine;
using System.Collections.Generic;

public class CachePools : Singleton<CachePools>
{
	private class Parms
	{
		public float			cacheNum = 1f;
		public List<GameObject>	cacheObjects = new List<GameObject>();
	}

	private Dictionary<string, Parms> m_pools = new Dictionary<string, Parms>();

	public void Clear()
	{
		foreach (KeyValuePair<string, Parms> kv in m_pools)
		{
			List<GameObject> objs = kv.Value.cacheObjects;
			for (int i = 0; i < objs.Count; i++)
			{
				if (objs[i] != null)
					Destroy(objs[i]);
			}
		}
		// Only idle cached objects are destroyed; allocated ones stay alive.
		m_pools.Clear();
	}

	private GameObject Instantiate(GameObject prefab)
	{
		GameObject go = Utils.Instantiate(prefab, null);
		DontDestroyOnLoad(go);
		return go;
	}

	private Parms CacheObjects(GameObject prefab)
	{
		Parms p = null;
		if (!m_pools.TryGetValue(prefab.name, out p))
		{
			p = new Parms();
			m_pools.Add(prefab.name, p);
		}

		if (p.cacheObjects.Count <= 0)
		{
			for (int i = 0; i < p.cacheNum; i++)
			{
				GameObject go = Instantiate(prefab);
				go.hideFlags = HideFlags.HideInHierarchy;
				go.SetActive(false);
				p.cacheObjects.Add(go);
			}
			// Batch sizes run 1, 2, 4, 8, 16, then stay at 16.
			if (p.cacheNum < 16f) p.cacheNum *= 2f;

			Logger.Debug("CacheObjects by '{0}', count is {1}, next cache num = {2}", 
				prefab.name, p.cacheObjects.Count, p.cacheNum);
		}
		return p;
	}

	public GameObject Alloc(GameObject prefab, Transform parent)
	{
		Parms p = CacheObjects(prefab);
		GameObject obj = p.cacheObjects[p.cacheObjects.Count - 1];
		p.cacheObjects.RemoveAt(p.cacheObjects.Count - 1);
		obj.transform.parent = parent;
		obj.hideFlags = HideFlags.None;
		obj.SetActive(true);
		return obj;
	}

	public T Alloc<T>(GameObject prefab, Transform parent) where T : Component
	{
		GameObject obj = this.Alloc(prefab, parent);
		return obj.GetComponent<T>();
	}

	public void Free(GameObject go)
	{
		if (go == null)
			return;

		Parms p;
		// Matching uses the object's own name, so only instances named like a pool key are
		// returned to it; the rest are destroyed.
		if (!m_pools.TryGetValue(go.name, out p))
		{
			Destroy(go);
			return;
		}

		go.transform.parent 	= null;
		DontDestroyOnLoad(go);
		go.hideFlags 			= HideFlags.HideInHierarchy;
		go.SetActive(false);
		p.cacheObjects.Add(go);
	}

	public void Free<T>(T obj) where T : Component
	{
		Free(obj.gameObject);
	}
}
