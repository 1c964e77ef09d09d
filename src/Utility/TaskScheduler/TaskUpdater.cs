/*
 * Calls registered callbacks in Update, FixedUpdate and LateUpdate, one list per phase, and passes
 * every callback ScalableTime.Instance.DeltaTime whatever the phase.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TaskUpdater : MonoBehaviour
{
    #region Fields

    private static TaskUpdater _instance;

    private readonly Dictionary<TaskScheduler.UpdateTypes, List<Action<float>>> _methods =
        new Dictionary<TaskScheduler.UpdateTypes, List<Action<float>>>
        {
            { TaskScheduler.UpdateTypes.Normal, new List<Action<float>>() },
            { TaskScheduler.UpdateTypes.Fixed, new List<Action<float>>() },
            { TaskScheduler.UpdateTypes.Late, new List<Action<float>>() }
        };

    #endregion

    #region Properties

    public static TaskUpdater Instance
    {
        get
        {
            // Made on first use as a new object; a TaskUpdater already in the scene is not looked
            // up.
            if (_instance == null)
            {
                _instance = new GameObject().AddComponent<TaskUpdater>();
                _instance.gameObject.name = typeof (TaskUpdater).Name + "(Singleton)";
            }
            return _instance;
        }
    }

    #endregion

    #region Interface

    public void Add(Action<float> method, TaskScheduler.UpdateTypes updateType)
    {
        // The same method may be added twice and then runs twice; Remove takes out one copy at a
        // time.
        _methods[updateType].Add(method);
    }

    public void Remove(Action<float> method, TaskScheduler.UpdateTypes updateType)
    {
        _methods[updateType].Remove(method);
    }

    #endregion

    #region Monos

    private void Update()
    {
        Run(TaskScheduler.UpdateTypes.Normal);
    }

    private void FixedUpdate()
    {
        Run(TaskScheduler.UpdateTypes.Fixed);
    }

    private void LateUpdate()
    {
        Run(TaskScheduler.UpdateTypes.Late);
    }

    #endregion

    #region Implementation

    private void Run(TaskScheduler.UpdateTypes updateType)
    {
        var methods = _methods[updateType];
        // Walking a copy lets callbacks add or remove others mid-pass: one removed earlier in the
        // pass is skipped by the Contains check, and one added waits for the next pass.
        foreach (var method in methods.ToArray())
        {
            if (methods.Contains(method))
            {
                method(ScalableTime.Instance.DeltaTime);
            }
        }
    }

    #endregion
}
