using UnityEngine;

/// <summary>
/// A component on an object that ResourceManager hands out and takes back. OnSpawn runs each time
/// the object leaves its pool, OnRecycle each time Recycle returns it.
/// </summary>
public class PooledMonoBehaviour : MonoBehaviour
{
    internal ResourceManager.Pool pool;
    internal string prefabName;

    public virtual void OnSpawn()
    {
    }

    public virtual void OnRecycle()
    {
    }

    /// <summary>
    /// Every pooled component on the object gets OnRecycle; the object is then deactivated and goes
    /// back to its pool. An object already inactive is taken as recycled, so a second call (say
    /// from another pooled component on it) does not put it in the pool twice.
    /// </summary>
    public void Recycle()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }
        foreach (PooledMonoBehaviour pooled in GetComponents<PooledMonoBehaviour>())
        {
            pooled.OnRecycle();
        }
        gameObject.SetActive(false);
        if (pool != null)
        {
            pool.Return(gameObject, prefabName);
        }
    }
}
