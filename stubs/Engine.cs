// Stand-in for the Unity engine, not the engine: the objects, components, frame loop, coroutines
// and 2D triggers that src/ calls, written from its callers. Engine is the host's side of it.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b) => Alive(a) ? (object)a == b : !Alive(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => base.Equals(o);
        public override int GetHashCode() => base.GetHashCode();
        static bool Alive(Object o) => !(o is null) && !o.destroyed;

        /// <summary>
        /// The stub takes only a GameObject, and the object goes at the end of a frame once t has
        /// passed; Unity's Destroy also accepts a component or any other Object.
        /// </summary>
        public static void Destroy(GameObject obj, float t = 0f) => Engine.Destroy(obj, t);

        public static void DontDestroyOnLoad(GameObject target) => target.kept = true;

        public static T FindObjectOfType<T>() where T : Component =>
            Engine.objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<T>()).FirstOrDefault(c => !(c is null));

        /// <summary>
        /// The clone gets shallow copies of the original's components but none of its children,
        /// unlike Unity, which copies the whole hierarchy.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var clone = new GameObject(original.name) { tag = original.tag };
            foreach (var c in original.components.Where(c => !(c is Transform)))
            {
                var copy = (Component)c.MemberwiseClone();
                copy.gameObject = clone;
                clone.components.Add(copy);
            }
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            Engine.log.Add(clone.name + " shown");
            Engine.Enable(clone);
            return clone;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public Transform transform;
        public bool activeSelf = true;
        internal bool kept;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public GameObject gameObject => this;

        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            if (c is Transform t)
            {
                components.Remove(transform);
                transform = t;
            }
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        public T GetComponentInParent<T>() where T : Component
        {
            for (var t = transform; !(t is null); t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (!(c is null)) return c;
            }
            return null;
        }

        /// <summary>
        /// Deactivating sends no OnDisable in this stub, unlike Unity; it only drops coroutines
        /// whose owners are no longer active.
        /// </summary>
        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            activeSelf = value;
            if (!was && activeInHierarchy) Engine.Enable(this);
            Engine.routines.RemoveAll(r => !r.owner.gameObject.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
        public T GetComponentInParent<T>() where T : Component => gameObject.GetComponentInParent<T>();
    }

    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);
        public Quaternion rotation;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        /// <summary>
        /// The stub's position is the parent's position plus the local offset, ignoring the
        /// parent's scale and rotation, which Unity applies.
        /// </summary>
        public Vector3 position
        {
            get => parent is null ? localPosition : parent.position + localPosition;
            set => localPosition = parent is null ? value : value - parent.position;
        }

        public int childCount => children.Count;

        /// <summary>
        /// The stub moves in world space, while Unity's Translate by default moves along the
        /// object's own axes.
        /// </summary>
        public void Translate(Vector3 translation) => position += translation;
    }

    public class RectTransform : Transform { }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        public void StartCoroutine(IEnumerator routine) => Engine.Step(new Engine.Routine { owner = this, it = routine });

        // Unity calls its messages on private methods too.
        internal void Send(string method, params object[] args) =>
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class SerializeField : System.Attribute { }

    public class HideInInspector : System.Attribute { }

    public class RangeAttribute : System.Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    /// <summary>
    /// deltaTime is fixed here; in Unity it changes from frame to frame.
    /// </summary>
    public static class Time
    {
        // A power of two, so that times add up exactly.
        public static readonly float deltaTime = 1f / 64f;
    }

    public enum KeyCode { None, Space, Escape, UpArrow, DownArrow, RightArrow, LeftArrow, A, D, S, W }

    public static class Input
    {
        internal static HashSet<KeyCode> down = new HashSet<KeyCode>();
        public static bool anyKeyDown => down.Count > 0;
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    }

    public static class Cursor
    {
        public static bool visible = true;
    }

    public static class Application
    {
        public static void Quit()
        {
            Engine.quit = true;
            Engine.log.Add("quit");
        }
    }

    /// <summary>
    /// In the stub any two overlapping colliders get trigger messages, as boxes of this size.
    /// Unity's Collider2D has no size, and a trigger message needs a trigger collider and a
    /// Rigidbody2D.
    /// </summary>
    public class Collider2D : Component
    {
        public Vector2 size = new Vector2(1f, 1f);
    }

    public class Material : Object { }

    public class SpriteRenderer : Component
    {
        public Material sharedMaterial;
        Material copy;

        /// <summary>
        /// Reading it gives the renderer its own copy of the shared material, as in Unity; Engine
        /// counts the copies, which live on until destroyed.
        /// </summary>
        public Material material
        {
            get
            {
                if (copy != sharedMaterial)
                {
                    copy = sharedMaterial = new Material { name = sharedMaterial.name + " (Instance)" };
                    Engine.materialCopies++;
                }
                return copy;
            }
            set => sharedMaterial = value;
        }
    }

    public class Animator : Component
    {
        readonly Dictionary<string, (float length, string method)> clips = new Dictionary<string, (float, string)>();

        /// <summary>
        /// What the scene says of a trigger's clip: its length and the method its end event calls.
        /// </summary>
        public void AddClip(string trigger, float length, string method = null) => clips[trigger] = (length, method);

        public void SetTrigger(string name)
        {
            // A clip plays once, however often its trigger is set.
            if (clips.Remove(name, out var clip))
            {
                Engine.log.Add(gameObject.name + " " + name);
                if (clip.method != null) Engine.events.Add((Engine.time + clip.length, this, clip.method));
            }
        }
    }

    /// <summary>
    /// The host's side: the scenes it registers, the frames it plays, and a log of what was
    /// shown and heard.
    /// </summary>
    public static class Engine
    {
        public static readonly Dictionary<string, System.Action> scenes = new Dictionary<string, System.Action>();
        public static readonly List<string> log = new List<string>();
        public static bool quit;
        public static int materialCopies;
        internal static double time;
        internal static int frame;
        internal static string sceneName, toLoad;
        static bool building;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Routine> routines = new List<Routine>();
        internal static readonly List<(double due, Animator on, string method)> events = new List<(double, Animator, string)>();
        static readonly Dictionary<GameObject, double> doomed = new Dictionary<GameObject, double>();
        static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator it;
            public double wake;
            public int frame;
        }

        public static void Reset()
        {
            foreach (var go in objects.ToArray()) Kill(go);
            routines.Clear();
            events.Clear();
            doomed.Clear();
            contacts.Clear();
            scenes.Clear();
            log.Clear();
            quit = false;
            materialCopies = 0;
            time = 0;
            toLoad = null;
            Cursor.visible = true;
        }

        /// <summary>
        /// A prefab: an object outside the scene, only there to be cloned.
        /// </summary>
        public static GameObject Prefab(string name)
        {
            var go = new GameObject(name);
            objects.Remove(go);
            return go;
        }

        public static void Frame(params KeyCode[] keys)
        {
            Input.down = new HashSet<KeyCode>(keys);
            foreach (var b in Behaviours().Where(b => !b.started && b.gameObject.activeInHierarchy))
            {
                b.started = true;
                b.Send("Start");
            }
            foreach (var b in Behaviours().Where(b => b.started && b.gameObject.activeInHierarchy)) b.Send("Update");
            foreach (var r in routines.ToArray())
                if (r.frame < frame && time >= r.wake && routines.Remove(r)) Step(r);
            foreach (var e in events.ToArray().Where(e => time >= e.due))
            {
                events.Remove(e);
                foreach (var b in e.on.gameObject.components.OfType<MonoBehaviour>().ToArray()) b.Send(e.method);
            }
            // The stub sends trigger messages after Update and coroutines, whereas Unity's physics
            // step, and so OnTriggerEnter2D, runs before Update.
            Touch();
            foreach (var d in doomed.Where(d => time >= d.Value).ToArray())
            {
                doomed.Remove(d.Key);
                if (!d.Key.destroyed) log.Add(d.Key.name + " gone");
                Kill(d.Key);
            }
            if (toLoad != null) Load();
            time += Time.deltaTime;
            frame++;
        }

        static IEnumerable<MonoBehaviour> Behaviours() =>
            objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToArray();

        static void Load()
        {
            sceneName = toLoad;
            toLoad = null;
            foreach (var go in objects.Where(g => !g.kept).ToArray()) Kill(go);
            contacts.Clear();
            log.Add("scene " + sceneName);
            int first = objects.Count;
            building = true;
            scenes[sceneName]();
            building = false;
            foreach (var go in objects.Skip(first).Where(g => g.transform.parent is null && g.activeSelf).ToArray()) Enable(go);
        }

        /// <summary>
        /// Awake the first time an object is active in the hierarchy, OnEnable each time.
        /// </summary>
        internal static void Enable(GameObject go)
        {
            if (building) return;
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour b)
                {
                    if (!b.awoken)
                    {
                        b.awoken = true;
                        b.Send("Awake");
                    }
                    b.Send("OnEnable");
                }
                if (c is AudioSource s && s.playOnAwake) s.Play();
            }
            foreach (var t in go.transform.children.ToArray())
                if (t.gameObject.activeSelf) Enable(t.gameObject);
        }

        internal static void Step(Routine r)
        {
            if (!r.it.MoveNext()) return;
            r.frame = frame;
            r.wake = r.it.Current is WaitForSeconds w ? time + w.seconds : 0;
            routines.Add(r);
        }

        internal static void Destroy(GameObject go, float t) =>
            doomed[go] = doomed.TryGetValue(go, out double due) ? System.Math.Min(due, time + t) : time + t;

        static void Kill(GameObject go)
        {
            if (go.destroyed) return;
            go.destroyed = true;
            foreach (var c in go.components) c.destroyed = true;
            objects.Remove(go);
            routines.RemoveAll(r => r.owner.destroyed);
            events.RemoveAll(e => e.on.destroyed);
            foreach (var t in go.transform.children.ToArray()) Kill(t.gameObject);
            go.transform.parent = null;
        }

        /// <summary>
        /// Sends OnTriggerEnter2D when two colliders begin to overlap and OnTriggerExit2D when they
        /// stop, or one of them is gone or inactive, to the scripts on both.
        /// </summary>
        static void Touch()
        {
            var all = objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider2D>()).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                    if (Overlap(all[i], all[j])) now.Add((all[i], all[j]));
            foreach (var p in now.Where(p => !contacts.Contains(p))) Tell(p, "OnTriggerEnter2D");
            foreach (var p in contacts.Where(p => !now.Contains(p))) Tell(p, "OnTriggerExit2D");
            contacts = now;
        }

        static bool Overlap(Collider2D a, Collider2D b)
        {
            Vector3 d = a.transform.position - b.transform.position;
            return Mathf.Abs(d.x) < (a.size.x + b.size.x) / 2 && Mathf.Abs(d.y) < (a.size.y + b.size.y) / 2;
        }

        static void Tell((Collider2D a, Collider2D b) p, string method)
        {
            foreach (var s in p.a.gameObject.components.OfType<MonoBehaviour>().ToArray()) s.Send(method, p.b);
            foreach (var s in p.b.gameObject.components.OfType<MonoBehaviour>().ToArray()) s.Send(method, p.a);
        }
    }
}
