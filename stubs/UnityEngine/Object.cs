// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour, ScriptableObject): fake null for destroyed objects, components on game objects,
// activation with the lifecycle messages, Instantiate that clones serialized fields, Destroy at frame end.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName;
        /// <summary>A component's name is its game object's, as in Unity.</summary>
        public string name
        {
            get => this is Component c && c.attachedObject != null ? c.attachedObject.name : objectName;
            set { if (this is Component c && c.attachedObject != null) c.attachedObject.name = value; else objectName = value; }
        }

        /// <summary>True while the object lives: Unity's fake null makes a destroyed object compare equal to null.</summary>
        internal static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object a, Object b)
        {
            bool aliveA = Alive(a), aliveB = Alive(b);
            if (!aliveA || !aliveB) return aliveA == aliveB;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !Alive(this);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => (name ?? "") + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj) => EngineLoop.QueueDestroy(obj, 0f);
        public static void Destroy(Object obj, float t) => EngineLoop.QueueDestroy(obj, t);
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // Given a child object, this stub marks its root as kept. Unity only honours
            // DontDestroyOnLoad for root objects or their components and warns otherwise.
            if (go != null) go.transform.root.gameObject.keptOnLoad = true;
        }

        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object =>
            EngineLoop.allObjects.ToArray().Where(g => !g.destroyed && (includeInactive || g.activeInHierarchy))
                .SelectMany(g => g.components.ToArray()).Where(c => !c.destroyed).OfType<T>().ToArray();
        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (original is ScriptableObject so) return (T)(Object)Cloner.CloneAsset(so);
            // A null original fails with a NullReferenceException on this line, whereas Unity's
            // Instantiate throws an ArgumentException saying the object to instantiate is null.
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            GameObject copy = Cloner.CloneTree(source, parent);
            if (original is GameObject) return (T)(Object)copy;
            int index = source.components.IndexOf(original as Component);
            return (T)(Object)copy.components[index];
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            // Only the position is applied to the clone and the rotation argument is ignored,
            // unlike Unity, which sets both.
            T copy = Instantiate(original, null);
            ((copy as GameObject)?.transform ?? (copy as Component).transform).position = position;
            return copy;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal bool keptOnLoad;
        public Transform transform { get; private set; }
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag here, whereas Unity throws when the tag is not defined
        /// in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] componentTypes)
        {
            this.name = name;
            transform = componentTypes.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.attachedObject = this;
            components.Add(transform);
            EngineLoop.allObjects.Add(this);
            foreach (Type t in componentTypes)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy => !destroyed && activeSelfFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            EngineLoop.ChangeActivity(this, () => activeSelfFlag = value);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            // RequireComponent attributes on the type are not read, so no required components are
            // added first as Unity would do, and this stub has no checks for abstract or
            // duplicate-disallowed types.
            var c = (Component)Activator.CreateInstance(type, true);
            c.attachedObject = this;
            c.name = name;
            components.Add(c);
            if (activeInHierarchy) EngineLoop.Activate(c);
            return c;
        }

        public T GetComponent<T>() => transform.GetComponent<T>();
        public Component GetComponent(Type type) => transform.GetComponent(type);
        public T[] GetComponents<T>() => transform.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => transform.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => transform.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => transform.GetComponentInParent<T>();
        public bool CompareTag(string t) => tag == t;
        public void SendMessage(string methodName, object value = null) => EngineLoop.SendMessage(this, methodName, value);

        /// <summary>
        /// Only an exact name match is found here, whereas Unity's Find also accepts a path with
        /// '/' separators, such as "Parent/Child".
        /// </summary>
        public static GameObject Find(string name) =>
            EngineLoop.allObjects.FirstOrDefault(g => Alive(g) && g.activeInHierarchy && g.name == name);
    }

    public class Component : Object
    {
        internal GameObject attachedObject;
        public GameObject gameObject => attachedObject;
        public Transform transform => attachedObject.transform;
        public string tag { get => attachedObject.tag; set => attachedObject.tag = value; }
        public bool CompareTag(string t) => attachedObject.tag == t;

        public T GetComponent<T>() => (T)(object)attachedObject.components.FirstOrDefault(c => c is T && !c.destroyed);
        public Component GetComponent(Type type) => attachedObject.components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public T[] GetComponents<T>() => attachedObject.components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            Collect(transform, includeInactive, found);
            return found.ToArray();
        }
        static void Collect<T>(Transform t, bool includeInactive, List<T> found)
        {
            if (t.destroyed || (!includeInactive && !t.gameObject.activeInHierarchy)) return;
            found.AddRange(t.gameObject.components.Where(c => !c.destroyed).OfType<T>());
            foreach (Transform child in t.children.ToArray()) Collect(child, includeInactive, found);
        }
        /// <summary>
        /// This walk also searches inactive parents, but Unity's GetComponentInParent and
        /// GetComponentsInParent skip inactive objects unless told to include them.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }
        public T[] GetComponentsInParent<T>()
        {
            var found = new List<T>();
            for (Transform t = transform; t != null; t = t.parent) found.AddRange(t.GetComponents<T>());
            return found.ToArray();
        }
        public void SendMessage(string methodName, object value = null) => EngineLoop.SendMessage(attachedObject, methodName, value);
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;
        internal bool awoken;
        internal bool started;
        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (awoken && gameObject.activeInHierarchy) EngineLoop.CallMessage(this, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled => enabledFlag && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string methodName, float time) => EngineLoop.AddInvoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => EngineLoop.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => EngineLoop.invokes.RemoveAll(i => i.owner == this);
        public void CancelInvoke(string methodName) => EngineLoop.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
        public bool IsInvoking(string methodName) => EngineLoop.invokes.Any(i => i.owner == this && i.method == methodName);
        public bool IsInvoking() => EngineLoop.invokes.Any(i => i.owner == this);
        public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.stopped = true; }
        public void StopAllCoroutines() { foreach (var c in EngineLoop.coroutines.Where(c => c.owner == this)) c.stopped = true; }
        public static void print(object message) => Debug.Log(message);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = type.Name;
            EngineLoop.CallMessage(so, "Awake");
            EngineLoop.CallMessage(so, "OnEnable");
            return so;
        }
    }

    /// <summary>Instantiate's copy: new objects and components, serialized fields copied, references into the tree remapped.</summary>
    static class Cloner
    {
        public static GameObject CloneTree(GameObject source, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            EngineLoop.deferDepth++;
            GameObject copy;
            try
            {
                copy = CopyObjects(source, parent, map);
                foreach (var pair in map)
                    if (pair.Key is Component sc && !(sc is Transform))
                        CopyFields(sc, (Component)pair.Value, map);
                    else if (pair.Key is RectTransform rt)
                        foreach (var f in typeof(RectTransform).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                            f.SetValue(pair.Value, f.GetValue(rt));
            }
            finally { EngineLoop.deferDepth--; }
            if (copy.activeInHierarchy) EngineLoop.ActivateTree(copy.transform);
            return copy;
        }

        static GameObject CopyObjects(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name + (parent == null && map.Count == 0 ? "(Clone)" : ""),
                source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            if (map.Count == 0) go.name = source.name + "(Clone)";
            go.activeSelfFlag = source.activeSelfFlag;
            go.tag = source.tag;
            go.layer = source.layer;
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPositionValue = source.transform.localPositionValue;
            go.transform.localScaleValue = source.transform.localScaleValue;
            go.transform.eulerAnglesValue = source.transform.eulerAnglesValue;
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.attachedObject = go;
                nc.name = go.name;
                if (c is Behaviour b) ((Behaviour)nc).enabledFlag = b.enabledFlag;
                go.components.Add(nc);
                map[c] = nc;
            }
            foreach (Transform child in source.transform.children.ToArray())
                if (!child.destroyed) CopyObjects(child.gameObject, go.transform, map);
            return go;
        }

        public static ScriptableObject CloneAsset(ScriptableObject so)
        {
            var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
            CopyFields(so, copy, new Dictionary<Object, Object>());
            copy.name = so.name + "(Clone)";
            return copy;
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type t)
        {
            for (; t != null && t != typeof(MonoBehaviour) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.Name.Contains("k__BackingField")
                        && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        yield return f;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            if (from is Component c && !(from is MonoBehaviour))
            {
                // engine components: copy their whole state (they keep it in plain fields)
                for (Type t = from.GetType(); t != typeof(Component) && t != typeof(Behaviour); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        f.SetValue(to, CopyValue(f.GetValue(from), map));
                return;
            }
            foreach (var f in SerializedFields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Array a:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                    return na;
                case IList l when v.GetType().IsGenericType:
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in l) nl.Add(CopyValue(e, map));
                    return nl;
                case Delegate d:
                    // a persistent listener on an object inside the copied tree calls the copy's own object
                    return d.Target is Object target && map.TryGetValue(target, out var mt) ? Delegate.CreateDelegate(d.GetType(), mt, d.Method) : d;
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || !t.IsSerializable || (t.Namespace?.StartsWith("System") ?? false)) return v;
            object copy = t.IsValueType ? v : Activator.CreateInstance(t, true);
            object boxed = copy;
            for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                foreach (var f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(boxed, CopyValue(f.GetValue(v), map));
            return boxed;
        }
    }
}
