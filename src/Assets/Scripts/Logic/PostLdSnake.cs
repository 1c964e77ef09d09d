/*
 * Drives the snake from Unity input axes. Each axis becomes an edge-triggered key press that is
 * pushed to the front of the input list. A press runs one logical step at once and restarts the
 * timed step loop, and NextRound keeps stepping every StepDuration by rescheduling itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Logic
{
	public class PostLdSnake : Snake
	{
		private List<KeyAxisLink> _keys;

		protected override void Awake()
		{
			base.Awake();
			_keys = new List<KeyAxisLink>
			{
			    new KeyAxisLink(InputKeys.Left, () => Input.GetAxis("Horizontal") < 0), 
			    new KeyAxisLink(InputKeys.Right, () => Input.GetAxis("Horizontal") > 0), 
			    new KeyAxisLink(InputKeys.Down, () => Input.GetAxis("Vertical") < 0), 
			    new KeyAxisLink(InputKeys.Up, () => Input.GetAxis("Vertical") > 0), 
			    new KeyAxisLink(InputKeys.Jump, () => CanElevate && Input.GetAxis("Fire1") > 0) 
			};
			foreach (var key in _keys)
			{
				// The newest key goes first, and a key already waiting is not added twice.
				key.Pressed += pressedKey =>
				{
					if (!_input.Contains(pressedKey))
					{
						_input.Insert(0, pressedKey);
					}
				};
			}

		}

		protected override void Update()
		{
			// Input is neither polled nor acted on while knocked out, paused, disabled, or
			// standing on a cell with a next cell.
			if (_isKo || _paused || InputDisabled || _currentCell.NextGameFieldCell != null) return;

			foreach (var key in _keys)
			{
				key.Update();
			}

			if (_input.Count > 0)
			{
				// Clearing the pending timed step stops a press from producing two steps in one
				// interval.
				_taskScheduler.Clear();
				LogicalSteps();
				// Restart the loop only if the immediate step did not knock out, pause or disable
				// the snake.
				if (!_isKo && !_paused && !InputDisabled) NextRound();
			}
		}

		protected override void NextRound()
		{
			var snakeUi = SnakeUI.Instance;
			snakeUi.UpdateState();
			if (!InputDisabled && !snakeUi.gameObject.activeInHierarchy)
			{
				snakeUi.gameObject.SetActive(true);
			}

			// Self-rescheduling loop: each round waits StepDuration, steps, then schedules the
			// next round.
			_taskScheduler
				.Delay(StepDuration)
				.Add(LogicalSteps)
				.Add(NextRound)
				;
		}

	    private void LogicalSteps()
		{
			// Order matters: the snake grows, then collision is checked, then eating, then
			// triggers.
			Grow();
			Collide();
			Eat();
			CheckTrigger();
		}

		/// <summary>
		/// Turns a polled boolean into events. Pressed fires once when it turns true and Released
		/// once when it turns false again. Both events start with empty handlers, so raising them
		/// with no subscribers is fine.
		/// </summary>
		private class KeyAxisLink
		{
			private readonly InputKeys _key;
			private readonly Func<bool> _axisSelection;
			private bool _isDown;
			public event Action<InputKeys> Pressed = a => { };
			public event Action<InputKeys> Released = f => { };

			public KeyAxisLink(InputKeys key, Func<bool> axisSelection)
			{
				_key = key;
				_axisSelection = axisSelection;
			}
			public void Update()
			{
				if (_axisSelection())
				{
					if (!_isDown)
					{
						Pressed(_key);
						_isDown = true;
					}
				}
				else
				{
					if (_isDown)
					{
						Released(_key);
						_isDown = false;
					}
				}
			}
		}
	}
}
