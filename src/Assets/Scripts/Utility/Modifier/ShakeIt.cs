/*
 * Shakes the object's position around a fixed rest point with Perlin noise, using a TaskScheduler
 * component added in Awake. Each Shake call clears the scheduled tasks and queues a shake step for
 * the duration. A final action then restores the rest point, and the second overload also calls a
 * callback. _offset keeps the rest point between calls.
 */
using Assets.Scripts.Utility.Types;
using System;
using UnityEngine;

namespace Assets.Scripts.Utility.Modifier
{
    public class ShakeIt: MonoBehaviour
    {
        [SerializeField]
        private float _strength;
        [SerializeField]
        private float _duration;
        [SerializeField]
        private float _frequency;

        private TaskScheduler _taskScheduler;
        private Vector3 _offset;

        private void Awake()
        {
            _taskScheduler = gameObject.AddComponent<TaskScheduler>();
        }

        public void Shake(float duration = -1f)
        {
            // A negative duration, the default, falls back to the serialized _duration.
            var actualDuration = duration < 0 ? _duration : duration;
            // While a shake is still queued, the stored rest point is used again. Without this, a
            // new shake would take the displaced position as its rest point and drift.
            var offset = _taskScheduler.NumberOfOpenTasks > 0 ? _offset : transform.position;
            _offset = offset;
            _taskScheduler.Clear()
                .Add(f =>
                {
                    // Each noise value minus .5 gives about ±0.5, so each axis moves up to roughly
                    // half of _strength. Z stays at the rest point's value.
                    transform.position = offset + new Vector3(
                        (Mathf.PerlinNoise(Time.time * _frequency, Time.time) - .5f) * _strength,
                        (Mathf.PerlinNoise(Time.time * _frequency, Time.time * 2f) - .5f) * _strength,
                        0).Round();
                }, actualDuration)
                .IfDone()
                .Add(() =>
                {
                    transform.position = offset;
                });
        }

        public void Shake(Action finalAction, float duration = -1f)
        {
            var actualDuration = duration < 0 ? _duration : duration;
            var offset = _taskScheduler.NumberOfOpenTasks > 0 ? _offset : transform.position;
            _offset = offset;
            _taskScheduler.Clear()
                .Add(f =>
                {
                    transform.position = offset + new Vector3(
                        (Mathf.PerlinNoise(Time.time * _frequency, Time.time) - .5f) * _strength,
                        (Mathf.PerlinNoise(Time.time * _frequency, Time.time * 2f) - .5f) * _strength,
                        0).Round();
                }, actualDuration)
                .IfDone()
                .Add(() =>
                {
                    transform.position = offset;
                    // The callback runs only after the position is restored.
                    finalAction();
                });
        }
    }
}
