// Stand-in for the Unity engine's player loop: objects, life cycle, coroutines, timers, scenes and the async context.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace StubHost
{
    public static class Engine
    {
        /// <summary>Seconds each frame adds to Time.time (scaled by Time.timeScale) and to unscaled time.</summary>
        const float Step = 1f / 30f;
        /// <summary>Scene file name -> full name of the start component its root holds (the player fills it).</summary>
        public static readonly Dictionary<string, string> SceneRoots = new Dictionary<string, string>();
        public static bool QuitRequested { get; private set; }

        internal static readonly List<Transform> RootTransforms = new List<Transform>();
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<Timer> timers = new List<Timer>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        static readonly List<Task> tracked = new List<Task>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static string pendingScene;
        static AsyncOperation pendingSceneOp;   // LoadSceneAsync's operation
        internal static Scene ActiveScene;
        static Component sceneStart;            // the start component of the scene loaded last
        static readonly FrameContext context = new FrameContext();

        sealed class Routine
        {
            public MonoBehaviour owner;
            public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public IEnumerator root;
            public Coroutine handle = new Coroutine();
            public int steppedFrame;
            public float until = -1;
            public Coroutine waitRoutine;
            public AsyncOperation waitOp;
            public bool endOfFrame;
        }

        sealed class Timer { public Action action; public float at; }

        /// <summary>Runs the engine's continuations (async/await) on the frame loop, as Unity's context does.</summary>
        sealed class FrameContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Engine.Post(() => d(state));
            /// <summary>
            /// Send runs the callback at once on the calling thread, even from another thread.
            /// Unity's context sends such a call to the main thread and waits for it.
            /// </summary>
            public override void Send(SendOrPostCallback d, object state) => d(state);
            public override SynchronizationContext CreateCopy() => this;
        }

        // ---- host API ----

        /// <summary>Runs an action on the frame loop, at the start of the next frame; safe from any thread.</summary>
        internal static void Post(Action action) => posted.Enqueue(action);

        /// <summary>Outside work (I/O) the frame loop waits for at the end of the frame, so its result
        /// arrives in the next frame however long it takes; the task must not need the frame loop itself.</summary>
        internal static void Track(Task task) { lock (tracked) tracked.Add(task); }

        /// <summary>Makes this thread the frame loop's thread: async continuations come back to it.</summary>
        public static void Install() => SynchronizationContext.SetSynchronizationContext(context);

        /// <summary>Loads the scene now; no frame runs.</summary>
        public static void Start(string scene) => LoadSceneNow(scene);

        /// <summary>Start, then runs frames until the limit or Application.Quit, then quits (OnApplicationQuit); returns frames run.</summary>
        public static int Run(string scene, int frames)
        {
            Start(scene);
            int n = 0;
            while (n < frames && !QuitRequested) { RunFrame(); n++; }
            foreach (var b in behaviours.ToList())
                if (Object.Alive(b) && b.awoken) CallMessage(b, "OnApplicationQuit");
            return n;
        }

        public static void RunFrame()
        {
            Time.frameCount++;
            // Every frame is exactly 1/30 s long. Unity measures the real time a frame took, so
            // its deltaTime varies with load while this one never does.
            Time.deltaTime = Step * Time.timeScale;
            Time.unscaledDeltaTime = Step;
            Time.time += Time.deltaTime;
            Time.unscaledTime += Step;

            for (int n = posted.Count; n > 0 && posted.TryDequeue(out var a); n--) Guard(a);

            foreach (var b in behaviours.ToList())
                if (!b.started && b.awoken && b.isActiveAndEnabled)
                {
                    b.started = true;
                    // These [Player] log lines belong to this stub alone. Unity writes none of
                    // them.
                    if (b == sceneStart) Debug.Log($"[Player] {b.GetType().Name}.Start runs");
                    CallMessage(b, "Start");
                }
            foreach (var b in behaviours.ToList())
                if (b.started && b.isActiveAndEnabled) CallMessage(b, "Update");

            foreach (var t in timers.ToList())
            {
                if (!timers.Contains(t) || Time.time < t.at) continue;
                timers.Remove(t);
                Guard(t.action);
            }

            foreach (var r in routines.ToList())
                if (!r.endOfFrame && r.steppedFrame < Time.frameCount && Ready(r)) StepRoutine(r);

            foreach (var b in behaviours.ToList())
                if (b.started && b.isActiveAndEnabled) CallMessage(b, "LateUpdate");

            if (pendingScene != null && pendingSceneOp.allowSceneActivation)
            {
                string name = pendingScene;
                var op = pendingSceneOp;
                pendingScene = null; pendingSceneOp = null;
                LoadSceneNow(name);
                op.Complete();
            }

            foreach (var r in routines.Where(r => r.endOfFrame).ToList())
                if (routines.Contains(r)) { r.endOfFrame = false; StepRoutine(r); }

            foreach (var o in destroyQueue.ToList()) DestroyNow(o);
            destroyQueue.Clear();
            behaviours.RemoveAll(b => b.destroyed);

            Task[] wait;
            lock (tracked) { wait = tracked.ToArray(); tracked.Clear(); }
            // Unity never holds a frame for outside tasks. This frame waits up to 60 s for each
            // tracked task, so a task's result always arrives in the next frame.
            if (wait.Length > 0 && !Task.WaitAll(wait.Select(t => t.ContinueWith(_ => { })).ToArray(), TimeSpan.FromSeconds(60)))
                Debug.LogWarning("Engine: outside work still running after 60 s");
            Thread.Sleep(0);
        }

        /// <summary>Forgets every object, routine and queued action and sets time back to zero (for tests).</summary>
        public static void Reset()
        {
            foreach (var t in RootTransforms.ToList()) MarkDestroyed(t.gameObject);
            RootTransforms.Clear(); behaviours.Clear(); routines.Clear(); timers.Clear(); destroyQueue.Clear();
            while (posted.TryDequeue(out _)) { }
            lock (tracked) tracked.Clear();
            pendingScene = null; pendingSceneOp = null; ActiveScene = default;
            QuitRequested = false;
            Time.time = Time.unscaledTime = Time.deltaTime = Time.unscaledDeltaTime = 0; Time.frameCount = 0; Time.timeScale = 1;
            UnityEngine.Random.InitState(0);
            Screen.Reset();
            Application.ResetEvents();
            PlayerPrefs.Reload();
            Views.Clear();
        }

        internal static void RequestQuit() => QuitRequested = true;

        static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // ---- scenes ----

        internal static void QueueScene(string name, AsyncOperation op)
        {
            Debug.Log($"[Player] scene '{name}' requested");
            pendingScene = name; pendingSceneOp = op;
        }

        static void LoadSceneNow(string name)
        {
            foreach (var t in RootTransforms.ToList())
                if (!t.gameObject.keep) DestroyNow(t.gameObject);
            routines.RemoveAll(r => !Object.Alive(r.owner));
            ActiveScene = new Scene(name);
            if (!SceneRoots.TryGetValue(name, out string typeName))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it is not in the player's scene list");
                return;
            }
            // The root stands where the scene's canvas would: as large as the screen.
            var root = new GameObject(name);
            ((RectTransform)root.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
            if (typeName == null) { Debug.LogWarning($"Scene '{name}': the game's code has no start component for it; the scene stays empty"); return; }
            Type type = FindType(typeName);
            if (type == null) Debug.LogError($"Scene '{name}': its start component {typeName} is not in the build; the scene stays empty");
            else
            {
                Debug.Log($"[Player] scene '{name}' loaded with its start component {type.Name}");
                sceneStart = root.AddComponent(type);
            }
        }

        /// <summary>A type by full name in any loaded assembly (the game's assembly first).</summary>
        internal static Type FindType(string fullName) =>
            AppDomain.CurrentDomain.GetAssemblies().OrderBy(a => a.GetName().Name == "Assembly-CSharp" ? 0 : 1)
                .Select(a => a.GetType(fullName, false)).FirstOrDefault(t => t != null);

        // ---- objects and life cycle ----

        internal static void AddRoot(GameObject go) => RootTransforms.Add(go.transform);

        internal static Component NewComponent(Type type, GameObject go)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObjectValue = go;
            go.components.Add(c);
            if (c is Behaviour b) behaviours.Add(b);
            return c;
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is Behaviour b && c.gameObject.activeInHierarchy) { Awake(b); if (b.enabledValue && !b.destroyed) Enable(b); }
        }

        static void Awake(Behaviour b) { if (b.awoken) return; b.awoken = true; CallMessage(b, "Awake"); }
        static void Enable(Behaviour b) { if (b.enableCalled) return; b.enableCalled = true; CallMessage(b, "OnEnable"); }
        static void Disable(Behaviour b) { if (!b.enableCalled) return; b.enableCalled = false; CallMessage(b, "OnDisable"); }

        /// <summary>Awake and OnEnable (activation) or OnDisable (deactivation) down the subtree that changed.</summary>
        internal static void ActiveChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (was == now) return;
            foreach (var g in ActiveBelow(go).ToList())
            {
                foreach (var c in g.components.ToList())
                {
                    if (!(c is Behaviour b) || b.destroyed) continue;
                    if (now) { Awake(b); if (b.enabledValue && g.activeInHierarchy) Enable(b); }
                    else { Disable(b); StopAllCoroutines(b as MonoBehaviour); }
                }
            }
        }

        static IEnumerable<GameObject> ActiveBelow(GameObject go)
        {
            yield return go;
            foreach (var c in go.transform.children.ToList())
                if (c.gameObject.activeSelfValue) foreach (var g in ActiveBelow(c.gameObject)) yield return g;
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.destroyed || b.gameObject == null || !b.gameObject.activeInHierarchy) return;
            if (b.enabledValue) { Awake(b); Enable(b); } else Disable(b);
        }

        internal static void Reparent(Transform t, Transform parent, bool worldPositionStays)
        {
            if (t.parentValue == parent) return;
            bool was = t.gameObject.activeInHierarchy;
            Vector3 pos = t.position, scale = t.lossyScale;
            Quaternion rot = t.rotation;
            if (t.parentValue != null) t.parentValue.children.Remove(t); else RootTransforms.Remove(t);
            t.parentValue = parent;
            if (parent != null) parent.children.Add(t); else if (!t.gameObject.isAsset) RootTransforms.Add(t);
            if (worldPositionStays)
            {
                t.rotation = rot;
                Vector3 ps = parent != null ? parent.lossyScale : Vector3.one;
                t.localScale = new Vector3(ps.x != 0 ? scale.x / ps.x : 0, ps.y != 0 ? scale.y / ps.y : 0, ps.z != 0 ? scale.z / ps.z : 0);
                t.position = pos;
            }
            ActiveChanged(t.gameObject, was);
        }

        internal static void QueueDestroy(Object o) { if (!destroyQueue.Contains(o)) destroyQueue.Add(o); }

        internal static void DestroyNow(Object o)
        {
            if (!Object.Alive(o)) return;
            if (o is GameObject go)
            {
                var all = Descendants(go, true).ToList();
                if (go.activeInHierarchy)
                    foreach (var g in all) foreach (var c in g.components.ToList()) if (c is Behaviour b) Disable(b);
                foreach (var g in all) foreach (var c in g.components.ToList()) if (c is Behaviour b && b.awoken) CallMessage(b, "OnDestroy");
                var t = go.transform;
                if (t.parentValue != null) t.parentValue.children.Remove(t); else RootTransforms.Remove(t);
                MarkDestroyed(go);
            }
            else if (o is Transform)
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (o is Component comp)
            {
                if (comp is Behaviour b) { Disable(b); if (b.awoken) CallMessage(b, "OnDestroy"); }
                comp.gameObject.components.Remove(comp);
                comp.destroyed = true;
                routines.RemoveAll(r => r.owner == (object)comp);
            }
            else o.destroyed = true;
        }

        static void MarkDestroyed(GameObject go)
        {
            foreach (var g in Descendants(go, true).ToList())
            {
                foreach (var c in g.components) c.destroyed = true;
                g.destroyed = true;
            }
            routines.RemoveAll(r => !Object.Alive(r.owner));
        }

        /// <summary>go and the objects below it, depth first; inactive subtrees only when asked
        /// (views count as active here, so a loaded view answers GetComponentInChildren).</summary>
        internal static IEnumerable<GameObject> Descendants(GameObject go, bool includeInactive)
        {
            if (!includeInactive && !ActiveChain(go)) yield break;
            yield return go;
            foreach (var c in go.transform.children.ToList())
                foreach (var g in Descendants(c.gameObject, includeInactive)) yield return g;
        }
        static bool ActiveChain(GameObject g) { for (var t = g.transform; t != null; t = t.parentValue) if (!t.gameObject.activeSelfValue) return false; return true; }

        internal static IEnumerable<GameObject> SceneObjects(bool includeInactive) =>
            RootTransforms.ToList().SelectMany(t => Descendants(t.gameObject, includeInactive)).Where(g => !g.destroyed);

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (var g in SceneObjects(includeInactive))
            {
                if (type.IsInstanceOfType(g)) yield return g;
                foreach (var c in g.components) if (type.IsInstanceOfType(c) && !c.destroyed) yield return c;
            }
        }

        internal static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool fromRoot = name.StartsWith("/");
            var parts = name.Trim('/').Split('/');
            foreach (var g in SceneObjects(false))
            {
                var t = g.transform;
                bool ok = true;
                for (int i = parts.Length - 1; i >= 0; i--, t = t?.parentValue)
                    if (t == null || t.gameObject.name != parts[i]) { ok = false; break; }
                if (ok && (!fromRoot || t == null)) return g;
            }
            return null;
        }

        /// <summary>A parameterless instance method by name on the type or its bases, public or not (as Unity finds its messages).</summary>
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && t != typeof(Object) && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 0);
            return methods[(type, name)] = m;
        }

        /// <summary>Calls a parameterless message if the object has it; an IEnumerator result runs as a coroutine; exceptions are logged.</summary>
        internal static void CallMessage(object target, string name)
        {
            var m = FindMethod(target.GetType(), name);
            if (m == null) return;
            try
            {
                var r = m.Invoke(target, null);
                if (r is IEnumerator e && target is MonoBehaviour mb) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        // ---- coroutines and timers ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator e)
        {
            if (e == null) throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var r = new Routine { owner = owner, root = e };
            r.stack.Push(e);
            routines.Add(r);
            StepRoutine(r);
            return r.handle;
        }

        static bool Ready(Routine r)
        {
            if (!Object.Alive(r.owner)) { Finish(r); return false; }
            if (r.until >= 0 && Time.time < r.until) return false;
            if (r.waitRoutine != null && !r.waitRoutine.done) return false;
            if (r.waitOp != null && !r.waitOp.isDone) return false;
            return true;
        }

        static void StepRoutine(Routine r)
        {
            r.steppedFrame = Time.frameCount;
            r.until = -1; r.waitRoutine = null; r.waitOp = null;
            while (r.stack.Count > 0 && !r.handle.done)
            {
                var top = r.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(r); return; }
                if (r.handle.done) return;
                if (!more) { r.stack.Pop(); continue; }
                switch (top.Current)
                {
                    case IEnumerator inner: r.stack.Push(inner); continue;
                    case Coroutine c: if (c.done) continue; r.waitRoutine = c; return;
                    case WaitForSeconds w: r.until = Time.time + w.seconds; return;
                    case WaitForEndOfFrame _: r.endOfFrame = true; return;
                    case AsyncOperation op: if (op.isDone) continue; r.waitOp = op; return;
                    default: return;
                }
            }
            Finish(r);
        }

        static void Finish(Routine r) { r.handle.done = true; routines.Remove(r); }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine c) { foreach (var r in routines.Where(r => r.owner == owner && r.handle == c).ToList()) Finish(r); }
        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator e) { foreach (var r in routines.Where(r => r.owner == owner && r.root == e).ToList()) Finish(r); }
        internal static void StopAllCoroutines(MonoBehaviour owner) { foreach (var r in routines.Where(r => r.owner == owner).ToList()) Finish(r); }

        /// <summary>Runs an action after some seconds of scaled time.</summary>
        internal static void After(float seconds, Action action) => timers.Add(new Timer { action = action, at = Time.time + seconds });

        // ---- Instantiate ----

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                var copy = original.CloneShallow();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var root = CloneTree(src, map);
            foreach (var pair in map.Where(p => p.Key is Component).ToList())
                Views.CopyFields(pair.Key, pair.Value, map);
            root.name = src.name + "(Clone)";
            foreach (var g in map.Values.OfType<GameObject>()) g.isAsset = false;
            var rt = root.transform;
            if (parent != null)
            {
                Vector3 pos = rt.position, scale = rt.localScale; Quaternion rot = rt.rotation;
                rt.parentValue = parent;
                parent.children.Add(rt);
                if (worldPositionStays) { rt.position = pos; rt.rotation = rot; rt.localScale = scale; }
            }
            else AddRoot(root);
            if (root.activeInHierarchy) ActiveChanged(root, false);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, true) { layer = src.layer };
            go.activeSelfValue = src.activeSelfValue;
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.components.Skip(1))
            {
                if (c.destroyed) continue;
                var copy = NewComponent(c.GetType(), go);
                if (c is Behaviour b) ((Behaviour)copy).enabledValue = b.enabledValue;
                map[c] = copy;
            }
            foreach (var child in src.transform.children)
            {
                var cg = CloneTree(child.gameObject, map);
                cg.transform.parentValue = go.transform;
                go.transform.children.Add(cg.transform);
            }
            return go;
        }
    }
}
