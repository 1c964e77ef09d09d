/*
 * Tests here check the rules that the game tests rest on: TaskScheduler timing and control,
 * knock-outs and jumps, the cell UI around the post-LD snake, story and trigger ids, and how Core
 * counts rubies and grants achievements. They use the same Game harness, Host stepping and input
 * as GameTests, and several drive game objects directly instead of playing through.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Logic;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The rules that the jobs rest on.</summary>
    public class RuleTests
    {
        [Fact]
        public void TaskSchedulerRunsTasksTogetherUntilIfDoneAndObeysClearPauseAndItsUpdateType()
        {
            using var game = new Game(Snake.SnakeType.Original, new[] { "S." });
            var log = new List<string>();
            var scheduler = new GameObject("Scheduler").AddComponent<TaskScheduler>();
            // Two tasks run side by side and get the share of their duration done; IfDone holds
            // the next task until both end. The expected values match updates of 0.02 s, the fixed
            // step ClearScene sets: 0.02 / 0.04 gives 0.5 and 0.02 / 0.02 gives 1, and the long
            // task reaches 1 on the second update.
            scheduler.Add(f => log.Add("long " + f), 0.04f).Add(f => log.Add("short " + f), 0.02f)
                .IfDone().Add(() => log.Add("after both"));
            Host.Run(0.1f);
            Assert.Equal(new[] { "long 0.5", "short 1", "long 1", "after both" }, log);

            // Clear drops the delayed task, and while paused the newly added task waits through
            // 0.1 s without running.
            scheduler.Delay(1f).Add(() => log.Add("cleared"));
            scheduler.Clear();
            scheduler.Pause();
            scheduler.Add(() => log.Add("resumed"));
            Host.Run(0.1f);
            Assert.Equal(4, log.Count);
            scheduler.Resume();
            // Updating late, a 0.001 s step, too short for a fixed step, still runs the paused
            // task and the new one, in the order they were added.
            scheduler.UpdateType = TaskScheduler.UpdateTypes.Late;
            scheduler.Add(() => log.Add("late"));
            Host.Step(0.001f);
            Assert.Equal(new[] { "resumed", "late" }, log.Skip(4));

            var other = new GameObject("Other").AddComponent<TaskScheduler>();
            other.Add(() => log.Add("never"));
            // Both schedulers update late, so neither acts in the fixed steps of the 0.03 s frame;
            // in LateUpdate the global task destroys Other, and Host sends only to live
            // components, so Other's task must not log.
            TaskScheduler.Global.UpdateType = TaskScheduler.UpdateTypes.Late;
            other.UpdateType = TaskScheduler.UpdateTypes.Late;
            TaskScheduler.Global.Add(() => Object.Destroy(other.gameObject));
            Host.Step(0.03f);
            Assert.DoesNotContain("never", log);
        }

        /// <summary>
        /// Each key is held for 0.05 s and then released for 0.05 s, so the post-LD snake makes one
        /// move per key.
        /// </summary>
        private static void Moves(Game game, params string[] keys)
        {
            foreach (var key in keys)
            {
                game.Hold(0.05f, key);
                game.Run(0.05f);
            }
        }

        [Fact]
        public void TheSnakeIsKnockedOutByObstaclesAndItsBodyOnTheFloorButJumpsOverThem()
        {
            // Two moves right reach the 'o' at (0, 2, 0) and knock the snake out there.
            using (var game = new Game(Snake.SnakeType.PostLdVersion, new[] { "....", "....", "S.o." }))
            {
                game.Intro();
                Moves(game, "Horizontal", "Horizontal");
                Assert.Equal(game.Scene.Cell(0, 2, 0), game.Cell);
                Assert.Contains("Ko", game.Sounds);
            }
            using (var game = new Game(Snake.SnakeType.PostLdVersion, new[] { "....", "....", "S..." }))
            {
                game.Intro();
                // A square of four moves brings the snake back onto 'S', where its own body lies.
                Moves(game, "Horizontal", "Vertical", "-Horizontal", "-Vertical");
                Assert.Equal(game.Scene.Cell('S'), game.Cell);
                Assert.Contains("Ko", game.Sounds);
            }
            using (var game = new Game(Snake.SnakeType.PostLdVersion, new[] { "....", "....", "S...", "...." }))
            {
                game.Intro();
                // Right, right, up, up, left and down make the path cross itself; Fire1 with
                // CanElevate passes over the body at (0, 1, 1) and comes down on (0, 1, 0) without
                // a Ko.
                game.Snake.CanElevate = true;
                Moves(game, "Horizontal", "Horizontal", "Vertical", "Vertical", "-Horizontal", "-Vertical", "Fire1");
                Assert.Equal(game.Scene.Cell(0, 1, 1), game.Cell);
                Assert.True(game.Play(() => game.Cell == game.Scene.Cell(0, 1, 0), seconds: 0.4f));
                Assert.DoesNotContain("Ko", game.Sounds);
            }
            using (var game = new Game(Snake.SnakeType.PostLdVersion, new[] { "....", "S.oo" }))
            {
                game.Intro();
                // One jump clears the first 'o' but comes down on the second, at (0, 3, 0), and is
                // knocked out there.
                game.Snake.CanElevate = true;
                Moves(game, "Horizontal", "Fire1");
                Assert.DoesNotContain("Ko", game.Sounds);
                Assert.True(game.Play(() => game.Cell == game.Scene.Cell(0, 3, 0), seconds: 0.4f));
                Assert.Contains("Ko", game.Sounds);
            }
        }

        /// <summary>
        /// Reads a cell UI's own active state and its first three children, in the order Selected,
        /// Wall, Progress.
        /// </summary>
        private static (bool Cell, bool Selected, bool Wall, bool Progress) Shown(CellUI cellUi)
        {
            var children = Enumerable.Range(0, 3).Select(n => cellUi.transform.GetChild(n).gameObject.activeSelf).ToArray();
            return (cellUi.gameObject.activeSelf, children[0], children[1], children[2]);
        }

        [Fact]
        public void SnakeUIMarksWallsAndFreeCellsSelectsTheOneAheadAndBlinksWhileWaiting()
        {
            // The '#' lies to the right of 'S' and free space above it; CellUIs[0] is the left one
            // and stays hidden at the edge.
            using var game = new Game(Snake.SnakeType.PostLdVersion, new[] { "...", ".o.", "S#." });
            game.Intro();
            CellUI left = game.Scene.CellUIs[0], up = game.Scene.CellUIs[1], right = game.Scene.CellUIs[2];
            Assert.False(left.gameObject.activeSelf);
            Assert.Equal((true, false, true, true), Shown(right));
            Assert.Equal(new Color(1, 0, 0), right.transform.GetChild(1).GetComponent<SpriteRenderer>().color);
            var blinks = new HashSet<bool>();
            // Over 40 frames the selection on the cell above is seen both on and off, so it blinks
            // while the snake waits.
            for (var t = 0; t < 40; t++)
            {
                game.Step();
                blinks.Add(Shown(up).Selected);
            }
            Assert.Equal(2, blinks.Count);

            // After one move up, the cell above is selected and shows progress, the right one, now
            // the 'o' cell, is marked as a wall without progress, and CellUIs[3] is hidden.
            Moves(game, "Vertical");
            Assert.Equal((true, true, false, true), Shown(up));
            Assert.Equal((true, false, true, false), Shown(right));
            Assert.False(game.Scene.CellUIs[3].gameObject.activeSelf);
            game.Run(0.1f);
            Assert.InRange(up.transform.GetChild(2).localScale.y, 0.5f, 3.4f);
        }

        [Fact]
        public void GatesAndDecoSetsFireOnceTheStoryIgnoresIdsOutOfOrderAndAPermanentSetStays()
        {
            using var game = new Game();
            game.Intro();
            // The snake is paused so that only the fired ids change the scene.
            game.Snake.Pause();
            // The ids are fired directly on Core; 601 brings no dialogue, each trigger fired twice
            // acts once, giving one Switch sound, and the deco target shows.
            Core.Instance.Fire(601);
            Core.Instance.Fire(Example.Scene.GateTrigger);
            Core.Instance.Fire(Example.Scene.GateTrigger);
            Core.Instance.Fire(Example.Scene.DecoTrigger);
            Core.Instance.Fire(Example.Scene.DecoTrigger);
            game.Run(2f);
            Assert.Null(game.Dialogue);
            Assert.Single(game.Sounds, "Switch");
            Assert.True(game.Scene.DecoTarget.activeSelf);
            // Permananet, spelled as it stands, keeps the deco target through a field reset, while
            // the gate trigger can fire again after it and gives a second Switch.
            game.Scene.DecoSet.Permananet = true;
            game.Scene.Fields[0].Reset();
            Assert.True(game.Scene.DecoTarget.activeSelf);
            Core.Instance.Fire(Example.Scene.GateTrigger);
            game.Step();
            Assert.Equal(2, game.Sounds.Count(s => s == "Switch"));
            // 201 then starts the dialogue that begins with the Loooong line.
            Core.Instance.Fire(201);
            game.Run(1f);
            Assert.StartsWith("Princess in danger\n  Loooong", game.Dialogue);
        }

        [Fact]
        public void CoreCountsEachRubyOnceKeepsTheSavedSetOnAKnockOutAndGrantsAchievementsByShare()
        {
            using var game = new Game();
            // Core is driven directly with items of the default scene, without playing to them.
            game.Run(0.1f);
            var core = Core.Instance;
            Item bush = game.Scene.Cell('r').Item, mug = game.Scene.Cell('m').Item, plain = game.Scene.Cell('b').Item;
            core.GameFinished();
            Assert.Equal((false, false), (core.GoldAchieved, core.SilverAchieved));
            core.Collected(bush);
            core.Collected(plain);
            // Two items are collected before saving at 'P' and one after; with everything counted,
            // gold and silver are both granted.
            core.SaveAndSetSpawnPoint(game.Scene.Cell('P'), Snake.Directions.Up);
            core.Collected(mug);
            core.GameFinished();
            Assert.Equal((true, true), (core.GoldAchieved, core.SilverAchieved));
            // The knock-out drops what came after the save: the counter reads 1, collecting the
            // first item again creates no new RubyEffect, and only silver is granted.
            core.SnakeIsKo();
            Assert.Equal("1", game.Scene.RubyText.text);
            var effects = Object.FindObjectsOfType<Assets.Scripts.Effects.RubyEffect>().Length;
            core.Collected(bush);
            Assert.Equal(effects, Object.FindObjectsOfType<Assets.Scripts.Effects.RubyEffect>().Length);
            core.GameFinished();
            Assert.Equal((false, true), (core.GoldAchieved, core.SilverAchieved));
            // The spawn point moved with the saved direction Up, and only one exists.
            Assert.Equal(Snake.Directions.Up, Object.FindObjectOfType<SpawnPoint>().StartDirection);
            Assert.Single(Object.FindObjectsOfType<SpawnPoint>());
        }
    }
}
