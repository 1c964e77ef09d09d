/*
 * Turns the scene's state into a log. Check, called once per frame, compares the dialogue, played
 * clips, the snake's cell, the knock-out trigger, the ruby text and both achievements with what it
 * saw last, and prints only the differences, each stamped with the game time.
 */
using System.IO;
using System.Linq;
using UnityEngine;

namespace Example
{
    /// <summary>Prints what the screen and the speakers would show, one line each time something changes.</summary>
    public class Watcher
    {
        private readonly Scene _scene;
        private readonly TextWriter _output;
        private string _dialogue;
        private string _cell;
        private bool _ko;
        private string _rubies;
        private bool _achievement1;
        private bool _achievement2;

        public Watcher(Scene scene, TextWriter output)
        {
            _scene = scene;
            _output = output;
            // Taking the starting text as already seen keeps the initial "0" from being printed.
            _rubies = scene.RubyText.text;
        }

        public void Check()
        {
            var text = _scene.DialogueBox.Text;
            // An inactive text counts as no dialogue, so hiding the box prints "dialogue hidden"
            // once.
            var dialogue = text.gameObject.activeInHierarchy ? text.text : null;
            if (dialogue != _dialogue)
            {
                var where = _scene.DialogueBox.transform.localPosition.y >= 0 ? "above" : "below";
                Print(dialogue == null ? "dialogue hidden" : $"dialogue ({where}): {dialogue.Replace("\n", " / ")}");
                _dialogue = dialogue;
            }

            foreach (var source in _scene.SoundManager.GetComponentsInChildren<AudioSource>())
            {
                // The looping source plays the main theme; emptying Played after printing makes
                // each clip appear once.
                foreach (var clip in source.Played) Print((source.loop ? "music: " : "sound: ") + clip.name);
                source.Played.Clear();
            }

            var snake = _scene.Snake;
            var current = snake.CurrentCell;
            var cell = current == null ? null
                : $"snake: field {System.Array.IndexOf(_scene.Fields, current.GameField)} ({current.I},{current.J}) {snake.Direction}";
            // Off the field gives null, which is stored but not printed, so coming back to the
            // same cell prints it again.
            if (cell != _cell && cell != null) Print(cell);
            _cell = cell;

            var ko = snake.GetComponent<Animator>().GetTrigger("Ko");
            // Printed only when the trigger turns on, not while it stays set.
            if (ko && !_ko) Print("snake knocked out");
            _ko = ko;

            if (_scene.RubyText.text != _rubies) Print("rubies: " + _scene.RubyText.text);
            _rubies = _scene.RubyText.text;

            if (_scene.Achievement1.activeSelf && !_achievement1) Print("achievement: Achievement1");
            if (_scene.Achievement2.activeSelf && !_achievement2) Print("achievement: Achievement2");
            _achievement1 = _scene.Achievement1.activeSelf;
            _achievement2 = _scene.Achievement2.activeSelf;
        }

        private void Print(string line)
        {
            // Time is right-aligned in seven characters with two decimals, as in "   1.50s rubies:
            // 1".
            _output.WriteLine($"{Time.time,7:F2}s {line}");
        }
    }
}
