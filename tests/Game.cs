using System;
using System.Collections.Generic;
using Assets.Scripts.Logic;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>A scene built by the example's own scene code, played through the stand-in's frames and input.</summary>
    public sealed class Game : IDisposable
    {
        public const float Frame = 1f / 60f;
        public readonly Scene Scene;
        public readonly List<string> Dialogues = new List<string>();
        public readonly List<string> Sounds = new List<string>();

        public Game(Snake.SnakeType type = Snake.SnakeType.Original, params string[][] layout)
        {
            Host.ClearScene();
            Scene = Scene.Build(type, layout.Length == 0 ? null : layout);
        }

        public void Dispose() => Host.ClearScene();

        public Snake Snake => Scene.Snake;

        public GameFieldCell Cell => Scene.Snake.CurrentCell;

        public string Dialogue => Scene.DialogueBox.Text.gameObject.activeInHierarchy ? Scene.DialogueBox.Text.text : null;

        public void Step()
        {
            Host.Step(Frame);
            // A dialogue is recorded only when its text differs from the last one recorded.
            if (Dialogue != null && (Dialogues.Count == 0 || Dialogues[Dialogues.Count - 1] != Dialogue)) Dialogues.Add(Dialogue);
            foreach (var source in Scene.SoundManager.GetComponentsInChildren<AudioSource>())
            {
                foreach (var clip in source.Played) Sounds.Add(clip.name);
                // Clearing Played makes each clip count once across steps.
                source.Played.Clear();
            }
        }

        public void Run(float seconds)
        {
            // The 1e-4 margin absorbs float drift from summing Frame, so Run(0.1f) steps exactly 6
            // frames, not 7.
            for (var t = 0f; t < seconds - 1e-4f; t += Frame) Step();
        }

        public void Hold(float seconds, params string[] axes)
        {
            // A leading "-" drives the axis to -1; the name without it is what Host sees.
            foreach (var axis in axes) Host.SetAxis(axis.TrimStart('-'), axis.StartsWith("-") ? -1 : 1);
            Run(seconds);
            foreach (var axis in axes) Host.SetAxis(axis.TrimStart('-'), 0);
        }

        /// <summary>Steps frames, confirming each dialogue with Fire1 and calling onCell when the snake enters a cell,
        /// until the condition holds; false when it did not within the given game time.</summary>
        public bool Play(Func<bool> until, Action<GameFieldCell> onCell = null, float seconds = 60)
        {
            var cell = Cell;
            for (var t = 0f; t < seconds; t += Frame)
            {
                if (until()) return true;
                if (Dialogue != null)
                {
                    // Fire1 is pressed and then released so each confirmation is its own press.
                    // The loop clock advances by one Frame here although 0.2 s of game time pass.
                    Hold(0.1f, "Fire1");
                    Run(0.1f);
                }
                else Step();
                // onCell may step the game itself; cell is updated first, so a change it causes is
                // reported on the next pass.
                if (Cell != cell) onCell?.Invoke(cell = Cell);
            }
            return until();
        }

        /// <summary>Plays the intro through; the original snake then moves, the post-LD one waits for a key.</summary>
        public void Intro()
        {
            // The intro has six dialogues; the run ends once the last one is closed.
            Assert.True(Play(() => Dialogues.Count == 6 && Dialogue == null, seconds: 20));
            Run(2.5f);
        }
    }
}
