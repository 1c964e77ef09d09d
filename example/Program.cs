/*
 * Plays the game without a screen. It picks the snake type from the one optional argument and
 * builds the scene. Then, for each input line, it holds the given axes, steps the host frame by
 * frame and has the watcher print what changed after every frame.
 */
using System;
using System.Globalization;
using System.Linq;
using Assets.Scripts.Logic;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Starts the game as the engine would and plays it from standard input:
    /// each line "SECONDS [AXIS=VALUE ...]" holds those axes for that many seconds, then lets them go.
    /// </summary>
    public static class Program
    {
        public const float Frame = 1f / 60f;

        public static int Main(string[] args)
        {
            // Any argument but "postld" yields Original here; a wrong argument is caught by the
            // check below before the type is used.
            var type = args.Length > 0 && args[0] == "postld" ? Snake.SnakeType.PostLdVersion : Snake.SnakeType.Original;
            if (args.Length > 0 && args[0] != "original" && args[0] != "postld")
            {
                Console.Error.WriteLine("usage: Example [original|postld] < input");
                return 2;
            }
            var watcher = new Watcher(Scene.Build(type), Console.Out);
            Console.WriteLine($"started: {type} snake");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0 || words[0].StartsWith("#")) continue;
                foreach (var axis in words.Skip(1).Select(w => w.Split('=')))
                    Host.SetAxis(axis[0], float.Parse(axis[1], CultureInfo.InvariantCulture));
                // Seconds become whole 60 Hz frames, rounded: "0.5" gives 30 frames, "0.01" gives
                // 1, and "0" gives none, so its axes are set and dropped at once.
                var frames = (int)Math.Round(float.Parse(words[0], CultureInfo.InvariantCulture) / Frame);
                for (var f = 0; f < frames; f++)
                {
                    Host.Step(Frame);
                    watcher.Check();
                }
                Host.ReleaseAxes();
            }
            return 0;
        }
    }
}
