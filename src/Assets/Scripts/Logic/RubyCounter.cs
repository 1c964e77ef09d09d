/*
 * Displays the ruby count on several text fields at once, through a lazily found or created
 * singleton.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Logic
{
	public class RubyCounter : MonoBehaviour
	{
		public Text[] Texts;

		private static RubyCounter _instance;
		public static RubyCounter Instance
		{
			get
			{
				if (_instance != null) return _instance;
				// Falls back to a new GameObject if none is in the scene, then renames its object.
				var instance = FindObjectOfType<RubyCounter>() ?? new GameObject().AddComponent<RubyCounter>();
				if (_instance == null) _instance = instance;
				_instance.gameObject.name = typeof (RubyCounter).Name + "(Singleton)";
				return _instance;
			}
		}

		/// <summary>
		/// Write-only: setting it writes the number to every text, and with no texts nothing
		/// changes.
		/// </summary>
		public int Count
		{
			set
			{
				var s = value.ToString();
				foreach (var t in Texts)
				{
					t.text = s;
				}
			}
		}
	}
}
