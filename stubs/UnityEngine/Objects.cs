// Stand-in for the Unity engine (not the engine): objects, components, transforms and coroutines,
// run by the frame loop in Host.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Objects follow Unity's fake-null rule through the bool conversion, so a destroyed object
    /// equals null; GameObjects own a component list and a Transform tree, and cloning, activation
    /// and coroutines hand over to Host for waking, sleeping and the frame loop.
    /// </summary>
    public class Object
    {
        internal bool destroyed;
        string _name = "";
        public virtual string name { get => _name; set => _name = value; }

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = !a, bn = !b;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && !this;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var copy = Instantiate(original);
            var t = copy is GameObject g ? g.transform : ((Component)copy).transform;
            t.position = position;
            t.rotation = rotation;
            return copy;
        }

        /// <summary>Copies the object with its children and components; references into the original point into the copy.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            var root = original is GameObject g ? g : ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = Host.Building(() => CopyTree(root, null, map));
            copy.name = root.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
                CopyFields((Component)pair.Key, (Component)pair.Value, map);
            Host.Wake(copy);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            go.self = src.activeSelf;
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.parent = parent;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            foreach (var c in src.components.Where(c => !(c is Transform)))
                map[c] = go.AddComponent(c.GetType());
            foreach (var child in src.transform.children.ToList())
                CopyTree(child.gameObject, go.transform, map);
            return go;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            Func<object, object> remap = v => v is Object o && map.TryGetValue(o, out var m) ? m : v;
            // Every instance field is copied, private and non-serialized ones too, while Unity's
            // clone carries only serialized fields; a field holding a [Serializable] class object
            // ends up sharing that object with the original, where Unity would give the clone its
            // own copy.
            for (var t = from.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var v = f.GetValue(from);
                    if (v is Array a)
                    {
                        var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                        for (int i = 0; i < a.Length; i++) na.SetValue(remap(a.GetValue(i)), i);
                        v = na;
                    }
                    else if (v is IList l && v.GetType().IsGenericType)
                    {
                        var nl = (IList)Activator.CreateInstance(v.GetType());
                        foreach (var e in l) nl.Add(remap(e));
                        v = nl;
                    }
                    f.SetValue(to, remap(v));
                }
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
        }

        public static void Destroy(Object obj) { if (obj) Host.destroyQueue.Add(obj); }
        public static void DontDestroyOnLoad(Object obj)
        {
            var go = obj is GameObject g ? g : ((Component)obj).gameObject;
            // Called on a child, this keeps the child's whole root, whereas Unity acts only on
            // root objects and, for a child, only logs a warning.
            go.transform.root.gameObject.keep = true;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static Object FindObjectOfType(Type type) => Host.ActiveComponents().FirstOrDefault(type.IsInstanceOfType);
        public static T[] FindObjectsOfType<T>() where T : Object => Host.ActiveComponents().OfType<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool self = true, keep;
        internal readonly int order;
        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; }

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            order = Host.NextOrder();
            transform = new Transform();
            Attach(transform);
            Host.objects.Add(this);
        }

        public bool activeSelf => self;
        public bool activeInHierarchy => self && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>Unity 4's active.</summary>
        public bool active { get => activeInHierarchy; set => SetActive(value); }

        public void SetActive(bool value)
        {
            if (self == value) return;
            bool was = activeInHierarchy;
            self = value;
            if (!was && activeInHierarchy) Host.Wake(this);
            else if (was && !activeInHierarchy) Host.Sleep(this);
        }

        void Attach(Component c)
        {
            c.gameObject = this;
            c.order = Host.NextOrder();
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.type) == null) AddComponent(r.type);
            var c = (Component)Activator.CreateInstance(type, true);
            Serializer.FillDefaults(c);
            Attach(c);
            if (activeInHierarchy) Host.Wake(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => c && type.IsInstanceOfType(c));
        /// <summary>The type or one of its bases by name.</summary>
        public Component GetComponent(string type) => components.FirstOrDefault(c =>
        {
            for (var t = c.GetType(); t != null; t = t.BaseType) if (t.Name == type) return (bool)c;
            return false;
        });

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            if (!includeInactive && !activeInHierarchy) return list.ToArray();
            list.AddRange(components.Where(c => c).OfType<T>());
            foreach (var child in transform.children) list.AddRange(child.gameObject.GetComponentsInChildren<T>(includeInactive));
            return list.ToArray();
        }

        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Host.objects.Where(o => o.activeInHierarchy && o.tag == tag).ToArray();
    }

    public class Component : Object
    {
        internal int order;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        /// <summary>Unity 4's shortcuts.</summary>
        public AudioSource audio => GetComponent<AudioSource>();
        public bool active { get => gameObject.activeInHierarchy; set => gameObject.SetActive(value); }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public Component GetComponent(string type) => gameObject.GetComponent(type);
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        /// <summary>The engine's own per-frame work (sound, animation, bodies).</summary>
        internal virtual void Tick(float scaled, float unscaled) { }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        internal bool awoken, started;
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (!awoken || !gameObject.activeInHierarchy) return;
                Host.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine(this, routine);
            Host.Guard(c.Advance, () => c.done = true);
            if (!c.done) Host.coroutines.Add(c);
            return c;
        }

        public void StopCoroutine(IEnumerator routine) { foreach (var c in Host.coroutines.Where(c => c.root == routine)) c.done = true; }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void StopAllCoroutines() { foreach (var c in Host.coroutines.Where(c => c.owner == this)) c.done = true; }

        public void Invoke(string methodName, float time) => Host.invokes.Add((this, methodName, Time.time + time));
    }

    public class Transform : Component
    {
        Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        /// <summary>Keeps the world position, as Unity does.</summary>
        public Transform parent
        {
            get => _parent;
            set
            {
                var p = position; var r = rotation;
                _parent?.children.Remove(this);
                _parent = value;
                _parent?.children.Add(this);
                position = p; rotation = r;
            }
        }

        public Transform root => _parent == null ? this : _parent.root;
        public int childCount => children.Count;
        public Transform GetChild(int i) => children[i];

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent == null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;

        public Vector3 TransformPoint(Vector3 p)
        {
            var local = localPosition + localRotation * Vector3.Scale(localScale, p);
            return _parent == null ? local : _parent.TransformPoint(local);
        }
        public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var local = _parent == null ? p : _parent.InverseTransformPoint(p);
            var v = Quaternion.Inverse(localRotation) * (local - localPosition);
            return new Vector3(v.x / localScale.x, v.y / localScale.y, v.z / localScale.z);
        }

        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
        public void LookAt(Transform target) => LookAt(target.position);
        public void LookAt(Vector3 target) => rotation = Quaternion.LookRotation(target - position);
        /// <summary>
        /// Only direct children are searched, by exact name, whereas Unity's Find also takes a
        /// slash-separated path to a deeper descendant.
        /// </summary>
        public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>A running coroutine: a stack of enumerators and what the top one waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        Func<bool> ready;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; root = routine; stack.Push(routine); }

        internal bool Ready => ready == null || ready();

        internal void Advance()
        {
            ready = null;
            while (!done)
            {
                if (!stack.Peek().MoveNext())
                {
                    stack.Pop();
                    if (stack.Count == 0) { done = true; return; }
                    continue;
                }
                var current = stack.Peek().Current;
                if (current is IEnumerator nested) { stack.Push(nested); continue; }
                int frame = Time.frameCount;
                switch (current)
                {
                    case WaitForSeconds w: float until = Time.time + w.seconds; ready = () => Time.time >= until; break;
                    case AsyncOperation op: ready = () => op.isDone; break;
                    case Coroutine co: ready = () => co.done; break;
                    default: ready = () => Time.frameCount > frame; break;
                }
                return;
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string scene;
        public bool allowSceneActivation = true;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    /// <summary>
    /// The tooltip text is dropped here, while Unity keeps it in the attribute's tooltip field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type type;
        public RequireComponent(Type type) { this.type = type; }
    }

    /// <summary>What Unity's serializer leaves in a component's fields: strings, arrays, lists and [Serializable] classes non-null.</summary>
    static class Serializer
    {
        internal static void FillDefaults(object c)
        {
            for (var t = c.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(c) != null) continue;
                    var ft = f.FieldType;
                    if (ft == typeof(string)) f.SetValue(c, "");
                    else if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
                    else if (ft.IsClass && ft.IsSerializable && !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft))
                        f.SetValue(c, Activator.CreateInstance(ft, true));
                }
        }
    }
}
