/*
 * Pools several templates together, one ObjectPool each, and hands out an instance from a randomly
 * chosen pool. Release goes through ObjectPool's shared registry, which maps each handed-out
 * object back to the pool that owns it.
 */
using UnityEngine;
using System;

/// <summary>
/// Generic pooling system, can be used for any type of object containing a Gameobject
/// </summary>
public class MultiObjectPool
{
    ObjectPool[] _pools;

    public MultiObjectPool(GameObject[] templates, int prewarm = 0, int maximum = Int32.MaxValue)
    {
        _pools = new ObjectPool[templates.Length];
        for (int i = 0; i < templates.Length; i++)
        {
            _pools[i] = new ObjectPool(templates[i], prewarm, maximum);
        }
    }


    /// <summary>
    /// Get a pooled object
    /// </summary>
    public GameObject Instanciate()
    {
        // Starts at a random pool and scans cyclically, preferring any pool with idle objects;
        // with 3 pools and rand 2, the order is 2, 0, 1. If no pool has idle objects, the random
        // pool creates a new object.
        int rand = UnityEngine.Random.Range(0, _pools.Length);
        for (int i = 0; i < _pools.Length; i++)
        {
            int idx = (i + rand) % _pools.Length;
            if (_pools[idx].HasAvailableInstances)
                return _pools[idx].Instantiate();
        }
        return _pools[rand].Instantiate();
    }

    public GameObject Instantiate(Vector3 pos, Quaternion rot, Transform parent)
    {
        var obj = Instanciate();
        // The parent is set first, so the position and rotation that follow are relative to it.
        obj.transform.parent = parent;
        obj.transform.localPosition = pos;
        obj.transform.localRotation = rot;
        return obj;
    }

    public static void Release(GameObject obj)
    {
        ObjectPool.Release(obj);
    }
}
