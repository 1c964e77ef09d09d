// Stand-in for the Unity engine: objects, game objects, components and their messages.
// It draws nothing; it keeps the scene in memory and runs the scripts as the engine would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool Destroyed;

        public virtual string name { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            var aNull = a is null || a.Destroyed;
            var bNull = b is null || b.Destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && Destroyed;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Destruction happens at once, with OnDisable and OnDestroy run during the call, whereas
        /// Unity defers Destroy to the end of the current frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.Children.ToArray()) Destroy(child.gameObject);
                foreach (var component in go.Components.ToArray()) Destroy(component);
                go.Destroyed = true;
                go.transform.SetParent(null);
                Host.Objects.Remove(go);
                return;
            }
            var c = (Component)obj;
            // A Transform whose GameObject is still alive is silently kept, where Unity logs an
            // error.
            if (c is Transform && !c.gameObject.Destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (mb.Live) { mb.Live = false; mb.Send("OnDisable"); }
                if (mb.Awoken) mb.Send("OnDestroy");
            }
            c.Destroyed = true;
            c.gameObject.Components.Remove(c);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            var go = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var clone = Copy(go, null, map);
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
                CopyFields((Component)pair.Key, (Component)pair.Value, map);
            clone.name = go.name + "(Clone)";
            clone.SetActive(go.activeSelf);
            return (T)map[original];
        }

        private static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(original.name);
            go.SetActive(false);
            go.tag = original.tag;
            map[original] = go;
            go.transform.SetParent(parent, false);
            go.transform.localPosition = original.transform.localPosition;
            go.transform.localScale = original.transform.localScale;
            go.transform.localEulerAngles = original.transform.localEulerAngles;
            map[original.transform] = go.transform;
            foreach (var c in original.Components.Where(c => !(c is Transform)))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = go;
                go.Components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in original.transform.Children)
            {
                var childCopy = Copy(child.gameObject, go.transform, map);
                childCopy.SetActive(child.gameObject.activeSelf);
            }
            return go;
        }

        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).EnabledField = b.EnabledField;
            var own = from.GetType().Assembly == typeof(Object).Assembly;
            for (var t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.GetCustomAttribute<NonSerializedAttribute>() != null || !own && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    var value = f.GetValue(from);
                    if (value is Object o && map.TryGetValue(o, out var mapped)) value = mapped;
                    // Field values are assigned as they are, so arrays, lists and other
                    // reference-type fields end up shared between the original and the clone, and
                    // readonly fields are copied too; Unity's serialization gives the clone its
                    // own copies and skips readonly fields.
                    f.SetValue(to, value);
                }
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            return Find(type).FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Find(typeof(T)).Cast<T>().ToArray();
        }

        private static IEnumerable<Object> Find(Type type)
        {
            foreach (var go in Host.Objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.Components.ToArray())
                    if (type.IsInstanceOfType(c) && !c.Destroyed) yield return c;
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        private bool _activeSelf = true;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Host.Objects.Add(this);
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            Components.Add(transform);
            foreach (var type in components.Where(t => !typeof(Transform).IsAssignableFrom(t))) AddComponent(type);
        }

        public Transform transform { get; }

        public GameObject gameObject => this;

        /// <summary>
        /// Any string is accepted as a tag here; Unity throws when a tag is set that is not defined
        /// in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy => _activeSelf && !Destroyed &&
                                         (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            var before = activeInHierarchy;
            _activeSelf = value;
            if (before != activeInHierarchy) ActiveChanged(value);
        }

        private void ActiveChanged(bool active)
        {
            foreach (var c in Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.Destroyed || activeInHierarchy != active) continue;
                if (active) mb.Activate();
                else mb.Deactivate();
            }
            foreach (var child in transform.Children.ToArray())
                if (child.gameObject.activeSelf && activeInHierarchy == active) child.gameObject.ActiveChanged(active);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            foreach (var required in type.GetCustomAttributes<RequireComponent>(true))
                if (GetComponent(required.Type) == null) AddComponent(required.Type);
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            Components.Add(component);
            if (activeInHierarchy && component is MonoBehaviour mb) mb.Activate();
            return component;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            return Components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.Destroyed);
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(found, includeInactive);
            return found.ToArray();
        }

        private void Collect<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            found.AddRange(Components.Where(c => !c.Destroyed).OfType<T>());
            foreach (var child in transform.Children) child.gameObject.Collect(found, includeInactive);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }
    }

    public class Behaviour : Component
    {
        internal bool EnabledField = true;

        public bool enabled
        {
            get => EnabledField;
            set
            {
                if (EnabledField == value) return;
                EnabledField = value;
                if (this is MonoBehaviour mb && gameObject.activeInHierarchy && mb.Awoken)
                {
                    if (value) mb.Activate();
                    else mb.Deactivate();
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        private static readonly Dictionary<(Type, string), MethodInfo> Messages = new Dictionary<(Type, string), MethodInfo>();

        internal bool Awoken;
        internal bool Live;
        internal bool Started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            Host.Coroutines.Add(coroutine);
            coroutine.MoveNext();
            return coroutine;
        }

        internal void Activate()
        {
            if (!Awoken)
            {
                Awoken = true;
                Send("Awake");
            }
            if (!Live && enabled && !Destroyed && gameObject.activeInHierarchy)
            {
                Live = true;
                Send("OnEnable");
            }
        }

        internal void Deactivate()
        {
            if (!Live) return;
            Live = false;
            Send("OnDisable");
        }

        internal object Send(string message, params object[] args)
        {
            var method = Find(GetType(), message);
            if (method == null) return null;
            try
            {
                return method.Invoke(this, args);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        private static MethodInfo Find(Type type, string message)
        {
            if (Messages.TryGetValue((type, message), out var found)) return found;
            for (var t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == message);
            return Messages[(type, message)] = found;
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> Children = new List<Transform>();
        private Transform _parent;

        public Vector3 localPosition { get; set; }

        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 localEulerAngles { get; set; }

        /// <summary>
        /// World position is only the sum of local positions up the parent chain, ignoring the
        /// parents' scale and rotation, which Unity applies.
        /// </summary>
        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent == null ? value : value - _parent.position;
        }

        public Transform parent => _parent;

        public Transform GetChild(int index)
        {
            return Children[index];
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            var world = position;
            _parent?.Children.Remove(this);
            _parent = newParent;
            _parent?.Children.Add(this);
            // Keeping the world position adjusts only localPosition here; Unity also keeps the
            // world rotation and scale.
            if (worldPositionStays) position = world;
        }
    }

    public class RectTransform : Transform
    {
    }

    public class YieldInstruction
    {
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        private readonly IEnumerator _routine;
        private float _resumeAt;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            _routine = routine;
        }

        internal bool Done { get; private set; }

        internal void Tick()
        {
            if (Time.time >= _resumeAt) MoveNext();
        }

        internal void MoveNext()
        {
            if (!_routine.MoveNext())
            {
                Done = true;
                return;
            }
            // Only WaitForSeconds delays by time; any other yielded value, a Coroutine included,
            // resumes at the next Tick, whereas Unity waits for a yielded Coroutine to finish.
            _resumeAt = _routine.Current is WaitForSeconds wait ? Time.time + wait.Seconds : 0f;
        }
    }
}
