/*
 * Keeps prebuilt inactive instances of a prefab for reuse. Init must run first: it creates the
 * lists and initialNumber parked instances. Get takes the oldest parked one or creates a new one,
 * calls Init on it, activates it and records it as used. Store deactivates it, calls Deinit and
 * moves it back. The prefab's component T must implement IPoolableGameObject<T>, because Get and
 * Init call it without a null check.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Globalization;

public class GameObjectsPool<T> where T : MonoBehaviour
{
    /// <summary>
    /// An empty handler is attached, so raising the event needs no null check.
    /// </summary>
    public event Action<IPoolableGameObject<T>> Instantiated = (IPoolableGameObject<T> instance) => { };

    private GameObject _prefab;
    private int _initialNumber;
    private int _idCounter;

    private List<T> _storedInstances;
    private List<T> _usedInstances;

    public void Init(T prefab, int initialNumber)
    {
        _storedInstances = new List<T>();
        _usedInstances = new List<T>();
        _prefab = prefab.gameObject;
        _initialNumber = initialNumber;
        for (int i = 0; i < _initialNumber; i++)
        {
            var instance = GameObject.Instantiate(_prefab);
            var entry = instance.GetComponent<T>();
            IPoolableGameObject<T> poolableEntry = entry as IPoolableGameObject<T>;
            poolableEntry.SetPool(this);
            instance.SetActive(false);
            // Unity names clones "Name(Clone)", so this turns "Bullet(Clone)" into "Bullet(0)" for
            // the first instance.
            instance.name = instance.name.Replace("Clone", _idCounter.ToString(CultureInfo.InvariantCulture));
            _storedInstances.Add(entry);
            Instantiated(poolableEntry);
            _idCounter++;
        }
    }

    /// <summary>
    /// Nothing checks membership, so storing the same entry twice lists it twice among the stored
    /// instances.
    /// </summary>
    public void Store(T entry)
    {
        entry.gameObject.SetActive(false);
        var storedEntry = entry as IPoolableGameObject<T>;
        if (storedEntry != null)
        {
            storedEntry.Deinit();
        }
        _storedInstances.Add(entry);
        _usedInstances.Remove(entry);
    }

    public T Get()
    {
        T entry;
        IPoolableGameObject<T> poolableEntry;
        GameObject instance;
        if (_storedInstances.Count > 0)
        {
            // Instances are taken from the front, so the longest-parked one is reused first.
            entry = _storedInstances[0];
            _storedInstances.RemoveAt(0);
            poolableEntry = entry as IPoolableGameObject<T>;
            instance = entry.gameObject;
        }
        else
        {
            instance = GameObject.Instantiate(_prefab);
            entry = instance.GetComponent<T>();
            poolableEntry = entry as IPoolableGameObject<T>;
            poolableEntry.SetPool(this);
            instance.name = instance.name.Replace("Clone", _idCounter.ToString(CultureInfo.InvariantCulture));
            Instantiated(poolableEntry);
            _idCounter++;
        }
        // Init runs before SetActive(true), so the entry is set up before it becomes active again.
        poolableEntry.Init();
        instance.SetActive(true);
        _usedInstances.Add(entry);
        // The returned object comes from the entry's Get property, not from entry itself.
        return poolableEntry.Get;
    }

    public int StoredInstancesCount
    {
        get
        {
            return _storedInstances.Count;
        }
    }

    public int UsedInstancesCount
    {
        get
        {
            return _usedInstances.Count;
        }
    }

    public IEnumerable<T> StoredElements
    {
        get
        {
            // The live list is returned, so it changes as Get and Store run.
            return _storedInstances;
        }
    }

    public IEnumerable<T> UsedElements
    {
        get
        {
            return _usedInstances;
        }
    }
}
