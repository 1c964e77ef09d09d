// Stand-in for the Unity engine: time, input, application and screen, all set by the host's frames and input.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float time { get; internal set; }

        public static int frameCount { get; internal set; }

        public static float realtimeSinceStartup { get; internal set; }

        public static float timeScale { get; set; } = 1f;
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public TouchPhase phase { get; set; }

        public Vector2 position { get; set; }

        public Vector2 deltaPosition { get; set; }
    }

    public static class Input
    {
        internal static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
        internal static readonly HashSet<int> MouseButtons = new HashSet<int>();

        public static Touch[] touches { get; internal set; } = new Touch[0];

        /// <summary>
        /// An axis name that was never set reads as 0 here; Unity throws an ArgumentException for
        /// an axis that is not set up in its input settings.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            return Axes.TryGetValue(axisName, out var value) ? value : 0f;
        }

        public static bool GetMouseButton(int button)
        {
            return MouseButtons.Contains(button);
        }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor,
        OSXPlayer,
        WindowsPlayer,
        WindowsEditor,
        IPhonePlayer,
        Android,
        LinuxPlayer,
        LinuxEditor
    }

    public static class Application
    {
        /// <summary>The host side may set it; LinuxPlayer otherwise.</summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

        public static int targetFrameRate { get; set; } = -1;
    }

    public static class Screen
    {
        public static int width { get; set; } = 1024;

        public static int height { get; set; } = 768;
    }
}
