// Stand-in for the Unity engine: not the real thing; GameObject with components, activation and lookups (placeholders answer for the missing scene).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool self = true;
        public int layer;
        public Transform transform { get; }
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            // Every object here gets a RectTransform, whereas in Unity a GameObject made in code
            // gets a plain Transform, so a RectTransform cast or lookup that Unity answers with
            // null finds one here.
            transform = new RectTransform { go = this };
            components.Add(transform);
            if (inScene) Engine.roots.Add(this);
        }

        public bool activeSelf => self;
        public bool activeInHierarchy => !destroyed && self && (transform.parentT == null || transform.parentT.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (self == value) return;
            bool was = activeInHierarchy;
            if (was) Engine.Deactivate(this);
            self = value;
            if (!was) Engine.Activate(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponentInternal(typeof(T), new List<Component>());
        public Component AddComponent(Type t) => AddComponentInternal(t, new List<Component>());

        internal Component AddComponentInternal(Type t, List<Component> chain)
        {
            foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
                if (FindLocal(r.type) == null) AddComponentInternal(r.type, chain);
            var c = (Component)Activator.CreateInstance(t, true);
            c.go = this;
            components.Add(c);
            Engine.Fill(c, chain);
            if (c is MonoBehaviour b) Engine.Wake(b);
            return c;
        }

        internal Component FindLocal(Type t) => components.FirstOrDefault(c => t.IsInstanceOfType(c));

        // A placeholder answers GetComponent<T> with a T that it adds on first ask.
        public T GetComponent<T>()
        {
            var t = typeof(T);
            var c = FindLocal(t);
            if (c == null && placeholder && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract) c = AddComponentInternal(t, new List<Component>());
            return (T)(object)c;
        }
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            foreach (var g in Engine.Tree(this, !includeInactive))
                foreach (var c in g.components) if (c is T t) return t;
            // When no child has a T, a placeholder adds one to itself instead of returning null as
            // Unity does.
            return placeholder ? GetComponent<T>() : default;
        }

        // Calls the method of that name (with the value, if it takes one) on every MonoBehaviour of this object.
        public void SendMessage(string methodName, object value = null)
        {
            bool found = false;
            foreach (var b in components.OfType<MonoBehaviour>().ToList())
                for (var t = b.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length <= 1);
                    if (m == null) continue;
                    found = true;
                    Engine.Guard(() => m.Invoke(b, m.GetParameters().Length == 1 ? new[] { value } : null));
                    break;
                }
            if (!found) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name) => Engine.FindPath(name, true);
    }
}
