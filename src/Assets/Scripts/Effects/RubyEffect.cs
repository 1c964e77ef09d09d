/*
 * Animates a collected ruby: it rises at a slowing speed, switches to a shiny sprite, then plays a
 * sound and particles and destroys itself. The Collected event is invoked once, from Start.
 */
using Assets.Scripts.Logic;
using System;
using UnityEngine;

namespace Assets.Scripts.Effects
{
    /// <summary>
    /// Animates ruby.
    /// </summary>
    public class RubyEffect : MonoBehaviour
    {
        /// <summary>
        /// States that all the ruby is collected.
        /// </summary>
        public event Action Collected = () => { };
        
        public Sprite ShinyRuby;
        public float Speed;
        public float Duration;
        public float DurationShiny;
        /// <summary>
        /// Counts down from the child particle system's duration to decide when the object is
        /// destroyed.
        /// </summary>
        float _particleLifetime;
        bool _particleFired;

        void Start()
        {
            _particleLifetime = this.GetComponentInChildren<ParticleSystem>().duration;
            Collected();
        }

        void Update()
        {
            Duration -= Time.deltaTime;
            // move to the top
            if (Duration > 0)
            {
                // The step scales with the remaining Duration. With Speed 2 the ruby moves 2 units
                // per second when 1 second is left and 0.5 when 0.25 is left.
                this.transform.position += new Vector3(0, Speed*Duration*Time.deltaTime, 0);
            }
            else
            {
                GetComponent<SpriteRenderer>().sprite = ShinyRuby;
                DurationShiny -= Time.deltaTime;
                if (DurationShiny > 0)
                {
                    return;
                }
                // This guard makes the sound and the particle start happen on a single frame only.
                if (!_particleFired)
                {
                            SoundManager.Instance.Play(SoundManager.SoundEffectName.RubyCollected);
                            GetComponent<SpriteRenderer>().enabled = false;
                            GetComponentInChildren<ParticleSystem>().Play();
                            _particleFired = true;
                }
                _particleLifetime -= Time.deltaTime;
                if (_particleLifetime < 0)
                    Destroy(gameObject);
            }
        }
    }
}
