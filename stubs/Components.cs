// Stand-in for Unity's built-in components (UnityEngine): Animator, SpriteRenderer, AudioSource,
// the 2D box collider with trigger messages, Physics2D.OverlapPoint and the main camera's view.
// Nothing is drawn or heard: each records what it was told. Sprites and clips are blank named
// placeholders.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object { }
    public class AudioClip : Object { }

    public class Animator : Component
    {
        public float speed = 1;
        public readonly HashSet<string> triggers = new HashSet<string>();
        public readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        /// <summary>The state last played, as its name or as "hash:layer:normalizedTime".</summary>
        public string state;

        public void SetTrigger(string name) => triggers.Add(name);
        public void ResetTrigger(string name) => triggers.Remove(name);
        public void SetBool(string name, bool value) => bools[name] = value;
        public void Play(string stateName) => state = stateName;
        public void Play(int stateNameHash, int layer, float normalizedTime) => state = stateNameHash + ":" + layer + ":" + normalizedTime;
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
        public int sortingOrder;
    }

    public class AudioSource : Component
    {
        public float volume = 1;
        public bool isPlaying;
        public readonly List<AudioClip> played = new List<AudioClip>();
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip clip) => played.Add(clip);
    }

    public class Collider2D : Component
    {
        public bool enabled = true;
        internal virtual Vector2 extents => new Vector2(0, 0);

        internal bool Live => enabled && gameObject.activeInHierarchy;

        internal bool Overlaps(Collider2D other)
        {
            Vector3 a = transform.position, b = other.transform.position;
            return System.Math.Abs(a.x - b.x) < extents.x + other.extents.x && System.Math.Abs(a.y - b.y) < extents.y + other.extents.y;
        }

        internal bool Contains(Vector2 point)
        {
            Vector3 p = transform.position;
            return System.Math.Abs(point.x - p.x) <= extents.x && System.Math.Abs(point.y - p.y) <= extents.y;
        }
    }

    /// <summary>An axis-aligned box of the given size, centred on its object.</summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        internal override Vector2 extents => new Vector2(size.x / 2, size.y / 2);
    }

    /// <summary>Every collider is a trigger: enter and exit go to the scripts of both objects when
    /// an overlap starts or ends, also when a collider is disabled or its object deactivated.</summary>
    public static class Physics2D
    {
        internal static HashSet<(Collider2D, Collider2D)> pairs = new HashSet<(Collider2D, Collider2D)>();

        static List<Collider2D> LiveColliders() => Engine.objects.SelectMany(g => g.components.OfType<Collider2D>()).Where(c => c.Live).ToList();

        public static Collider2D OverlapPoint(Vector2 point) => LiveColliders().FirstOrDefault(c => c.Contains(point));

        internal static void Step()
        {
            List<Collider2D> live = LiveColliders();
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    if (live[i].Overlaps(live[j])) now.Add((live[i], live[j]));
                }
            }
            HashSet<(Collider2D, Collider2D)> before = pairs;
            pairs = now;
            foreach (var (a, b) in before.Where(p => !now.Contains(p)).ToList()) Send("OnTriggerExit2D", a, b, true);
            foreach (var (a, b) in now.Where(p => !before.Contains(p)).ToList()) Send("OnTriggerEnter2D", a, b, false);
        }

        /// <summary>An exit also reaches the object that was just deactivated.</summary>
        static void Send(string message, Collider2D a, Collider2D b, bool exit)
        {
            if (exit || a.gameObject.activeInHierarchy) foreach (MonoBehaviour script in a.gameObject.Scripts) script.Send(message, b);
            if (exit || b.gameObject.activeInHierarchy) foreach (MonoBehaviour script in b.gameObject.Scripts) script.Send(message, a);
        }
    }

    /// <summary>A fixed orthographic view 10 units high, centred on the origin, over Screen's pixels
    /// (origin at the bottom left). An active object whose position comes into it gets OnBecameVisible.</summary>
    public class Camera
    {
        public static readonly Camera main = new Camera();
        public float orthographicSize = 5;
        internal readonly HashSet<GameObject> visible = new HashSet<GameObject>();
        float halfWidth => orthographicSize * Screen.width / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 p) => new Vector3((p.x / Screen.width * 2 - 1) * halfWidth, (p.y / Screen.height * 2 - 1) * orthographicSize);
        public Vector3 WorldToScreenPoint(Vector3 p) => new Vector3((p.x / halfWidth + 1) / 2 * Screen.width, (p.y / orthographicSize + 1) / 2 * Screen.height);

        internal void Step()
        {
            foreach (GameObject go in Engine.objects.ToList())
            {
                Vector3 p = go.transform.position;
                bool inView = go.activeInHierarchy && System.Math.Abs(p.x) <= halfWidth && System.Math.Abs(p.y) <= orthographicSize;
                if (!inView) visible.Remove(go);
                else if (visible.Add(go)) foreach (MonoBehaviour script in go.Scripts) script.Send("OnBecameVisible");
            }
        }
    }
}
