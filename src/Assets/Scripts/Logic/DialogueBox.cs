/*
 * Shows and hides a single on-screen message box made of an Image and a Text. It is reached
 * through a lazily found or created singleton. Each time it appears, it is moved to whichever half
 * of the screen the snake is not in. Showing plays a sound once per appearance, and Show(string)
 * also sets the message.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Logic
{
	public class DialogueBox : MonoBehaviour
	{
		private static DialogueBox _instance;
		public Image Image;
		public Text Text;

		private TaskScheduler _taskScheduler;
		private bool _visible;

		/// <summary>
		/// Returns the cached instance, else one found in the scene, else a component on a new
		/// GameObject, and renames its object for the hierarchy.
		/// </summary>
		public static DialogueBox Instance
		{
			get
			{
				if (_instance != null) return _instance;
				var instance = FindObjectOfType<DialogueBox>() ?? (new GameObject()).AddComponent<DialogueBox>();
				if (_instance == null) _instance = instance;
				_instance.gameObject.name = typeof (DialogueBox).Name + "(Singleton)";
				return _instance;
			}
		}

		public void Show()
		{
			// A repeated call while visible does nothing, so the sound plays only once per
			// appearance.
			if (_visible) return;
			var snake = Snake.Instance;
			// The box keeps its distance from center and only flips sides. For example, with local
			// y of -120 and the snake above the camera, distance becomes -120 and the box sits
			// low; otherwise it sits at +120.
			var distance = Mathf.Abs(transform.localPosition.y);
			if (snake.transform.position.y > Camera.main.transform.position.y) distance *= -1;
			var rect = GetComponent<RectTransform>();
			rect.localPosition = new Vector3(rect.localPosition.x, distance, rect.localPosition.z);

			Image.gameObject.SetActive(true);
			Text.gameObject.SetActive(true);
			_visible = true;
			SoundManager.Instance.Play(SoundManager.SoundEffectName.MessageBox);
		}

		public void Show(string text)
		{
			// Changing the text of an open box does not move it or replay the sound.
			if (!_visible) Show();
			Text.text = text;
		}

		public void Hide()
		{
			if (!_visible) return;

			Image.gameObject.SetActive(false);
			Text.gameObject.SetActive(false);
			_visible = false;
		}

		private void Awake()
		{
			_taskScheduler = gameObject.AddComponent<TaskScheduler>();
		}
	}
}
