/*
 * Pools GameObjects by Resources prefab path, handing out recycled instances and parking returned
 * ones under a hidden root that survives scene loads. _pools maps a prefab path to its loaded
 * prefab and a queue of idle objects; _issuedObjects maps each object handed out back to its path,
 * so Release knows which queue it belongs to. Instantiate dequeues or creates an object, then
 * BeginService moves it to the scene root and activates it; Release undoes this through
 * EndService. Objects that PoolableMonoBehaviour components get BeginService and EndService
 * callbacks at these two points.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using DG.Tweening;

public class PoolManager
{

    private class PooledRessource
    {
        public GameObject ressource;
        public Queue<GameObject> pool = new Queue<GameObject>();
    }
    /// <summary>
    /// Keyed by the full Resources path exactly as passed to Instantiate.
    /// </summary>
    private Dictionary<string, PooledRessource> _pools = new Dictionary<string, PooledRessource>();
    /// <summary>
    /// Only objects currently out of the pool; Release removes an entry before requeueing it.
    /// </summary>
    private Dictionary<GameObject, string> _issuedObjects = new Dictionary<GameObject, string>();

    private GameObject _poolRoot;

    /// <summary>
    /// Any leftover "GameObjectPools" object is destroyed and a new one is made; it is inactive, so
    /// parked children stay inactive, and DontDestroyOnLoad keeps it across scenes.
    /// </summary>
    private PoolManager()
    {
        if (_poolRoot == null)
        {
            GameObject existing = GameObject.Find("GameObjectPools");
            if (existing != null)
            {
                GameObject.Destroy(existing);
            }
            _poolRoot = new GameObject("GameObjectPools");
            _poolRoot.SetActive(false);
            GameObject.DontDestroyOnLoad(_poolRoot);
        }
    }

    private static PoolManager _instance = new PoolManager();
    public static PoolManager Instance
    {
        get
        {
            return _instance;
        }
    }

    ~PoolManager()
    {
        if (_poolRoot != null)
        {
            GameObject.Destroy(_poolRoot);
            _poolRoot = null;
        }
    }

    PooledRessource GetPool(string prefabName)
    {
        PooledRessource pool;
        if (!_pools.TryGetValue(prefabName, out pool))
        {
            pool = new PooledRessource();
            _pools[prefabName] = pool;
            // The prefab is loaded once, when the path is first seen, and reused for every later
            // instance.
            pool.ressource = Resources.Load(prefabName) as GameObject;
        }
        return pool;
    }

    public GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, float lifeTime)
    {
        GameObject res = Instantiate(prefabName, position, rotation);
        // Release runs after lifeTime seconds through a DOTween delayed call, targeted at the
        // object so that an earlier Release cancels it.
        DOVirtual.DelayedCall(lifeTime, () => OnLifeTimeOver(res)).SetTarget(res);
        return res;
    }

    private void OnLifeTimeOver(GameObject obj)
    {
        Release(obj);
    }

    public GameObject Instantiate(string prefabName)
    {
        // Objects get no timed release here; they stay out until Release is called.
        return Instantiate(prefabName, Vector3.zero, Quaternion.identity);
    }

    public GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation)
    {
        GameObject result = null;
        var pool = GetPool(prefabName);
        if (pool.pool.Count == 0)
        {
            result = GameObject.Instantiate(pool.ressource);
        }
        else
        {
            result = pool.pool.Dequeue();
        }
        // Recorded for both new and reused objects so that Release can find the right queue.
        _issuedObjects[result] = prefabName;
        if (result != null)
        {
            // Local values are set before BeginService reparents with worldPositionStays false, so
            // they end up as world position and rotation.
            result.transform.localPosition = position;
            result.transform.localRotation = rotation;
            // Scale is reset from the prefab, since a reused object may have been scaled while
            // out.
            result.transform.localScale = pool.ressource.transform.localScale;
            result.name = GetPrefabNameWithoutPath(prefabName) + "(pooled)";
            // The "(pooled)" name and this tag are what ReleaseAll matches on.
            result.tag = "PooledResource";
            BeginService(result);
        }
        else
        {
            Debug.LogWarning("Pool manager using null object");
        }
        return result;
    }

    public void ReleaseAll(string prefabName)
    {
        // Finds only active tagged objects, since parked ones sit under the inactive root.
        GameObject[] list = GameObject.FindGameObjectsWithTag("PooledResource");
        prefabName = GetPrefabNameWithoutPath(prefabName);
        if (prefabName != null && list != null && list.Length > 0)
        {
            foreach (GameObject obj in list)
            {
                if (obj.name == prefabName + "(pooled)")
                {
                    Release(obj);
                }
            }
        }
    }

    string GetPrefabNameWithoutPath(string strPath)
    {
        // "Effects/Spark" gives "Spark"; a path without '/' is returned whole.
        string[] splitted = strPath.Split('/');
        if (splitted.Length > 0)
        {
            return splitted[splitted.Length - 1];
        }
        return null;
    }

    public void Release(GameObject obj)
    {
        string name = null;
        if (!_issuedObjects.TryGetValue(obj, out name))
        {
            // An object this manager did not hand out, or one already released, is destroyed
            // rather than pooled.
            GameObject.Destroy(obj);
        }
        else
        {
            _issuedObjects.Remove(obj);
            // Kills tweens targeted at the object, including the delayed lifetime release set up
            // in Instantiate.
            DOTween.Kill(obj);
            var pool = GetPool(name);
            pool.pool.Enqueue(obj);
            EndService(obj);
        }
    }

    public void PreWarm(string prefabName, int amount)
    {
        var pool = GetPool(prefabName);
        // Nothing is done if the idle queue already holds enough objects.
        if (pool.pool.Count >= amount)
        {
            return;
        }
        List<GameObject> gameObjects = new List<GameObject>();
        // Instantiate takes idle objects first: with 2 idle and amount 5, 2 are reused and 3
        // created, and after the releases the queue holds 5.
        for (int i = 0; i < amount; ++i)
        {
            gameObjects.Add(Instantiate(prefabName));
        }
        foreach (GameObject go in gameObjects)
        {
            Release(go);
        }
        gameObjects.Clear();
    }

    public void Destroy(string prefabName)
    {
        // Destroys only idle objects; one still out when this runs goes, on Release, into a new
        // pool for the same path with the prefab loaded again.
        var pool = GetPool(prefabName);
        while (pool.pool.Count > 0)
        {
            GameObject.Destroy(pool.pool.Dequeue());
        }
        _pools.Remove(prefabName);
    }

    public void DestroyAll(bool destroyGameObjects = true, bool destroyIssued = false)
    {
        // Objects still out are destroyed only when both flags are set; otherwise they stay
        // recorded and a later Release puts them into fresh pools.
        if (destroyGameObjects && destroyIssued)
        {
            foreach (var p in _issuedObjects)
            {
                GameObject.Destroy(p.Key);
            }
            _issuedObjects.Clear();
        }
        foreach (var p in _pools)
        {
            while (destroyGameObjects && p.Value.pool.Count > 0)
            {
                GameObject.Destroy(p.Value.pool.Dequeue());
            }
            p.Value.pool.Clear();
            p.Value.ressource = null;
        }
        _pools.Clear();
    }
    
    void BeginService(GameObject result)
    {
        var poolable = result.GetComponent<PoolableMonoBehaviour>();
        // Parent null with worldPositionStays false moves the object to the scene root while
        // keeping its local values.
        result.transform.SetParent(null,false);
        result.SetActive(true);
        if (poolable != null)
        {
            poolable.BeginService();
        }
    }

    void EndService(GameObject result)
    {
        if (result != null)
        {
            var poolable = result.GetComponent<PoolableMonoBehaviour>();
            if (poolable != null)
            {
                // The component's EndService runs while the object is still active and before it
                // is reparented.
                poolable.EndService();
            }
            result.SetActive(false);
            try
            {
                // A failed reparent, for example after the root was destroyed, is logged instead
                // of thrown, and the object stays deactivated.
                result.transform.SetParent(_poolRoot.transform, false);
            }
            catch
            {
                Debug.LogWarning("Failed releasing " + result.name);
            }
        }
    }
}
