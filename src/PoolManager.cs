/*
 * Builds one ObjectPool per platform prefab in Awake, keyed by the prefab itself. A prefab listed
 * twice replaces its earlier pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class PoolManager : MonoBehaviour {

    public List<GameObject> platformPrefabs;

    public Dictionary<GameObject, ObjectPool> pools = new Dictionary<GameObject, ObjectPool>();

    void Awake()
    {
        for(int i = 0; i < platformPrefabs.Count; i++)
        {
            GameObject prefab = platformPrefabs[i];
            ObjectPool op = new ObjectPool(prefab, 20, false, transform);
            pools[prefab] = op;
        }
    }
}
