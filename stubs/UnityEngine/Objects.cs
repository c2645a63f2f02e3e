// Stand-in for the Unity engine (UnityEngine): objects, game objects, components and behaviours.
// The scene is the list of live game objects; EngineLoop plays its frames.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : IsNull(this) && other == null; }
        public override int GetHashCode() { return base.GetHashCode(); }

        /// <summary>Removes a game object (with its children) or a component from the scene at once.</summary>
        public static void Destroy(Object obj)
        {
            if (IsNull(obj)) return;
            // A Transform is only flagged destroyed while its game object stays, whereas Unity
            // refuses to destroy a Transform and logs an error.
            if (obj is GameObject go) go.DestroyAll();
            else if (obj is Component c && !(c is Transform)) c.gameObject.RemoveComponent(c);
            else obj.destroyed = true;
        }

        /// <summary>Copies a game object, its children and their components, placed at position and rotation.</summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original is Component oc ? oc.gameObject : original as GameObject;
            GameObject copy = source.Clone(null);
            copy.name = source.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            if (original is Component c) return (T)(Object)copy.GetComponent(c.GetType());
            return (T)(Object)copy;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }

        /// <summary>Components (or game objects) of type T on active game objects.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject go in GameObject.live.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (go is T g) found.Add(g);
                foreach (Component c in go.components) if (c is T t) found.Add(t);
            }
            return found.ToArray();
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> live = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        bool activeSelf = true;

        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.Attach(this);
            components.Add(transform);
            live.Add(this);
        }

        public bool activeInHierarchy
        {
            get { return !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
            // Only Awake is called; unlike Unity, no OnEnable or OnDisable runs when an object is
            // activated or deactivated.
            if (activeInHierarchy) AwakeAll();
        }

        void AwakeAll()
        {
            foreach (Component c in components.ToArray()) c.AwakeOnce();
            for (int i = 0; i < transform.childCount; i++)
                if (transform.GetChild(i).gameObject.activeInHierarchy) transform.GetChild(i).gameObject.AwakeAll();
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        /// <summary>Creates the component; it wakes at once when this object is active.</summary>
        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            components.Add(c);
            // Unity would also call OnEnable here; this stub does not.
            if (activeInHierarchy) c.AwakeOnce();
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        /// <summary>The first component that is of the type, a subclass of it, or implements it.</summary>
        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        /// <summary>Calls the named one-argument method on every script of this object, as the engine sends messages.</summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (Component c in components.ToArray())
            {
                MethodInfo m = c.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                // Components without a matching method are skipped silently, whereas Unity's
                // default SendMessage logs an error when no component receives the message.
                if (m != null && m.GetParameters().Length == 1) m.Invoke(c, new[] { value });
            }
        }

        internal void RemoveComponent(Component c)
        {
            if (!components.Remove(c)) return;
            c.CallMessage("OnDestroy");
            c.destroyed = true;
        }

        internal void DestroyAll()
        {
            for (int i = transform.childCount - 1; i >= 0; i--) transform.GetChild(i).gameObject.DestroyAll();
            foreach (Component c in components.ToArray()) RemoveComponent(c);
            transform.parent = null;
            transform.destroyed = true;
            destroyed = true;
            live.Remove(this);
        }

        internal GameObject Clone(Transform parent)
        {
            GameObject copy = new GameObject(name) { tag = tag, layer = layer, activeSelf = activeSelf };
            copy.transform.parent = parent;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            copy.transform.localScale = transform.localScale;
            foreach (Component c in components)
            {
                if (c is Transform) continue;
                Component cc = c.Copy();
                cc.Attach(copy);
                copy.components.Add(cc);
                if (copy.activeInHierarchy) cc.AwakeOnce();
            }
            for (int i = 0; i < transform.childCount; i++) transform.GetChild(i).gameObject.Clone(copy.transform);
            return copy;
        }

        /// <summary>The active game object of that name; a name with '/' is a path from a root.</summary>
        public static GameObject Find(string name)
        {
            string[] path = name.Split('/');
            foreach (GameObject go in live)
            {
                if (!go.activeInHierarchy || go.name != path[path.Length - 1]) continue;
                if (path.Length == 1) return go;
                Transform t = go.transform;
                int i = path.Length - 2;
                while (i >= 0 && t.parent != null && t.parent.name == path[i]) { t = t.parent; i--; }
                if (i < 0 && t.parent == null) return go;
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // An undefined tag gives null here, whereas Unity throws a UnityException for a tag
            // that is not defined in its tag manager.
            foreach (GameObject go in live) if (go.activeInHierarchy && go.tag == tag) return go;
            return null;
        }
    }

    public class Component : Object
    {
        GameObject owner;
        internal bool awoken, started;
        internal List<Invocation> invocations;

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public override string name { get { return owner.name; } set { owner.name = value; } }

        internal void Attach(GameObject go) { owner = go; }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }

        internal Component Copy()
        {
            // The copy is shallow, so fields that reference objects of the original hierarchy
            // still point there, whereas Unity's Instantiate remaps such references to the new
            // copies.
            Component c = (Component)MemberwiseClone();
            c.awoken = c.started = false;
            c.invocations = null;
            return c;
        }

        internal void AwakeOnce()
        {
            if (awoken) return;
            awoken = true;
            CallMessage("Awake");
        }

        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Calls the engine message of that name (any access, no arguments) if the script has one.</summary>
        internal bool CallMessage(string message)
        {
            MethodInfo m = FindMessage(GetType(), message);
            if (m == null) return false;
            try { m.Invoke(this, null); }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            return true;
        }

        internal static MethodInfo FindMessage(Type type, string message)
        {
            if (messages.TryGetValue((type, message), out MethodInfo found)) return found;
            MethodInfo m = null;
            for (Type t = type; t != null && m == null && t != typeof(Component); t = t.BaseType)
                m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            messages[(type, message)] = m;
            return m;
        }
    }

    internal class Invocation
    {
        public string method;
        public float due, repeat;
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
        public bool isActiveAndEnabled { get { return this && enabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Calls the named method of this script after time seconds, then every repeatRate seconds.</summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            if (invocations == null) invocations = new List<Invocation>();
            invocations.Add(new Invocation { method = methodName, due = EngineLoop.time + time, repeat = repeatRate });
        }
    }
}
