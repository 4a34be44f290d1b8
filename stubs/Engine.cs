// Stand-in for the Unity engine (UnityEngine): objects, components, the script lifecycle,
// coroutines, Invoke, frames of simulated time and scene loading. There is no Unity here; the host
// in example/ registers the scene builders and runs the frames through Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class Header : Attribute { public Header(string header) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type type;
        public RequireComponent(Type type) { this.type = type; }
    }

    public class Object
    {
        public virtual string name { get; set; }

        public static void Destroy(Object obj)
        {
            // Destroying a component takes its whole object here, and the object with all below it
            // leaves at once with no OnDisable or OnDestroy sent, unlike Unity, which removes only
            // that component and destroys at the end of the frame, sending both messages.
            GameObject go = obj as GameObject ?? (obj as Component).gameObject;
            foreach (Transform t in go.transform.Tree())
            {
                Engine.Drop(t.gameObject);
            }
        }

        /// <summary>The components of that type on every active object, in creation order.</summary>
        public static T[] FindObjectsOfType<T>() => Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

        public static void DontDestroyOnLoad(Object obj)
        {
            (obj as GameObject ?? (obj as Component).gameObject).persistent = true;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, persistent, destroyed;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public static GameObject Find(string name) => Engine.objects.Find(g => g.name == name && g.activeInHierarchy);
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public bool CompareTag(string tag) => this.tag == tag;
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        internal IEnumerable<MonoBehaviour> Scripts => components.OfType<MonoBehaviour>().ToList();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (components.All(c => !required.type.IsInstanceOfType(c))) AddComponent(required.type);
            }
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour script && !Engine.loading && activeInHierarchy) Engine.Enable(script);
            return component;
        }

        /// <summary>Runs Awake (the first time), OnEnable or OnDisable on every object below this one whose state changes.</summary>
        public void SetActive(bool value)
        {
            if (active == value) return;
            List<Transform> tree = transform.Tree().ToList();
            List<bool> before = tree.Select(t => t.gameObject.activeInHierarchy).ToList();
            active = value;
            for (int i = 0; i < tree.Count; i++)
            {
                GameObject go = tree[i].gameObject;
                if (Engine.loading || go.activeInHierarchy == before[i]) continue;
                foreach (MonoBehaviour script in go.Scripts)
                {
                    if (before[i]) { script.Send("OnDisable"); Engine.StopCoroutines(script); }
                    else Engine.Enable(script);
                }
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public bool CompareTag(string tag) => gameObject.tag == tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    /// <summary>Position = parent's position + localPosition; there is no rotation or scale.</summary>
    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition;
        public Transform parent { get; private set; }
        readonly List<Transform> children = new List<Transform>();

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        /// <summary>
        /// The local offset is kept, so the world position moves with the new parent, unlike
        /// Unity's SetParent, which by default keeps the world position.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }

        public void Translate(Vector3 translation) => localPosition += translation;
        public Transform Find(string name) => children.Find(c => c.name == name);
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
        internal IEnumerable<Transform> Tree() => new[] { this }.Concat(children.SelectMany(c => c.Tree()));
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { owner = this, routine = routine };
            if (coroutine.Step()) Engine.coroutines.Add(coroutine);
            return coroutine;
        }

        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.clock + time));
        public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(i => i.owner == this && i.method == methodName);

        /// <summary>Calls a message method such as Awake or OnTriggerEnter2D when the script has one.</summary>
        internal void Send(string message, params object[] args)
        {
            MethodInfo method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try { method?.Invoke(this, method.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }
    }

    public class YieldInstruction { }
    public class WaitForEndOfFrame : YieldInstruction { }
    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public class WaitForSecondsRealtime : YieldInstruction
    {
        internal float seconds;
        public WaitForSecondsRealtime(float seconds) { this.seconds = seconds; }
    }

    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        object wait;
        double until;
        int frame;

        /// <summary>Runs up to the next yield; false when the routine has ended.</summary>
        internal bool Step()
        {
            if (!routine.MoveNext()) return false;
            wait = routine.Current;
            frame = Engine.frameCount;
            until = wait is WaitForSeconds w ? Time.clock + w.seconds : wait is WaitForSecondsRealtime r ? Time.realClock + r.seconds : 0;
            return true;
        }

        internal bool Ready(bool endOfFrame)
        {
            if (wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (wait is WaitForSeconds) return Time.clock >= until - 1e-6;
            if (wait is WaitForSecondsRealtime) return Time.realClock >= until - 1e-6;
            // Any other yield, a Coroutine included, resumes one frame later, unlike Unity, which
            // waits for a yielded coroutine to finish.
            return Engine.frameCount > frame;
        }
    }

    /// <summary>The player loop. The host registers a builder per scene index and calls Frame.</summary>
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<(MonoBehaviour owner, string method, double time)> invokes = new List<(MonoBehaviour, string, double)>();
        internal static List<Action> callbacks = new List<Action>();
        internal static bool loading;
        internal static int frameCount;
        internal static int pendingScene = -1;
        public static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();

        /// <summary>Forgets every object, the clock, input and service state, and points
        /// persistentDataPath (and so PlayerPrefs) at a folder.</summary>
        public static void Reset(string dataPath, int seed)
        {
            objects.Clear(); coroutines.Clear(); invokes.Clear(); scenes.Clear(); callbacks.Clear();
            pendingScene = -1; frameCount = 0;
            Time.clock = Time.realClock = 0; Time.timeScale = 1; Application.targetFrameRate = -1;
            Application.persistentDataPath = dataPath; Application.quit = false; PlayerPrefs.Reload();
            Random.InitState(seed);
            Physics2D.pairs.Clear(); Camera.main.visible.Clear();
            Analytics.AnalyticsEvent.events.Clear();
            Monetization.Monetization.Reset();
            Purchasing.Store.paid = false;
        }

        public static void LoadScene(int index)
        {
            pendingScene = -1;
            foreach (GameObject go in objects.ToList())
            {
                if (!IsPersistent(go)) Drop(go);
            }
            int first = objects.Count;
            loading = true;
            scenes[index]();
            loading = false;
            // Serialized fields are all set: Awake and OnEnable run in the order the scene created the objects.
            foreach (GameObject go in objects.Skip(first).ToList())
            {
                if (go.activeInHierarchy) foreach (MonoBehaviour script in go.Scripts) Enable(script);
            }
        }

        static bool IsPersistent(GameObject go) => go.persistent || (go.transform.parent != null && IsPersistent(go.transform.parent.gameObject));

        internal static void Drop(GameObject go)
        {
            go.destroyed = true;
            objects.Remove(go);
            coroutines.RemoveAll(c => c.owner.gameObject == go);
            invokes.RemoveAll(i => i.owner.gameObject == go);
            Physics2D.pairs.RemoveWhere(p => p.Item1.gameObject == go || p.Item2.gameObject == go);
        }

        internal static void Enable(MonoBehaviour script)
        {
            if (!script.awoken)
            {
                script.awoken = true;
                script.Send("Awake");
            }
            if (script.gameObject.activeInHierarchy) script.Send("OnEnable");
        }

        internal static void StopCoroutines(MonoBehaviour script) => coroutines.RemoveAll(c => c.owner == script);

        static List<MonoBehaviour> Live() => objects.Where(g => g.activeInHierarchy).SelectMany(g => g.Scripts).ToList();

        /// <summary>Sends a message to every active script, as the engine does for OnApplicationFocus.</summary>
        public static void Broadcast(string message, params object[] args)
        {
            foreach (MonoBehaviour script in Live()) script.Send(message, args);
        }

        /// <summary>One frame of 1/targetFrameRate seconds (30 when unset): physics, Start, Update,
        /// service callbacks, Invoke, coroutines, visibility, end of frame, then a pending scene load.</summary>
        public static void Frame()
        {
            // Time advances by a fixed step, for example 1/60 s at targetFrameRate 60, unlike
            // Unity, where deltaTime follows real elapsed time.
            float dt = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);
            frameCount++;
            Time.realClock += dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.clock += Time.deltaTime;

            Physics2D.Step();
            foreach (MonoBehaviour script in Live())
            {
                if (!script.started && script.gameObject.activeInHierarchy)
                {
                    script.started = true;
                    script.Send("Start");
                }
            }
            foreach (MonoBehaviour script in Live())
            {
                if (script.started && script.gameObject.activeInHierarchy) script.Send("Update");
            }
            List<Action> due = callbacks.ToList();
            callbacks.Clear();
            due.ForEach(callback => callback());
            foreach (var invoke in invokes.OrderBy(i => i.time).ToList())
            {
                if (Time.clock >= invoke.time - 1e-6 && invokes.Remove(invoke)) invoke.owner.Send(invoke.method);
            }
            Resume(false);
            Camera.main.Step();
            Resume(true);
            Input.Clear();
            if (pendingScene >= 0) LoadScene(pendingScene);
        }

        /// <summary>Runs frames until the given seconds of unscaled time have passed.</summary>
        public static void Run(float seconds)
        {
            double end = Time.realClock + seconds - 1e-6;
            while (Time.realClock < end && !Application.quit) Frame();
        }

        static void Resume(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                if (coroutines.Contains(c) && c.Ready(endOfFrame) && !c.Step()) coroutines.Remove(c);
            }
        }
    }
}
