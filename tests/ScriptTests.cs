/*
 * Tests reusable game scripts by driving them through `Host` frames and checking what they leave
 * in the scene, logs, GUI output and draw calls. Each test builds its components with `Make`,
 * advances time with `Run` or single `Host.Step` calls, and then asserts on the results. The
 * constructor and `Dispose` both clear the scene, so every test starts from, and leaves behind, an
 * empty scene. The nested `Poolable` type counts its pool hooks so the pool test can check when
 * they fire.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.PixelatedCamera.Scripts;
using Assets.Scripts.Logic;
using Assets.Scripts.Utility.Modifier;
using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>One test a reusable script, each put on a GameObject of the stand-in.</summary>
    public class ScriptTests : IDisposable
    {
        /// <summary>
        /// Clearing before each test keeps objects from an earlier test from being updated
        /// alongside the new ones.
        /// </summary>
        public ScriptTests() => Host.ClearScene();

        public void Dispose() => Host.ClearScene();

        /// <summary>
        /// The GameObject takes the type's name, so pool clones of a `Poolable` prefab are named
        /// "Poolable(0)", "Poolable(1)" and so on.
        /// </summary>
        private static T Make<T>() where T : Component => new GameObject(typeof(T).Name).AddComponent<T>();

        private static void Run(float seconds) => Host.Run(seconds);

        [Fact]
        public void TaskSchedulerRunsActionsTimedTasksDelaysWaitsAndLoopsInOrder()
        {
            // The chain is built on the shared global scheduler, and every step appends to `log`
            // so the test can assert on their order.
            var log = new List<string>();
            var go = false;
            var scheduler = TaskScheduler.Global;
            scheduler.Add(() => log.Add("a"))
                .Add(f => log.Add("curve " + f), new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 2)), 0.04f)
                .Add(f => log.Add("func " + f), f => -f, 0.04f)
                .Delay(0.1f).Add(() => log.Add("delayed"))
                .Wait(() => go).Add(() => log.Add("waited"))
                .Loop((f, n) => log.Add("loop " + n), 2, 0.04f);
            // 0.2 s covers the action, both 0.04 s timed tasks and the 0.1 s delay, but the chain
            // then stalls at `Wait` because `go` is still false.
            Run(0.2f);
            Assert.Equal(new[] { "a", "curve 1", "func 0", "curve 1", "func 0", "delayed" }, log);
            go = true;
            Run(0.2f);
            // `Distinct` counts each entry once, however many frames report it; a loop count of 2
            // yields indices 0, 1 and 2.
            Assert.Equal(new[] { "waited", "loop 0", "loop 1", "loop 2" }, log.Skip(6).Distinct());
            // Once the loop ends, the global scheduler should have no tasks left pending.
            Assert.Equal(0, scheduler.NumberOfOpenTasks);
        }

        [Fact]
        public void ScalableTimeSlowsASchedulerByItsTimeScaleWeight()
        {
            // With scale 0.5, a weight-0 scheduler ignores the slowdown, while a weight-1
            // scheduler runs at half speed.
            ScalableTime.Instance.Scale = 0.5f;
            var progress = new Dictionary<float, float>();
            foreach (var weight in new[] { 0f, 1f })
            {
                var scheduler = Make<TaskScheduler>();
                scheduler.ScaleTime = true;
                scheduler.TimeScaleWeight = weight;
                // The callback records the progress fraction of a 1 s task under the weight being
                // tested.
                scheduler.Add(f => progress[weight] = f, 1f);
            }
            Run(0.5f);
            Assert.Equal(0.5f, progress[0f], 2);
            // After 0.5 s of real time, the weight-1 scheduler has advanced 0.5 × 0.5 = 0.25 s,
            // which is a quarter of the task.
            Assert.Equal(0.25f, progress[1f], 2);
        }

        /// <summary>
        /// Counts the pool's hook calls and keeps the pool passed to `SetPool`, so the test can
        /// check when each hook fires.
        /// </summary>
        private class Poolable : MonoBehaviour, IPoolableGameObject<Poolable>
        {
            public GameObjectsPool<Poolable> Pool;
            public int Inits;
            public int Deinits;

            public void SetPool(GameObjectsPool<Poolable> pool) => Pool = pool;

            public void Init() => Inits++;

            public void Deinit() => Deinits++;

            public Poolable Get => this;
        }

        [Fact]
        public void GameObjectsPoolMakesInstancesHandsThemOutAndTakesThemBack()
        {
            var prefab = Make<Poolable>();
            var pool = new GameObjectsPool<Poolable>();
            var made = 0;
            pool.Instantiated += p => made++;
            // Pre-fills two clones, which are stored inactive and each raise `Instantiated`.
            pool.Init(prefab, 2);
            Assert.Equal(new[] { "Poolable(0)", "Poolable(1)" }, pool.StoredElements.Select(p => p.name));
            Assert.All(pool.StoredElements, p => Assert.False(p.gameObject.activeSelf));
            var first = pool.Get();
            Assert.Equal("Poolable(0)", first.name);
            Assert.True(first.gameObject.activeSelf);
            Assert.Same(pool, first.Pool);
            pool.Get();
            // The third request exceeds the stock of two, so the pool makes "Poolable(2)"; that is
            // why `made` ends at 3.
            var third = pool.Get();
            Assert.Equal("Poolable(2)", third.name);
            Assert.Equal(3, made);
            // Storing deactivates the instance and calls `Deinit`, which leaves one stored and two
            // in use.
            pool.Store(first);
            Assert.False(first.gameObject.activeSelf);
            Assert.Equal(1, first.Deinits);
            Assert.Equal((1, 2), (pool.StoredInstancesCount, pool.UsedInstancesCount));
            Assert.Same(first, pool.Get());
            // The instance came out of the pool twice, so `Init` has run twice.
            Assert.Equal(2, first.Inits);
        }

        [Fact]
        public void ShakeItShakesForItsDurationThenPutsTheObjectBackAndRunsTheFinalAction()
        {
            // Strength 10, duration 0.3 s and frequency 10 are set directly on the serialized
            // fields.
            var shake = Scene.Set(Make<ShakeIt>(), "_strength", 10f, "_duration", 0.3f, "_frequency", 10f);
            shake.transform.position = new Vector3(5, 5, 5);
            shake.Shake();
            var moved = new HashSet<Vector3>();
            // 15 steps of 1/60 s add up to 0.25 s, still inside the 0.3 s shake, so the position
            // should keep changing while staying within 8 units of the start.
            for (var t = 0; t < 15; t++)
            {
                Host.Step(1 / 60f);
                moved.Add(shake.transform.position);
            }
            Assert.True(moved.Count > 2);
            Assert.All(moved, p => Assert.InRange((p - new Vector3(5, 5, 5)).magnitude, 0, 8));
            // By 0.35 s the shake is over and the object is back at (5, 5, 5).
            Run(0.1f);
            Assert.Equal(new Vector3(5, 5, 5), shake.transform.position);
            var done = false;
            // The 0.5 s passed here sets the shake's duration, so the final action must not run at
            // 0.4 s but must have run by 0.6 s.
            shake.Shake(() => done = true, 0.5f);
            Run(0.4f);
            Assert.False(done);
            Run(0.2f);
            Assert.True(done);
            Assert.Equal(new Vector3(5, 5, 5), shake.transform.position);
            shake.Shake();
            Host.Step(1 / 60f);
            Assert.NotEqual(new Vector3(5, 5, 5), shake.transform.position);
            // Calling `Shake` again during a shake still ends with the object back at its starting
            // position.
            shake.Shake();
            Run(0.5f);
            Assert.Equal(new Vector3(5, 5, 5), shake.transform.position);
        }

        [Fact]
        public void FpsCounterShowsTheFramesPerSecondOnItsGuiText()
        {
            var counter = Make<FPSCounter>();
            counter.frequency = 0.5f;
            // With a 0.5 s update interval, the text is still empty at 0.4 s and shows "60 fps" by
            // 0.6 s.
            Run(0.4f);
            Assert.Equal("", counter.GetComponent<GUIText>().text);
            Run(0.2f);
            Assert.Equal("60 fps", counter.GetComponent<GUIText>().text);
        }

        [Fact]
        public void FpsLabelShowsTheFramesPerSecondOrPause()
        {
            Make<Fps>();
            Run(0.2f);
            Assert.Equal("FPS :60", GUI.LastLabel);
            // At any time scale other than 1, this label shows "Pause" instead of the rate.
            Time.timeScale = 0.5f;
            Run(1.5f);
            Assert.Equal("Pause", GUI.LastLabel);
        }

        [Fact]
        public void FpsCameraTurnsAndZoomsByMouseOnDesktopAndByTouchElsewhere()
        {
            var camera = Make<Camera>();
            var fpsCamera = camera.gameObject.AddComponent<FpsCamera>();
            Time.fixedDeltaTime = 1 / 60f;
            Application.platform = RuntimePlatform.WindowsPlayer;
            Host.SetMouseButton(0, true);
            Host.SetAxis("Mouse X", 1);
            Host.Step(1 / 60f);
            // On desktop, one step of holding the left button with Mouse X at 1 turns the camera
            // 15° around Y.
            Assert.Equal(15f, camera.transform.localEulerAngles.y);
            Host.SetMouseButton(0, false);
            Host.ReleaseAxes();
            Host.SetAxis("Mouse ScrollWheel", 10);
            // A large scroll value for 0.1 s drives the field of view all the way to `Maxzoom`.
            Run(0.1f);
            Assert.Equal(fpsCamera.Maxzoom, camera.fieldOfView);

            Application.platform = RuntimePlatform.Android;
            Host.ReleaseAxes();
            var y = camera.transform.localEulerAngles.y;
            // On Android, a single touch moving 100 px sideways turns the camera by 5°.
            Host.SetTouches(new Touch { phase = TouchPhase.Moved, deltaPosition = new Vector2(100, 0) });
            Host.Step(1 / 60f);
            Assert.Equal(y + 5, camera.transform.localEulerAngles.y, 3);
            // Two touches whose distance changes form a pinch, and this pinch should set the field
            // of view to 41.
            Host.SetTouches(new Touch { phase = TouchPhase.Moved, position = new Vector2(0, 0), deltaPosition = new Vector2(-100, 0) },
                new Touch { phase = TouchPhase.Stationary, position = new Vector2(400, 0) });
            Host.Step(1 / 60f);
            Assert.Equal(41f, camera.fieldOfView, 3);
        }

        [Fact]
        public void PixelateExtensionSizesTheCameraAndCentresTheOutputRect()
        {
            var pixelate = Make<PixelateExtension>();
            pixelate.OutputCamera = new GameObject("Output").AddComponent<Camera>();
            pixelate.UnitScale = 2f;
            pixelate.Width = 320;
            pixelate.Height = 240;
            pixelate.Scale = 2;
            // With `UnitScale` 2, `Height` 240 and `Scale` 2, the orthographic size comes out at
            // 240.
            Assert.Equal(240f, pixelate.GetComponent<Camera>().orthographicSize);
            var rect = pixelate.OutputCamera.rect;
            // The viewport is 0.625 wide and high, and the offset of (1 − 0.625) / 2 = 0.1875 on
            // each side centres it.
            Assert.Equal((0.1875f, 0.1875f, 0.625f, 0.625f), (rect.x, rect.y, rect.width, rect.height));
        }

        [Fact]
        public void CoppyRendertextureBlitsItsTextureThroughItsMaterialOnceBothAreSet()
        {
            var copy = Make<CoppyRendertexture>();
            copy.RenderTexture = new RenderTexture();
            Run(0.02f);
            // With only the texture set, nothing should be blitted yet.
            Assert.Null(Graphics.LastBlit.Source);
            copy.Material = new Material();
            Run(0.02f);
            Assert.Equal((copy.RenderTexture, copy.Material), (Graphics.LastBlit.Source, Graphics.LastBlit.Material));
        }

        [Fact]
        public void SpawnAndSavePointsDrawTheirGizmosSizedFromTheCellWidth()
        {
            Make<GameFieldSettings>().CellWidth = 10;
            var spawn = Make<SpawnPoint>();
            spawn.transform.position = new Vector3(1, 2, 0);
            Make<SavePoint>();
            // Sorting the gizmos by size puts the spawn point's sphere first, ahead of the two
            // cubes.
            var drawn = Host.DrawGizmos().OrderBy(g => g.Size).ToArray();
            // With a cell width of 10, the expected sizes are a sphere of 4 and cubes of 7 and 8.
            Assert.Equal(new[] { ("sphere", 4f), ("cube", 7f), ("cube", 8f) }, drawn.Select(g => (g.Shape, g.Size)));
            Assert.Equal((new Vector3(1, 2, 0), Color.yellow), (drawn[0].Center, drawn[0].Color));
        }
    }
}
