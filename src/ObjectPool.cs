/*
 * Recycles inactive copies of one template GameObject. All pools share one hidden,
 * scene-persistent "Pools" root that holds idle objects. They also share a static map from each
 * handed-out object to its pool, so Release needs only the object. Instantiate dequeues an idle
 * copy or clones a new one with a warning. Release re-queues the object under the root, or
 * destroys it if the pool already holds its maximum of idle copies. Returned objects are still
 * inactive; activating them is left to the caller.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Generic pooling system, can be used for any type of object containing a Gameobject
/// </summary>
public class ObjectPool
{
    private static GameObject PooledObjects;

    private GameObject _template;
    private Queue<GameObject> _objects = new Queue<GameObject>();
    private int _maxCount;

    public ObjectPool(GameObject template, int prewarm = 0, int maximum = Int32.MaxValue)
    {
        if (PooledObjects == null)
        {
            // Created once for all pools, kept inactive so parked clones stay hidden, and kept
            // across scene loads.
            PooledObjects = new GameObject("Pools");
            GameObject.DontDestroyOnLoad(PooledObjects);
            PooledObjects.SetActive(false);
        }
        _template = template;
        // Deactivating the template makes every clone start inactive.
        _template.SetActive(false);

        _maxCount = maximum;

        for (int i = 0; i < prewarm; i++)
        {
            GameObject go = GameObject.Instantiate(_template, PooledObjects.transform);
            _objects.Enqueue(go);
            go.SetActive(false);
        }
    }

    /// <summary>
    /// Shared by all pools; an entry exists only while its object is handed out.
    /// </summary>
    static Dictionary<GameObject, ObjectPool> _instances = new Dictionary<GameObject, ObjectPool>();

    /// <summary>
    /// Indicates whether the pool has non-used objects available
    /// </summary>
    public bool HasAvailableInstances
    {
        get
        {
            return _objects.Count > 0;
        }
    }

    /// <summary>
    /// Get a pooled object
    /// </summary>
    public GameObject Instantiate()
    {
        GameObject go;
        if (_objects.Count > 0)
        {
            go = _objects.Dequeue();
        }
        else
        {
            // Cloned under the inactive root, so even a fresh object is returned inactive. The
            // maximum limits only idle copies, not how many objects exist in total.
            go = GameObject.Instantiate(_template, PooledObjects.transform);
            Debug.LogWarning("Pool " + go.name + " enlarged");
        }

        _instances[go] = this;
        return go;
    }

    public GameObject Instantiate(Vector3 pos, Quaternion rot, Transform parent)
    {
        var obj = Instantiate();
        obj.transform.parent = parent;
        obj.transform.localPosition = pos;
        obj.transform.localRotation = rot;
        return obj;
    }

    public static void Release(GameObject obj)
    {
        ObjectPool other;
        if (_instances.TryGetValue(obj, out other))
        {
            _instances.Remove(obj);
            // Capacity counts idle objects only. With maximum 2 and two already queued, a third
            // released object is destroyed.
            if (other._objects.Count < other._maxCount)
            {
                other._objects.Enqueue(obj);
                obj.SetActive(false);
                obj.transform.SetParent(PooledObjects.transform);
            }
            else
            {
                Debug.LogWarning("Pool " + obj.name + " went over capacity");
                GameObject.Destroy(obj);
            }
        }
        else
        {
            // Releasing the same object twice also ends here, because its entry was removed on the
            // first release.
            throw new Exception("Object not coming from a pool");
        }
    }
}
