// Stand-in for the Unity engine: not the real thing; UnityEngine.Object with the engine's null rule, Destroy deferred to the end of the frame and Instantiate as a deep copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] internal bool placeholder;
        [NonSerialized] string objName = "";

        public virtual string name { get => objName; set => objName = value; }

        static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static implicit operator bool(Object o) => !Dead(o);
        public static bool operator ==(Object a, Object b) => Dead(a) ? Dead(b) : !Dead(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj, float t = 0f)
        {
            if (!Dead(obj)) Engine.pendingDestroys.Add((obj, Engine.time + t));
        }
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        // Copies the object tree: GameObjects, their components (new instances, constructors run, then serialized
        // fields copied), with references into the original tree re-pointed to the copies. The copy is a root object.
        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject src = original is GameObject g ? g : original is Component c ? c.gameObject : null;
            if (src == null)
            {
                // A non-GameObject is copied shallowly, so fields such as lists stay shared with
                // the original, and its name gets no "(Clone)". Unity makes a serialized copy and
                // appends "(Clone)".
                var o = (Object)original.MemberwiseClone();
                o.destroyed = false;
                return (T)o;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var root = CopyTree(src, map);
            root.name = src.name + "(Clone)";
            foreach (var kv in map)
                if (kv.Key is Component from) CopyFields(from, (Component)kv.Value, map);
            var rt = root.transform;
            rt.localPosition = src.transform.position; rt.localRotation = src.transform.rotation;
            Engine.roots.Add(root);
            Engine.Activate(root);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name, false) { placeholder = src.placeholder, layer = src.layer };
            g.self = src.self;
            map[src] = g;
            map[src.transform] = g.transform;
            foreach (var comp in src.components)
            {
                if (comp is Transform) continue;
                var copy = (Component)Activator.CreateInstance(comp.GetType(), true);
                copy.go = g;
                g.components.Add(copy);
                map[comp] = copy;
            }
            foreach (Transform ch in src.transform)
            {
                var cg = CopyTree(ch.gameObject, map);
                cg.transform.parentT = g.transform;
                g.transform.children.Add(cg.transform);
            }
            return g;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            foreach (var f in Engine.SerializedFields(from.GetType()))
            {
                var v = f.GetValue(from);
                // The copy keeps the event its constructor made, so no listener carries over.
                // Unity carries over the persistent listeners set in the inspector.
                if (typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType)) continue;
                f.SetValue(to, Remap(v, map));
            }
            if (from is Behaviour b) ((Behaviour)to).enabledField = b.enabledField;
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out var n) ? n : o;
            if (v is Array a)
            {
                var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(Remap(a.GetValue(i), map), i);
                return na;
            }
            if (v is IList l && v.GetType().IsGenericType)
            {
                var nl = (IList)Activator.CreateInstance(v.GetType());
                foreach (var e in l) nl.Add(Remap(e, map));
                return nl;
            }
            // Other values, including instances of [Serializable] classes, are assigned by
            // reference, so original and copy share them. Unity gives the copy its own instances
            // of serializable class fields.
            return v;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute { public Type type; public RequireComponent(Type t) { type = t; } }
}
