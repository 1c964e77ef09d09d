// Stand-in for the Unity engine: the host side. The program that plays the game (example/, the tests)
// steps the frames, feeds the input, asks for gizmos and empties the scene through this class.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static float _fixedTime;

        /// <summary>Runs one frame of the given length: Start, FixedUpdate at the fixed step, Update,
        /// coroutines, LateUpdate, OnRenderImage on the active cameras, OnGUI.</summary>
        public static void Step(float delta)
        {
            Time.frameCount++;
            Time.realtimeSinceStartup += delta;
            var scaled = delta * Time.timeScale;
            Time.time += scaled;
            Time.deltaTime = scaled;
            RunStarts();
            while (_fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
            {
                _fixedTime += Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Send("FixedUpdate");
            }
            Time.deltaTime = scaled;
            Send("Update");
            foreach (var coroutine in Coroutines.ToArray())
            {
                if (coroutine.Owner == null || !coroutine.Owner.gameObject.activeInHierarchy) Coroutines.Remove(coroutine);
                else coroutine.Tick();
                if (coroutine.Done) Coroutines.Remove(coroutine);
            }
            Send("LateUpdate");
            foreach (var camera in Object.FindObjectsOfType<Camera>().Where(c => c.enabled))
                foreach (var mb in Live(camera.gameObject))
                    mb.Send("OnRenderImage", camera.targetTexture, null);
            Send("OnGUI");
        }

        /// <summary>Runs the given seconds as frames of the given length.</summary>
        public static void Run(float seconds, float frame = 1f / 60f)
        {
            for (var t = 0f; t < seconds - 1e-4f; t += frame) Step(frame);
        }

        /// <summary>Asks every active script to draw its gizmos, as the editor does; returns what was drawn.</summary>
        public static List<(string Shape, Vector3 Center, float Size, Color Color)> DrawGizmos()
        {
            Gizmos.Drawn.Clear();
            foreach (var mb in Objects.ToArray().SelectMany(Live)) mb.Send("OnDrawGizmos");
            return Gizmos.Drawn;
        }

        /// <summary>Destroys every object, newest first, and sets time and input back.</summary>
        public static void ClearScene()
        {
            for (var round = 0; round < 10 && Objects.Count > 0; round++)
                foreach (var go in Objects.ToArray().Reverse()) Object.Destroy(go);
            Coroutines.Clear();
            Time.time = Time.realtimeSinceStartup = Time.deltaTime = _fixedTime = 0;
            Time.frameCount = 0;
            Time.timeScale = 1;
            Time.fixedDeltaTime = 0.02f;
            Application.platform = RuntimePlatform.LinuxPlayer;
            Input.Axes.Clear();
            Input.MouseButtons.Clear();
            Input.touches = new Touch[0];
        }

        public static void SetAxis(string axisName, float value) => Input.Axes[axisName] = value;

        public static void ReleaseAxes() => Input.Axes.Clear();

        public static void SetMouseButton(int button, bool down)
        {
            if (down) Input.MouseButtons.Add(button);
            else Input.MouseButtons.Remove(button);
        }

        public static void SetTouches(params Touch[] touches) => Input.touches = touches;

        private static void RunStarts()
        {
            foreach (var mb in Objects.ToArray().SelectMany(Live).Where(m => !m.Started))
            {
                if (!mb.Live) continue;
                mb.Started = true;
                if (mb.Send("Start") is System.Collections.IEnumerator routine) mb.StartCoroutine(routine);
            }
        }

        private static void Send(string message)
        {
            foreach (var mb in Objects.ToArray().SelectMany(Live).Where(m => m.Started))
                if (mb.Live) mb.Send(message);
        }

        private static IEnumerable<MonoBehaviour> Live(GameObject go)
        {
            return go.Components.ToArray().OfType<MonoBehaviour>().Where(m => m.Live);
        }
    }
}
