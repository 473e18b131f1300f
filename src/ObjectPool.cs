/*
 * Keeps reusable instances of one prefab under a new root object, which is optionally parented. An
 * object counts as free while it is inactive: GetObject activates one and returns it, and callers
 * return it to the pool by deactivating it. When no object is free, a new one is added if growing
 * is allowed; otherwise GetObject returns null.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool
{
    public ObjectPool(GameObject prefab, int initialCount, bool canGrow = true, Transform parent = null)
    {
        _prefab = prefab;
        _canGrow = canGrow;
        _objectList = new List<GameObject>();

        root = new GameObject(prefab.name + " Pool");
        if (parent != null)
        {
            root.transform.SetParent(parent);
        }

        Allocate(initialCount);
    }

    void Allocate(int count)
    {
        for (int i = 0; i < count; i++)
        {
            GameObject go = GameObject.Instantiate(_prefab, root.transform, false);
            go.SetActive(false);

            _objectList.Add(go);
        }
    }

    public GameObject GetObject()
    {
        // Scans from the end, so the most recently added free object is reused first.
        for (int i = _objectList.Count - 1; i >= 0; i--)
        {
            if (!_objectList[i].activeSelf)
            {
                _objectList[i].SetActive(true);

                return _objectList[i];
            }
        }

        if (_canGrow)
        {
            GameObject go = GameObject.Instantiate(_prefab, root.transform, false);
            _objectList.Add(go);

            return go;
        }

        return null;
    }

    private List<GameObject> _objectList;
    private GameObject _prefab;
    private GameObject root;
    private bool _canGrow;
}
