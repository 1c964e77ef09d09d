/*
 * Plays sounds through two AudioSources made in Awake: one for overlapping one-shot effects and
 * one looping source for the field's main theme. Clips are picked by the enum's integer value, so
 * SoundEffects and MainThemes must list them in declaration order.
 */
using UnityEngine;

namespace Assets.Scripts.Logic
{
    public class SoundManager : MonoBehaviour
    {
        public enum SoundEffectName
        {
            Ko,
            BerryCollect,
            Item,
            Switch,
            GumbaMove,
            MessageBox,
            Exclamation,
            RubyCollected
        }

        public enum MainThemeName
        {
            Forest,
            Castle
        }

        public AudioClip[] SoundEffects;
        public AudioClip[] MainThemes;

        private AudioSource _soundEffectSource;
        private AudioSource _mainThemeSource;

        #region singleton

        private static SoundManager _instance;

        public static SoundManager Instance
        {
            get
            {
                if (_instance != null) return _instance;
                var instance = FindObjectOfType<SoundManager>() ?? new GameObject().AddComponent<SoundManager>();
                if (_instance == null) _instance = instance;
                _instance.gameObject.name = typeof (SoundManager).Name + "(Singleton)";
                return _instance;
            }
        }

        #endregion

        public void Play(SoundEffectName soundEffectName)
        {
            _soundEffectSource.PlayOneShot(SoundEffects[(int) soundEffectName]);
        }

        public void Play(MainThemeName mainThemeName)
        {
            var clip = MainThemes[(int) mainThemeName];
            // Asking for the theme that is already playing does nothing, so moving between fields
            // with the same theme does not restart it.
            if (_mainThemeSource.isPlaying && _mainThemeSource.clip == clip) return;
            _mainThemeSource.clip = clip;
            _mainThemeSource.Play();
        }

        private void Awake()
        {
            // Both Play methods use these sources, so Awake must have run before any sound is
            // asked for.
            _soundEffectSource = gameObject.AddComponent<AudioSource>();
            _mainThemeSource = gameObject.AddComponent<AudioSource>();
            _mainThemeSource.loop = true;
        }
    }
}
