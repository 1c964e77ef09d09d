/*
 * Plays a short pop-up cue. The object starts hidden at its scene position, rises 2 units over 0.2
 * s, waits 0.4 s, then deactivates itself, with a sound.
 */
using UnityEngine;

namespace Assets.Scripts.Logic
{
	public class ExclamationPoint : MonoBehaviour
	{
		private TaskScheduler _taskScheduler;
		private static ExclamationPoint _instance;
		private Vector3 _position;

		public static ExclamationPoint Instance
		{
			get
			{
				if (_instance != null) return _instance;
				var instance = FindObjectOfType<ExclamationPoint>() ??
				               new GameObject(typeof (ExclamationPoint).Name + "(Singleton)").AddComponent
					               <ExclamationPoint>();
				if (_instance == null) _instance = instance;
				return _instance;
			}
		}

		public void Show()
		{
			// Always tweens from the position recorded in Awake, and Clear() drops any earlier
			// sequence, so a repeat call restarts the rise instead of stacking.
			var from = _position;
			var to = new Vector3(_position.x, _position.y + 2, _position.z);
			_taskScheduler.Clear().Add(
				f => { transform.position = Vector3.Lerp(from, to, f); }, 0.2f)
				 .Delay(0.4f)
				 .Add(() => { gameObject.SetActive(false); });
			gameObject.SetActive(true);
			SoundManager.Instance.Play(SoundManager.SoundEffectName.Exclamation);
		}

		private void Awake()
		{
			// Registers the scene copy as the singleton and records its start position before
			// hiding it.
			if (_instance == null) _instance = this;
			_taskScheduler = gameObject.AddComponent<TaskScheduler>();
			_position = transform.position;

			gameObject.SetActive(false);
		}
	}
}
