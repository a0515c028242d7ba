// Stand-in for the game engine's player loop, not the engine. The host's side (scenes, prefabs,
// frames, keys, what is live) is public here and is called by example/ and the tests.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        public const float FrameTime = 1f / 60;
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<GameObject> destroyQueue = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static Dictionary<(int, int), (Collider2D, Collider2D)> contacts = new Dictionary<(int, int), (Collider2D, Collider2D)>();
        internal static int deferring;
        /// <summary>
        /// Goes up with every change to what is live or active, so the list of active objects is
        /// made again only then.
        /// </summary>
        internal static int version;
        static int activeVersion = -1;
        static List<GameObject> active;
        static int collidersVersion = -1;
        static List<Collider2D> colliders;
        internal static int frameCount;
        internal static string pendingScene;

        public static string SceneName { get; private set; }
        public static bool HasQuit { get; internal set; }

        public static void AddScene(string name, Action build)
        {
            scenes[name] = build;
        }

        /// <summary>
        /// Builds a prefab: an asset that Resources.Load finds by name and whose messages never run.
        /// </summary>
        public static void AddPrefab(string name, Func<GameObject> build)
        {
            deferring++;
            GameObject prefab = build();
            deferring--;
            roots.Remove(prefab);
            version++;
            foreach (GameObject go in Tree(prefab))
            {
                go.isAsset = true;
            }
            prefabs[name] = prefab;
        }

        /// <summary>
        /// Drops every live object, queued input and timer, and sets time back to zero.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in roots.ToList())
            {
                DestroyNow(go, false);
            }
            destroyQueue.Clear();
            coroutines.Clear();
            contacts.Clear();
            keysDown.Clear();
            pendingScene = null;
            HasQuit = false;
            Time.Reset();
        }

        /// <summary>
        /// Unloads the scene, builds the one registered under the name whole, then wakes it.
        /// </summary>
        public static void LoadScene(string name)
        {
            foreach (GameObject go in roots.Where(r => !r.keepOnLoad).ToList())
            {
                DestroyNow(go, true);
            }
            contacts.Clear();
            SceneName = name;
            deferring++;
            scenes[name]();
            deferring--;
            foreach (GameObject go in roots.ToList())
            {
                Activate(go);
            }
        }

        public static void PressKey(KeyCode key)
        {
            keysDown.Add(key);
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / FrameTime); i > 0 && !HasQuit; i--)
            {
                Frame();
            }
        }

        /// <summary>
        /// One frame: physics steps with their triggers and WaitForFixedUpdate, Start, Update, the
        /// other coroutines, then destruction and a scene load that were asked for.
        /// </summary>
        public static void Frame()
        {
            frameCount++;
            float delta = FrameTime * Time.timeScale;
            Time.exactTime += delta;
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.exactTime + 1e-9)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                StepPhysics();
                Resume(c => c.waitsFixed);
            }
            Time.deltaTime = delta;
            List<MonoBehaviour> behaviours = ActiveObjects().SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started && b.enabled).ToList())
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            foreach (MonoBehaviour behaviour in behaviours.Where(b => b.started && b.enabled))
            {
                if (behaviour.go.activeInHierarchy)
                {
                    // Only Start and Update are sent in this loop. The engine also sends
                    // FixedUpdate on each physics step and LateUpdate after Update, and this loop
                    // sends neither.
                    Send(behaviour, "Update");
                }
            }
            Resume(c => !c.waitsFixed && c.frame < frameCount && Time.exactTime + 1e-6 >= c.resumeAt);
            while (destroyQueue.Count > 0)
            {
                GameObject go = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(go, true);
            }
            keysDown.Clear();
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                LoadScene(scene);
            }
        }

        static void Resume(Func<Coroutine, bool> ready)
        {
            foreach (Coroutine coroutine in coroutines.ToList())
            {
                if (!coroutine.done && coroutine.owner.go.activeInHierarchy && ready(coroutine))
                {
                    coroutine.Advance();
                }
            }
        }

        /// <summary>
        /// Every object active in hierarchy, parents before children.
        /// </summary>
        public static List<GameObject> ActiveObjects()
        {
            if (activeVersion != version)
            {
                active = new List<GameObject>();
                roots.ForEach(root => AddActive(root, active));
                activeVersion = version;
            }
            return active;
        }

        /// <summary>
        /// Every enabled box active in hierarchy.
        /// </summary>
        internal static List<Collider2D> Colliders()
        {
            if (collidersVersion != version)
            {
                colliders = ActiveObjects().SelectMany(go => go.components.OfType<Collider2D>()).Where(c => c.enabled).ToList();
                collidersVersion = version;
            }
            return colliders;
        }

        static void AddActive(GameObject go, List<GameObject> found)
        {
            if (go.active && !go.destroyed)
            {
                found.Add(go);
                foreach (Transform child in go.transform.children)
                {
                    AddActive(child.go, found);
                }
            }
        }

        internal static IEnumerable<GameObject> Tree(GameObject go)
        {
            return new[] { go }.Concat(go.transform.children.ToList().SelectMany(c => Tree(c.go)));
        }

        internal static void Activate(GameObject go)
        {
            if (deferring > 0 || !go.activeInHierarchy)
            {
                return;
            }
            foreach (MonoBehaviour behaviour in go.components.OfType<MonoBehaviour>().ToList())
            {
                Activate(behaviour);
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                Activate(child.go);
            }
        }

        internal static void Activate(MonoBehaviour behaviour)
        {
            if (deferring > 0 || behaviour.destroyed || !behaviour.go.activeInHierarchy)
            {
                return;
            }
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            if (behaviour.enabled && !behaviour.enableSent && behaviour.go.activeInHierarchy)
            {
                behaviour.enableSent = true;
                Send(behaviour, "OnEnable");
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (MonoBehaviour behaviour in Tree(go).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
            {
                if (behaviour.enableSent)
                {
                    behaviour.enableSent = false;
                    Send(behaviour, "OnDisable");
                }
                behaviour.StopAllCoroutines();
            }
        }

        /// <summary>
        /// No OnDestroy is sent here, unlike the engine, which sends it to the scripts of a
        /// destroyed object that was once active. Scripts here get only OnDisable, and only when
        /// the object was active in hierarchy.
        /// </summary>
        static void DestroyNow(GameObject go, bool notify)
        {
            version++;
            if (go.destroyed)
            {
                return;
            }
            if (notify && go.activeInHierarchy)
            {
                Deactivate(go);
            }
            foreach (GameObject part in Tree(go).ToList())
            {
                part.destroyed = true;
                part.components.ForEach(c => c.destroyed = true);
            }
            coroutines.RemoveAll(c => c.owner.destroyed);
            if (go.transform.parent != null)
            {
                go.transform.parent.children.Remove(go.transform);
            }
            roots.Remove(go);
        }

        /// <summary>
        /// Overlaps here only start or end contacts. There is no OnTriggerStay2D, no collision
        /// message and no push-back between solid boxes. No Rigidbody2D is needed either, while the
        /// engine reports triggers only when one side of the pair has one.
        /// </summary>
        static void StepPhysics()
        {
            var boxes = Colliders().Select(c => (collider: c, bounds: c.bounds)).ToList();
            var now = new Dictionary<(int, int), (Collider2D, Collider2D)>();
            // Only a pair with a script that listens can show an overlap, so one side must have one.
            foreach (var a in boxes.Where(c => c.collider.go.components.OfType<MonoBehaviour>().Any(Listens)))
            {
                foreach (var b in boxes)
                {
                    if (a.collider.go != b.collider.go && (a.collider.isTrigger || b.collider.isTrigger) && a.bounds.Overlaps(b.bounds))
                    {
                        now[a.collider.id < b.collider.id ? (a.collider.id, b.collider.id) : (b.collider.id, a.collider.id)] = (a.collider, b.collider);
                    }
                }
            }
            foreach (var pair in now.Where(p => !contacts.ContainsKey(p.Key)).ToList())
            {
                Notify(pair.Value.Item1, pair.Value.Item2, "OnTriggerEnter2D");
            }
            foreach (var pair in contacts.Where(p => !now.ContainsKey(p.Key)).ToList())
            {
                Notify(pair.Value.Item1, pair.Value.Item2, "OnTriggerExit2D");
            }
            contacts = now;
        }

        static bool Listens(MonoBehaviour behaviour)
        {
            return FindMessage(behaviour.GetType(), "OnTriggerEnter2D") != null || FindMessage(behaviour.GetType(), "OnTriggerExit2D") != null;
        }

        static void Notify(Collider2D a, Collider2D b, string message)
        {
            foreach (var (receiver, other) in new[] { (a, b), (b, a) })
            {
                foreach (MonoBehaviour behaviour in receiver.go.components.OfType<MonoBehaviour>().ToList())
                {
                    if (receiver.go.activeInHierarchy)
                    {
                        Send(behaviour, message, other);
                    }
                }
            }
        }

        /// <summary>
        /// Finds a message by name at any access level, the most derived class first.
        /// </summary>
        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (!messages.TryGetValue((type, name), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(m => m.Name == name);
                }
                messages[(type, name)] = method;
            }
            return method;
        }

        internal static void Send(MonoBehaviour behaviour, string name, params object[] args)
        {
            MethodInfo method = FindMessage(behaviour.GetType(), name);
            if (method != null && !behaviour.destroyed)
            {
                Guard(() => method.Invoke(behaviour, args.Length == 0 ? null : args) != null);
            }
        }

        /// <summary>
        /// Runs a piece of a script; as the engine does, an exception is logged and play goes on.
        /// </summary>
        internal static bool Guard(Func<bool> action)
        {
            try
            {
                return action();
            }
            catch (Exception e)
            {
                Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                Debug.Log(inner.GetType().Name + ": " + inner.Message + "\n" + inner.StackTrace);
                return false;
            }
        }
    }
}
