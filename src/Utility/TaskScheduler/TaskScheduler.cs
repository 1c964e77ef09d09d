/*
 * Runs a queue of timed jobs on a MonoBehaviour: chained Add, Loop, Delay, IfDone and Wait calls
 * each append an item to _jobs and return the scheduler. OnEnable registers UpdateMethod with
 * TaskUpdater under the current UpdateType. Each call of UpdateMethod walks _jobs in order,
 * advances tasks and loops by the frame delta and removes those that finish. Tasks and loops run
 * alongside the items before them, while an unfinished delay, a waiting predicate or an IfDone
 * barrier stops the walk until it clears.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TaskScheduler : MonoBehaviour
{
    #region Fields

    private static TaskScheduler _global;

    private bool _paused;

    private bool _scaleTime;

    /// <summary>
    /// TimeScaleWeight clamps this to [0, 1]. With _scaleTime on, it mixes Time.deltaTime (at 0)
    /// with the delta passed to UpdateMethod (at 1).
    /// </summary>
    private float _timeScaleWeight = 1f;

    private UpdateTypes _updateType = UpdateTypes.Fixed;

    /// <summary>
    /// True while UpdateMethod is registered with TaskUpdater, from OnEnable until OnDisable or
    /// OnDestroy; the UpdateType setter moves the registration only then.
    /// </summary>
    private bool _enabled;

    private readonly List<QueueItem> _jobs = new List<QueueItem>();

    #endregion

    #region Properties

    public static TaskScheduler Global
    {
        get
        {
            // Unity's overloaded equality treats a destroyed component as null, so a destroyed
            // global scheduler is replaced by a new GameObject on the next access.
            if (_global == null)
            {
                _global = new GameObject().AddComponent<TaskScheduler>();
                _global.gameObject.name = typeof (TaskScheduler).Name + "(Singleton)";
            }
            return _global;
        }
    }

    public UpdateTypes UpdateType
    {
        get { return _updateType; }
        set
        {
            if (_updateType == value)
            {
                return;
            }

            // Re-register only while registered; otherwise OnEnable picks up the new type later,
            // because _updateType is assigned below either way.
            if (_enabled)
            {
                TaskUpdater updater = TaskUpdater.Instance;
                updater.Remove(UpdateMethod, _updateType);
                updater.Add(UpdateMethod, value);
            }

            _updateType = value;
        }
    }

    public bool ScaleTime
    {
        get { return _scaleTime; }
        set { _scaleTime = value; }
    }

    public float TimeScaleWeight
    {
        get { return _timeScaleWeight; }
        set { _timeScaleWeight = value < 0 ? 0 : value > 1 ? 1 : value; }
    }

    public int NumberOfOpenTasks
    {
        get { return _jobs.Count; }
    }

    #endregion

    #region Interface

    /// <summary>
    /// The wrapper ignores progress, and the duration is 0, so the TaskItem finishes on its first
    /// update and calls the action exactly once, with progress 1.
    /// </summary>
    public TaskScheduler Add(Action action)
    {
        _jobs.Add(new TaskItem(
            delegate { action(); },
            0));

        return this;
    }

    /// <summary>
    /// Negative durations become 0. The action receives elapsed/duration on each update and gets
    /// exactly 1 on the update that finishes the task.
    /// </summary>
    public TaskScheduler Add(Action<float> action, float duration)
    {
        _jobs.Add(new TaskItem(
            action,
            duration < 0 ? 0 : duration));

        return this;
    }

    /// <summary>
    /// func reshapes the linear progress, and its result is clamped to [0, 1] before the action
    /// sees it; for example, func(p)=p*2 at p=0.75 gives 1.5, which is passed on as 1.
    /// </summary>
    public TaskScheduler Add(Action<float> action, Func<float, float> func, float duration)
    {
        _jobs.Add(new TaskItem(
            delegate(float progress)
            {
                float value = func(progress);
                action(
                    value < 0 ? 0 :
                    value > 1 ? 1 :
                    value);
            },
            duration < 0 ? 0 : duration));

        return this;
    }

    public TaskScheduler Add(Action<float> action, AnimationCurve curve, float duration)
    {
        _jobs.Add(new TaskItem(
            delegate(float progress)
            {
                float value = curve.Evaluate(progress);
                action(
                    value < 0 ? 0 :
                    value > 1 ? 1 :
                    value);
            },
            duration < 0 ? 0 : duration));

        return this;
    }

    /// <summary>
    /// loopItem is declared before assignment so the done predicate can read the instance's
    /// LoopNumber through the captured variable. With duration 1, numberOfLoops 2 and deltas of
    /// 0.6, the action sees 0.6 (loop 0), 0.2 (loop 1), 0.8, then 0.4 with loop 2. It still runs
    /// with that 0.4 before the predicate ends the loop.
    /// </summary>
    public TaskScheduler Loop(Action<float> action, int numberOfLoops, float duration)
    {
        LoopItem loopItem = null;
        loopItem = new LoopItem(
            action,
            delegate { return loopItem.LoopNumber >= numberOfLoops; },
            duration < 0 ? 0 : duration);

        _jobs.Add(loopItem);

        return this;
    }

    public TaskScheduler Loop(Action<float> action, int numberOfLoops, Func<float, float> func, float duration)
    {
        LoopItem loopItem = null;
        loopItem = new LoopItem(
            delegate(float progress)
            {
                float value = func(progress);
                action(
                    value < 0 ? 0 :
                    value > 1 ? 1 :
                    value);
            },
            delegate { return loopItem.LoopNumber >= numberOfLoops; },
            duration < 0 ? 0 : duration);

        _jobs.Add(loopItem);

        return this;
    }

    public TaskScheduler Loop(Action<float> action, int numberOfLoops, AnimationCurve curve, float duration)
    {
        LoopItem loopItem = null;
        loopItem = new LoopItem(
            delegate(float progress)
            {
                float value = curve.Evaluate(progress);
                action(
                    value < 0 ? 0 :
                    value > 1 ? 1 :
                    value);
            },
            delegate { return loopItem.LoopNumber >= numberOfLoops; },
            duration < 0 ? 0 : duration);

        _jobs.Add(loopItem);

        return this;
    }

    public TaskScheduler Loop(Action<float, int> action, int numberOfLoops, float duration)
    {
        LoopItem loopItem = null;
        loopItem = new LoopItem(
            delegate(float progress) { action(progress, loopItem.LoopNumber); },
            delegate { return loopItem.LoopNumber >= numberOfLoops; },
            duration < 0 ? 0 : duration);

        _jobs.Add(loopItem);

        return this;
    }

    public TaskScheduler Loop(Action<float, int> action, int numberOfLoops, Func<float, float> func, float duration)
    {
        LoopItem loopItem = null;
        loopItem = new LoopItem(
            delegate(float progress)
            {
                float value = func(progress);
                action(
                    value < 0 ? 0 :
                    value > 1 ? 1 :
                    value,
                    loopItem.LoopNumber);
            },
            delegate { return loopItem.LoopNumber >= numberOfLoops; },
            duration < 0 ? 0 : duration);

        _jobs.Add(loopItem);

        return this;
    }

    public TaskScheduler Loop(Action<float, int> action, int numberOfLoops, AnimationCurve curve, float duration)
    {
        LoopItem loopItem = null;
        loopItem = new LoopItem(
            delegate(float progress)
            {
                float value = curve.Evaluate(progress);
                action(
                    value < 0 ? 0 :
                    value > 1 ? 1 :
                    value,
                    loopItem.LoopNumber);
            },
            delegate { return loopItem.LoopNumber >= numberOfLoops; },
            duration < 0 ? 0 : duration);

        _jobs.Add(loopItem);

        return this;
    }

    /// <summary>
    /// There is no action, and with a float.MaxValue duration the item effectively never wraps.
    /// func is simply polled on every update, and the loop ends on the first true.
    /// </summary>
    public TaskScheduler Loop(Func<bool> func)
    {
        _jobs.Add(new LoopItem(
            null,
            delegate { return func(); },
            float.MaxValue));

        return this;
    }

    /// <summary>
    /// The local loopNumber remembers the last cycle seen, so func runs only on updates where a
    /// full duration has just elapsed; other updates return false. With duration 1 and deltas of
    /// 0.5, func is first called on the second update.
    /// </summary>
    public TaskScheduler Loop(Func<bool> func, float duration)
    {
        int loopNumber = 0;
        LoopItem loopItem = null;
        loopItem = new LoopItem(
            null,
            delegate
            {
                if (loopNumber != loopItem.LoopNumber)
                {
                    loopNumber = loopItem.LoopNumber;
                    return func();
                }
                return false;
            },
            duration < 0 ? 0 : duration);

        _jobs.Add(loopItem);

        return this;
    }

    /// <summary>
    /// func gets the raw, unclamped progress of the current cycle and ends the loop by returning
    /// true; duration only sets the cycle length.
    /// </summary>
    public TaskScheduler Loop(Func<float, bool> func, float duration)
    {
        _jobs.Add(new LoopItem(
            null,
            func,
            duration < 0 ? 0 : duration));

        return this;
    }

    public TaskScheduler Loop(Func<float, bool> func, Func<float, float> func2, float duration)
    {
        _jobs.Add(new LoopItem(
            null,
            delegate(float progress)
            {
                float value = func2(progress);
                return func(
                    value < 0 ? 0 :
                    value > 1 ? 1 :
                    value);
            },
            duration < 0 ? 0 : duration));

        return this;
    }

    public TaskScheduler Loop(Func<float, bool> func, AnimationCurve curve, float duration)
    {
        _jobs.Add(new LoopItem(
            null,
            delegate(float progress)
            {
                float value = curve.Evaluate(progress);
                return func(
                    value < 0 ? 0 :
                    value > 1 ? 1 :
                    value);
            },
            duration < 0 ? 0 : duration));

        return this;
    }

    public TaskScheduler Loop(Func<float, int, bool> func, float duration)
    {
        LoopItem loopItem = null;
        loopItem = new LoopItem(
            null,
            delegate(float progress) { return func(progress, loopItem.LoopNumber); },
            duration < 0 ? 0 : duration);

        _jobs.Add(loopItem);

        return this;
    }

    public TaskScheduler Loop(Func<float, int, bool> func, Func<float, float> func2, float duration)
    {
        LoopItem loopItem = null;
        loopItem = new LoopItem(
            null,
            delegate(float progress)
            {
                float value = func2(progress);
                return func(
                    value < 0 ? 0 :
                    value > 1 ? 1 :
                    value,
                    loopItem.LoopNumber);
            },
            duration < 0 ? 0 : duration);

        _jobs.Add(loopItem);

        return this;
    }

    public TaskScheduler Loop(Func<float, int, bool> func, AnimationCurve curve, float duration)
    {
        LoopItem loopItem = null;
        loopItem = new LoopItem(
            null,
            delegate(float progress)
            {
                float value = curve.Evaluate(progress);
                return func(
                    value < 0 ? 0 :
                    value > 1 ? 1 :
                    value,
                    loopItem.LoopNumber);
            },
            duration < 0 ? 0 : duration);

        _jobs.Add(loopItem);

        return this;
    }

    /// <summary>
    /// The delay starts counting as soon as the walk reaches it, even while earlier tasks still
    /// run. The value is not clamped, so zero or a negative value finishes on the first update.
    /// </summary>
    public TaskScheduler Delay(float value)
    {
        _jobs.Add(new DelayItem(value));

        return this;
    }

    /// <summary>
    /// A barrier that holds every item after it until every item before it has finished; unlike
    /// Delay, it waits for earlier tasks.
    /// </summary>
    public TaskScheduler IfDone()
    {
        _jobs.Add(new IfDoneItem());

        return this;
    }

    /// <summary>
    /// func is polled on each update; items after it stay untouched until it returns true, while
    /// items before it keep running.
    /// </summary>
    public TaskScheduler Wait(Func<bool> func)
    {
        _jobs.Add(new WaitItem(func));

        return this;
    }

    public TaskScheduler Clear()
    {
        _jobs.Clear();

        return this;
    }

    /// <summary>
    /// Pausing freezes every job, and no time accumulates, so after Resume the jobs continue from
    /// where they stopped.
    /// </summary>
    public void Pause()
    {
        _paused = true;
    }

    public void Resume()
    {
        _paused = false;
    }

    #endregion

    #region Monos

    private void OnEnable()
    {
        TaskUpdater.Instance.Add(UpdateMethod, _updateType);

        _enabled = true;
    }

    /// <summary>
    /// Unregisters under _updateType, which the setter keeps equal to the registered type; the
    /// removal is skipped when TaskUpdater.Instance returns null.
    /// </summary>
    private void OnDisable()
    {
        _enabled = false;

        TaskUpdater updater = TaskUpdater.Instance;
        if (updater != null)
            updater.Remove(UpdateMethod, _updateType);
    }

    private void OnDestroy()
    {
        _enabled = false;

        TaskUpdater updater = TaskUpdater.Instance;
        if (updater != null)
            updater.Remove(UpdateMethod, _updateType);
    }

    #endregion

    #region Implementation

    /// <summary>
    /// Advances the queue by one step. Tasks and loops never set ifLock, so consecutive ones run in
    /// parallel; a blocking item ends the walk, and later items are not touched this update.
    /// </summary>
    private void UpdateMethod(float delta)
    {
        if (_paused || _jobs.Count <= 0)
        {
            return;
        }

        // Lerp mixes Time.deltaTime with the passed delta by _timeScaleWeight: deltaTime 0.02,
        // delta 0.04 and weight 0.5 give 0.03. Without scaling, the passed delta is ignored.
        if (_scaleTime)
        {
            delta = Mathf.Lerp(Time.deltaTime, delta, _timeScaleWeight);
        }
        else
        {
            delta = Time.deltaTime;
        }

        bool ifLock = false;

        // Removal waits until after the walk so that indices stay stable, which the IfDone index
        // check relies on.
        List<QueueItem> removeList = new List<QueueItem>();

        // Count is re-read on each pass, so items that an action appends during the walk are
        // reached in this same update unless a barrier stops it.
        for (int i = 0; !ifLock && i < _jobs.Count; ++i)
        {
            QueueItem item = _jobs[i];
            switch (item.Type)
            {
                case QueueItemTypes.Task:
                    TaskItem task = (TaskItem)item;
                    task.Update(delta);
                    if (task.Done)
                    {
                        removeList.Add(task);
                    }
                    break;

                case QueueItemTypes.Loop:
                    LoopItem loop = (LoopItem)item;
                    loop.Update(delta);
                    if (loop.Done)
                    {
                        removeList.Add(loop);
                    }
                    break;

                case QueueItemTypes.Delay:
                    DelayItem delay = (DelayItem)item;
                    delay.Update(delta);
                    if (delay.Done)
                    {
                        removeList.Add(delay);
                    }
                    else
                    {
                        ifLock = true;
                    }
                    break;

                case QueueItemTypes.IfDone:
                    // removeList holds only items that finished this update, and every earlier
                    // index was visited, so i == removeList.Count means each item ahead has
                    // finished. For [TaskA, IfDone, TaskB], the barrier holds while TaskA runs and
                    // passes on the update TaskA finishes, so TaskB starts in that same update.
                    if (i == removeList.Count)
                    {
                        removeList.Add(item);
                    }
                    else
                    {
                        ifLock = true;
                    }
                    break;

                case QueueItemTypes.Wait:
                    WaitItem wait = (WaitItem)item;
                    if (wait.Done)
                    {
                        removeList.Add(wait);
                    }
                    else
                    {
                        ifLock = true;
                    }
                    break;
            }
        }

        removeList.ForEach(job => _jobs.Remove(job));
    }

    #region Classes

    private enum QueueItemTypes
    {
        Task, Loop, Delay, IfDone, Wait
    }

    /// <summary>
    /// Type lets UpdateMethod choose the subclass to cast to.
    /// </summary>
    private class QueueItem
    {
        public readonly QueueItemTypes Type;

        protected QueueItem(QueueItemTypes type)
        {
            Type = type;
        }
    }

    private class TaskItem : QueueItem
    {
        private readonly Action<float> _action;
        private readonly float _duration;
        private float _time;
        private bool _done;

        public TaskItem(Action<float> action, float duration)
            : base(QueueItemTypes.Task)
        {
            _action = action;
            _duration = duration;
            _time = 0;
        }

        public bool Done
        {
            get { return _done; }
        }

        /// <summary>
        /// Clamps _time to _duration on finishing so the last progress is exactly 1; for example,
        /// duration 2 with deltas of 0.8 gives 0.4, 0.8, then 1. A zero duration reports 1 without
        /// dividing.
        /// </summary>
        public void Update(float delta)
        {
            if (_done)
            {
                return;
            }

            _time += delta;
            if (_time >= _duration)
            {
                _time = _duration;
                _done = true;
            }

            _action(_duration > 0 ? _time/_duration : 1f);
        }
    }

    private class LoopItem : QueueItem
    {
        private readonly Action<float> _action;
        private readonly Func<float, bool> _func;
        private readonly float _duration;
        private float _time;
        private bool _done;
        private int _loopNumber;

        public LoopItem(Action<float> action, Func<float, bool> func, float duration)
            : base(QueueItemTypes.Loop)
        {
            _action = action;
            _func = func;
            _duration = duration;
        }

        public bool Done
        {
            get { return _done; }
        }

        public int LoopNumber
        {
            get { return _loopNumber; }
        }

        /// <summary>
        /// Wraps _time back by one duration when it reaches the end and counts the cycle. It then
        /// calls the action before the done test, so the action also runs on the update that ends
        /// the loop.
        /// </summary>
        public void Update(float delta)
        {
            if (_done)
            {
                return;
            }

            _time += delta;
            if (_time >= _duration)
            {
                _time -= _duration;
                _loopNumber++;
            }

            float progress = _time/_duration;

            if (_action != null)
            {
                _action(progress);
            }

            _done = _func(progress);
        }
    }

    private class DelayItem : QueueItem
    {
        private readonly float _delay;

        private float _time;

        private bool _done;

        public DelayItem(float delay)
            : base(QueueItemTypes.Delay)
        {
            _delay = delay;
            _time = 0;
        }

        public bool Done
        {
            get { return _done; }
        }

        /// <summary>
        /// Finishes once the accumulated time reaches _delay; until then, UpdateMethod treats the
        /// item as a barrier.
        /// </summary>
        public void Update(float delta)
        {
            if (_done)
            {
                return;
            }

            _time += delta;
            if (_time >= _delay)
            {
                _time = _delay;
                _done = true;
            }
        }
    }

    private class IfDoneItem : QueueItem
    {
        public IfDoneItem()
            : base(QueueItemTypes.IfDone) {}
    }

    /// <summary>
    /// Holds only the predicate; Done calls it on every read and caches nothing.
    /// </summary>
    private class WaitItem : QueueItem
    {
        private readonly Func<bool> _action;

        public WaitItem(Func<bool> action)
            : base(QueueItemTypes.Wait)
        {
            _action = action;
        }

        public bool Done
        {
            get { return _action(); }
        }
    }

    #endregion

    /// <summary>
    /// Passed with UpdateMethod to TaskUpdater.Add and Remove to select the registration; Fixed is
    /// the default.
    /// </summary>
    public enum UpdateTypes
    {
        Normal,
        Fixed,
        Late
    }

    #endregion
}
