// Stand-in for Unity's scene graph (UnityEngine.Object, Component, Behaviour, MonoBehaviour,
// GameObject): objects with Unity's null semantics, components, activity, Instantiate and Destroy.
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
        private string objectName = string.Empty;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        // A destroyed object compares equal to null and tests false, as in Unity.
        private static bool isNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static implicit operator bool(Object exists)
        {
            return !isNull(exists);
        }

        public static bool operator ==(Object x, Object y)
        {
            if (isNull(x) || isNull(y))
                return isNull(x) && isNull(y);
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && isNull(this);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name;
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object copy = Instantiate(original);
            // Only a copied GameObject is moved to the given pose. A copied component's object
            // keeps the original's pose, whereas Unity also places the new object of a cloned
            // component at the given position and rotation.
            if (copy is GameObject go)
            {
                go.transform.position = position;
                go.transform.rotation = rotation;
            }
            return copy;
        }

        /// <summary>Deep copy of a GameObject (children and components) or of a component's object.</summary>
        public static Object Instantiate(Object original)
        {
            if (isNull(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is Component c)
                return Instantiate(c.gameObject) is GameObject g ? g.GetComponent(c.GetType()) : null;
            if (!(original is GameObject source))
                return (Object)original.MemberwiseClone();

            var map = new Dictionary<Object, Object>();
            GameObject root = cloneTree(source, null, map);
            root.name = source.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Value is Component component && !(component is Transform))
                    remapFields(component, map);
            }
            Player.Awaken(root);
            return root;
        }

        private static GameObject cloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, parent == null, source.blank);
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.activeSelf = source.activeSelf;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.CopyLocal(source.transform);
            if (parent != null)
                copy.transform.Attach(parent);
            foreach (Component component in source.components)
            {
                if (component is Transform)
                    continue;
                var clone = (Component)component.MemberwiseClone();
                clone.Bind(copy);
                if (clone is MonoBehaviour behaviour)
                    behaviour.awoken = behaviour.started = false;
                copy.components.Add(clone);
                map[component] = clone;
            }
            foreach (Transform child in source.transform.children.ToArray())
                cloneTree(child.gameObject, copy.transform, map);
            return copy;
        }

        // References to objects inside the copied tree point at their copies, as Unity does.
        private static void remapFields(Component component, Dictionary<Object, Object> map)
        {
            for (Type t = component.GetType(); t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (typeof(Object).IsAssignableFrom(field.FieldType) && field.GetValue(component) is Object value && map.TryGetValue(value, out Object copy))
                        field.SetValue(component, copy);
                    else if (field.FieldType.IsClass && field.FieldType != typeof(string) && !typeof(Object).IsAssignableFrom(field.FieldType)
                        && field.GetValue(component) is object state && !(state is Delegate))
                        field.SetValue(component, copyState(state));
                }
            }
        }

        // Lists and arrays of a copied component are its own, not shared with the original.
        private static object copyState(object state)
        {
            if (state is Array array)
                return array.Clone();
            if (state is IList list && state.GetType().IsGenericType)
                return Activator.CreateInstance(state.GetType(), list);
            return state;
        }

        /// <summary>Destroys the object (and a GameObject's children and components) at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (!isNull(obj))
                Player.QueueDestroy(obj);
        }

        /// <summary>Destroys the object (and a GameObject's children and components) at once.</summary>
        public static void DestroyImmediate(Object obj)
        {
            if (!isNull(obj))
                Player.DestroyNow(obj);
        }
    }

    public class Component : Object
    {
        private GameObject owner;

        internal void Bind(GameObject go)
        {
            owner = go;
        }

        public GameObject gameObject
        {
            get { return owner; }
        }

        public Transform transform
        {
            get { return owner.transform; }
        }

        public override string name
        {
            get { return owner.name; }
            set { owner.name = value; }
        }

        public string tag
        {
            get { return owner.tag; }
            set { owner.tag = value; }
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public Component GetComponent(string type)
        {
            return owner.GetComponent(type);
        }

        public T GetComponentInChildren<T>()
        {
            return owner.GetComponentInChildren<T>();
        }

        public void SendMessage(string methodName, object value = null)
        {
            owner.SendMessage(methodName, value);
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain flag in this stub. Unlike Unity, changing it calls no OnEnable or
        /// OnDisable.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        /// <summary>Runs the routine to its first yield now, then on the frames as Unity does.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            Player.StartCoroutine(this, routine);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private readonly Transform ownTransform;
        internal bool activeSelf = true;
        internal bool isAsset;
        /// <summary>Made from a placeholder or by Find: GetComponent adds what it lacks.</summary>
        internal bool blank;

        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true, false)
        {
        }

        internal GameObject(string name, bool root, bool blank)
        {
            this.name = name;
            this.blank = blank;
            ownTransform = new Transform();
            ownTransform.Bind(this);
            components.Add(ownTransform);
            if (root)
                Player.AddRoot(this);
        }

        public Transform transform
        {
            get { return ownTransform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeInHierarchy
        {
            get { return !destroyed && !isAsset && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            // Only the flag changes here. Unity also calls OnEnable or OnDisable, and Awake on
            // scripts that become active for the first time; this stub does none of that.
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            var component = (Component)Activator.CreateInstance(componentType, true);
            component.Bind(this);
            components.Add(component);
            if (activeInHierarchy && component is MonoBehaviour behaviour)
                Player.Awake(behaviour);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found)
                    return found;
            }
            // On a blank object, a missing component is created and returned. Unity never adds one
            // and returns null instead.
            if (blank && typeof(Component).IsAssignableFrom(typeof(T)) && !typeof(T).IsAbstract)
                return (T)(object)AddComponent(typeof(T));
            return default(T);
        }

        /// <summary>The component if the object has one; unlike GetComponent, never adds it.</summary>
        public bool TryGetComponent<T>(out T component)
        {
            component = components.OfType<T>().FirstOrDefault();
            return component != null;
        }

        internal Component GetComponent(Type type)
        {
            return components.FirstOrDefault(type.IsInstanceOfType);
        }

        public Component GetComponent(string type)
        {
            return components.FirstOrDefault(c => c.GetType().Name == type);
        }

        public T GetComponentInChildren<T>()
        {
            T found = findInChildren<T>(this);
            // A blank object falls back to GetComponent, which may add the component. Unity's
            // GetComponentInChildren never adds one.
            if (found == null && blank)
                return GetComponent<T>();
            return found;
        }

        private static T findInChildren<T>(GameObject go)
        {
            if (!go.activeInHierarchy && !go.isAsset)
                return default(T);
            foreach (Component c in go.components)
            {
                if (c is T found)
                    return found;
            }
            foreach (Transform child in go.transform.children)
            {
                T found = findInChildren<T>(child.gameObject);
                if (found != null)
                    return found;
            }
            return default(T);
        }

        /// <summary>Calls the named method on every script of this object, private ones too.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            // A script without the method is skipped silently, and so is an object with no scripts
            // at all. Unity by default logs an error when no script receives the message.
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToArray())
                Player.Invoke(behaviour, methodName, value);
        }

        /// <summary>
        /// Finds C under B under an object named A wherever A stands, inactive objects included. Parts of
        /// the path that do not exist are added as blank objects (a missing first part becomes a root).
        /// </summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.Trim('/').Split('/');
            Transform best = null;
            int bestDepth = 0;
            foreach (Transform start in Player.AllObjects().Where(t => t.name == parts[0]))
            {
                int depth = 1;
                Transform end = start.Descend(parts, ref depth);
                if (depth == parts.Length)
                    return end.gameObject;
                if (depth > bestDepth)
                {
                    best = end;
                    bestDepth = depth;
                }
            }
            // Unity's GameObject.Find searches only active objects and returns null when nothing
            // matches. Here the best partial match is extended with new blank objects, so the
            // result is never null.
            if (best == null)
            {
                best = new GameObject(parts[0], true, true).transform;
                bestDepth = 1;
            }
            for (int i = bestDepth; i < parts.Length; i++)
            {
                var child = new GameObject(parts[i], false, true);
                child.transform.Attach(best);
                best = child.transform;
            }
            return best.gameObject;
        }
    }
}
