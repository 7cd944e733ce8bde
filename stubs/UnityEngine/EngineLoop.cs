// Stand-in for the Unity player's frame loop: Awake/OnEnable/Start/Update/LateUpdate/OnDisable/OnDestroy
// in Unity's order, Invoke, coroutines, Destroy at frame end, scene loads, and a main-thread
// SynchronizationContext so that awaited SDK calls come back inside a frame, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<GameObject> allObjects = new List<GameObject>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float due)> destroyQueue = new List<(Object, float)>();
        static readonly List<Component> deferred = new List<Component>();
        static readonly List<Action> nextFrame = new List<Action>();
        static readonly FrameContext context = new FrameContext();
        internal static int deferDepth;

        internal class InvokeEntry { public MonoBehaviour owner; public string method; public float due; public float repeat; }

        /// <summary>Runs one frame: posted callbacks, Start, Update, Invoke, coroutines, LateUpdate, scene loads, Destroy.</summary>
        public static void RunFrame()
        {
            SynchronizationContext.SetSynchronizationContext(context);
            Time.frameCount++;
            Time.time += Time.deltaTime;
            Action[] posted;
            lock (nextFrame) { posted = nextFrame.ToArray(); nextFrame.Clear(); }
            foreach (Action a in posted) Guard(a);
            context.Drain();
            foreach (Behaviour b in LiveBehaviours())
                if (b.awoken && !b.started && b.enabledFlag && b.gameObject.activeInHierarchy && !b.destroyed)
                {
                    b.started = true;
                    CallMessage(b, "Start");
                }
            // No FixedUpdate or physics step runs anywhere in this frame, unlike Unity's player
            // loop, which calls FixedUpdate before Update.
            ForEachRunning("Update");
            RunInvokes();
            RunCoroutines();
            ForEachRunning("LateUpdate");
            context.Drain();
            SceneManagement.SceneManager.Advance();
            RunDestroys();
            Input.EndFrame();
        }

        /// <summary>Callbacks a stand-in SDK answers with on a later frame.</summary>
        public static void Post(Action action) { lock (nextFrame) nextFrame.Add(action); }

        /// <summary>Sends OnApplicationPause/OnApplicationQuit (or any message) to every live behaviour.</summary>
        public static void Broadcast(string message, object arg = null)
        {
            foreach (Behaviour b in LiveBehaviours()) if (!b.destroyed) CallMessage(b, message, arg);
        }

        /// <summary>Destroys every object and forgets every timer: a fresh start for the next run.</summary>
        public static void Reset()
        {
            foreach (GameObject go in allObjects.ToArray()) go.destroyed = true;
            foreach (GameObject go in allObjects) foreach (Component c in go.components) c.destroyed = true;
            allObjects.Clear(); invokes.Clear(); coroutines.Clear(); destroyQueue.Clear(); deferred.Clear();
            lock (nextFrame) nextFrame.Clear();
            context.Clear();
            deferDepth = 0;
            SceneManagement.SceneManager.ResetLoads();
        }

        static readonly Dictionary<Type, int> executionOrder = new Dictionary<Type, int>();

        /// <summary>The project's Script Execution Order: scripts with a higher number run later in each phase (default 0).</summary>
        public static void SetExecutionOrder(Type script, int order) => executionOrder[script] = order;

        static IEnumerable<Behaviour> LiveBehaviours() =>
            allObjects.ToArray().Where(g => !g.destroyed).SelectMany(g => g.components.ToArray()).OfType<Behaviour>()
                .OrderBy(b => executionOrder.TryGetValue(b.GetType(), out int o) ? o : 0);

        static void ForEachRunning(string message)
        {
            foreach (Behaviour b in LiveBehaviours())
                if (b.started && b.enabledFlag && !b.destroyed && b.gameObject.activeInHierarchy) CallMessage(b, message);
        }

        // ---- activation ----
        public static void BeginDefer() => deferDepth++;
        public static void EndDefer()
        {
            if (--deferDepth > 0) return;
            Component[] list = deferred.ToArray();
            deferred.Clear();
            // Deferred components wake in the order they were queued, and SetExecutionOrder has no
            // effect on them; in Unity, Script Execution Order also sets the order of Awake and
            // OnEnable in a loading scene.
            foreach (Component c in list) Activate(c);
        }

        internal static void Activate(Component c)
        {
            if (deferDepth > 0) { deferred.Add(c); return; }
            if (!(c is Behaviour b) || b.awoken || b.destroyed || !b.gameObject.activeInHierarchy) return;
            b.awoken = true;
            CallMessage(b, "Awake");
            if (b.enabledFlag && b.gameObject.activeInHierarchy && !b.destroyed) CallMessage(b, "OnEnable");
        }

        internal static void ActivateTree(Transform t)
        {
            foreach (GameObject go in Subtree(t)) if (go.activeInHierarchy) foreach (Component c in go.components.ToArray()) Activate(c);
        }

        static List<GameObject> Subtree(Transform t)
        {
            var list = new List<GameObject> { t.gameObject };
            foreach (Transform child in t.children.ToArray()) list.AddRange(Subtree(child));
            return list;
        }

        internal static void ChangeActivity(GameObject go, Action change)
        {
            var before = Subtree(go.transform).Select(g => (g, g.activeInHierarchy)).ToList();
            change();
            foreach (var (g, was) in before)
            {
                bool now = g.activeInHierarchy;
                if (was == now || g.destroyed) continue;
                foreach (Component c in g.components.ToArray())
                {
                    if (!(c is Behaviour b) || b.destroyed) continue;
                    if (now && !b.awoken) Activate(b);
                    else if (b.awoken && b.enabledFlag) CallMessage(b, now ? "OnEnable" : "OnDisable");
                    if (!now) foreach (Coroutine co in coroutines.Where(co => co.owner == b)) co.stopped = true;
                }
            }
        }

        // ---- messages ----
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return methods[(type, name)] = m;
        }

        /// <summary>Calls a message method by name if the object has one; a returned IEnumerator runs as a coroutine.</summary>
        internal static bool CallMessage(object target, string name, object arg = null)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null) return false;
            object[] args = m.GetParameters().Length == 0 ? null : new[] { arg ?? DefaultOf(m.GetParameters()[0].ParameterType) };
            object result = null;
            Guard(() => result = m.Invoke(target, args));
            if (result is IEnumerator routine && target is MonoBehaviour mb) StartCoroutine(mb, routine);
            return true;
        }

        static object DefaultOf(Type t) => t.IsValueType ? Activator.CreateInstance(t) : null;

        internal static void SendMessage(GameObject go, string name, object arg)
        {
            bool found = false;
            foreach (Component c in go.components.ToArray())
                if (!c.destroyed && c is MonoBehaviour) found |= CallMessage(c, name, arg);
            if (!found) Debug.LogError($"SendMessage {name} has no receiver on {go.name}");
        }

        /// <summary>As in Unity, an exception in a script is logged and the frame goes on.</summary>
        static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Debug.LogException(e);
            }
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat) =>
            invokes.Add(new InvokeEntry { owner = owner, method = method, due = Time.time + delay, repeat = repeat });

        static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (!invokes.Contains(e) || e.due > Time.time + 1e-4f) continue;
                if (e.repeat > 0) e.due += e.repeat; else invokes.Remove(e);
                if (e.owner.destroyed) { invokes.Remove(e); continue; }
                if (!CallMessage(e.owner, e.method))
                    Debug.LogError($"Trying to Invoke method: {e.owner.GetType().Name}.{e.method} couldn't be called.");
            }
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
                if (!co.stopped && !co.done && !co.owner.destroyed && co.Ready()) Step(co);
            coroutines.RemoveAll(c => c.stopped || c.done || c.owner.destroyed);
        }

        static void Step(Coroutine co)
        {
            while (co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                bool more = false;
                Guard(() => more = top.MoveNext());
                if (co.stopped) return;
                if (!more) { co.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waitingFor = y;
                co.waitStart = Time.time;
                co.startFrame = Time.frameCount;
                return;
            }
            co.done = true;
        }

        // ---- Destroy ----
        internal static void QueueDestroy(Object obj, float delay)
        {
            if (!Object.Alive(obj)) return;
            destroyQueue.Add((obj, Time.time + delay));
        }

        static void RunDestroys()
        {
            foreach (var item in destroyQueue.ToArray())
                if (item.due <= Time.time + 1e-4f) { destroyQueue.Remove(item); DestroyNow(item.obj); }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj)) return;
            // A Transform passed here falls to the last branch, which only marks it destroyed and
            // logs nothing; Unity refuses to destroy a Transform and logs an error.
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                bool active = go.activeInHierarchy;
                foreach (Component c in go.components.ToArray()) DestroyComponent(c, active);
                go.transform.parentValue?.children.Remove(go.transform);
                go.destroyed = true;
                allObjects.Remove(go);
            }
            else if (obj is Component c && !(c is Transform)) { DestroyComponent(c, c.gameObject.activeInHierarchy); c.gameObject.components.Remove(c); }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c, bool active)
        {
            if (c is Behaviour b && b.awoken)
            {
                if (active && b.enabledFlag) CallMessage(b, "OnDisable");
                CallMessage(b, "OnDestroy");
            }
            c.destroyed = true;
        }

        /// <summary>Unloads the scene: every object not kept with DontDestroyOnLoad goes at once.</summary>
        internal static void DestroySceneObjects()
        {
            foreach (GameObject go in allObjects.ToArray())
                if (!go.destroyed && go.transform.parentValue == null && !go.keptOnLoad) DestroyNow(go);
        }

        class FrameContext : SynchronizationContext
        {
            readonly Queue<(SendOrPostCallback, object)> queue = new Queue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state) { lock (queue) queue.Enqueue((d, state)); }
            public override void Send(SendOrPostCallback d, object state) => d(state);
            public void Clear() { lock (queue) queue.Clear(); }
            public void Drain()
            {
                while (true)
                {
                    (SendOrPostCallback d, object state) item;
                    lock (queue) { if (queue.Count == 0) return; item = queue.Dequeue(); }
                    Guard(() => item.d(item.state));
                }
            }
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingFor;
        internal float waitStart;
        internal int startFrame;
        internal bool stopped, done;

        internal bool Ready()
        {
            switch (waitingFor)
            {
                case WaitForSeconds w: return Time.time - waitStart >= w.seconds - 1e-4f;
                case AsyncOperation op: return op.isDone;
                case Coroutine other: return other.done || other.stopped;
                // Any other yielded value, WaitForEndOfFrame included, resumes on the next frame;
                // Unity resumes WaitForEndOfFrame later in the same frame.
                default: return Time.frameCount > startFrame;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}
