// Stand-in for the Unity engine (not the engine): the frame loop that sends the scripts their
// messages, runs coroutines and invokes, and loads the scenes the start registers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour owner, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static int _order;
        static bool _building;
        internal static string pendingLevel;
        internal static Touch[] touches = new Touch[0];
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        /// <summary>The fixed frame step, in seconds.</summary>
        public static float Step = 1f / 30f;
        public static bool QuitRequested { get; internal set; }
        /// <summary>Every Debug line, as it is printed.</summary>
        public static readonly List<string> Lines = new List<string>();
        /// <summary>Exceptions thrown by the scripts; the engine logs them and goes on.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();
        public static Action<string> Output = Console.WriteLine;

        internal static int NextOrder() => ++_order;

        public static void Register(string scene, Action builder) => scenes[scene] = builder;

        /// <summary>Forgets every object and the clock; the registered scenes stay.</summary>
        public static void Reset()
        {
            foreach (var go in objects.Where(o => o.transform.parent == null).ToList()) DestroyNow(go);
            objects.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear(); loads.Clear();
            Lines.Clear(); Errors.Clear(); keysDown.Clear();
            touches = new Touch[0];
            pendingLevel = null; QuitRequested = false;
            Time.Reset();
        }

        /// <summary>Input for the next frame: these touches and keys down.</summary>
        public static void SetInput(Touch[] frameTouches, params KeyCode[] keys)
        {
            touches = frameTouches ?? new Touch[0];
            keysDown.Clear();
            foreach (var k in keys) keysDown.Add(k);
        }

        public static void Run(float seconds)
        {
            for (int i = 0, n = (int)Math.Round(seconds / Step); i < n && !QuitRequested; i++) Frame();
        }

        public static void Frame()
        {
            // Each frame advances by the fixed Step, not by the time the frame took as in Unity,
            // so a run gives the same times on any machine.
            Time.Advance(Step);
            foreach (var b in Behaviours().Where(b => b.awoken && !b.started && b.enabled).ToList())
                if (b && b.enabled && b.gameObject.activeInHierarchy && !b.started) { b.started = true; Send(b, "Start"); }
            foreach (var b in Behaviours().Where(b => b.started).ToList())
                if (b && b.enabled && b.gameObject.activeInHierarchy) Send(b, "Update");
            foreach (var c in ActiveComponents().ToList()) c.Tick(Time.deltaTime, Step);
            foreach (var c in coroutines.ToList())
            {
                if (c.done) continue;
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
                if (c.Ready) Guard(c.Advance, () => c.done = true);
            }
            coroutines.RemoveAll(c => c.done);
            foreach (var inv in invokes.Where(i => i.time <= Time.time).ToList())
            {
                invokes.Remove(inv);
                if (inv.owner) Guard(() => Method(inv.owner.GetType(), inv.method)?.Invoke(inv.owner, null));
            }
            EndOfFrame();
            keysDown.Clear();
            touches = touches.Where(t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
                .Select(t => { t.phase = TouchPhase.Stationary; return t; }).ToArray();
        }

        static void EndOfFrame()
        {
            foreach (var o in destroyQueue.ToList()) DestroyNow(o);
            destroyQueue.Clear();
            foreach (var op in loads.ToList())
            {
                // Unity's background load reports progress up to 0.9 at its own pace; here it
                // rises by 0.9 per second of frame step, so with Step 1/30 it reaches 0.9 after
                // about 30 frames, and the scene loads on a later frame once allowSceneActivation
                // is true.
                if (op.progress < 0.9f) op.progress = Math.Min(0.9f, op.progress + 0.9f * Step);
                else if (op.allowSceneActivation) { loads.Remove(op); LoadNow(op.scene); op.progress = 1f; op.isDone = true; }
            }
            if (pendingLevel != null) { var l = pendingLevel; pendingLevel = null; LoadNow(l); }
        }

        /// <summary>Unloads every object but the kept ones, builds the scene, then wakes it in creation order.</summary>
        public static void LoadNow(string scene)
        {
            foreach (var go in objects.Where(o => o.transform.parent == null && !o.keep).ToList()) DestroyNow(go);
            if (!scenes.TryGetValue(scene, out var builder)) { Debug.LogError("Level '" + scene + "' is not registered"); return; }
            Application.loadedLevelName = scene;
            Time.LevelLoaded();
            int first = _order;
            Building(() => { builder(); return 0; });
            foreach (var c in objects.SelectMany(o => o.components).Where(c => c.order > first).OrderBy(c => c.order).ToList())
                if (c) Wake(c);
        }

        internal static T Building<T>(Func<T> build)
        {
            _building = true;
            try { return build(); } finally { _building = false; }
        }

        internal static IEnumerable<Component> ActiveComponents() =>
            objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).Where(c => c).OrderBy(c => c.order);

        static IEnumerable<Behaviour> Behaviours() => ActiveComponents().OfType<Behaviour>();

        internal static void Wake(GameObject go)
        {
            if (_building) return;
            foreach (var c in go.components.ToList()) Wake(c);
            foreach (var child in go.transform.children.ToList())
                if (child.gameObject.activeSelf) Wake(child.gameObject);
        }

        internal static void Wake(Component c)
        {
            if (_building || !(c is Behaviour b) || !b.gameObject.activeInHierarchy) return;
            if (!b.awoken) { b.awoken = true; Send(b, "Awake"); }
            if (b && b.enabled && b.gameObject.activeInHierarchy) Send(b, "OnEnable");
        }

        internal static void Sleep(GameObject go)
        {
            foreach (var b in go.components.OfType<Behaviour>().ToList())
                if (b.awoken && b.enabled) Send(b, "OnDisable");
            foreach (var child in go.transform.children.ToList())
                if (child.gameObject.activeSelf) Sleep(child.gameObject);
            foreach (var c in coroutines.Where(c => c.owner.gameObject == go)) c.done = true;
        }

        static void DestroyNow(Object o)
        {
            if (!o) return;
            if (o is GameObject go)
            {
                foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToList()) DestroyNow(c);
                go.destroyed = true;
                go.transform.parent?.children.Remove(go.transform);
                objects.Remove(go);
                return;
            }
            if (o is Behaviour b && b.awoken)
            {
                if (b.enabled && b.gameObject.activeInHierarchy) Send(b, "OnDisable");
                Send(b, "OnDestroy");
            }
            o.destroyed = true;
            if (o is Transform t) DestroyNow(t.gameObject);
        }

        static MethodInfo Method(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            return messages[(type, name)] = m;
        }

        /// <summary>Sends a message: the most derived method of that name, public or not; a Start that is a coroutine is started.</summary>
        internal static void Send(Behaviour b, string name, params object[] args)
        {
            var m = Method(b.GetType(), name);
            if (m == null || m.GetParameters().Length != args.Length) return;
            Guard(() =>
            {
                var r = m.Invoke(b, args);
                // Any message method that returns an IEnumerator is started here as a coroutine,
                // where Unity allows this for Start but not for Awake, Update or OnEnable.
                if (r is IEnumerator e && b is MonoBehaviour mb) mb.StartCoroutine(e);
            });
        }

        internal static void Guard(Action a, Action onError = null)
        {
            try { a(); }
            catch (Exception e)
            {
                if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
                Errors.Add(e);
                onError?.Invoke();
                Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
            }
        }
    }
}
