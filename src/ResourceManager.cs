using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Registry of named prefabs, grouped in named pools, and the spawner that reuses recycled copies
/// of them. Kept across scene loads; prefab names are unique over all pools.
/// </summary>
public class ResourceManager : MonoBehaviour
{
    public class Pool
    {
        public readonly string name;
        private Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        private Dictionary<string, Stack<GameObject>> recycled = new Dictionary<string, Stack<GameObject>>();

        public Pool(string name)
        {
            this.name = name;
        }

        public bool Has(string prefabName)
        {
            return prefabs.ContainsKey(prefabName);
        }

        public GameObject GetPrefab(string prefabName)
        {
            GameObject prefab;
            prefabs.TryGetValue(prefabName, out prefab);
            return prefab;
        }

        /// <summary>
        /// Replacing a prefab drops the copies recycled from the old one.
        /// </summary>
        public void Add(string prefabName, GameObject prefab)
        {
            prefabs[prefabName] = prefab;
            recycled[prefabName] = new Stack<GameObject>();
        }

        /// <summary>
        /// Takes a recycled copy (skipping any destroyed since) or instantiates the prefab, then
        /// activates it and calls OnSpawn on each of its pooled components.
        /// </summary>
        public GameObject Spawn(string prefabName)
        {
            GameObject obj = null;
            Stack<GameObject> stack = recycled[prefabName];
            while (obj == null && stack.Count > 0)
            {
                obj = stack.Pop();
            }
            if (obj == null)
            {
                obj = GameObject.Instantiate(prefabs[prefabName]);
                obj.name = prefabName;
            }

            obj.SetActive(true);
            foreach (PooledMonoBehaviour pooled in obj.GetComponents<PooledMonoBehaviour>())
            {
                pooled.pool = this;
                pooled.prefabName = prefabName;
                pooled.OnSpawn();
            }
            return obj;
        }

        public void Return(GameObject obj, string prefabName)
        {
            recycled[prefabName].Push(obj);
        }
    }

    private static ResourceManager _instance = null;
    private List<Pool> pools = new List<Pool>();

    /// <summary>
    /// Uses the one in the scene, or makes one that survives scene loads.
    /// </summary>
    public static ResourceManager Get()
    {
        if (_instance == null)
        {
            _instance = FindObjectOfType<ResourceManager>();
            if (_instance == null)
            {
                GameObject holder = new GameObject("_ResourceManager");
                DontDestroyOnLoad(holder);
                _instance = holder.AddComponent<ResourceManager>();
            }
        }
        return _instance;
    }

    public void Add(string name, string pool, GameObject prefab)
    {
        Pool target = pools.Find(p => p.name == pool);
        if (target == null)
        {
            target = new Pool(pool);
            pools.Add(target);
        }
        target.Add(name, prefab);
    }

    private Pool FindPool(string name)
    {
        return pools.Find(p => p.Has(name));
    }

    /// <summary>
    /// Null when no pool holds that name.
    /// </summary>
    public T FindPrefab<T>(string name) where T : Object
    {
        Pool pool = FindPool(name);
        return pool != null ? pool.GetPrefab(name) as T : null;
    }

    public GameObject Spawn(string name)
    {
        Pool pool = FindPool(name);
        if (pool == null)
        {
            Debug.LogWarning("[ResourceManager] - No pool holds a prefab named \"" + name + "\"!");
            return null;
        }
        return pool.Spawn(name);
    }
}
