// Stand-in for the Unity engine: not the real thing; the player loop on a simulated clock, driven by the host (a start or a test).
// A host makes its scene root as a scene object: GameObject.Find("Root") of a missing object gives a placeholder, so
// Find/GetChild under it answer with placeholders as a scene would; `new GameObject("Root")` behaves as code-created.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static float FrameTime = 1f / 30f;          // one frame of the simulated clock
        public static int DefaultArrayLength = 10;
        public static Dictionary<string, int> ArrayLengths = new Dictionary<string, int>(); // "TypeName.fieldName" -> count
        public static string LoadedScene;                   // last SceneManager.LoadScene

        public static IEnumerable<GameObject> Roots => Engine.roots.ToList();

        // One frame: pending Start()s, Update(), coroutines, Invoke timers, tweens, LateUpdate(), end-of-frame coroutines, then deferred destroys.
        public static void Frame()
        {
            Engine.time += FrameTime;
            Engine.frame++;
            var live = Engine.Behaviours().ToList();
            foreach (var b in live)
                if (b.Running && !b.started) { b.started = true; Engine.Call(b, "Start"); }
            foreach (var b in live)
                if (b.Running && b.started) Engine.Call(b, "Update");
            Engine.StepCoroutines(false);
            Engine.StepInvokes();
            DG.Tweening.DOTween.Tick(FrameTime);
            foreach (var b in live)
                if (b.Running && b.started) Engine.Call(b, "LateUpdate");
            Engine.StepCoroutines(true);
            Engine.DestroyPending();
        }

        // Frames until the clock advanced by seconds (at least one frame).
        public static void Step(float seconds)
        {
            double end = Engine.time + seconds - 1e-4;
            do Frame(); while (Engine.time < end);
        }

        public static void Reset()
        {
            foreach (var g in Engine.roots.ToList()) Engine.DestroyNow(g);
            Engine.roots.Clear(); Engine.pendingDestroys.Clear();
            Engine.coroutines.Clear(); Engine.invokes.Clear(); Engine.assets.Clear();
            DG.Tweening.DOTween.KillAll();
            Engine.time = 0; Engine.frame = 0;
            PlayerPrefs.DeleteAll();
            Random.InitState(0);
            LoadedScene = null;
            ArrayLengths.Clear();
        }

        // Clicks the active object at path: pointer down, pointer up, click, as the engine's input does.
        public static bool Click(string path) => Press(path, -1f);

        public static bool Press(string path, float seconds)
        {
            var g = Engine.FindPath(path, false);
            if (g == null || !g.activeInHierarchy || !Clickable(g)) return false;
            var e = new PointerEventData { pointerPress = g, position = g.transform.position };
            Send<IPointerDownHandler>(g, h => h.OnPointerDown(e));
            if (seconds >= 0) Step(seconds);
            Send<IPointerUpHandler>(g, h => h.OnPointerUp(e));
            Send<IPointerClickHandler>(g, h => h.OnPointerClick(e));
            return true;
        }

        // Drags the active object at path by dx, dy as the engine does: pointer down, begin drag, a drag each frame
        // (steps of at most 20 units), end drag, pointer up; the drag's events go to the object it began on.
        public static bool Drag(string path, float dx, float dy)
        {
            var g = Engine.FindPath(path, false);
            if (g == null || !g.activeInHierarchy) return false;
            var e = new PointerEventData { pointerPress = g, pointerEnter = g, position = g.transform.position, pressPosition = g.transform.position };
            e.pointerCurrentRaycast = new RaycastResult { gameObject = g };
            Send<IPointerDownHandler>(g, h => h.OnPointerDown(e));
            e.dragging = true;
            Send<IBeginDragHandler>(g, h => h.OnBeginDrag(e));
            int steps = Math.Max(1, (int)Math.Ceiling(Math.Max(Math.Abs(dx), Math.Abs(dy)) / 20f));
            for (int i = 0; i < steps; i++)
            {
                e.delta = new Vector2(dx / steps, dy / steps);
                e.position += e.delta;
                Send<IDragHandler>(g, h => h.OnDrag(e));
                Frame();
            }
            Send<IEndDragHandler>(g, h => h.OnEndDrag(e));
            e.dragging = false;
            Send<IPointerUpHandler>(g, h => h.OnPointerUp(e));
            return true;
        }

        static void Send<T>(GameObject g, Action<T> call) where T : class
        {
            for (var t = g.transform; t != null; t = t.parent)
            {
                var hs = t.gameObject.components.OfType<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();
                if (hs.Count == 0) continue;
                foreach (var h in hs) Engine.Guard(() => call(h));
                return;
            }
        }

        // The raycast does not hit the Ignore Raycast layer (2).
        static bool Clickable(GameObject g) => g.layer != 2 && g.components.Any(c => c is Behaviour b && b.isActiveAndEnabled &&
            (c is Selectable s ? s.interactable : c is IPointerClickHandler || c is IPointerDownHandler || c is IPointerUpHandler));

        // The active objects under path (or all roots) as an indented tree: name, Text texts, "[click]" on clickable ones.
        public static string Show(string path = null)
        {
            var sb = new StringBuilder();
            var start = path == null ? Engine.roots.ToList() : new List<GameObject> { Engine.FindPath(path, false) };
            foreach (var g in start) if (g != null && g.activeInHierarchy) ShowTree(g, 0, sb);
            return sb.ToString();
        }

        static void ShowTree(GameObject g, int depth, StringBuilder sb)
        {
            sb.Append(' ', depth * 2).Append(g.name);
            foreach (var c in g.components)
            {
                if (c is Text t && !string.IsNullOrEmpty(t.text)) sb.Append(" \"").Append(t.text).Append('"');
            }
            if (Clickable(g)) sb.Append(" [click]");
            sb.Append('\n');
            foreach (Transform ch in g.transform) if (ch.gameObject.activeSelf) ShowTree(ch.gameObject, depth + 1, sb);
        }
    }

    // The engine's inside: scene roots, lifecycle calls, timers, coroutines, deferred destroys, placeholders.
    internal static class Engine
    {
        internal static double time;
        internal static int frame;
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<(Object obj, double due)> pendingDestroys = new List<(Object, double)>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<InvokeTimer> invokes = new List<InvokeTimer>();
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        const double Eps = 1e-4;

        internal class InvokeTimer { public MonoBehaviour owner; public string method; public double due; public float rate; }

        internal static void Guard(Action a)
        {
            try { a(); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static IEnumerable<GameObject> AllObjects(bool activeOnly)
        {
            foreach (var r in roots.ToList())
                foreach (var g in Tree(r, activeOnly)) yield return g;
        }

        internal static IEnumerable<GameObject> Tree(GameObject g, bool activeOnly)
        {
            if (activeOnly && !g.self) yield break;
            yield return g;
            foreach (var ch in g.transform.children.ToList())
                foreach (var x in Tree(ch.gameObject, activeOnly)) yield return x;
        }

        internal static IEnumerable<MonoBehaviour> Behaviours() =>
            AllObjects(true).SelectMany(g => g.components.OfType<MonoBehaviour>().ToList());

        // Lifecycle methods and Invoke targets by name: private and base-class methods too.
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var found)) return found;
            MethodInfo m = null;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return methods[(type, name)] = m;
        }

        internal static void Call(MonoBehaviour b, string name)
        {
            var m = Method(b.GetType(), name);
            if (m == null) return;
            Guard(() =>
            {
                var r = m.Invoke(b, null);
                if (r is System.Collections.IEnumerator e) b.StartCoroutine(e);
            });
        }

        // Awake (once) and OnEnable for the behaviours of g's tree that are now active in the hierarchy.
        internal static void Activate(GameObject g)
        {
            if (!g.activeInHierarchy) return;
            foreach (var x in Tree(g, true).ToList())
                foreach (var b in x.components.OfType<MonoBehaviour>().ToList()) Wake(b);
        }

        internal static void Wake(MonoBehaviour b)
        {
            if (b.destroyed || !b.gameObject.activeInHierarchy) return;
            if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
            if (b.enabledField && !b.onEnabled) { b.onEnabled = true; Call(b, "OnEnable"); }
        }

        internal static void Deactivate(GameObject g)
        {
            foreach (var x in Tree(g, true).ToList())
                foreach (var b in x.components.OfType<MonoBehaviour>().ToList()) Sleep(b);
        }

        internal static void Sleep(MonoBehaviour b)
        {
            coroutines.RemoveAll(c => c.owner == b);
            if (b.onEnabled) { b.onEnabled = false; Call(b, "OnDisable"); }
        }

        internal static void DestroyPending()
        {
            var due = pendingDestroys.Where(p => p.due <= time + Eps).ToList();
            pendingDestroys.RemoveAll(p => p.due <= time + Eps);
            foreach (var p in due) DestroyNow(p.obj);
        }

        internal static void DestroyNow(Object o)
        {
            if (ReferenceEquals(o, null) || o.destroyed) return;
            if (o is GameObject g)
            {
                if (g.activeInHierarchy) Deactivate(g);
                foreach (var x in Tree(g, false).ToList())
                    foreach (var c in x.components.Where(c => !(c is Transform)).ToList()) DestroyNow(c);
                var p = g.transform.parentT;
                if (p != null) p.children.Remove(g.transform); else roots.Remove(g);
                foreach (var x in Tree(g, false).ToList()) x.destroyed = x.transform.destroyed = true;
                return;
            }
            if (o is Component comp)
            {
                if (comp is Transform) { DestroyNow(comp.gameObject); return; }
                if (comp is MonoBehaviour b)
                {
                    Sleep(b);
                    invokes.RemoveAll(i => i.owner == b);
                    if (b.awoken) Call(b, "OnDestroy");
                }
                comp.gameObject.components.Remove(comp);
            }
            o.destroyed = true;
        }

        internal static void StepInvokes()
        {
            foreach (var t in invokes.Where(i => i.due <= time + Eps).OrderBy(i => i.due).ToList())
            {
                if (!invokes.Contains(t)) continue;
                if (t.rate > 0) t.due += t.rate; else invokes.Remove(t);
                var m = Method(t.owner.GetType(), t.method);
                if (m == null) Debug.LogError("Trying to Invoke method: " + t.owner.GetType().Name + "." + t.method + " couldn't be called.");
                else Guard(() => m.Invoke(t.owner, null));
            }
        }

        internal static void StepCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToList())
                if (coroutines.Contains(c) && c.Ready(endOfFrame)) Guard(() => c.Advance());
        }

        // GameObject.Find and the host's lookups: "a/b/c" from the roots (or a name anywhere); for GameObject.Find (create) a
        // missing scene object becomes a placeholder, the host's lookups make nothing.
        internal static GameObject FindPath(string path, bool create)
        {
            var parts = path.Trim('/').Split('/');
            if (parts.Length == 1 && !path.StartsWith("/"))
            {
                var any = AllObjects(true).FirstOrDefault(g => g.name == path);
                if (any != null || !create) return any;
                if (AllObjects(false).Any(g => g.name == path)) return null;
            }
            var root = roots.FirstOrDefault(g => g.name == parts[0] && g.self) ?? roots.FirstOrDefault(g => g.name == parts[0]);
            if (root == null)
            {
                if (!create) return null;
                root = new GameObject(parts[0]) { placeholder = true };
            }
            var t = parts.Length == 1 ? root.transform : root.transform.FindChild(string.Join("/", parts.Skip(1)), create);
            if (t == null) return null;
            return create && !t.gameObject.activeInHierarchy ? null : t.gameObject;
        }

        internal static GameObject NewPlaceholder(string name, Transform parent)
        {
            var g = new GameObject(name) { placeholder = true };
            if (parent != null) g.transform.SetParent(parent, false);
            return g;
        }

        // Fields the engine serializes: public or [SerializeField], not [NonSerialized], not static/readonly/delegates,
        // of types the engine can serialize. Engine (stand-in) types count all their fields.
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Engine).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    var ft = f.FieldType;
                    if (!engine && (ft.IsInterface || ft.IsGenericType && ft.GetGenericTypeDefinition() != typeof(List<>))) continue;
                    yield return f;
                }
            }
        }

        // Scene placeholders for a component's serialized engine-object fields that are still null (or empty arrays/lists).
        // The count of an array or list: EngineHost.ArrayLengths["TypeName.fieldName"] if the host set it (TypeName:
        // the component's class or the class that declares the field), else EngineHost.DefaultArrayLength.
        // Scene objects of a list sit under a child named after the field, named 0, 1, ... ("Root/playerControls/2").
        // No endless recursion: in a placeholder component, a field of a type already being filled up the chain points
        // to the nearest such owner (as a scene's back-reference would); a list of such a type stays as it is.
        internal static void Fill(Component c, List<Component> chain)
        {
            var type = c.GetType();
            if (type.Assembly == typeof(Engine).Assembly) return;
            var owners = chain;
            chain = new List<Component>(chain) { c };
            foreach (var f in SerializedFields(type))
            {
                var ft = f.FieldType;
                var et = ft.IsArray ? ft.GetElementType() : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : null;
                var v = f.GetValue(c);
                if (owners.Count > 0 && chain.Any(o => (et ?? ft).IsInstanceOfType(o)))
                {
                    var owner = owners.LastOrDefault(o => ft.IsInstanceOfType(o));
                    if (owner != null && v as Object == null) f.SetValue(c, owner);
                    continue;
                }
                if (typeof(Object).IsAssignableFrom(ft))
                {
                    if (v as Object == null && !ft.IsAbstract) f.SetValue(c, Blank(ft, f.Name, Holder(ft, f.Name, c.transform), chain));
                }
                else if (et != null && typeof(Object).IsAssignableFrom(et) && !et.IsAbstract && (v == null || ((System.Collections.IList)v).Count == 0))
                {
                    if (!EngineHost.ArrayLengths.TryGetValue(type.Name + "." + f.Name, out int n)
                        && !EngineHost.ArrayLengths.TryGetValue(f.DeclaringType.Name + "." + f.Name, out n)) n = EngineHost.DefaultArrayLength;
                    var holder = et == typeof(GameObject) || typeof(Component).IsAssignableFrom(et) ? NewPlaceholder(f.Name, c.transform).transform : null;
                    var items = Enumerable.Range(0, n).Select(i => Blank(et, holder != null ? i.ToString() : f.Name + i, holder, chain)).ToArray();
                    if (ft.IsArray) { var a = Array.CreateInstance(et, n); items.CopyTo(a, 0); f.SetValue(c, a); }
                    else { var l = (System.Collections.IList)Activator.CreateInstance(ft); foreach (var x in items) l.Add(x); f.SetValue(c, l); }
                }
            }
        }

        // A scene object of a field sits in a panel of its own named after the field ("Root/aimText/aimText"), so that
        // code that hides or moves its parent does not touch the owner.
        static Transform Holder(Type t, string name, Transform parent) =>
            t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) ? NewPlaceholder(name, parent).transform : parent;

        // A blank object of an engine type: a GameObject or component (on its own placeholder GameObject under parent),
        // or a blank asset (Sprite, AudioClip ...).
        internal static Object Blank(Type t, string name, Transform parent, List<Component> chain)
        {
            if (t == typeof(GameObject)) return NewPlaceholder(name, parent);
            if (typeof(Component).IsAssignableFrom(t))
            {
                var g = NewPlaceholder(name, parent);
                if (typeof(Transform).IsAssignableFrom(t)) return g.transform;
                return g.AddComponentInternal(t, chain);
            }
            var o = (Object)Activator.CreateInstance(t, true);
            o.name = name;
            o.placeholder = true;
            return o;
        }
    }
}
