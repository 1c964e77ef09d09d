/*
 * Root of a level: owns the serialized cell grid and the gates and switchable decorations found
 * under it. It resets them all together and relays trigger IDs to the gates and decorations.
 */
using UnityEngine;

namespace Assets.Scripts.Logic
{
	public class GameField : MonoBehaviour
	{
		public SoundManager.MainThemeName MainThemeName;

		[SerializeField][HideInInspector] private GameFieldCell[] _cells;
		private Gate[] _gates;
		private SwitchableDecoSet[] _switchableDecoSets;

		public GameFieldCell[] Cells
		{
			get { return _cells; }
			set { _cells = value; }
		}

		public void Reset()
		{
			foreach (var cell in Cells)
			{
				// Clears any sprite drawn on the cell before the cell resets its own state.
				var sprite = cell.gameObject.GetComponent<SpriteRenderer>();
				if (sprite != null)
				{
					sprite.sprite = null;
				}
				cell.Reset();
			}

			foreach (var gate in _gates)
			{
				gate.Reset();
			}
			foreach (var switchableDecoSet in _switchableDecoSets)
			{
				switchableDecoSet.Reset();
			}
		}

		public void Fire(int triggerId)
		{
			// Every gate and deco set receives each trigger ID, and each one decides for itself
			// whether the ID matches.
			foreach (var gate in _gates)
			{
				gate.Check(triggerId);
			}
			foreach (var switchableDecoSet in _switchableDecoSets)
			{
				switchableDecoSet.Check(triggerId);
			}
		}

		private void Awake()
		{
			// Collected once in Awake, so objects added as children later are not reset or fired.
			_gates = GetComponentsInChildren<Gate>();
			_switchableDecoSets = GetComponentsInChildren<SwitchableDecoSet>();
		}
	}
}
