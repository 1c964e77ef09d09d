/*
 * Runs a game's scripted story as a MonoBehaviour singleton that sorts numbered trigger events
 * into cutscenes or passes them on to the game fields. Fire first offers each trigger to
 * StoryUpdate, where the private _progress counter picks the one trigger id the story listens for
 * at its current stage. A matching cutscene pauses the snake, chains dialogue lines on a
 * TaskScheduler added in Awake, waits for a fresh Fire1 press between lines, and resumes the
 * snake. HaveFun queues the opening sequence on that same scheduler. Reset rebuilds the fields
 * cached in Start and restarts the snake, but only while the scheduler is idle.
 */
using Assets.Scripts.Effects;
using UnityEngine;

namespace Assets.Scripts.Logic
{
    public class Chapter : MonoBehaviour
    {
        /// <summary>
        /// Seconds Reset waits before rebuilding the level. The inspector slider keeps it between 0
        /// and 3.
        /// </summary>
        [Range(0f, 3f)]
        public float ResetDelay;

        /// <summary>
        /// Turned on at the very end of the story when Core reports silver but not gold.
        /// </summary>
        public GameObject Achievement1;
        /// <summary>
        /// Turned on at the end of the story when Core reports gold. Gold is checked first, so this
        /// one wins over Achievement1.
        /// </summary>
        public GameObject Achievement2;
        /// <summary>
        /// Created in Awake. Every cutscene and the pending reset are queued here, and Reset reads
        /// its open-task count to decide whether it may run.
        /// </summary>
        private TaskScheduler _taskScheduler;

        #region singleton

        /// <summary>
        /// The first Chapter found or created by Instance. It is never cleared or replaced
        /// afterwards.
        /// </summary>
        private static Chapter _instance;

        /// <summary>
        /// Lazy accessor. It returns the cached instance, otherwise adopts a Chapter already in the
        /// scene, otherwise builds one on a new GameObject.
        /// </summary>
        public static Chapter Instance
        {
            get
            {
                if (_instance != null) return _instance;
                // If the scene has no Chapter, AddComponent on a fresh active GameObject runs
                // Awake at once, so the new instance has its scheduler before it is returned.
                var instance = FindObjectOfType<Chapter>() ?? new GameObject().AddComponent<Chapter>();
                if (_instance == null) _instance = instance;
                // This only runs on the first access that fills _instance, because later accesses
                // return early.
                _instance.gameObject.name = typeof (Chapter).Name + "(Singleton)";
                return _instance;
            }
        }

        #endregion

        /// <summary>
        /// Filled once in Start with every GameField present at that time. Reset and Fire both walk
        /// this array.
        /// </summary>
        private GameField[] _gameFields;

        /// <summary>
        /// Story stage, starting at 0. Each switch case accepts one specific trigger id, and stage
        /// 4 accepts either of two, then moves up by one. After stage 11 it reaches 12, where no
        /// case matches, so only the -1000 trigger is still handled.
        /// </summary>
        private int _progress;
        /// <summary>
        /// Set at stage 5 and copied to the snake by Reset, so the elevate ability survives
        /// restarts once it has been earned.
        /// </summary>
        public bool ElevateAchieved;
        /// <summary>
        /// Padding in seconds that cutscenes wait before showing the first line and after hiding
        /// the box, before the snake resumes.
        /// </summary>
        public float DialogBoxVisibilityDelay;
        /// <summary>
        /// Edge-detection state for IsConfirmed. It stays true from the press that confirmed a line
        /// until Fire1 drops below 1.
        /// </summary>
        private bool _buttonsDown;

        /// <summary>
        /// Intro sequence. The scene is hidden right away, and all later steps are queued on the
        /// scheduler, so this returns before any of them run. The snake is placed first, then come
        /// three princess-and-Long exchanges spaced by 2-second gaps, then a blend back in, and
        /// finally the snake resumes.
        /// </summary>
        public void HaveFun()
        {
            // Hiding the scene first means the snake is placed and the opening dialogue plays
            // while the level is not visible. The scene only reappears near the end of the chain
            // through BlendIn.
            BlendSpot.Instance.HideScene();

            _taskScheduler.Add(() =>
            {
                // Placed as the first queued task. It uses whichever SpawnPoint FindObjectOfType
                // returns first.
                Snake.Instance.StartAt(FindObjectOfType<SpawnPoint>());
            })
                .Delay(2f).Add(() =>
                {
                    DialogueBox.Instance.Show("Princess in danger 4:15 am\n  Long... Long wake up!");
                })
                .Wait(IsConfirmed).Add(() =>
                {
                    DialogueBox.Instance.Show("Long 4:15 am\n  ...");
                })
                .Wait(IsConfirmed).Add(DialogueBox.Instance.Hide)

                .Delay(2f).Add(() =>
                {
                    DialogueBox.Instance.Show("Princess in danger 5:45 am\n  Long... Long please help me! ");
                })
                .Wait(IsConfirmed).Add(() =>
                {
                    DialogueBox.Instance.Show("Long 5:45 am\n  argh");
                })
                .Wait(IsConfirmed).Add(DialogueBox.Instance.Hide)

                .Delay(2f).Add(() =>
                {
                    DialogueBox.Instance.Show("Princess in danger 8:03 am\n  HELP! LONG! HELP!");
                })
                .Wait(IsConfirmed).Add(() =>
                {
                    DialogueBox.Instance.Show("Long 8:03 am\n  arrrgh G%$!# D§%!$ \n  ok ok i'm on my way");
                })
                .Wait(IsConfirmed).Add(DialogueBox.Instance.Hide)
                .Delay(1f).Add(() => { BlendSpot.Instance.BlendIn(); })
                .Delay(1f).Add(DialogueBox.Instance.Hide)
                .Delay(DialogBoxVisibilityDelay).Add(Snake.Instance.Resume);
        }

        /// <summary>
        /// Schedules a level rebuild after ResetDelay seconds. Calling this again while that
        /// rebuild is pending does not queue a second one.
        /// </summary>
        public void Reset()
        {
            // Any open task means a cutscene or an earlier reset is in progress. The request is
            // dropped, not deferred, so a reset asked for mid-dialogue never happens.
            if (_taskScheduler.NumberOfOpenTasks != 0) return;
            // The rebuild runs as one scheduled task. It counts as an open task until it runs,
            // which is what blocks repeated calls.
            _taskScheduler.Delay(ResetDelay)
                .Add(() =>
                {
                    // Fields are reset before the snake is placed, so the snake starts on freshly
                    // restored cells.
                    foreach (var gameField in _gameFields)
                    {
                        gameField.Reset();
                    }
                    // The snake is reset, placed at a spawn point, and resumed, in that order.
                    // StartAt has to run before Resume so movement begins from the spawn cell.
                    Snake.Instance.Reset();
                    Snake.Instance.StartAt(FindObjectOfType<SpawnPoint>());
                    Snake.Instance.Resume();
                    // Reapplies the elevate ability earned in the story, because the snake reset
                    // may have cleared it.
                    Snake.Instance.CanElevate = ElevateAchieved;
                    // Uses the cell StartAt just assigned, so Core is told which field the snake
                    // now stands in.
                    Core.Instance.EnterGameField(Snake.Instance.CurrentCell.GameField);
                });
        }

        /// <summary>
        /// Routes a trigger id. The story consumes it when it fits the current stage, otherwise
        /// every cached field receives it. For example, at stage 0 the first 201 plays a cutscene
        /// and reaches no field, and a later 201 goes to the fields because the stage is then 1.
        /// </summary>
        public void Fire(int triggerId)
        {
            // A consumed trigger stops here, so game fields never react to triggers the story
            // used.
            if (StoryUpdate(triggerId)) return;

            foreach (var gameField in _gameFields)
            {
                gameField.Fire(triggerId);
            }
        }

        /// <summary>
        /// Returns true when the trigger started a story step, meaning the caller must not forward
        /// it. Only the case for the current _progress is checked, then the -1000 special case. Any
        /// other id returns false.
        /// </summary>
        private bool StoryUpdate(int triggerId)
        {
            // Each case checks for its expected id and otherwise breaks out, leaving the trigger
            // for the -1000 check and then for the game fields.
            switch (_progress)
            {
                case 0:
                    // Stage 0 expects 201: a short wake-up exchange.
                    if (triggerId == 201)
                    {
                        // Pausing happens immediately. The matching Resume is the last queued
                        // task, so the snake stays still until every line is confirmed.
                        Snake.Instance.Pause();
                        _taskScheduler
                            .Delay(DialogBoxVisibilityDelay)
                            .Add(() => DialogueBox.Instance.Show("Princess in danger\n  Loooong..."))
                            .Wait(IsConfirmed)
                            .Add(() => DialogueBox.Instance.Show("Long\n  WHAAAAAAAAAT?!"))
                            .Wait(IsConfirmed)
                            .Add(DialogueBox.Instance.Hide)
                            .Delay(DialogBoxVisibilityDelay)
                            .Add(Snake.Instance.Resume);
                        // The stage advances as soon as the cutscene is queued, not when it ends.
                        // The next stage's trigger can therefore match while dialogue is still
                        // pending.
                        _progress++;
                        return true;
                    }
                    break;

                case 1:
                    // Stage 1 expects 601: the first conversation with Snake.
                    if (triggerId == 601)
                    {
                        Snake.Instance.Pause();
                        // The exclamation mark appears at once. The first line waits the usual
                        // padding plus 0.4 seconds, giving the mark time on screen.
                        _taskScheduler.Add(() => ExclamationPoint.Instance.Show())
                            .Delay(DialogBoxVisibilityDelay + 0.4f)
                            .Add(() => DialogueBox.Instance.Show("Snake\n  Ah Long! I hate those screaming\n  princesses in the morning"))
                            .Wait(IsConfirmed)
                            .Add(() => DialogueBox.Instance.Show("Snake\n  maybe this time she is in real\n  danger"))
                            .Wait(IsConfirmed)
                            .Add(() => DialogueBox.Instance.Show("Long\n  me too! are you going to help her? "))
                            .Wait(IsConfirmed)
                            .Add(() => DialogueBox.Instance.Show("Snake\n  Me? No... i really dont care. You?"))
                            .Wait(IsConfirmed)
                            .Add(() => DialogueBox.Instance.Show("Long\n  not a bit but i will find\n  and talk to her."))
                            .Wait(IsConfirmed)
                            .Add(() => DialogueBox.Instance.Show("Snake\n  Good Idea! Go grab the Sword\n  in the Woods and say Greetings"))
                            .Wait(IsConfirmed)
                            .Add(() => DialogueBox.Instance.Show("Snake\n  by the way... why are you always\n  wear this funny hat?"))
                            .Wait(IsConfirmed)
                            .Add(() => DialogueBox.Instance.Show("Long\n  why are you living in a box?"))
                            .Wait(IsConfirmed)
                            .Add(() => DialogueBox.Instance.Show("Snake\n  ..."))
                            .Wait(IsConfirmed)
                            .Add(DialogueBox.Instance.Hide)
                            .Delay(DialogBoxVisibilityDelay)
                            .Add(Snake.Instance.Resume);
                        _progress++;
                        return true;
                    }
                    break;
                case 2:
                    // Stage 2 expects 702: the statue and floor switch remark.
                    if (triggerId == 702)
                    {
                        Snake.Instance.Pause();
                        _taskScheduler
                            .Delay(DialogBoxVisibilityDelay)
                            .Add(() => DialogueBox.Instance.Show("Mysterious Voice\n  A Statue blocking your way"))
                            .Wait(IsConfirmed)
                            .Add(() => DialogueBox.Instance.Show("Mysterious Voice\n  and a mysterious\n  switch on the floor"))
                            .Wait(IsConfirmed)
                            .Add(() => DialogueBox.Instance.Show("Mysterious Voice\n  what are you going to do\n  with that information?"))
                            .Wait(IsConfirmed)
                            .Add(() => DialogueBox.Instance.Show("Long\n  at best... nothing!"))
                            .Wait(IsConfirmed)
                            .Add(DialogueBox.Instance.Hide)
                            .Delay(DialogBoxVisibilityDelay)
                            .Add(Snake.Instance.Resume);
                        _progress++;
                        return true;
                    }
                    break;
                case 3:
                    // Stage 3 expects 1001: the sword is announced.
                    if (triggerId == 1001)
                    {
                        Snake.Instance.Pause();
                        _taskScheduler
                            .Delay(DialogBoxVisibilityDelay)
                            .Add(() => DialogueBox.Instance.Show("Mysterious Voice\n  THERE IT IS!\n  The Magical Sword!"))
                            .Wait(IsConfirmed)
                            .Add(() => DialogueBox.Instance.Show("Long\n  oh boy..."))
                            .Wait(IsConfirmed)
                            .Add(DialogueBox.Instance.Hide)
                            .Delay(DialogBoxVisibilityDelay)
                            .Add(Snake.Instance.Resume);
                        _progress++;
                        return true;
                    }
                    break;
                case 4:
                    // Stage 4 takes either 1002, the pull-it-out exchange, or 1003, a one-line
                    // dismissal. Whichever fires first advances the stage, and the other id is
                    // then no longer handled here.
                    if (triggerId == 1002)
                    {
                        Snake.Instance.Pause();
                        _taskScheduler
                            .Delay(DialogBoxVisibilityDelay)
                            .Add(() => DialogueBox.Instance.Show("Mysterious Voice\n  Go get it! its yours!"))
                            .Wait(IsConfirmed)
                            .Add(() => DialogueBox.Instance.Show("Mysterious Voice\n  grab it with your mighty hands\n  and pull it out!!"))
                            .Wait(IsConfirmed)
                            .Add(() => DialogueBox.Instance.Show("Long\n  are you kidding me"))
                            .Wait(IsConfirmed)
                            .Add(() => DialogueBox.Instance.Show("Mysterious Voice\n  Do it! use your hands!!!"))
                            .Wait(IsConfirmed)
                            .Add(() => DialogueBox.Instance.Show("Long\n  hrrrm..."))
                            .Wait(IsConfirmed)
                            .Add(DialogueBox.Instance.Hide)
                            .Delay(DialogBoxVisibilityDelay)
                            .Add(Snake.Instance.Resume);
                        _progress++;
                        return true;
                    }
                    else if (triggerId == 1003)
                    {
                        // The alternative path moves to stage 5 just like 1002, so the two lead to
                        // the same next stage.
                        Snake.Instance.Pause();
                        _taskScheduler
                            .Delay(DialogBoxVisibilityDelay)
                            .Add(() => DialogueBox.Instance.Show("Long\n  Sword... who needs a sword\n  anyways"))
                            .Wait(IsConfirmed)
                            .Add(DialogueBox.Instance.Hide)
                            .Delay(DialogBoxVisibilityDelay)
                            .Add(Snake.Instance.Resume);
                        _progress++;
                        return true;
                    }
                    break;
                case 5:
                    // Stage 5 expects 602: the second conversation with Snake, which unlocks
                    // elevating.
                    if (triggerId == 602)
                    {
                        Snake.Instance.Pause();
                        // The ability is granted at once, before the dialogue plays, and recorded
                        // in ElevateAchieved so Reset can restore it.
                        Snake.Instance.CanElevate = ElevateAchieved = true;

                        _taskScheduler
                            .Add(() => ExclamationPoint.Instance.Show())
                            .Delay(DialogBoxVisibilityDelay + 0.4f)
                            .Add(() => DialogueBox.Instance.Show("Snake\n  awe i see! you couldnt\n  pull it out either"))
                            .Wait(IsConfirmed)
                            .Add(() => DialogueBox.Instance.Show("Long\n  ..."))
                            .Wait(IsConfirmed)
                            .Add(() => DialogueBox.Instance.Show("Long\n  ...i've done something terrible\n  in an earlier life"))
                            .Wait(IsConfirmed)
                            .Add(() => DialogueBox.Instance.Show("Snake\n  If you happy\n  and you know it..."))
                            .Wait(IsConfirmed)
                            .Add(() => DialogueBox.Instance.Show("Long\n  Shut up!"))
                            .Wait(IsConfirmed)
                            .Add(() => DialogueBox.Instance.Show("Snake\n  What really helps\n  press the action key"))
                            .Wait(IsConfirmed)
                            .Add(() => DialogueBox.Instance.Show("Snake\n  You can jump!"))
                            .Delay(0.3f)
                            .Wait(IsConfirmed)
                            .Add(() => DialogueBox.Instance.Show("Snake\n  Over stones and stuff \n  even yourself!"))
                            .Wait(IsConfirmed)
                            .Add(() => DialogueBox.Instance.Show("Long\n  Why waiting with\n  informations like that..."))
                            .Wait(IsConfirmed)
                            .Add(DialogueBox.Instance.Hide)
                            .Delay(DialogBoxVisibilityDelay)
                            .Add(Snake.Instance.Resume);
                        _progress++;
                        return true;
                    }
                    break;
                case 6:
                    // Stage 6 expects 1501: a reminder that jumping is possible.
                    if (triggerId == 1501)
                    {
                        Snake.Instance.Pause();
                        _taskScheduler
                            .Delay(DialogBoxVisibilityDelay)
                            .Add(() => DialogueBox.Instance.Show("Snake\n  Dont forget Long...\n  you can jump!"))
                            .Delay(0.3f)
                            .Wait(IsConfirmed)
                            .Add(DialogueBox.Instance.Hide)
                            .Delay(DialogBoxVisibilityDelay)
                            .Add(Snake.Instance.Resume);
                        _progress++;
                        return true;
                    }
                    break;
                case 7:
                    // Stage 7 expects 1901: a taunt from the princess.
                    if (triggerId == 1901)
                    {
                        Snake.Instance.Pause();
                        _taskScheduler
                            .Delay(DialogBoxVisibilityDelay)
                            .Add(() => DialogueBox.Instance.Show("Princess in danger\n  Long! Long!\n  what takes you so long?"))
                            .Wait(IsConfirmed)
                            .Add(() => DialogueBox.Instance.Show("Long\n  haha funny..."))
                            .Wait(IsConfirmed)
                            .Add(() => DialogueBox.Instance.Show("Long\n  Not!"))
                            .Wait(IsConfirmed)
                            .Add(DialogueBox.Instance.Hide)
                            .Delay(DialogBoxVisibilityDelay)
                            .Add(Snake.Instance.Resume);
                        _progress++;
                        return true;
                    }
                    break;
                case 8:
                    // Stage 8 expects 2001, which starts the ending: player input is turned off
                    // and the game is reported finished, without a dialogue.
                    if (triggerId == 2001)
                    {
                        // From here on the snake is steered by the story through MoveUp and
                        // MoveRight calls, not by the player.
                        Snake.Instance.InputDisabled = true;

                        // Only the PostLdVersion snake slows to 0.4-second steps and turns up
                        // here. Step duration is changed between Pause and Resume. The Original
                        // type keeps its current heading and speed.
                        if (Snake.Instance.Type == Snake.SnakeType.PostLdVersion)
                        {
                            Snake.Instance.Pause();
                            Snake.Instance.StepDuration = 0.4f;
                            Snake.Instance.Resume();
                            Snake.Instance.MoveUp();
                        }

                        // The snake UI is hidden for the scripted ending.
                        SnakeUI.Instance.gameObject.SetActive(false);

                        Core.Instance.GameFinished();
                        _progress++;
                        return true;
                    }
                    break;
                case 9:
                    // Stage 9 expects 2002 and only turns the snake right, with no pause or
                    // dialogue.
                    if (triggerId == 2002)
                    {
                        Snake.Instance.MoveRight();
                        _progress++;
                        return true;
                    }
                    break;
                case 10:
                    // Stage 10 expects 2003: the princess scene, after which the snake is steered
                    // on.
                    if (triggerId == 2003)
                    {
                        Snake.Instance.Pause();
                        _taskScheduler
                            .Delay(DialogBoxVisibilityDelay)
                            .Add(() => DialogueBox.Instance.Show("Princess in danger\n  Finally!\n  i'm waiting all day."))
                            .Wait(IsConfirmed)
                            .Add(() => DialogueBox.Instance.Show("Long\n  so what is it?"))
                            .Wait(IsConfirmed)
                            .Add(() => DialogueBox.Instance.Show("princess in not so danger\n  can you hand me the book\n  on top of the shelf"))
                            .Wait(IsConfirmed)
                            .Add(() => DialogueBox.Instance.Show("princess in not so danger\n  i have no arms so i cant grab it"))
                            .Wait(IsConfirmed)
                            .Add(() => DialogueBox.Instance.Show("Long\n  ...this is not my day"))
                            .Wait(IsConfirmed)
                            .Add(DialogueBox.Instance.Hide)
                            .Delay(DialogBoxVisibilityDelay)
                            .Add(() =>
                            {
                                // The exit direction depends on snake type: right for Original,
                                // down for any other type. Resume runs after the turn, so movement
                                // continues in the new direction.
                                if (Snake.Instance.Type == Snake.SnakeType.Original)
                                {
                                    Snake.Instance.MoveRight();
                                }
                                else
                                {
                                    Snake.Instance.MoveDown();
                                }
                                Snake.Instance.Resume();
                            });
                        _progress++;
                        return true;
                    }
                    break;
                case 11:
                    // Stage 11 expects 2004: the closing sequence. It ends by possibly showing an
                    // achievement.
                    if (triggerId == 2004)
                    {
                        Snake.Instance.Pause();

                        // The closing dialogue is queued only inside the BlendOut callback, so it
                        // starts after the blend finishes. _progress still advances immediately.
                        BlendSpot.Instance.BlendOut(() =>
                        {
                            // The opening delay is 1 second plus the padding. Later, the hide step
                            // is followed by two delays in a row, padding plus 1 second plus
                            // padding, before the next line.
                            _taskScheduler
                            .Delay(1f + DialogBoxVisibilityDelay)
                            .Add(() => DialogueBox.Instance.Show("\n                    next day"))
                            .Wait(IsConfirmed)
                            .Delay(DialogBoxVisibilityDelay)
                            .Add(DialogueBox.Instance.Hide)
                            .Delay(DialogBoxVisibilityDelay)
                            .Delay(1f + DialogBoxVisibilityDelay)
                            .Add(() => DialogueBox.Instance.Show("Princess in danger (again)\n  long! Looong! heeeeelp!"))
                            .Wait(IsConfirmed)
                            .Add(() => DialogueBox.Instance.Show("Long\n  yeah... sure..."))
                            .Wait(IsConfirmed)
                            .Add(DialogueBox.Instance.Hide)
                            .Delay(2f)
                            .Add(() => DialogueBox.Instance.Show("\n                    the end"))
                            .Wait(IsConfirmed)
                            .Add(DialogueBox.Instance.Hide)
                            .Delay(DialogBoxVisibilityDelay)
                            .Add(() =>
                            {
                                // Gold is checked before silver, so at most one achievement object
                                // is activated. If neither is reported, nothing is shown.
                                if (Core.Instance.GoldAchieved)
                                {
                                    Achievement2.SetActive(true);
                                }
                                else if (Core.Instance.SilverAchieved)
                                {
                                    Achievement1.SetActive(true);
                                }
                            });
                        });

                        _progress++;
                        return true;
                    }
                    break;
            }

            // Handled at any stage and even after the story has ended. It is reached only when the
            // current stage did not consume the trigger. It returns true so the fields do not see
            // it, but the stage does not change.
            if (triggerId == -1000)
            {
                Snake.Instance.Pause();
                _taskScheduler
                    .Delay(DialogBoxVisibilityDelay)
                    .Add(() => DialogueBox.Instance.Show("Link\n  yes! only 199 Rubies to go for my\n  new snes."))
                    .Wait(IsConfirmed)
                    .Add(DialogueBox.Instance.Hide)
                    .Delay(DialogBoxVisibilityDelay)
                    .Add(Snake.Instance.Resume);
                return true;
            }

            return false;
        }

        /// <summary>
        /// The scheduler is added to this same GameObject here, so it exists before Start and
        /// before any story call.
        /// </summary>
        private void Awake()
        {
            _taskScheduler = gameObject.AddComponent<TaskScheduler>();
        }

        /// <summary>
        /// Fields are gathered in Start, not Awake, after every object's Awake has run. Fields
        /// created later are not part of the array.
        /// </summary>
        private void Start()
        {
            _gameFields = FindObjectsOfType<GameField>();
        }

        /// <summary>
        /// Wait predicate for dialogue steps, polled by the scheduler. It returns true only on the
        /// check where Fire1 goes from released to above 0, then stays false until the axis falls
        /// below 1 and a new press arrives. For example, with the axis at 1 over several frames,
        /// the first frame returns true and the rest return false; after the axis drops to 0, the
        /// next press confirms again.
        /// </summary>
        private bool IsConfirmed()
        {
            // While not armed, any positive Fire1 value counts as a new press.
            if (!_buttonsDown)
            {
                if (Input.GetAxis("Fire1") > 0)
                {
                    _buttonsDown = true;
                    return true;
                }
            }
            else if (Input.GetAxis("Fire1") < 1)
            {
                // Re-arms as soon as the axis drops below 1, so the next rising value can confirm
                // the following line.
                _buttonsDown = false;
            }
            return false;
        }

    }
}
