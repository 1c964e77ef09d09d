/*
 * Shows the state of one field cell with three objects: a selected marker, a not-accessible marker
 * and a progress bar. The bar fills over StepDuration along the cell's direction. Setting State
 * switches these objects. For the two selected states with one of the four directions, it also
 * adds a scheduler task that animates the bar, so Scheduler must be assigned beforehand. The state
 * is stored so that Blink can toggle the matching marker, and Color sets the tint of the
 * not-accessible marker and the bar.
 */
using UnityEngine;

namespace Assets.Scripts.Logic
{
    /// <summary>
    /// Cell of the field.
    /// </summary>
    public class CellUI : MonoBehaviour
    {
        /// <summary>
        /// Selected and NotAccessibleSelected show the progress bar; Passable and NotAccessible
        /// hide it.
        /// </summary>
        public enum CellStates
        {
            Selected,
            Passable,
            NotAccessibleSelected,
            NotAccessible
        }

        [SerializeField]
        GameObject _selected;
        [SerializeField]
        GameObject _notAccessible;
        [SerializeField]
        GameObject _progressbar;
        /// <summary>
        /// Serialized per cell with no setter; it picks the side the progress bar grows from.
        /// </summary>
        [SerializeField]
        Snake.Directions _direction;
        /// <summary>
        /// Not created here; it is supplied through the Scheduler property.
        /// </summary>
        TaskScheduler _taskScheduler;
        CellStates _state;

        /// <summary>
        /// Length given to each progress-bar task; it is read when State is set, so assign it
        /// first.
        /// </summary>
        [HideInInspector]
        public float StepDuration;


        /// <summary>
        /// Cell state.
        /// </summary>
        public CellStates State
        {
            set
            {
                switch (value)
                {
                    case CellStates.Selected:
                        _selected.SetActive(true);
                        _notAccessible.SetActive(false);
                        _progressbar.SetActive(true);
                            // Each case first resets the bar to an empty strip offset 7 units from
                            // the centre on one side. It then animates the offset towards 0 and
                            // the scale towards 3.5, so at f = 1 the bar is centred at full size.
                            switch (_direction)
                            {
                                // Left starts on the +x side: at f = 0.5 the bar sits at x = 3.5
                                // with x-scale 1.75.
                                case Snake.Directions.Left:
                                    _progressbar.transform.localPosition = new Vector3(7, 0);
                                    _progressbar.transform.localScale = new Vector3(0, 3.5f);
                                    _taskScheduler.Add(f =>
                                    {
                                        _progressbar.transform.localPosition = new Vector3(7*(1-f), 0);
                                        _progressbar.transform.localScale = new Vector3(3.5f * f, 3.5f);
                                    }, StepDuration);
                                    break;
                                // Up starts below the centre at y = -7 and grows only in y: at f =
                                // 0.5 it sits at y = -3.5 with y-scale 1.75.
                                case Snake.Directions.Up:
                                    _progressbar.transform.localPosition = new Vector3(0, -7);
                                    _progressbar.transform.localScale = new Vector3(3.5f, 0);
                                    _taskScheduler.Add(f =>
                                    {
                                        _progressbar.transform.localPosition = new Vector3(0, -7 * (1 - f));
                                        _progressbar.transform.localScale = new Vector3(3.5f, 3.5f*f);
                                    }, StepDuration);
                                    break;
                                // Right mirrors Left, starting from x = -7.
                                case Snake.Directions.Right:
                                     _progressbar.transform.localPosition = new Vector3(-7, 0);
                                     _progressbar.transform.localScale = new Vector3(0, 3.5f);
                                    _taskScheduler.Add(f =>
                                    {
                                        _progressbar.transform.localPosition = new Vector3(-7 * (1 - f), 0);
                                        _progressbar.transform.localScale = new Vector3(3.5f * f, 3.5f);
                                    }, StepDuration);
                                    break;
                                // Down mirrors Up, starting from y = +7.
                                case Snake.Directions.Down:
                                     _progressbar.transform.localPosition = new Vector3(0, 7);
                                     _progressbar.transform.localScale = new Vector3(3.5f, 0);
                                    _taskScheduler.Add(f =>
                                    {
                                        _progressbar.transform.localPosition = new Vector3(0, 7 * (1 - f));
                                        _progressbar.transform.localScale = new Vector3(3.5f, 3.5f*f);
                                    }, StepDuration);
                                    break;
                                // Any other direction leaves the bar active with whatever
                                // transform it had before and adds no task.
                                default:
                                    break;
                            }
                        break;
                    // Passable shows the same marker as Selected, but without the progress bar.
                    case CellStates.Passable:
                        _selected.SetActive(true);
                        _notAccessible.SetActive(false);
                        _progressbar.SetActive(false);
                        break;
                    case CellStates.NotAccessible:
                        _selected.SetActive(false);
                        _notAccessible.SetActive(true);
                        _progressbar.SetActive(false);
                        break;
                    // Same bar animation as Selected, but the not-accessible marker is shown
                    // instead of the selected one.
                    case CellStates.NotAccessibleSelected:
                        _selected.SetActive(false);
                        _notAccessible.SetActive(true);
                        _progressbar.SetActive(true);
                        switch (_direction)
                        {
                            case Snake.Directions.Left:
                                _progressbar.transform.localPosition = new Vector3(7, 0);
                                _progressbar.transform.localScale = new Vector3(0, 3.5f);
                                _taskScheduler.Add(f =>
                                {
                                    _progressbar.transform.localPosition = new Vector3(7 * (1 - f), 0);
                                    _progressbar.transform.localScale = new Vector3(3.5f * f, 3.5f);
                                }, StepDuration);
                                break;
                            case Snake.Directions.Up:
                                _progressbar.transform.localPosition = new Vector3(0, -7);
                                _progressbar.transform.localScale = new Vector3(3.5f, 0);
                                _taskScheduler.Add(f =>
                                {
                                    _progressbar.transform.localPosition = new Vector3(0, -7 * (1 - f));
                                    _progressbar.transform.localScale = new Vector3(3.5f, 3.5f * f);
                                }, StepDuration);
                                break;
                            case Snake.Directions.Right:
                                _progressbar.transform.localPosition = new Vector3(-7, 0);
                                _progressbar.transform.localScale = new Vector3(0, 3.5f);
                                _taskScheduler.Add(f =>
                                {
                                    _progressbar.transform.localPosition = new Vector3(-7 * (1 - f), 0);
                                    _progressbar.transform.localScale = new Vector3(3.5f * f, 3.5f);
                                }, StepDuration);
                                break;
                            case Snake.Directions.Down:
                                _progressbar.transform.localPosition = new Vector3(0, 7);
                                _progressbar.transform.localScale = new Vector3(3.5f, 0);
                                _taskScheduler.Add(f =>
                                {
                                    _progressbar.transform.localPosition = new Vector3(0, 7 * (1 - f));
                                    _progressbar.transform.localScale = new Vector3(3.5f, 3.5f * f);
                                }, StepDuration);
                                break;
                            default:
                                break;
                        }
                        break;
                    default:
                        break;

                }
                // Stored after the visuals change; within this class only Blink reads it.
                _state = value;
            }
        }

        /// <summary>
        /// Cell color.
        /// </summary>
        public Color Color
        {
            set
            {
                // The selected marker is not tinted.
                _notAccessible.GetComponent<SpriteRenderer>().color = value;
                _progressbar.GetComponent<SpriteRenderer>().color = value;
            }
        }

        /// <summary>
        /// Cell direction.
        /// </summary>
        public Snake.Directions Direction { get { return _direction; } }
        /// <summary>
        /// Cell scheduler.
        /// </summary>
        public TaskScheduler Scheduler { get { return _taskScheduler; } set { _taskScheduler = value; } }

        /// <summary>
        /// Hides or shows selected items.
        /// </summary>
        public void Blink(bool visible)
        {
            // Only Passable and NotAccessible blink. In the two selected states the call does
            // nothing, so their markers and the animated bar stay steady.
            switch (_state)
            {
                case CellStates.Passable:
                    _selected.SetActive(visible);
                    break;
                case CellStates.NotAccessible:
                    _notAccessible.SetActive(visible);
                    break;
                default:
                    break;
            }
        }
    }
}
