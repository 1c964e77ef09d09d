using System.Linq;
using Assets.Scripts.Effects;
using Assets.Scripts.Logic;
using Assets.Scripts.Utility.Modifier;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>One test a job of the game, on scenes built by the example's scene code.</summary>
    public class GameTests
    {
        /// <summary>
        /// Three rows with one 'o' at Cell(0, 3, 1), the cell the original snake jumps over in the
        /// second test.
        /// </summary>
        private static readonly string[] Open = { "......", "...o..", "S....." };

        [Fact]
        public void IntroHidesTheSceneShowsTheWakeUpDialoguesOnFire1AndStartsTheSnake()
        {
            // No layout is given, so Game passes null to Scene.Build and the default scene is
            // built.
            using var game = new Game();
            game.Run(0.05f);
            // 0.05 s in, the blend image already hides the scene, and the snake sits on 'S' facing
            // right before any dialogue.
            Assert.True(game.Scene.BlendSpot.BlendImage.gameObject.activeSelf);
            Assert.Equal(game.Scene.Cell('S'), game.Cell);
            Assert.Equal(Snake.Directions.Right, game.Snake.Direction);
            game.Run(3f);
            // After 3 s the first dialogue shows; another 3 s without Fire1 adds none, so each
            // dialogue waits to be confirmed.
            Assert.StartsWith("Princess in danger 4:15 am", game.Dialogue);
            game.Run(3f);
            Assert.Single(game.Dialogues);
            game.Intro();
            // Intro confirms each dialogue with Fire1; every text is compared up to its ' am', so
            // all six must come in exactly this order.
            Assert.Equal(new[] { "Princess in danger 4:15", "Long 4:15", "Princess in danger 5:45", "Long 5:45",
                "Princess in danger 8:03", "Long 8:03" }, game.Dialogues.Select(d => d.Substring(0, d.IndexOf(" am"))));
            Assert.False(game.Scene.BlendSpot.BlendImage.gameObject.activeSelf);
            Assert.True(game.Scene.RubyText.gameObject.activeSelf);
            // Once the scene is shown, the original snake leaves on its own and reaches 'A' within
            // a second.
            Assert.True(game.Play(() => game.Cell == game.Scene.Cell('A'), seconds: 1));
        }

        [Fact]
        public void TheOriginalSnakeStepsTurnsOnFire1AndFire2AndJumpsOnBoth()
        {
            using var game = new Game(Snake.SnakeType.Original, Open);
            game.Intro();
            // Each Play below allows 0.4 s for the next cell; Fire1 turns the heading up and Fire2
            // turns it back to the right.
            Assert.True(game.Play(() => game.Cell == game.Scene.Cell(0, 1, 0), seconds: 0.4f));
            game.Hold(0.1f, "Fire1");
            Assert.True(game.Play(() => game.Cell == game.Scene.Cell(0, 1, 1), seconds: 0.4f));
            Assert.Equal(Snake.Directions.Up, game.Snake.Direction);
            game.Hold(0.1f, "Fire2");
            Assert.True(game.Play(() => game.Cell == game.Scene.Cell(0, 2, 1), seconds: 0.4f));
            Assert.Equal(Snake.Directions.Right, game.Snake.Direction);
            // CanElevate is set directly so the jump needs no item; holding both buttons at once
            // jumps instead of turning.
            game.Snake.CanElevate = true;
            game.Hold(0.1f, "Fire1", "Fire2");
            // The snake passes (0, 3, 1), Open's 'o', in the air and carries on to (0, 4, 1) with
            // no Ko sound.
            Assert.True(game.Play(() => game.Cell == game.Scene.Cell(0, 3, 1), seconds: 0.4f));
            Assert.True(game.Play(() => game.Cell == game.Scene.Cell(0, 4, 1), seconds: 0.4f));
            Assert.DoesNotContain("Ko", game.Sounds);
        }

        [Fact]
        public void ThePostLdSnakeWaitsForAKeyMovesAtOnceThenEveryStepAndJumpsOnFire1()
        {
            // The bottom row has an 'o' at (0, 4, 0) and the top row a '#' at (0, 5, 2), two cells
            // above (0, 5, 0).
            using var game = new Game(Snake.SnakeType.PostLdVersion, new[] { ".....#", "......", "S...o." });
            game.Intro();
            // A whole second without input after the intro leaves the snake on 'S' with its cell
            // UI shown.
            game.Run(1f);
            Assert.Equal(game.Scene.Cell('S'), game.Cell);
            Assert.True(game.Scene.SnakeUI.gameObject.activeSelf);
            // A 0.05 s hold moves one cell at once, checked right after with no extra play.
            game.Hold(0.05f, "Horizontal");
            Assert.Equal(game.Scene.Cell(0, 1, 0), game.Cell);
            game.Hold(0.05f, "Vertical");
            Assert.Equal(game.Scene.Cell(0, 1, 1), game.Cell);
            // With no key held, the snake keeps stepping in its last direction, from (0, 1, 1) to
            // (0, 1, 2).
            Assert.True(game.Play(() => game.Cell == game.Scene.Cell(0, 1, 2), seconds: 0.4f));
            game.Hold(0.05f, "Horizontal");
            game.Hold(0.05f, "-Vertical");
            Assert.True(game.Play(() => game.Cell == game.Scene.Cell(0, 2, 0), seconds: 0.4f));
            game.Hold(0.05f, "Horizontal");
            game.Snake.CanElevate = true;
            // Fire1 with CanElevate puts the snake on (0, 4, 0), the 'o' cell, straight away; it
            // comes down past it at (0, 5, 0) without a Ko.
            game.Hold(0.05f, "Fire1");
            Assert.Equal(game.Scene.Cell(0, 4, 0), game.Cell);
            Assert.True(game.Play(() => game.Cell == game.Scene.Cell(0, 5, 0), seconds: 0.4f));
            Assert.DoesNotContain("Ko", game.Sounds);
            // Turning up toward the '#' gives a Ko within 0.4 s, and within 1.2 s more the snake
            // is back on 'S'.
            game.Hold(0.05f, "Vertical");
            Assert.True(game.Play(() => game.Sounds.Contains("Ko"), seconds: 0.4f));
            Assert.True(game.Play(() => game.Cell == game.Scene.Cell('S'), seconds: 1.2f));
            // The axis is already down during a 0.001 s frame, which adds no 0.02 s fixed step;
            // the hold that follows must still end with the snake one cell on, at (0, 1, 0).
            Host.SetAxis("Horizontal", 1);
            Host.Step(0.001f); // a frame with no fixed step
            game.Hold(0.05f, "Horizontal");
            Assert.Equal(game.Scene.Cell(0, 1, 0), game.Cell);
            // The third child of CellUIs[2] is what RuleTests.Shown reads as the progress mark.
            Assert.True(game.Scene.CellUIs[2].transform.GetChild(2).gameObject.activeSelf);
        }

        [Fact]
        public void AKnockOutHidesSnakeUIThenResetsTheFieldsAndRestartsOnTheSpawnPoint()
        {
            // The original snake runs right from 'S' into the '#' at (0, 2, 0).
            using var game = new Game(Snake.SnakeType.Original, new[] { "S.#..." });
            game.Intro();
            Assert.True(game.Play(() => game.Sounds.Contains("Ko"), seconds: 1f));
            Assert.True(game.Snake.GetComponent<Animator>().GetTrigger("Ko"));
            Assert.False(game.Scene.SnakeUI.gameObject.activeSelf);
            // The body left on (0, 1, 0) stays until the reset: at 0.9 s the snake still sits on
            // (0, 2, 0), by 1.1 s it is back on 'S' and the body is gone.
            Assert.Equal(1, game.Scene.Cell(0, 1, 0).NumberOfSnakeBodies);
            game.Run(0.9f);
            Assert.Equal(game.Scene.Cell(0, 2, 0), game.Cell);
            game.Run(0.2f);
            Assert.Equal(game.Scene.Cell('S'), game.Cell);
            Assert.Equal(0, game.Scene.Cell(0, 1, 0).NumberOfSnakeBodies);
            // Assert.Single with a value checks that Forest was played exactly once, so the
            // restart does not start the music again.
            Assert.Single(game.Sounds, "Forest");
            Assert.True(game.Play(() => game.Cell == game.Scene.Cell(0, 1, 0), seconds: 0.4f));
        }

        [Fact]
        public void BushesAndMugsAreEatenAndEachRubyIsCountedWithItsEffect()
        {
            // The three items lie on (0, 1, 0), (0, 2, 0) and (0, 3, 0), in the order of the row.
            using var game = new Game(Snake.SnakeType.Original, new[] { "Srbm.." });
            game.Intro();
            // The first BerryCollect comes from the 'r' item; its object is hidden, and one frame
            // later a RubyEffect exists and the counter reads 1.
            Assert.True(game.Play(() => game.Sounds.Contains("BerryCollect"), seconds: 0.4f));
            Assert.False(game.Scene.Cell('r').Item.gameObject.activeSelf);
            game.Step();
            var effect = Object.FindObjectOfType<RubyEffect>();
            var start = effect.transform.position;
            Assert.Equal("1", game.Scene.RubyText.text);
            game.Run(0.4f);
            // The effect rises over 0.4 s, switches to the ShinyRuby sprite once RubyCollected
            // plays, and a dialogue starting with Link follows.
            Assert.True(effect.transform.position.y > start.y);
            Assert.True(game.Play(() => game.Sounds.Contains("RubyCollected")));
            Assert.Equal("ShinyRuby", effect.GetComponent<SpriteRenderer>().sprite.name);
            Assert.StartsWith("Link", game.Dialogues.Last());
            Assert.True(game.Play(() => game.Sounds.Contains("Item")));
            // Filtering keeps only these two names, so music and other sounds do not disturb the
            // order check.
            Assert.Equal(new[] { "BerryCollect", "BerryCollect", "Item" },
                game.Sounds.Where(s => s == "BerryCollect" || s == "Item"));
            // By the time Item plays the effect is gone; the counter then reads 2, and the Link
            // dialogue has appeared only once.
            Assert.True(effect == null);
            game.Run(0.1f);
            Assert.Equal("2", game.Scene.RubyText.text);
            Assert.Single(game.Dialogues, d => d.StartsWith("Link"));
        }

        [Fact]
        public void BothSnakesWalkTheWholeStoryThroughGateFieldAndJumpToTheGoldAchievement()
        {
            // Both snake types play the same default scene; each Game is disposed at the end of
            // its pass, before the next is built.
            foreach (var type in new[] { Snake.SnakeType.Original, Snake.SnakeType.PostLdVersion })
            {
                using var game = new Game(type);
                game.Intro();
                Host.SetAxis("Horizontal", 1);
                // Play runs up to 200 s of game time and calls the handler on each new cell; the
                // handler's own Play and Hold calls run nested inside that step.
                Assert.True(game.Play(() => game.Scene.Achievement2.activeSelf, cell =>
                {
                    if (cell == game.Scene.Cell('H'))
                    {
                        // At 'H' the handler waits until the dialogue starting with Snake and Dont
                        // is confirmed, then jumps: both buttons for the original snake, Fire1 for
                        // the post-LD one.
                        game.Play(() => game.Dialogue == null && game.Dialogues.Last().StartsWith("Snake\n  Dont"));
                        game.Run(0.5f);
                        game.Hold(0.1f, type == Snake.SnakeType.Original ? new[] { "Fire1", "Fire2" } : new[] { "Fire1" });
                    }
                    // At (1, 9, 1) the original snake turns with Fire1 and the post-LD snake is
                    // steered with Vertical.
                    if (cell == game.Scene.Cell(1, 9, 1)) game.Hold(0.1f, type == Snake.SnakeType.Original ? "Fire1" : "Vertical");
                }, 200));
                var firstLines = new[] { "Princess in danger\n  Loooong", "Snake\n  Ah Long", "Mysterious Voice\n  A Statue",
                    "Mysterious Voice\n  THERE", "Mysterious Voice\n  Go get", "Snake\n  awe", "Snake\n  Dont forget",
                    "Princess in danger\n  Long!", "Princess in danger\n  Finally", "\n                    next day",
                    "\n                    the end" };
                // Each dialogue that starts with one of these prefixes is mapped to it; equality
                // means every prefix occurs exactly once and in this order.
                Assert.Equal(firstLines, game.Dialogues.Where(d => firstLines.Any(d.StartsWith))
                    .Select(d => firstLines.First(d.StartsWith)));
                Assert.DoesNotContain("Ko", game.Sounds);
                // Forest then Castle, each once; with no Ko sound this means the story played
                // through without a restart.
                Assert.Equal(new[] { "Forest", "Castle" }, game.Sounds.Where(s => s == "Forest" || s == "Castle"));
                Assert.False(game.Scene.Achievement1.activeSelf);
            }
        }

        [Fact]
        public void TheSwitchOpensTheGateAndTheDecoTriggerTogglesItsSetUntilAKnockOutResetsBoth()
        {
            using var game = new Game();
            game.Intro();
            // The camera's position is kept to check that it moves away for the gate and comes
            // back.
            var gate = game.Scene.Gate;
            var camera = game.Scene.Camera.transform;
            var cameraAt = camera.position;
            // Reaching 's' fires the switch: the deco target shows, the gate's FromCells turn to
            // free space and its ToCells to walls, and the last two sounds are Switch and
            // GumbaMove.
            Assert.True(game.Play(() => game.Cell == game.Scene.Cell('s'), seconds: 60));
            Assert.True(game.Scene.DecoTarget.activeSelf);
            Assert.All(gate.FromCells, c => Assert.Equal(GameFieldCell.GameFieldCellType.FreeSpace, c.CellType));
            Assert.All(gate.ToCells, c => Assert.Equal(GameFieldCell.GameFieldCellType.Wall, c.CellType));
            Assert.Equal(new[] { "Switch", "GumbaMove" }, game.Sounds.Skip(game.Sounds.Count - 2));
            Assert.True(game.Play(() => camera.position != cameraAt, seconds: 1));
            Assert.True(game.Play(() => game.Cell == game.Scene.Cell(0, 9, 1), seconds: 3));
            Assert.Equal(cameraAt, camera.position);
            // Dividing the summed positions by 4 takes the mean of the four ToCells, where the
            // gate must end up.
            var toCenter = gate.ToCells.Aggregate(Vector3.zero, (sum, c) => sum + c.transform.position) / 4;
            Assert.Equal(toCenter, gate.transform.position);

            // Fire2 sends the snake into a knock-out within a second; 1.2 s later the gate cells
            // are back as they were, the deco target is hidden and the snake restarts on 'P'.
            game.Hold(0.1f, "Fire2");
            Assert.True(game.Play(() => game.Sounds.Last() == "Ko", seconds: 1));
            game.Run(1.2f);
            Assert.All(gate.FromCells, c => Assert.Equal(GameFieldCell.GameFieldCellType.Wall, c.CellType));
            Assert.All(gate.ToCells, c => Assert.Equal(GameFieldCell.GameFieldCellType.FreeSpace, c.CellType));
            Assert.False(game.Scene.DecoTarget.activeSelf);
            Assert.Equal(game.Scene.Cell('P'), game.Cell);
        }

        [Fact]
        public void TheNextGameFieldCellMovesSnakeCameraAndMusicToTheLinkedField()
        {
            // Two layouts build two fields; the cell after 'S' leads to the '<' cell of Fields[1].
            using var game = new Game(Snake.SnakeType.Original, new[] { "S>" }, new[] { "<." });
            game.Intro();
            Assert.True(game.Play(() => game.Cell.GameField == game.Scene.Fields[1], seconds: 0.4f));
            Assert.Equal(game.Scene.Cell('<'), game.Cell);
            // The camera follows to the new field's x, and Castle becomes the last sound.
            Assert.Equal(game.Scene.Fields[1].transform.position.x, game.Scene.Camera.transform.position.x);
            Assert.Equal("Castle", game.Sounds.Last());
        }

        [Fact]
        public void AfterTheSavePointAKnockOutRestartsThereWithTheRubiesSoFar()
        {
            // One 'r' lies before 'P' and one after, with the '#' at the end of the row.
            using var game = new Game(Snake.SnakeType.Original, new[] { "Sr.Pr.#" });
            game.Intro();
            // At (0, 5, 0) both were collected and the counter reads 2; after the Ko the snake
            // restarts on 'P' facing right with the count saved there, 1.
            Assert.True(game.Play(() => game.Cell == game.Scene.Cell(0, 5, 0), seconds: 20));
            Assert.Equal("2", game.Scene.RubyText.text);
            Assert.True(game.Play(() => game.Sounds.Contains("Ko"), seconds: 1));
            game.Run(1.2f);
            Assert.Equal(game.Scene.Cell('P'), game.Cell);
            Assert.Equal(Snake.Directions.Right, game.Snake.Direction);
            Assert.Equal("1", game.Scene.RubyText.text);
            // The save point is used up: 'P' no longer has a SavePoint, and the SpawnPoint found
            // lies on it.
            Assert.Null(game.Scene.Cell('P').GetComponent<SavePoint>());
            Assert.Equal(game.Scene.Cell('P').gameObject, Object.FindObjectOfType<SpawnPoint>().gameObject);
        }

        [Fact]
        public void TheDialogueBoxShowsAboveOrBelowTheSnakeAndTheExclamationPointRisesAndHides()
        {
            // No intro is played; the dialogue box and the exclamation point are driven directly.
            using var game = new Game();
            var box = game.Scene.DialogueBox;
            game.Run(0.1f);
            box.Show("low");
            game.Step();
            // With the snake near its start the box sits above it at positive local y; with the
            // snake 10 units above the camera it moves below.
            Assert.True(box.transform.localPosition.y > 0);
            Assert.Equal("MessageBox", game.Sounds.Last());
            box.Hide();
            game.Snake.transform.position = game.Scene.Camera.transform.position + new Vector3(0, 10, 0);
            box.Show("high");
            Assert.True(box.transform.localPosition.y < 0);
            Assert.False(game.Scene.ExclamationPoint.gameObject.activeSelf);
            var start = game.Scene.ExclamationPoint.transform.position;
            ExclamationPoint.Instance.Show();
            game.Run(0.2f);
            // Within 0.2 s the exclamation point rises by 2 units, compared to 3 decimal places,
            // and by 0.7 s it is hidden again.
            Assert.Equal(start.y + 2, game.Scene.ExclamationPoint.transform.position.y, 3);
            Assert.Equal("Exclamation", game.Sounds.Last());
            game.Run(0.5f);
            Assert.False(game.Scene.ExclamationPoint.gameObject.activeSelf);
        }

        [Fact]
        public void BlendSpotHidesShowsBlendsInAndBlendsOut()
        {
            using var game = new Game();
            var blend = game.Scene.BlendSpot;
            blend.ShowScene();
            Assert.False(blend.BlendImage.gameObject.activeSelf);
            Assert.True(blend.RubyCounter.activeSelf);
            blend.HideScene();
            Assert.True(blend.BlendImage.gameObject.activeSelf);
            Assert.False(blend.RubyCounter.activeSelf);
            // A blend lasts between 0.5 s and 1.1 s: at 0.5 s the sphere's scale lies between 300
            // and 450, and at 1.1 s the blend is over.
            blend.BlendIn();
            game.Run(0.5f);
            Assert.InRange(blend.Sphere.localScale.x, 300, 450);
            game.Run(0.6f);
            Assert.False(blend.BlendImage.gameObject.activeSelf);
            Assert.True(blend.RubyCounter.activeSelf);
            var done = false;
            // The callback runs only when the blend-out ends, not halfway through at 0.5 s.
            blend.BlendOut(() => done = true);
            game.Run(0.5f);
            Assert.InRange(blend.Sphere.localScale.x, 300, 450);
            Assert.False(done);
            game.Run(0.6f);
            Assert.True(done);
            Assert.True(blend.BlendImage.gameObject.activeSelf);
        }
    }
}
