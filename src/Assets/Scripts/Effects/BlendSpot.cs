/*
 * Runs a circular cover and reveal transition over the scene, centred on the snake, and hides or
 * shows a ruby counter around it. A lazily found or created singleton holds a sphere transform, a
 * full-screen raw image and the counter. BlendIn grows the sphere from scale 0 to 750 over
 * Duration and BlendOut shrinks it from 750 to 0. Both animate through a TaskScheduler component
 * that Awake attaches, so Awake must have run before either is called. HideScene and ShowScene set
 * the same objects at once, with no animation.
 */
using Assets.Scripts.Logic;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Effects
{
    /// <summary>
    /// Screen blending effect.
    /// </summary>
    public class BlendSpot : MonoBehaviour
    {
        public RawImage BlendImage;
        public Transform Sphere;
        [Range(0, 3)]
        public float Duration;
        public GameObject RubyCounter;
        /// <summary>
        /// Cached singleton shared by every caller of Instance.
        /// </summary>
        static BlendSpot _instance;
        TaskScheduler _taskScheduler;

        /// <summary>
        /// Singleton
        /// </summary>
        public static BlendSpot Instance
        {
            get
            {
                if (_instance != null) return _instance;

                // Uses an existing BlendSpot in the scene if there is one; otherwise it creates an
                // empty GameObject with a new BlendSpot, whose inspector references are then
                // unset.
                var tmpInstance = (FindObjectOfType(typeof(BlendSpot)) ?? new GameObject().AddComponent<BlendSpot>()) as BlendSpot;

                if (_instance == null)
                    _instance = tmpInstance;

                // Runs only on the lookup that first fills the cache, because later calls return
                // early above.
                _instance.gameObject.name = typeof(BlendSpot).Name + "(Singleton)";

                return _instance;
            }
        }

        /// <summary>
        /// Hide all the scene instantly
        /// </summary>
        public void HideScene()
        {
            Sphere.gameObject.SetActive(false);
            BlendImage.gameObject.SetActive(true);
            RubyCounter.SetActive(false);
        }

        /// <summary>
        /// Show all the scene instantly
        /// </summary>
        public void ShowScene()
        {
            Sphere.gameObject.SetActive(false);
            BlendImage.gameObject.SetActive(false);
            RubyCounter.SetActive(true);
        }

        /// <summary>
        /// Blends all the things on stage by closing the Sphere.
        /// </summary>
        public void BlendIn()
        {
            RubyCounter.SetActive(false);
            // Starting at scale 0 keeps the sphere collapsed until the first scheduler step scales
            // it up.
            Sphere.localScale = Vector3.zero;
            BlendImage.gameObject.SetActive(true);
            var position = Snake.Instance.transform.position;
            // Only x and y follow the snake; the sphere keeps its own z, so its depth does not
            // change.
            Sphere.position = new Vector3(position.x, position.y, Sphere.position.z);
            Sphere.gameObject.SetActive(true);

            _taskScheduler.Add(f =>
            {
                // Scale is 750 times f on every axis, so f = 0.5 gives 375.
                Sphere.localScale = Vector3.one * f * 750;
            }, Duration).IfDone().Add(() =>
            {
                // This is chained through IfDone and restores the same state that ShowScene sets.
                Sphere.gameObject.SetActive(false);
                BlendImage.gameObject.SetActive(false);
                RubyCounter.SetActive(true);
            });
        }

        /// <summary>
        /// Blends out everything on stage.
        /// </summary>
        /// <param name="action">Called back after being blended.</param>
        public void BlendOut(Action action = null)
        {
            RubyCounter.SetActive(false);
            var position = Snake.Instance.transform.position;
            Sphere.position = new Vector3(position.x, position.y, Sphere.position.z);
            Sphere.localScale = Vector3.one * 750;
            BlendImage.gameObject.SetActive(true);
            Sphere.gameObject.SetActive(true);

            _taskScheduler.Add(f =>
            {
                // Mirror of BlendIn: f = 0.25 gives a scale of 0.75 * 750 = 562.5.
                Sphere.localScale = Vector3.one * (1f - f) * 750;
            }, Duration).IfDone().Add(() =>
            {
                // The blend image is left active, so the scene stays covered until ShowScene or
                // BlendIn runs; the callback, if given, is invoked after the sphere is hidden.
                Sphere.gameObject.SetActive(false);
                if (action != null)
                    action();
            });
        }

        void Awake()
        {
            _taskScheduler = gameObject.AddComponent<TaskScheduler>();
        }
    }
}
