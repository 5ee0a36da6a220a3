// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// Behaviour, MonoBehaviour, ScriptableObject, Transform, RectTransform, Time, Screen, LayerMask,
// Resources) and, as Engine.Frame, for its frame loop: Awake when a behaviour first becomes
// active, Start before its first Update, then Update, the engine's own component steps and
// LateUpdate each frame. Only what src/ calls, plus what the host program needs to run a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's object model and frame loop in one process. Unlike Unity, the loop sends
    /// only Awake, Start, Update, LateUpdate and OnDestroy, never OnEnable, OnDisable or
    /// FixedUpdate, so code that relies on those messages does not run here.
    /// </summary>
    public class Object
    {
        string objectName = "";
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object other ? this == other : o == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Destruction takes effect at once, where Unity waits until the end of the current frame;
        /// a Transform passed here is also removed, though Unity refuses to destroy a Transform
        /// component.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go) go.DestroyTree();
            else if (obj is Component c && c.gameObject != null) c.gameObject.RemoveComponent(c);
            else if (obj != null) obj.destroyed = true;
        }

        /// <summary>The stand-in has a single scene, so every object already outlives scene loads.</summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T[] FindObjectsOfType<T>() where T : Object =>
            GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var copy = Clone(original, out var root);
            root.transform.position = position;
            root.transform.rotation = rotation;
            if (root.activeInHierarchy) Engine.AwakenTree(root);
            return copy;
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            var copy = Clone(original, out var root);
            root.transform.SetParent(parent, worldPositionStays);
            if (root.activeInHierarchy) Engine.AwakenTree(root);
            return copy;
        }

        /// <summary>
        /// Copies the hierarchy under original. Engine components keep all their state; script
        /// components get fresh instances with their public, serialized fields copied, and every
        /// reference into the copied hierarchy points at the copy.
        /// </summary>
        static T Clone<T>(T original, out GameObject root) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            root = CloneTree(source, map);
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            // The copy keeps the original's name, where Unity's Instantiate appends "(Clone)".
            var dst = new GameObject(src.name) { layer = src.layer, tag = src.tag };
            dst.activeSelf = src.activeSelf;
            map[src] = dst;
            map[src.transform] = dst.transform;
            dst.transform.localPosition = src.transform.localPosition;
            dst.transform.localRotation = src.transform.localRotation;
            dst.transform.localScale = src.transform.localScale;
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObject = dst;
                dst.components.Add(n);
                map[c] = n;
            }
            foreach (var child in src.transform.children)
            {
                var cc = CloneTree(child.gameObject, map).transform;
                cc.parentT = dst.transform;
                dst.transform.children.Add(cc);
            }
            return dst;
        }

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            bool script = src is MonoBehaviour;
            if (script) ((Behaviour)dst).enabled = ((Behaviour)src).enabled;
            for (var t = src.GetType(); t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    // Only public fields that are not readonly, NonSerialized or delegates are
                    // copied, so private fields marked SerializeField keep their defaults, unlike
                    // in Unity. References are copied as they are, and only arrays typed as engine
                    // objects are remapped, so an array of plain classes such as
                    // EnemyBehaviourState[] is shared with the original, where Unity gives the
                    // copy its own serialized copy.
                    if (script && (!f.IsPublic || (f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)))
                        continue;
                    object v = f.GetValue(src);
                    if (v is Object o && map.TryGetValue(o, out var mapped)) v = mapped;
                    else if (v is Object[] arr)
                    {
                        var copy = (Object[])arr.Clone();
                        for (int i = 0; i < copy.Length; i++)
                            if (copy[i] is Object e && map.TryGetValue(e, out var m)) copy[i] = m;
                        v = copy;
                    }
                    f.SetValue(dst, v);
                }
            }
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
        /// <summary>The engine's own per-frame work for this component, run after Update.</summary>
        internal virtual void EngineStep(float dt) { }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
    }

    public enum PrimitiveType { Sphere, Quad }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        public int layer;
        /// <summary>
        /// Any text is accepted as a tag; Unity throws when a tag is set that is not defined in the
        /// project.
        /// </summary>
        public string tag = "Untagged";
        public Transform transform { get; private set; }
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            all.Add(this);
        }

        public T AddComponent<T>() where T : Component
        {
            var c = (T)Activator.CreateInstance(typeof(T), true);
            c.gameObject = this;
            components.Add(c);
            if (activeInHierarchy) Engine.Awaken(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t) return t;
            return default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject g, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !g.activeInHierarchy) return;
            found.AddRange(g.components.OfType<T>());
            foreach (var child in g.transform.children) Collect(child.gameObject, includeInactive, found);
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            if (activeInHierarchy) Engine.AwakenTree(this);
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshRenderer>();
            // A quad gets a BoxCollider and no primitive gets a MeshFilter; Unity gives a quad a
            // MeshCollider and gives every primitive a MeshFilter.
            if (type == PrimitiveType.Sphere) go.AddComponent<SphereCollider>();
            else go.AddComponent<BoxCollider>();
            return go;
        }

        /// <summary>
        /// A tag that is not defined gives an empty array here, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            all.Where(g => g.activeInHierarchy && g.tag == tag).ToArray();

        /// <summary>UI graphics live on a RectTransform, which takes the plain Transform's place.</summary>
        internal RectTransform ToRectTransform()
        {
            if (transform is RectTransform r) return r;
            var old = transform;
            r = new RectTransform { gameObject = this, localPosition = old.localPosition, localRotation = old.localRotation, localScale = old.localScale };
            r.parentT = old.parentT;
            if (old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = r;
            foreach (var child in old.children) { child.parentT = r; r.children.Add(child); }
            components[components.IndexOf(old)] = r;
            transform = r;
            return r;
        }

        internal void RemoveComponent(Component c)
        {
            if (!components.Remove(c)) return;
            c.destroyed = true;
            if (c is MonoBehaviour mb) Engine.Destroyed(mb);
        }

        internal void DestroyTree()
        {
            if (destroyed) return;
            foreach (var child in transform.children.ToArray()) child.gameObject.DestroyTree();
            foreach (var c in components.ToArray()) RemoveComponent(c);
            transform.parentT?.children.Remove(transform);
            destroyed = true;
            all.Remove(this);
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent => parentT;

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                Vector3 ps = p != null ? p.lossyScale : Vector3.one;
                position = wp;
                rotation = wr;
                localScale = new Vector3(ws.x / ps.x, ws.y / ps.y, ws.z / ps.z);
            }
            if (gameObject.activeInHierarchy) Engine.AwakenTree(gameObject);
        }

        public Vector3 position
        {
            get => parentT == null ? localPosition : parentT.TransformPoint(localPosition);
            set => localPosition = parentT == null ? value : parentT.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentT == null ? localRotation : parentT.rotation * localRotation;
            set => localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }

        public Vector3 lossyScale => parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Matrix4x4 localToWorldMatrix => Matrix4x4.TRS(position, rotation, lossyScale);
        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale, l = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(l.x / s.x, l.y / s.y, l.z / s.z);
        }

        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta, pivot, anchorMin, anchorMax, anchoredPosition;
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed at 1920 by 1080, unlike Unity, which reports the real display
        /// or window size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class LayerMask
    {
        /// <summary>Unity's built-in layers, then the host game's user layers that src/ asks for.</summary>
        static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Enemies", "ScanNode" };
        public static int NameToLayer(string layerName) => Array.IndexOf(layers, layerName);
    }

    public static class Resources
    {
        /// <summary>The host has every built-in resource; each request yields one of that name.</summary>
        public static T GetBuiltinResource<T>(string path) where T : Object, new() => new T { name = path };
    }

    /// <summary>
    /// Stand-in for the engine's frame loop; the host program calls Frame once per frame.
    /// </summary>
    public static class Engine
    {
        static readonly List<MonoBehaviour> live = new List<MonoBehaviour>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            foreach (var mb in live.ToArray())
                if (Runs(mb) && !mb.started) { mb.started = true; Send(mb, "Start"); }
            foreach (var mb in live.ToArray()) if (Runs(mb) && mb.started) Send(mb, "Update");
            foreach (var g in GameObject.all.ToArray())
                if (g.activeInHierarchy)
                    foreach (var c in g.components.ToArray()) if (!(c is Behaviour b) || b.enabled) c.EngineStep(deltaTime);
            foreach (var mb in live.ToArray()) if (Runs(mb) && mb.started) Send(mb, "LateUpdate");
        }

        static bool Runs(MonoBehaviour mb) => !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy;

        internal static void Awaken(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.awoken || mb.destroyed) return;
            mb.awoken = true;
            live.Add(mb);
            Send(mb, "Awake");
        }

        internal static void AwakenTree(GameObject g)
        {
            foreach (var c in g.components.ToArray()) Awaken(c);
            foreach (var child in g.transform.children.ToArray())
                if (child.gameObject.activeSelf) AwakenTree(child.gameObject);
        }

        internal static void Destroyed(MonoBehaviour mb)
        {
            if (live.Remove(mb)) Send(mb, "OnDestroy");
        }

        /// <summary>Calls the most derived method of that name, public or not, as the engine does.</summary>
        static void Send(MonoBehaviour mb, string message)
        {
            var type = mb.GetType();
            if (!messages.TryGetValue((type, message), out var m))
            {
                for (var t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(message, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                        null, Type.EmptyTypes, null);
                messages[(type, message)] = m;
            }
            // As in the engine, an exception is logged and the frame goes on.
            try { m?.Invoke(mb, null); }
            catch (TargetInvocationException e) { Console.Error.WriteLine($"[exception] {type.Name}.{message}: {e.InnerException}"); }
        }
    }
}
