/*
 * Models a gate that moves once when its trigger fires. On a matching trigger it swaps blocked and
 * open cells, pauses the snake, waits, shakes the camera while sliding to the target cells, then
 * resumes the snake. Reset undoes the swap and puts the gate back.
 */
using UnityEngine;
using Assets.Scripts.Utility.Modifier;

namespace Assets.Scripts.Logic
{
	public class Gate : MonoBehaviour
	{
		public float MovementSpeed;
		public int TriggerId;
		public GameFieldCell[] FromCells;
		public GameFieldCell[] ToCells;
		private TaskScheduler _taskScheduler;
		private bool _activated = false;

		public void Check(int triggerId)
		{
			// Fires at most once until Reset clears the flag.
			if (_activated) return;
			if (triggerId == TriggerId)
			{
				SoundManager.Instance.Play(SoundManager.SoundEffectName.Switch);
				Snake.Instance.Pause();
				var to = Vector3.zero;
				foreach (var toCell in ToCells)
				{
					// Cell types change at once, before the gate visibly moves, so the grid logic
					// sees the new layout immediately.
					toCell.CellType = GameFieldCell.GameFieldCellType.Wall;
					to += toCell.transform.position;
				}
				foreach (var fromCell in FromCells)
				{
					fromCell.CellType = GameFieldCell.GameFieldCellType.FreeSpace;
				}
				// The summed positions are divided by 4. For example, cells at x = 0, 10, 0, 10
				// sum to 20, giving x = 5, their midpoint.
				to = to / 4;
				var from = transform.position;
				// For example, a distance of 20 at speed 40 gives a 0.5 s slide, and the camera
				// shake lasts the same 0.5 s.
				var duration = Vector3.Distance(from, to) / MovementSpeed;
				_taskScheduler
					.Delay(0.25f)
					.Add(() => Camera.main.gameObject.GetComponent<ShakeIt>().Shake(duration))
					.Add(
						f => { transform.position = Vector3.Lerp(from, to, f); }, duration)
					.IfDone()
					.Delay(0.25f)
					.Add(() => Snake.Instance.Resume())
					;
				_activated = true;
				SoundManager.Instance.Play(SoundManager.SoundEffectName.GumbaMove);
			}
		}

		public void Reset()
		{
			foreach (var toCell in ToCells)
			{
				toCell.CellType = GameFieldCell.GameFieldCellType.FreeSpace;
			}
			var center = Vector3.zero;
			foreach (var fromCell in FromCells)
			{
				fromCell.CellType = GameFieldCell.GameFieldCellType.Wall;
				center += fromCell.transform.position;
			}
			// Places the gate on the center of its starting cells, using the same division by 4.
			transform.position = center / 4f;
			_activated = false;
		}

		private void Awake()
		{
			_taskScheduler = gameObject.AddComponent<TaskScheduler>();
		}

		private void Start()
		{
			// Called at start so the cell types agree with the gate's closed position.
			Reset();
		}
	}
}
