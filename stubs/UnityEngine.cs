// Stand-in for the Unity engine's core (objects, components, transforms, the script lifecycle, scene
// loading, resources, input, time and the engine services the game calls). Unity is not rebuilt:
// this is a plain stand-in that runs the game's scripts the way the engine's lifecycle would, so a
// host program can build scenes, run frames and feed input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class Object
    {
        internal bool m_Destroyed;
        string m_Name = string.Empty;
        public virtual string name { get => m_Name; set => m_Name = value; }

        static bool IsNull(Object o) => o is null || o.m_Destroyed;
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object other ? this == other : o is null && IsNull(this);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            return Engine.Clone(original, parent);
        }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (obj != null && !Engine.s_PendingDestroy.Contains(obj)) Engine.s_PendingDestroy.Add(obj);
        }

        public static void DontDestroyOnLoad(Object obj)
        {
            var go = obj as GameObject ?? (obj as Component)?.gameObject;
            // Unity ignores a non-root object here and only logs a warning, while this stub walks
            // up and keeps the whole root hierarchy alive.
            if (go != null) go.transform.root.gameObject.m_DontDestroy = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_IsAsset;
        internal bool m_DontDestroy;
        Transform m_Transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = components.Contains(typeof(RectTransform));
            m_Transform = rect ? new RectTransform() : new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            Engine.s_Objects.Add(this);
            foreach (var t in components)
                if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag here, unlike Unity, which throws when a tag that is not
        /// defined in the project is assigned.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool CompareTag(string t) => tag == t;
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy => m_ActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            // Only Awake is sent when the object turns on, and nothing when it turns off; Unity
            // also sends OnEnable and OnDisable to the components.
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            if (value) Engine.AwakeTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                if (m_Transform is RectTransform) return m_Transform;
                var rt = new RectTransform();
                rt.TakeOver(m_Transform);
                m_Components[0] = m_Transform = rt;
                return rt;
            }
            // Attributes such as RequireComponent and DisallowMultipleComponent are not honored,
            // so nothing else is added and duplicates are allowed, unlike Unity.
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            Engine.OnAdded(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => m_Components.FirstOrDefault(c => !c.m_Destroyed && type.IsInstanceOfType(c));
        public T[] GetComponents<T>() => m_Components.Where(c => !c.m_Destroyed).OfType<T>().ToArray();

        /// <summary>Skips inactive objects, as the engine does.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents<T>());
            foreach (var child in go.transform.m_Children.ToArray()) Collect(child.gameObject, list, includeInactive);
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken;
        internal bool m_Started;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject.transform;
        public override string name { get => m_GameObject.name; set => m_GameObject.name = value; }
        public string tag { get => m_GameObject.tag; set => m_GameObject.tag = value; }
        public bool CompareTag(string t) => m_GameObject.CompareTag(t);
        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain flag in this stub: toggling it sends no OnEnable or OnDisable, as Unity does.
        /// </summary>
        public bool enabled { get; set; } = true;
        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) => Debug.Log(message);
    }

    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        Vector3 m_LocalPosition;
        Quaternion m_LocalRotation = Quaternion.identity;

        internal void TakeOver(Transform old)
        {
            m_GameObject = old.m_GameObject;
            m_LocalPosition = old.m_LocalPosition;
            m_LocalRotation = old.m_LocalRotation;
            m_Children.AddRange(old.m_Children);
            foreach (var c in m_Children) c.m_Parent = this;
            m_Parent = old.m_Parent;
            if (m_Parent != null) m_Parent.m_Children[m_Parent.m_Children.IndexOf(old)] = this;
        }

        public Transform parent { get => m_Parent; set => SetParent(value, true); }
        public Transform root => m_Parent == null ? this : m_Parent.root;
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            m_Parent?.m_Children.Remove(this);
            m_Parent = p;
            p?.m_Children.Add(this);
            if (worldPositionStays) { position = pos; rotation = rot; }
        }

        public int childCount => m_Children.Count;
        public Transform GetChild(int i) => m_Children[i];
        public IEnumerator GetEnumerator() => m_Children.ToList().GetEnumerator();
        public void SetSiblingIndex(int index)
        {
            if (m_Parent == null) return;
            m_Parent.m_Children.Remove(this);
            m_Parent.m_Children.Insert(Mathf.Clamp(index, 0, m_Parent.m_Children.Count), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);

        /// <summary>A path of child names joined by '/'; finds inactive children too.</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.m_Children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }

        public Vector3 position
        {
            get => m_Parent == null ? m_LocalPosition : m_Parent.position + m_Parent.rotation * m_LocalPosition;
            set => m_LocalPosition = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * (value - m_Parent.position);
        }
        public Quaternion rotation
        {
            get => m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
            set => m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;

        public void Translate(Vector3 translation, Space relativeTo = Space.Self) =>
            position += relativeTo == Space.World ? translation : rotation * translation;

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void LookAt(Transform target) => LookAt(target.position);
        public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position);
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// This is simply the local position's x and y, with no anchors or pivot involved, whereas
        /// Unity measures anchoredPosition from the anchor reference point.
        /// </summary>
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
    }

    /// <summary>
    /// The engine's loop, run by the host: scene building, Awake/Start, frames, destruction and scene
    /// loads. Messages are found by name, private ones too.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<Object> s_PendingDestroy = new List<Object>();
        static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        static int s_Loading;
        static string s_PendingScene;

        /// <summary>Runs after the Update pass and before LateUpdate; the tweens tick here.</summary>
        public static event Action AfterUpdate;
        public static string ActiveScene { get; private set; }

        /// <summary>The scene's root objects, assets left out.</summary>
        public static IEnumerable<GameObject> Roots => s_Objects.Where(g => g.transform.parent == null && !g.m_IsAsset && !g.m_Destroyed).ToArray();

        public static void RegisterScene(string name, Action builder) => s_Scenes[name] = builder;

        /// <summary>Builds objects as a scene or asset loader does: Awake comes after build returns, never on assets.</summary>
        public static void Build(Action build)
        {
            s_Loading++;
            try { build(); }
            finally { s_Loading--; }
            if (s_Loading == 0)
                foreach (var go in s_Objects.ToArray()) if (go.transform.parent == null) AwakeTree(go);
        }

        public static void LoadScene(string name)
        {
            if (!s_Scenes.TryGetValue(name, out var builder)) throw new ArgumentException("Scene not registered: " + name);
            ActiveScene = name;
            Build(builder);
        }

        internal static void RequestScene(string name) => s_PendingScene = name;

        /// <summary>Marks a hierarchy as an asset (a prefab): it never wakes, updates or unloads.</summary>
        internal static void MarkAsset(GameObject go)
        {
            go.m_IsAsset = true;
            foreach (Transform c in go.transform) MarkAsset(c.gameObject);
        }

        internal static void OnAdded(Component c)
        {
            if (s_Loading == 0 && !c.gameObject.m_IsAsset && c.gameObject.activeInHierarchy) Wake(c);
        }

        internal static void AwakeTree(GameObject go)
        {
            if (s_Loading > 0 || go.m_IsAsset || !go.activeInHierarchy || go.m_Destroyed) return;
            foreach (var c in go.m_Components.ToArray()) if (!c.m_Awoken) Wake(c);
            foreach (var child in go.transform.m_Children.ToArray()) AwakeTree(child.gameObject);
        }

        static void Wake(Component c)
        {
            c.m_Awoken = true;
            Send(c, "Awake");
        }

        static MethodInfo Find(Type type, string name)
        {
            if (s_Methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name);
            return s_Methods[(type, name)] = m;
        }

        /// <summary>Calls the message on the component if it has it; false if it does not.</summary>
        public static bool Send(Component c, string message, params object[] args)
        {
            var m = Find(c.GetType(), message);
            if (m == null || m.GetParameters().Length != args.Length) return false;
            try { m.Invoke(c, args); }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            return true;
        }

        static IEnumerable<Behaviour> Live() =>
            s_Objects.ToArray().Where(g => !g.m_Destroyed && !g.m_IsAsset).SelectMany(g => g.m_Components.ToArray()).OfType<Behaviour>();

        static void Pass(string message)
        {
            foreach (var b in Live())
                if (b.m_Started && !b.m_Destroyed && b.isActiveAndEnabled) Send(b, message);
        }

        /// <summary>
        /// One frame: pending Starts, FixedUpdate, Update, the tweens, LateUpdate, OnPostRender on
        /// cameras, the frame's Destroy calls, then a pending scene load.
        /// </summary>
        public static void Frame(float deltaTime = 1f / 60f)
        {
            Time.deltaTime = Time.smoothDeltaTime = deltaTime;
            Input.BeginFrame();
            bool any = true;
            while (any)
            {
                any = false;
                foreach (var b in Live())
                    if (!b.m_Started && b.m_Awoken && !b.m_Destroyed && b.isActiveAndEnabled)
                    {
                        b.m_Started = any = true;
                        Send(b, "Start");
                    }
            }
            // FixedUpdate runs exactly once per frame here, whatever deltaTime and
            // Time.fixedDeltaTime are; Unity runs it on its own fixed step, which can be zero or
            // several times in one frame.
            Pass("FixedUpdate");
            Pass("Update");
            AfterUpdate?.Invoke();
            Pass("LateUpdate");
            foreach (var cam in Live().OfType<Camera>().Where(c => c.isActiveAndEnabled).ToArray())
                foreach (var b in cam.GetComponents<Behaviour>())
                    if (b.m_Started && b.isActiveAndEnabled) Send(b, "OnPostRender");
            FlushDestroy();
            Input.EndFrame();
            if (s_PendingScene != null)
            {
                var scene = s_PendingScene;
                s_PendingScene = null;
                foreach (var go in s_Objects.ToArray())
                    if (go.transform.parent == null && !go.m_DontDestroy && !go.m_IsAsset) DestroyNow(go);
                LoadScene(scene);
            }
        }

        public static void FlushDestroy()
        {
            while (s_PendingDestroy.Count > 0)
            {
                var list = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (var o in list) DestroyNow(o);
            }
        }

        static void DestroyNow(Object o)
        {
            if (o.m_Destroyed) return;
            if (o is GameObject go)
            {
                foreach (var child in go.transform.m_Children.ToArray()) DestroyNow(child.gameObject);
                foreach (var c in go.m_Components.ToArray()) DestroyNow(c);
                go.m_Destroyed = true;
                go.transform.m_Parent?.m_Children.Remove(go.transform);
                s_Objects.Remove(go);
            }
            else if (o is Component c)
            {
                // Only OnDestroy is sent; Unity first sends OnDisable to enabled behaviours on an
                // active object.
                if (c.m_Awoken) Send(c, "OnDestroy");
                c.m_Destroyed = true;
            }
            else o.m_Destroyed = true;
        }

        /// <summary>Destroys everything at once and forgets registered scenes, assets and input (between tests).</summary>
        public static void Reset()
        {
            foreach (var go in s_Objects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
            s_Objects.Clear();
            s_PendingDestroy.Clear();
            s_Scenes.Clear();
            s_PendingScene = null;
            ActiveScene = null;
            AfterUpdate = null;
            Resources.Clear();
            Input.Clear();
            RenderSettings.skybox = null;
            AndroidJavaObject.Calls.Clear();
        }

        // ----- Instantiate -----

        internal static T Clone<T>(T original, Transform parent) where T : Object
        {
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null) throw new ArgumentException("Only objects and their components are instantiated here.");
            var map = new Dictionary<Object, Object>();
            s_Loading++;
            GameObject root;
            try
            {
                root = CloneTree(srcGo, map);
                root.name = srcGo.name + "(Clone)";
                root.transform.SetParent(parent, false);
                foreach (var pair in map)
                    if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
            }
            finally { s_Loading--; }
            AwakeTree(root);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            go.tag = src.tag;
            go.m_ActiveSelf = src.m_ActiveSelf;
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.m_Components.Skip(1).Where(c => !c.m_Destroyed)) map[c] = go.AddComponent(c.GetType());
            foreach (var child in src.transform.m_Children)
                CloneTree(child.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }

        static IEnumerable<FieldInfo> Fields(Type type, Type stop)
        {
            for (var t = type; t != null && t != stop && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        static bool IsEngineType(Type t) => t.Assembly == typeof(Engine).Assembly;

        /// <summary>
        /// Scripts copy their serialized fields (public or [SerializeField], not static or readonly);
        /// engine components copy their whole state. References into the hierarchy point at the clones.
        /// </summary>
        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            bool engine = IsEngineType(src.GetType());
            foreach (var f in Fields(src.GetType(), engine ? typeof(Component) : typeof(MonoBehaviour)))
            {
                if (f.IsInitOnly && !engine) continue;
                if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                // NonSerialized is not checked, so public fields marked with it are copied too,
                // unlike Unity's Instantiate, which leaves them at their defaults.
                if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                if (!engine && f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(Dictionary<,>)) continue;
                if (f.DeclaringType == typeof(Transform) || f.DeclaringType == typeof(RectTransform))
                {
                    if (f.Name.Contains("Parent") || f.Name.Contains("Children")) continue;
                }
                f.SetValue(dst, CloneValue(f.GetValue(src), map));
            }
            if (!engine) ((Behaviour)dst).enabled = ((Behaviour)src).enabled;
        }

        static object CloneValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case Events.UnityEventBase e: return e.CloneFor(map);
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CloneValue(a.GetValue(i), map), i);
                    return arr;
                case IList list when v.GetType().IsGenericType:
                    var copy = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var item in list) copy.Add(CloneValue(item, map));
                    return copy;
                // Instances of plain classes, including the script's own serializable classes, end
                // up shared by reference between original and clone; Unity's serializer gives the
                // clone its own copy of each serializable class instance.
                default: return v;
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; } = 1f / 60f;
        public static float smoothDeltaTime { get; internal set; } = 1f / 60f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public enum KeyCode { None = 0, Escape = 27 }

    public class Gyroscope
    {
        public bool enabled { get; set; }
        public Quaternion attitude { get; set; } = Quaternion.identity;
    }

    /// <summary>What the host set for the next frame; gyro off and acceleration zero unless set.</summary>
    public static class Input
    {
        static readonly List<Touch> s_NextTouches = new List<Touch>();
        static readonly HashSet<KeyCode> s_NextKeys = new HashSet<KeyCode>();
        static Touch[] s_Touches = new Touch[0];
        static HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();

        public static Gyroscope gyro { get; private set; } = new Gyroscope();
        public static Vector3 acceleration { get; set; }
        public static int touchCount => s_Touches.Length;
        public static Touch GetTouch(int index) => s_Touches[index];
        public static bool GetKeyDown(KeyCode key) => s_Keys.Contains(key);

        public static void AddTouch(TouchPhase phase, Vector2 position) =>
            s_NextTouches.Add(new Touch { fingerId = s_NextTouches.Count, phase = phase, position = position });
        public static void PressKey(KeyCode key) => s_NextKeys.Add(key);

        internal static void BeginFrame()
        {
            s_Touches = s_NextTouches.ToArray();
            s_Keys = new HashSet<KeyCode>(s_NextKeys);
            s_NextTouches.Clear();
            s_NextKeys.Clear();
        }
        internal static void EndFrame()
        {
            s_Touches = new Touch[0];
            s_Keys.Clear();
        }
        internal static void Clear()
        {
            EndFrame();
            s_NextTouches.Clear();
            s_NextKeys.Clear();
            gyro = new Gyroscope();
            acceleration = Vector3.zero;
        }
    }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        public static int width { get; set; } = 640;
        public static int height { get; set; } = 1136;
        static Rect? s_SafeArea;
        public static Rect safeArea { get => s_SafeArea ?? new Rect(0, 0, width, height); set => s_SafeArea = value; }
        public static int sleepTimeout { get; set; }
    }

    public static class Application
    {
        /// <summary>
        /// A fixed default that the host may overwrite; Unity reports a platform-specific folder
        /// here.
        /// </summary>
        public static string persistentDataPath { get; set; } = ".";
        public static string dataPath { get; set; } = ".";
        public static int targetFrameRate { get; set; } = -1;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    public class Logger
    {
        public bool logEnabled { get; set; } = true;
    }

    public static class Debug
    {
        public static Logger unityLogger { get; } = new Logger();
        /// <summary>Where log lines go while logging is on (the console unless the host sets another).</summary>
        public static Action<string> Output { get; set; } = Console.Error.WriteLine;
        public static void Log(object message) { if (unityLogger.logEnabled) Output?.Invoke(message?.ToString()); }
        /// <summary>
        /// The message is written exactly as Log writes it, with no error level or stack trace, and
        /// it is dropped whenever logging is off.
        /// </summary>
        public static void LogError(object message) => Log(message);
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    /// <summary>
    /// A prefab or asset the host registered for the path; else a TextAsset from Resources/PATH.txt
    /// shipped beside the game; else, for art, a blank placeholder named after the last part.
    /// </summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();
        static readonly Dictionary<(string, Type), Object> s_Placeholders = new Dictionary<(string, Type), Object>();

        public static void Register(string path, Object asset)
        {
            if (asset is GameObject go) Engine.MarkAsset(go);
            s_Assets[path] = asset;
        }
        internal static void Clear() { s_Assets.Clear(); s_Placeholders.Clear(); }

        /// <summary>Art loaded without a type is a material.</summary>
        public static Object Load(string path) => Load(path, typeof(Material));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        static Object Load(string path, Type art)
        {
            if (s_Assets.TryGetValue(path, out var asset)) return asset;
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            if (File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            if (art != typeof(Material) && art != typeof(Sprite) && art != typeof(AudioClip) && art != typeof(Texture2D)) return null;
            // Unity returns null for a path with no asset. Here missing art gets a blank object,
            // cached per path and type, so repeated loads return the same placeholder.
            if (!s_Placeholders.TryGetValue((path, art), out var placeholder))
            {
                placeholder = art == typeof(Texture2D) ? new Texture2D(1, 1) : (Object)Activator.CreateInstance(art, true);
                placeholder.name = path.Substring(path.LastIndexOf('/') + 1);
                s_Placeholders[(path, art)] = placeholder;
            }
            return placeholder;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        public Material() { }
        public Material(string name) { this.name = name; }
        public Material(Material source)
        {
            name = source.name;
            foreach (var pair in source.m_Colors) m_Colors[pair.Key] = pair.Value;
        }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Color GetColor(string property) => m_Colors.TryGetValue(property, out var c) ? c : Color.clear;
        public void SetColor(string property, Color value) => m_Colors[property] = value;
    }

    public class Sprite : Object { }
    public class AudioClip : Object { }

    public class Texture2D : Object
    {
        Color[] m_Pixels;
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            m_Pixels = new Color[width * height];
        }
        public int width { get; }
        public int height { get; }
        public Color GetPixel(int x, int y) => m_Pixels[y * width + x];
        public void SetPixel(int x, int y, Color c) => m_Pixels[y * width + x] = c;

        /// <summary>No renderer: the frame read is blank (opaque black).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height && y + destY < height; y++)
                for (int x = 0; x < (int)source.width && x + destX < width; x++)
                    SetPixel(x + destX, y + destY, Color.black);
        }
        public void Apply() { }

        /// <summary>A valid RGBA PNG of the pixels, rows from the top.</summary>
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    var c = GetPixel(x, y);
                    foreach (var f in new[] { c.r, c.g, c.b, c.a }) raw.WriteByte((byte)Math.Round(Mathf.Clamp01(f) * 255));
                }
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new MemoryStream();
            WriteInt(header, width);
            WriteInt(header, height);
            header.Write(new byte[] { 8, 6, 0, 0, 0 });
            Chunk(png, "IHDR", header.ToArray());
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteInt(Stream s, int v) { for (int i = 3; i >= 0; i--) s.WriteByte((byte)(v >> (8 * i))); }

        static void Chunk(Stream s, string type, byte[] data)
        {
            WriteInt(s, data.Length);
            var body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            s.Write(body);
            uint crc = 0xFFFFFFFF;
            foreach (var b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            WriteInt(s, (int)~crc);
        }
    }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2 }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor = Color.black;
        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>The enabled camera tagged MainCamera.</summary>
        public static Camera main =>
            Engine.Roots.SelectMany(g => g.GetComponentsInChildren<Camera>()).FirstOrDefault(c => c.CompareTag("MainCamera") && c.enabled);

        /// <summary>Perspective projection with fieldOfView and aspect; z is the depth.</summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * local.z;
            float nx = local.x / (t * aspect), ny = local.y / t;
            return new Vector3((nx + 1) * 0.5f * Screen.width, (ny + 1) * 0.5f * Screen.height, local.z);
        }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) =>
            cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
    }

    public class Skybox : Behaviour
    {
        public Material material;
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
    }

    public class Renderer : Component
    {
        Material[] m_Materials = new Material[] { null };
        public bool enabled = true;
        public bool receiveShadows = true;
        /// <summary>
        /// This getter returns the shared slot, whereas Unity's renderer.material makes a copy of
        /// the material for the renderer the first time it is read.
        /// </summary>
        public Material material { get => m_Materials.Length > 0 ? m_Materials[0] : null; set => m_Materials = new[] { value }; }
        /// <summary>A copy of the slots: changing its elements does not change the renderer.</summary>
        public Material[] materials { get => (Material[])m_Materials.Clone(); set => m_Materials = (Material[])value.Clone(); }
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer
    {
        public float time = 5f;
        public void Clear() { }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
    }

    /// <summary>No physics engine: the host reports contacts, and a collider marked isTrigger takes them.</summary>
    public class Collider : Component
    {
        public bool isTrigger;
        public bool enabled = true;
    }

    public class BoxCollider : Collider { }
    public class SphereCollider : Collider { }

    public static class Physics
    {
        /// <summary>No physics engine: rays hit nothing.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) => false;
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color color, float time) { this.color = color; this.time = time; }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    public class Gradient
    {
        public GradientColorKey[] colorKeys { get; private set; } = new GradientColorKey[0];
        public GradientAlphaKey[] alphaKeys { get; private set; } = new GradientAlphaKey[0];
        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }
    }

    public class ParticleSystem : Component
    {
        public class ColorOverLifetimeModule
        {
            public Gradient color;
        }

        public ColorOverLifetimeModule colorOverLifetime = new ColorOverLifetimeModule();
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        /// <summary>
        /// The flag is never read: the clip does not start on Awake and isPlaying stays false,
        /// whereas Unity plays the clip when this is set.
        /// </summary>
        public bool playOnAwake = true;
        public float volume = 1f;
        public float panStereo;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void Pause() => isPlaying = false;
    }

    public struct AnimatorStateInfo
    {
        internal string m_Name;
        public float normalizedTime { get; internal set; }
        public bool IsName(string name) => m_Name == name;
    }

    /// <summary>After SetTrigger the state is named after the trigger and its time grows by 1 a second.</summary>
    public class Animator : Behaviour
    {
        string m_State = "Idle";
        float m_Time;
        public void SetTrigger(string name) { m_State = name; m_Time = 0; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo { m_Name = m_State, normalizedTime = m_Time };
        void Update() => m_Time += Time.deltaTime;
    }

    /// <summary>The game only clears it, so the in-memory store holds nothing to delete.</summary>
    public static class PlayerPrefs
    {
        public static void DeleteAll() { }
    }

    /// <summary>Public fields only, as the engine's serializer; the work is Newtonsoft.Json's.</summary>
    public static class JsonUtility
    {
        class FieldsOnly : DefaultContractResolver
        {
            /// <summary>
            /// Only public fields are written and read; Unity's JsonUtility also includes private
            /// fields marked SerializeField.
            /// </summary>
            protected override List<MemberInfo> GetSerializableMembers(Type t) =>
                t.GetFields(BindingFlags.Instance | BindingFlags.Public).Cast<MemberInfo>().ToList();
        }

        static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsOnly(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj, s_Settings);
        public static void FromJsonOverwrite(string json, object obj) => JsonConvert.PopulateObject(json, obj, s_Settings);
    }

    public enum SystemLanguage { English, Japanese, Korean, ChineseSimplified, ChineseTraditional }

    public class AndroidJavaObject
    {
        /// <summary>Every call made on the Android activity, method and arguments, for the host to print.</summary>
        public static readonly List<string> Calls = new List<string>();
        public void Call(string methodName, params object[] args) =>
            Calls.Add(args.Length == 0 ? methodName : methodName + "(" + string.Join(", ", args) + ")");
    }

    /// <summary>The Android activity stand-in: "com.unity3d.player.UnityPlayer".currentActivity records calls.</summary>
    public class AndroidJavaClass : AndroidJavaObject
    {
        /// <summary>
        /// The class name is ignored: every class stands in for the same recorder.
        /// </summary>
        public AndroidJavaClass(string className) { }
        /// <summary>
        /// The field name is ignored, and each call returns a new object; all of them append to the
        /// same shared Calls list.
        /// </summary>
        public T GetStatic<T>(string fieldName) where T : AndroidJavaObject => (T)Activator.CreateInstance(typeof(T), true);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Loads at the end of the frame.</summary>
        public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);
    }
}

namespace UnityEngine.Purchasing
{
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, UserCancelled, PaymentDeclined, Unknown }
}
