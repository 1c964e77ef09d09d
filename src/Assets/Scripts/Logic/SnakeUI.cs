/*
 * Shows four direction indicators around the snake's head and colours each by whether the
 * neighbouring cell can be entered. Snake drives it: Ready starts a blinking wait while Snake
 * waits for input, and Active highlights the current heading. UpdateState recomputes all four
 * indicators from the snake's cell, its heading and the shared GameFieldSettings grid. A private
 * TaskScheduler, shared with the child CellUI objects, runs the blink loop.
 */
using UnityEngine;

namespace Assets.Scripts.Logic
{
    public class SnakeUI : MonoBehaviour
    {
        #region Fields

        /// <summary>
        /// None until the first Ready or Active; Selected highlights appear only in Active.
        /// </summary>
        private enum States
        {
            None,
            Ready,
            Active
        }

        [SerializeField] private Color _defaultColor;

        [SerializeField] private Color _warningColor;

        [SerializeField] private CellUI _left;

        [SerializeField] private CellUI _right;

        [SerializeField] private CellUI _up;

        [SerializeField] private CellUI _down;

        /// <summary>
        /// Half-period of the blink; Blink also never waits less than 0.01 s.
        /// </summary>
        [Range(0.01f, 2f), SerializeField] private float _blinkDelay;

        /// <summary>
        /// Scales the snake's step duration for each child CellUI; a 0.2 s step with factor 0.5
        /// gives 0.1 s.
        /// </summary>
        [Range(0.5f, 1f), SerializeField] private float _stepFactor;

        private TaskScheduler _taskScheduler;

        private States _state;

        private static SnakeUI _instance;

        #endregion

        #region Properties

        /// <summary>
        /// Returns the cached instance, else the first one in the scene, else a new GameObject.
        /// </summary>
        public static SnakeUI Instance
        {
            get
            {
                if (_instance != null)
                    return _instance;

                var snakeUi = FindObjectOfType<SnakeUI>() ??
                              new GameObject(nameof(SnakeUI) + "(Singleton)").AddComponent<SnakeUI>();

                if (_instance == null)
                    _instance = snakeUi;

                return _instance;
            }
        }

        #endregion

        #region Methods

        public void Ready()
        {
            _state = States.Ready;
            UpdateState();
        }

        public void Active()
        {
            _state = States.Active;
            UpdateState();
        }

        /// <summary>
        /// Moves to the snake's position and clears any open tasks first. Each indicator is shown
        /// only if its neighbour is on the grid and not NotAccessible. The one straight behind the
        /// heading is never shown, matching Grow ignoring reversals. In Ready, the blink loop
        /// starts again.
        /// </summary>
        public void UpdateState()
        {
            var snake = Snake.Instance;
            var currentGameFieldCell = snake.CurrentCell;
            var gameFieldSettings = GameFieldSettings.Instance;
            transform.position = snake.transform.position;

            if (_taskScheduler.NumberOfOpenTasks > 0)
                _taskScheduler.Clear();

            _left.gameObject.SetActive(SetState(
                                           snake,
                                           _left,
                                           currentGameFieldCell.GameField,
                                           gameFieldSettings,
                                           currentGameFieldCell.I - 1,
                                           currentGameFieldCell.J)
                                       && snake.Direction != Snake.Directions.Right);
            _right.gameObject.SetActive(SetState(
                                            snake,
                                            _right,
                                            currentGameFieldCell.GameField,
                                            gameFieldSettings,
                                            currentGameFieldCell.I + 1,
                                            currentGameFieldCell.J)
                                        && snake.Direction != Snake.Directions.Left);
            _up.gameObject.SetActive(SetState(
                                         snake,
                                         _up,
                                         currentGameFieldCell.GameField,
                                         gameFieldSettings,
                                         currentGameFieldCell.I,
                                         currentGameFieldCell.J + 1)
                                     && snake.Direction != Snake.Directions.Down);
            _down.gameObject.SetActive(SetState(
                                           snake,
                                           _down,
                                           currentGameFieldCell.GameField,
                                           gameFieldSettings,
                                           currentGameFieldCell.I,
                                           currentGameFieldCell.J - 1)
                                       && snake.Direction != Snake.Directions.Up);

            if (_state == States.Ready)
                Blink();
        }

        /// <summary>
        /// Returns false, hiding the indicator, for cells off the grid or NotAccessible. Walls,
        /// obstacles without a floor mark, and cells holding a body while CanElevate is off get the
        /// warning colour, with the heading's indicator marked selected. Every other cell is
        /// passable, and its indicator is selected only in Active.
        /// </summary>
        private bool SetState(Snake snake, CellUI cellUi, GameField gameField, GameFieldSettings gameFieldSettings,
            int i, int j)
        {
            if (i < 0 || j < 0 || i > gameFieldSettings.NumWidth - 1 || j > gameFieldSettings.NumHeight - 1)
                return false;

            // Same row-by-row index as in Snake.Grow.
            var cell = gameField.Cells[j * gameFieldSettings.NumWidth + i];
            if (cell.CellType == GameFieldCell.GameFieldCellType.NotAccessible)
                return false;

            if (cell.CellType == GameFieldCell.GameFieldCellType.Wall ||
                cell.CellType == GameFieldCell.GameFieldCellType.Obstacle && !cell.FloorTaken ||
                cell.NumberOfSnakeBodies > 0 && !snake.CanElevate)
            {
                cellUi.State = cellUi.Direction == snake.Direction
                    ? CellUI.CellStates.NotAccessibleSelected
                    : CellUI.CellStates.NotAccessible;
                cellUi.Color = _warningColor;
            }
            else
            {
                cellUi.State = cellUi.Direction == snake.Direction && _state == States.Active
                    ? CellUI.CellStates.Selected
                    : CellUI.CellStates.Passable;
                cellUi.Color = _defaultColor;
            }

            return true;
        }

        /// <summary>
        /// Reading Snake.Instance may create the snake or swap in PostLdSnake. The step duration is
        /// copied once, so later StepDuration changes don't reach the cells.
        /// </summary>
        private void Awake()
        {
            _taskScheduler = gameObject.AddComponent<TaskScheduler>();

            var cells = GetComponentsInChildren<CellUI>();
            foreach (var c in cells)
            {
                c.StepDuration = Snake.Instance.StepDuration * _stepFactor;
                c.Scheduler = _taskScheduler;
            }
        }

        /// <summary>
        /// Turns all four indicators on, waits, turns them off, waits, then queues itself again,
        /// repeating until the scheduler is cleared.
        /// </summary>
        private void Blink()
        {
            _taskScheduler
                .Add(() =>
                {
                    _left.Blink(true);
                    _right.Blink(true);
                    _up.Blink(true);
                    _down.Blink(true);
                })
                .Delay(Mathf.Max(_blinkDelay, 0.01f))
                .Add(() =>
                {
                    _left.Blink(false);
                    _right.Blink(false);
                    _up.Blink(false);
                    _down.Blink(false);
                })
                .Delay(Mathf.Max(_blinkDelay, 0.01f))
                .Add(Blink);
        }

        #endregion
    }
}
