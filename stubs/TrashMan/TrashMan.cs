// Stand-in for the TrashMan pooling package (TrashMan.spawn / TrashMan.despawnAfterDelay):
// a working pool of inactive copies per prefab.
using System.Collections.Generic;
using UnityEngine;

public static class TrashMan
{
	// Inactive copies waiting for reuse, by prefab instance id.
	static readonly Dictionary<int, List<GameObject>> pools = new Dictionary<int, List<GameObject>>();
	// The prefab each spawned copy came from, by copy instance id.
	static readonly Dictionary<int, int> prefabOf = new Dictionary<int, int>();

	static TrashMan()
	{
		StandIn.Host.Resetting += () => { pools.Clear(); prefabOf.Clear(); };
	}

	public static GameObject spawn(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		int prefabId = prefab.GetInstanceID();
		List<GameObject> pool;
		if (pools.TryGetValue(prefabId, out pool))
		{
			while (pool.Count > 0)
			{
				GameObject pooled = pool[pool.Count - 1];
				pool.RemoveAt(pool.Count - 1);
				// Copies destroyed meanwhile (e.g. with their scene) are dropped.
				if (pooled == null || pooled.activeSelf)
					continue;
				pooled.transform.position = position;
				pooled.transform.rotation = rotation;
				pooled.SetActive(true);
				return pooled;
			}
		}
		GameObject copy = Object.Instantiate(prefab, position, rotation);
		prefabOf[copy.GetInstanceID()] = prefabId;
		return copy;
	}

	public static void despawnAfterDelay(GameObject go, float delayInSeconds)
	{
		StandIn.PackageRunner.After(delayInSeconds, () => despawn(go));
	}

	static void despawn(GameObject go)
	{
		if (go == null)
			return;
		int prefabId;
		if (!prefabOf.TryGetValue(go.GetInstanceID(), out prefabId))
		{
			// Not from a pool: TrashMan destroys it.
			Object.Destroy(go);
			return;
		}
		go.SetActive(false);
		List<GameObject> pool;
		if (!pools.TryGetValue(prefabId, out pool))
			pools[prefabId] = pool = new List<GameObject>();
		if (!pool.Contains(go))
			pool.Add(go);
	}
}
