/*
 * Drives a snake that moves on a grid in fixed steps. A self-repeating task chain moves the head
 * one cell, checks for collisions at the new cell, picks up items, fires cell triggers and then
 * schedules itself again. Between steps, Update (from the fire buttons) and the Move/Jump methods
 * add keys to a shared list, and Grow reads and clears that list each step. The heading is kept in
 * a rotation list whose first entry is the current direction. Field cells hold the trail state
 * (body counts, floor flags, sprite ids) that later steps and SnakeUI read. StartAt must run
 * before the first step; Pause, Reset and a knockout clear the scheduler, and Resume starts the
 * loop again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Logic
{
    public class Snake : MonoBehaviour
    {
        #region Fields

        /// <summary>
        /// Picks the control scheme. Original turns relative to the heading with two buttons.
        /// PostLdVersion takes absolute directions and makes Instance swap in a PostLdSnake
        /// component.
        /// </summary>
        public enum SnakeType
        {
            Original,
            PostLdVersion
        }

        public enum Directions
        {
            Left,
            Up,
            Right,
            Down
        }

        /// <summary>
        /// Keys queued in _input between steps. Jump comes from Jump(), or from Update replacing a
        /// simultaneous Left and Right when CanElevate is set.
        /// </summary>
        protected enum InputKeys
        {
            Left,
            Right,
            Up,
            Down,
            Jump
        }

        /// <summary>
        /// When false, a simultaneous Left and Right never becomes a Jump, and SnakeUI shows cells
        /// that hold a body as blocked.
        /// </summary>
        [HideInInspector] public bool CanElevate;

        /// <summary>
        /// Counts successful moves since the last Reset; Grow adds one per cell advanced, and
        /// blocked steps add nothing.
        /// </summary>
        [HideInInspector] public int Length;

        /// <summary>
        /// Stops Update from polling buttons and makes Resume restart at once without waiting for
        /// input; Move/Jump calls still queue keys.
        /// </summary>
        [HideInInspector] public bool InputDisabled;

        [SerializeField] private SnakeType _snakeType;

        /// <summary>
        /// Seconds between steps; SnakeUI copies it, scaled, into its indicator cells at their
        /// Awake.
        /// </summary>
        [SerializeField] private float _stepDuration;

        private static Snake _instance;

        protected TaskScheduler _taskScheduler;

        /// <summary>
        /// Pending keys for the next step; Grow always clears it, so input never carries past one
        /// step.
        /// </summary>
        protected List<InputKeys> _input;

        /// <summary>
        /// Edge flags for Fire1/Fire2: a held button queues its key only once and must be released
        /// before it can queue again.
        /// </summary>
        private bool _leftReleased;

        private bool _rightReleased;

        /// <summary>
        /// Four unit vectors in clockwise order with the heading first; index 1 is the heading
        /// after a right turn and the last entry is the heading after a left turn.
        /// </summary>
        private List<Vector2> _directionsVectors;

        protected GameFieldCell _currentCell;

        /// <summary>
        /// Cell the snake occupied before the latest move; Grow reads it to pick the airborne
        /// sprite.
        /// </summary>
        private GameFieldCell _lastCell;

        /// <summary>
        /// True only for the step after a jump: set when Grow takes a Jump, cleared by the next
        /// Grow.
        /// </summary>
        private bool _inAir;

        /// <summary>
        /// Blocks Update; starts true, so nothing is polled until Resume.
        /// </summary>
        protected bool _paused;

        protected bool _isKo;

        /// <summary>
        /// Indexed by GameFieldCell.SpriteId; Grow sets ids 0 to 9, so this needs at least ten
        /// entries.
        /// </summary>
        [SerializeField] private Sprite[] _bodySprites;

        #endregion

        #region Properties

        /// <summary>
        /// Returns the cached snake, else the one in the scene, else a new GameObject. For
        /// PostLdVersion it replaces the found component with a PostLdSnake on the same object and
        /// copies over the step duration and sprites, because the new component starts with default
        /// fields.
        /// </summary>
        public static Snake Instance
        {
            get
            {
                if (_instance != null)
                    return _instance;

                var snake = FindObjectOfType<Snake>() ??
                            new GameObject(nameof(Snake) + "(Singleton)").AddComponent<Snake>();

                if (snake._snakeType == SnakeType.PostLdVersion)
                {
                    var stepDuration = snake._stepDuration;

                    // Copies the sprites before the old component is destroyed.
                    var bodySprites = new Sprite[snake._bodySprites.Length];
                    Array.Copy(snake._bodySprites, bodySprites, snake._bodySprites.Length);

                    var snakeGameObject = snake.gameObject;

                    Destroy(snake);

                    snake = snakeGameObject.AddComponent<PostLdSnake>();
                    snake._snakeType = SnakeType.PostLdVersion;
                    snake._stepDuration = stepDuration;
                    snake._bodySprites = bodySprites;
                }

                if (_instance == null)
                    _instance = snake;

                return _instance;
            }
        }

        public Directions Direction
        {
            get
            {
                // Uses only the first vector, testing y before x; any other vector reads as Right.
                if (_directionsVectors[0].y < 0)
                    return Directions.Down;

                if (_directionsVectors[0].y > 0)
                    return Directions.Up;

                if (_directionsVectors[0].x < 0)
                    return Directions.Left;

                return Directions.Right;
            }

            // Each branch fires its own animator trigger and rebuilds the whole list clockwise
            // from the new heading, discarding any rotation Grow did.
            set
            {
                switch (value)
                {
                    case Directions.Left:
                        GetComponent<Animator>().SetTrigger("Left");
                        _directionsVectors = new List<Vector2>
                        {
                            new Vector2(-1, 0),
                            new Vector2(0, 1),
                            new Vector2(1, 0),
                            new Vector2(0, -1)
                        };

                        break;

                    case Directions.Up:
                        GetComponent<Animator>().SetTrigger("Up");
                        _directionsVectors = new List<Vector2>
                        {
                            new Vector2(0, 1),
                            new Vector2(1, 0),
                            new Vector2(0, -1),
                            new Vector2(-1, 0)
                        };

                        break;

                    case Directions.Right:
                        GetComponent<Animator>().SetTrigger("Right");
                        _directionsVectors = new List<Vector2>
                        {
                            new Vector2(1, 0),
                            new Vector2(0, -1),
                            new Vector2(-1, 0),
                            new Vector2(0, 1)
                        };

                        break;

                    case Directions.Down:
                        GetComponent<Animator>().SetTrigger("Down");
                        _directionsVectors = new List<Vector2>
                        {
                            new Vector2(0, -1),
                            new Vector2(-1, 0),
                            new Vector2(0, 1),
                            new Vector2(1, 0)
                        };

                        break;
                }
            }
        }

        public virtual GameFieldCell CurrentCell => _currentCell;

        public float StepDuration
        {
            get => _stepDuration;
            set => _stepDuration = value;
        }

        public SnakeType Type => _snakeType;

        #endregion

        #region Methods

        /// <summary>
        /// Puts the snake on the spawn cell, keeping its own z, and centres the main camera on that
        /// cell's field. It sets the heading list that Grow needs but leaves the snake paused;
        /// Resume starts the loop.
        /// </summary>
        public void StartAt(SpawnPoint spawnPoint)
        {
            Direction = spawnPoint.StartDirection;
            transform.position = new Vector3(spawnPoint.gameObject.transform.position.x,
                spawnPoint.gameObject.transform.position.y, transform.position.z);
            _currentCell = spawnPoint.gameObject.GetComponent<GameFieldCell>();

            var pos = _currentCell.GameField.transform.position;
            Camera.main.transform.position = new Vector3(pos.x, pos.y,
                Camera.main.transform.position.z);
        }

        /// <summary>
        /// Drops queued input and scheduled steps, so a pending NextRound is discarded; the snake
        /// moves again only after Resume.
        /// </summary>
        public void Pause()
        {
            _paused = true;

            _input.Clear();
            _taskScheduler.Clear();

            SnakeUI.Instance.gameObject.SetActive(false);
        }

        /// <summary>
        /// For Original snakes, or when input is disabled, the step loop restarts at once.
        /// Otherwise the indicators show their blinking ready state, and the loop starts only on
        /// Fire1 or a stick axis past 0.1 in either direction. For example, Horizontal at -0.3
        /// counts but 0.05 does not.
        /// </summary>
        public void Resume()
        {
            if (_snakeType == SnakeType.Original || InputDisabled)
            {
                NextRound();
                _paused = false;
            }
            else
            {
                SnakeUI.Instance.Ready();
                SnakeUI.Instance.gameObject.SetActive(true);
                const float tolerance = 0.1f;
                _taskScheduler.Wait(() =>
                    Input.GetAxis("Fire1") > 0 ||
                    Math.Abs(Input.GetAxis("Horizontal")) > tolerance ||
                    Math.Abs(Input.GetAxis("Vertical")) > tolerance).Add(() =>
                {
                    _paused = false;
                    SnakeUI.Instance.Active();
                    NextRound();
                });
            }
        }

        /// <summary>
        /// Returns to the Awake state, clears all animator triggers and bools, and leaves the snake
        /// paused with Length 0. The heading list and current cell stay as they were; StartAt is
        /// what sets new ones.
        /// </summary>
        public void Reset()
        {
            _taskScheduler.Clear();
            _leftReleased = true;
            _rightReleased = true;
            _lastCell = null;
            _inAir = false;
            _paused = true;
            _input.Clear();
            _isKo = false;

            var animator = GetComponent<Animator>();

            animator.ResetTrigger("Left");
            animator.ResetTrigger("Up");
            animator.ResetTrigger("Down");
            animator.ResetTrigger("Right");

            animator.ResetTrigger("ToTheLeft");
            animator.ResetTrigger("ToTheRight");

            animator.ResetTrigger("Ko");
            animator.SetBool("InTheAir", false);
            animator.SetBool("Overlapped", false);

            Length = 0;
        }

        /// <summary>
        /// Grow reads the key at the next step. PostLdVersion acts only on the first queued key;
        /// Original checks whether Left or Right is present.
        /// </summary>
        public void MoveLeft()
        {
            _input.Add(InputKeys.Left);
        }

        public void MoveRight()
        {
            _input.Add(InputKeys.Right);
        }

        public void MoveDown()
        {
            _input.Add(InputKeys.Down);
        }

        public void MoveUp()
        {
            _input.Add(InputKeys.Up);
        }

        /// <summary>
        /// Grow checks Jump before any turn, so a queued jump overrides turns for that step.
        /// </summary>
        public void Jump()
        {
            _input.Add(InputKeys.Jump);
        }

        /// <summary>
        /// _directionsVectors stays null here, so StartAt or Direction must be set before the first
        /// Grow.
        /// </summary>
        protected virtual void Awake()
        {
            _taskScheduler = gameObject.AddComponent<TaskScheduler>();

            _input = new List<InputKeys>();

            _leftReleased = true;
            _rightReleased = true;

            _inAir = false;

            _paused = true;

            _isKo = false;
        }

        /// <summary>
        /// Does nothing while knocked out, paused, input-disabled, or standing on a cell linked to
        /// another field. Otherwise it polls only while the queue is empty or holds a Jump, so once
        /// a single turn is queued, further presses are ignored until Grow clears the queue.
        /// </summary>
        protected virtual void Update()
        {
            if (_isKo || _paused || InputDisabled || _currentCell.NextGameFieldCell != null)
                return;

            if (_input.Count == 0 || _input.Contains(InputKeys.Jump))
            {
                if (Input.GetAxis("Fire1") > 0)
                {
                    if (_leftReleased && !_input.Contains(InputKeys.Left))
                        _input.Add(InputKeys.Left);

                    _leftReleased = false;
                }
                else
                {
                    // On release, Left is dropped only if something else is queued, so a quick tap
                    // that is alone still reaches the next Grow.
                    if (_input.Contains(InputKeys.Left) && _input.Count > 1)
                        _input.Remove(InputKeys.Left);

                    _leftReleased = true;
                }

                if (Input.GetAxis("Fire2") > 0)
                {
                    if (_rightReleased && !_input.Contains(InputKeys.Right))
                        _input.Add(InputKeys.Right);

                    _rightReleased = false;
                }
                else
                {
                    // Same release rule for Right.
                    if (_input.Contains(InputKeys.Right) && _input.Count > 1)
                        _input.Remove(InputKeys.Right);

                    _rightReleased = true;
                }

                // Left and Right can only both be queued when pressed in the same poll or
                // alongside a Jump, because a lone turn stops polling. With CanElevate they
                // collapse into a single Jump.
                if (CanElevate && _input.Contains(InputKeys.Left) && _input.Contains(InputKeys.Right))
                {
                    _input.Clear();
                    _input.Add(InputKeys.Jump);
                }
            }
        }

        /// <summary>
        /// Schedules one step after _stepDuration: move, collision at the new cell, pickup,
        /// triggers, then itself again. The order matters, because Collide, Eat and CheckTrigger
        /// read the cell Grow moved to and the _inAir flag it set.
        /// </summary>
        protected virtual void NextRound()
        {
            _taskScheduler
                .Delay(_stepDuration)
                .Add(Grow)
                .Add(Collide)
                .Add(Eat)
                .Add(CheckTrigger)
                .Add(NextRound);
        }

        /// <summary>
        /// Applies queued input, advances one cell along the heading and draws the cell left
        /// behind. inAir holds the previous step's state: a jump lasts one step with no turning,
        /// and the next Grow lands. Off-grid targets leave the snake where it is; NotAccessible
        /// targets also restore the old heading.
        /// </summary>
        protected virtual void Grow()
        {
            var inAir = _inAir;

            var turned = false;
            var oldBody = new[] {(int) _directionsVectors[0].x, (int) _directionsVectors[0].y};
            var oldDirection = Direction;

            var animator = GetComponent<Animator>();

            if (!inAir)
            {
                if (_input.Contains(InputKeys.Jump))
                {
                    _inAir = true;
                }
                else if (_snakeType == SnakeType.Original)
                {
                    if (_input.Contains(InputKeys.Left))
                    {
                        // Left turn moves the last vector to the front; for example, heading Up
                        // [(0,1),(1,0),(0,-1),(-1,0)] becomes heading Left (-1,0).
                        _directionsVectors.Insert(0, _directionsVectors[_directionsVectors.Count - 1]);
                        _directionsVectors.RemoveAt(_directionsVectors.Count - 1);

                        animator.SetTrigger("ToTheLeft");

                        turned = true;
                    }
                    else if (_input.Contains(InputKeys.Right))
                    {
                        // Right turn moves the first vector to the end, so heading Up becomes
                        // heading Right (1,0).
                        _directionsVectors.Add(_directionsVectors[0]);
                        _directionsVectors.RemoveAt(0);

                        animator.SetTrigger("ToTheRight");

                        turned = true;
                    }
                }
                else if (_input.Count > 0)
                {
                    // Only the first queued key counts, and only perpendicular turns apply; a key
                    // in the current or opposite direction, such as Left while heading Right, is
                    // ignored.
                    switch (oldDirection)
                    {
                        case Directions.Left:
                            if (_input[0] == InputKeys.Down || _input[0] == InputKeys.Up)
                            {
                                Direction = _input[0] == InputKeys.Down ? Directions.Down : Directions.Up;

                                turned = true;
                            }

                            break;

                        case Directions.Up:
                            if (_input[0] == InputKeys.Left || _input[0] == InputKeys.Right)
                            {
                                Direction = _input[0] == InputKeys.Left ? Directions.Left : Directions.Right;

                                turned = true;
                            }

                            break;

                        case Directions.Right:
                            if (_input[0] == InputKeys.Down || _input[0] == InputKeys.Up)
                            {
                                Direction = _input[0] == InputKeys.Down ? Directions.Down : Directions.Up;

                                turned = true;
                            }

                            break;

                        case Directions.Down:
                            if (_input[0] == InputKeys.Left || _input[0] == InputKeys.Right)
                            {
                                Direction = _input[0] == InputKeys.Left ? Directions.Left : Directions.Right;

                                turned = true;
                            }

                            break;
                    }
                }
            }
            else
            {
                animator.SetBool("InTheAir", false);
                animator.SetBool("Overlapped", false);
                _inAir = false;
            }

            var gameFieldSettings = GameFieldSettings.Instance;
            var i = _currentCell.I + (int) _directionsVectors[0].x;
            var j = _currentCell.J + (int) _directionsVectors[0].y;

            // Cells are stored row by row; with NumWidth 10, i 3 and j 2 give index 23.
            if (i > -1 && i < gameFieldSettings.NumWidth && j > -1 && j < gameFieldSettings.NumHeight)
            {
                var gameFieldCell = _currentCell
                    .GameField
                    .Cells[j * gameFieldSettings.NumWidth + i];
                if (gameFieldCell.CellType != GameFieldCell.GameFieldCellType.NotAccessible)
                {
                    // The cell being left gains a body. FloorTaken marks a body on the ground,
                    // which Collide uses to tell a ground crossing from an airborne one.
                    _currentCell.NumberOfSnakeBodies++;
                    if (!inAir) _currentCell.FloorTaken = true;

                    var newBody = new[] {(int) _directionsVectors[0].x, (int) _directionsVectors[0].y};

                    var spriteRenderer = _currentCell.gameObject.GetComponent<SpriteRenderer>();
                    if (spriteRenderer == null)
                    {
                        spriteRenderer = _currentCell.gameObject.AddComponent<SpriteRenderer>();
                    }

                    spriteRenderer.sortingLayerName = "Player";

                    // First body in this cell: straight travel uses 0 for horizontal and 1 for
                    // vertical, and turns pick 2 to 5 from the old and new heading. For example,
                    // Right (1,0) then Up (0,1) gives 5.
                    if (_currentCell.NumberOfSnakeBodies == 1)
                    {
                        if (!turned)
                        {
                            _currentCell.SpriteId = newBody[0] != 0 ? 0 : 1;
                        }
                        else if (oldBody[0] == 1 && oldBody[1] == 0 && newBody[0] == 0 && newBody[1] == 1 ||
                                 oldBody[0] == 0 && oldBody[1] == -1 && newBody[0] == -1 && newBody[1] == 0)
                        {
                            _currentCell.SpriteId = 5;
                        }
                        else if (oldBody[0] == 1 && oldBody[1] == 0 && newBody[0] == 0 && newBody[1] == -1 ||
                                 oldBody[0] == 0 && oldBody[1] == 1 && newBody[0] == -1 && newBody[1] == 0)
                        {
                            _currentCell.SpriteId = 3;
                        }
                        else if (oldBody[0] == -1 && oldBody[1] == 0 && newBody[0] == 0 && newBody[1] == 1 ||
                                 oldBody[0] == 0 && oldBody[1] == -1 && newBody[0] == 1 && newBody[1] == 0)
                        {
                            _currentCell.SpriteId = 4;
                        }
                        else if (oldBody[0] == -1 && oldBody[1] == 0 && newBody[0] == 0 && newBody[1] == -1 ||
                                 oldBody[0] == 0 && oldBody[1] == 1 && newBody[0] == 1 && newBody[1] == 0)
                        {
                            _currentCell.SpriteId = 2;
                        }
                    }
                    else if (_currentCell.NumberOfSnakeBodies == 2)
                    {
                        if (_currentCell.SpriteId == 6)
                        {
                            _currentCell.SpriteId = 8;
                        }
                        else if (_currentCell.SpriteId == 7)
                        {
                            _currentCell.SpriteId = 9;
                        }
                        else
                        {
                            _currentCell.SpriteId = oldBody[0] != 0 ? 8 : 9;
                        }
                    }

                    // When leaving a cell the snake was airborne over, if that cell holds one body
                    // and the cell before it also holds one, the sprite becomes 6 or 7 by travel
                    // axis.
                    if (inAir && _lastCell.NumberOfSnakeBodies == 1 && _currentCell.NumberOfSnakeBodies < 2)
                        _currentCell.SpriteId = oldBody[0] != 0 ? 6 : 7;

                    // A SpriteId of -1 leaves the renderer's sprite as it is.
                    if (_currentCell.SpriteId > -1) spriteRenderer.sprite = _bodySprites[_currentCell.SpriteId];

                    _lastCell = _currentCell;

                    transform.position = new Vector3(gameFieldCell.transform.position.x,
                        gameFieldCell.transform.position.y, transform.position.z);
                    _currentCell = gameFieldCell;

                    Length++;

                    spriteRenderer = _currentCell.gameObject.GetComponent<SpriteRenderer>();

                    // _inAir is true only if a jump started this step. The animator shows plain
                    // flight over an empty cell or overlap over a body, and the new cell's sprite
                    // is hidden.
                    if (_inAir)
                    {
                        if (_currentCell.NumberOfSnakeBodies < 1)
                        {
                            animator.SetBool("InTheAir", true);
                        }
                        else
                        {
                            animator.SetBool("Overlapped", true);
                        }

                        if (spriteRenderer != null)
                        {
                            spriteRenderer.sprite = null;
                        }
                    }
                }
                else
                {
                    // Blocked move: rebuilds the list from the old heading, undoing any turn made
                    // above, and fires that heading's trigger again.
                    Direction = oldDirection;
                }
            }

            // Cleared even when no move happened.
            _input.Clear();
        }

        /// <summary>
        /// Knocks the snake out in three cases: an airborne head over a cell whose bodies left no
        /// floor mark, a ground move into a cell with a ground body or an Obstacle, or any Wall
        /// cell. Each knockout clears the scheduler, dropping the rest of this round and the next
        /// NextRound, and reports to Core.
        /// </summary>
        protected virtual void Collide()
        {
            var animator = GetComponent<Animator>();
            var spriteRenderer = _currentCell.gameObject.GetComponent<SpriteRenderer>();

            if (_inAir && _currentCell.NumberOfSnakeBodies > 0 && !_currentCell.FloorTaken ||
                !_inAir &&
                (_currentCell.NumberOfSnakeBodies > 0 && _currentCell.FloorTaken ||
                 _currentCell.CellType == GameFieldCell.GameFieldCellType.Obstacle))
            {
                _isKo = true;
                animator.SetTrigger("Ko");
                _taskScheduler.Clear();

                if (spriteRenderer != null)
                {
                    spriteRenderer.sprite = null;
                }

                SoundManager.Instance.Play(SoundManager.SoundEffectName.Ko);
                Core.Instance.SnakeIsKo();
                SnakeUI.Instance.gameObject.SetActive(false);
            }

            if (_currentCell.CellType == GameFieldCell.GameFieldCellType.Wall)
            {
                _isKo = true;
                animator.SetTrigger("Ko");
                _taskScheduler.Clear();
                SoundManager.Instance.Play(SoundManager.SoundEffectName.Ko);
                Core.Instance.SnakeIsKo();
                SnakeUI.Instance.gameObject.SetActive(false);
            }
        }

        protected virtual void Eat()
        {
            // Acts only on the ground, and skips an item that is inactive in the hierarchy.
            if (!_inAir && _currentCell.Item != null && _currentCell.Item.gameObject.activeInHierarchy)
            {
                SoundManager.Instance.Play(_currentCell.Item.Type == Item.ItemType.Bush
                    ? SoundManager.SoundEffectName.BerryCollect
                    : SoundManager.SoundEffectName.Item);
                Core.Instance.Collected(_currentCell.Item);
            }
        }

        /// <summary>
        /// Runs on the ground only. A cell linked to another field moves the snake there: the exit
        /// cell gets a straight sprite, the camera recentres and Core is told. Pause then Resume
        /// drops the NextRound queued after this method and restarts the loop, which on
        /// PostLdVersion waits for input. Afterwards the starting cell's trigger fires, then the
        /// arrival cell's if the snake moved.
        /// </summary>
        protected virtual void CheckTrigger()
        {
            if (!_inAir)
            {
                var gameFieldCell = _currentCell;

                if (_currentCell.NextGameFieldCell != null)
                {
                    var spriteRenderer = _currentCell.gameObject.GetComponent<SpriteRenderer>();
                    if (spriteRenderer == null)
                    {
                        spriteRenderer = _currentCell.gameObject.AddComponent<SpriteRenderer>();
                    }

                    // 0 for horizontal travel and 1 for vertical, the same straight ids Grow uses.
                    spriteRenderer.sprite = _bodySprites[(int) _directionsVectors[0].x != 0 ? 0 : 1];

                    _currentCell = _currentCell.NextGameFieldCell;
                    transform.position = new Vector3(_currentCell.transform.position.x,
                        _currentCell.transform.position.y, transform.position.z);

                    var pos = _currentCell.GameField.transform.position;
                    Camera.main.transform.position = new Vector3(pos.x, pos.y,
                        Camera.main.transform.position.z);

                    Core.Instance.EnterGameField(_currentCell.GameField);

                    Pause();
                    Resume();
                }

                if (gameFieldCell.TriggerId > -1) Core.Instance.Fire(gameFieldCell.TriggerId);

                if (_currentCell != gameFieldCell && _currentCell.TriggerId > -1)
                    Core.Instance.Fire(_currentCell.TriggerId);

                var savePoint = _currentCell.GetComponent<SavePoint>();
                if (savePoint != null)
                {
                    Core.Instance.SaveAndSetSpawnPoint(_currentCell, Direction);
                    // Removed after saving, so this save point is used only once.
                    Destroy(savePoint);
                }
            }
        }

        #endregion
    }
}
