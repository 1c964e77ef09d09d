using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Globalization;

public class GameObjectsPool<T> where T : MonoBehaviour
{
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
            var temp = GameObject.Instantiate(_prefab);
            var entry = temp.GetComponent<T>();
            IPoolableGameObject<T> prentry = entry as IPoolableGameObject<T>;
            prentry.SetPool(this);
            temp.SetActive(false);
            temp.name = temp.name.Replace("Clone", _idCounter.ToString(CultureInfo.InvariantCulture));
            _storedInstances.Add(entry);
            Instantiated(prentry);
            _idCounter++;
        }
    }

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
        IPoolableGameObject<T> pentry;
        GameObject temp;
        if (_storedInstances.Count > 0)
        {
            entry = _storedInstances[0];
            _storedInstances.RemoveAt(0);
            pentry = entry as IPoolableGameObject<T>;
            temp = entry.gameObject;
        }
        else
        {
            temp = GameObject.Instantiate(_prefab);
            entry = temp.GetComponent<T>();
            pentry = entry as IPoolableGameObject<T>;
            pentry.SetPool(this);
            temp.name = temp.name.Replace("Clone", _idCounter.ToString(CultureInfo.InvariantCulture));
            Instantiated(pentry);
            _idCounter++;
        }
        pentry.Init();
        temp.SetActive(true);
        _usedInstances.Add(entry);
        return pentry.Get;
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
