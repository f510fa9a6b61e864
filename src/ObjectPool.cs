using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps inactive copies of a prefab for reuse and hands out their T component. Subclasses say how
/// an object is cleared when it comes back.
/// </summary>
public abstract class ObjectPool<T> where T : Component
{
    private GameObject _prefab;
    private Transform _parent;
    private int _maxSize;
    private int _createdCount;
    private Stack<T> _pooledObjects = new Stack<T>();

    /// <summary>
    /// Creates initialSize objects under parent at once. A maxSize below zero means no limit.
    /// </summary>
    public void Init(GameObject prefab, int maxSize, int initialSize, Transform parent)
    {
        _prefab = prefab;
        _maxSize = maxSize;
        _parent = parent;

        for (int i = 0; i < initialSize; i++)
        {
            T pooledObject = CreateObject();
            if (pooledObject == null)
            {
                break;
            }
            ReturnToPool(pooledObject);
        }
    }

    /// <summary>
    /// Returns an active object, created when the pool is empty, or null once maxSize objects are
    /// out.
    /// </summary>
    public T GetFromPool()
    {
        T pooledObject = _pooledObjects.Count > 0 ? _pooledObjects.Pop() : CreateObject();

        if (pooledObject != null)
        {
            pooledObject.gameObject.SetActive(true);
        }

        return pooledObject;
    }

    public void ReturnToPool(T pooledObject)
    {
        ClearObject(pooledObject);
        pooledObject.gameObject.SetActive(false);
        _pooledObjects.Push(pooledObject);
    }

    protected abstract void ClearObject(T objectToClear);

    private T CreateObject()
    {
        if (_maxSize >= 0 && _createdCount >= _maxSize)
        {
            return null;
        }

        _createdCount++;
        return Object.Instantiate(_prefab, _parent).GetComponent<T>();
    }
}
