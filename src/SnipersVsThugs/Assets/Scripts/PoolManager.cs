/*
 * Keeps named pools of PooledObjects. Awake builds startCount inactive instances of each pool
 * under this transform. SpawnPooledObject reuses the most recently freed instance or makes a new
 * one. ReturnPooledObject deactivates the object and frees it again. Objects registered as ticking
 * get Tick once per Update until they are returned. The static p is set in Awake, so calls through
 * it need Awake to have run.
 */
using UnityEngine;
using System.Collections.Generic;

public class PoolManager : MonoBehaviour
{
	[System.Serializable]
	public class Pool
	{
		public string name;
		public PooledObject prefab;
		public int startCount;
	}

	public static PoolManager p;

	public Pool[] pools;

	private Dictionary<string, Pool> poolsByName;
	private Dictionary<string, List<PooledObject>> freeObjects;
	private List<PooledObject> tickingObjects = new List<PooledObject>();

	void Awake()
	{
		p = this;
		poolsByName = new Dictionary<string, Pool>();
		freeObjects = new Dictionary<string, List<PooledObject>>();
		foreach (Pool pool in pools)
		{
			poolsByName[pool.name] = pool;
			freeObjects[pool.name] = new List<PooledObject>();
			for (int i = 0; i < pool.startCount; ++i)
			{
				PooledObject pO = CreatePooledObject(pool);
				pO.gameObject.SetActive(false);
				freeObjects[pool.name].Add(pO);
			}
		}
	}

	void Update()
	{
		// Walks backward and rechecks the count, because a Tick may return objects and shrink the
		// list during the loop.
		for (int i = tickingObjects.Count - 1; i >= 0; --i)
		{
			if (i < tickingObjects.Count)
			{
				tickingObjects[i].Tick();
			}
		}
	}

	PooledObject CreatePooledObject(Pool pool)
	{
		PooledObject pO = Instantiate(pool.prefab) as PooledObject;
		pO.poolName = pool.name;
		pO.transform.parent = transform;
		return pO;
	}

	public PooledObject SpawnPooledObject(string poolName)
	{
		Pool pool;
		if (!poolsByName.TryGetValue(poolName, out pool))
		{
			Debug.Log("No pool named " + poolName);
			return null;
		}

		PooledObject pO;
		List<PooledObject> free = freeObjects[poolName];
		if (free.Count > 0)
		{
			// Takes from the end of the free list, so no elements shift.
			pO = free[free.Count - 1];
			free.RemoveAt(free.Count - 1);
		}
		else
		{
			pO = CreatePooledObject(pool);
		}
		pO.gameObject.SetActive(true);
		return pO;
	}

	public PooledObject SpawnPooledObject(string poolName, Vector3 position, Quaternion rotation)
	{
		PooledObject pO = SpawnPooledObject(poolName);
		if (pO != null)
		{
			pO.transform.position = position;
			pO.transform.rotation = rotation;
		}
		return pO;
	}

	public void ReturnPooledObject(PooledObject pO)
	{
		tickingObjects.Remove(pO);
		pO.transform.parent = transform;
		pO.gameObject.SetActive(false);
		List<PooledObject> free = freeObjects[pO.poolName];
		// The check keeps a second return of the same object from listing it as free twice.
		if (!free.Contains(pO))
		{
			free.Add(pO);
		}
	}

	public void addTickingObject(PooledObject pO)
	{
		if (!tickingObjects.Contains(pO))
		{
			tickingObjects.Add(pO);
		}
	}

	// Sends back everything still in flight (tracers ...), e.g. before an instant replay
	public void clearTickingObjects()
	{
		// Walks backward, because each ReturnToPool removes its object from this list.
		for (int i = tickingObjects.Count - 1; i >= 0; --i)
		{
			tickingObjects[i].ReturnToPool();
		}
		tickingObjects.Clear();
	}
}
