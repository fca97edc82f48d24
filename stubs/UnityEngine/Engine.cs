// Stand-in for the Unity player loop: the host's side of the engine stand-in. It keeps the scene,
// runs the frames, the messages, coroutines, contacts and scene loads; not the real engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal class Timer { public MonoBehaviour owner; public string method; public double at; public Object target; }
        class Contact { public Collider2D a, b; public bool touching; }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Timer> invokes = new List<Timer>();
        static List<Timer> destroys = new List<Timer>();
        static List<Contact> contacts = new List<Contact>();
        static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string pendingScene;
        internal static AsyncOperation pendingAsync;
        static bool building;

        public static double time;
        public static int frame;
        public static float frameTime = 1f / 60f;
        /// <summary>Where the scripts' prints, scene loads and exceptions go.</summary>
        public static TextWriter Out = Console.Out;
        public static readonly List<Exception> Errors = new List<Exception>();

        /// <summary>Drops every object, timer and contact, as a fresh start of the player.</summary>
        public static void Reset()
        {
            foreach (var o in objects.SelectMany(go => go.components.Append<Object>(go))) o.destroyed = true;
            objects = new List<GameObject>();
            coroutines = new List<Coroutine>();
            invokes = new List<Timer>();
            destroys = new List<Timer>();
            contacts = new List<Contact>();
            scenes.Clear();
            pendingScene = null;
            pendingAsync = null;
            time = 0;
            frame = 0;
            Errors.Clear();
            Input.Reset();
            Random.InitState(0);
        }

        /// <summary>Registers the code that builds a scene under its name.</summary>
        public static void AddScene(string name, Action build) => scenes[name] = build;

        /// <summary>Keeps an object out of the scene: a prefab, which only its clones join.</summary>
        public static void MakePrefab(GameObject go)
        {
            foreach (var g in Tree(go)) { g.inWorld = false; objects.Remove(g); }
        }

        public static IEnumerable<GameObject> Roots => objects.Where(go => go.transform.parent == null);

        internal static IEnumerable<GameObject> ActiveObjects() => objects.Where(go => go.activeInHierarchy).ToList();

        internal static IEnumerable<GameObject> Tree(GameObject go) =>
            new[] { go }.Concat(go.transform.children.SelectMany(c => Tree(c.gameObject)));

        public static void Run(float seconds)
        {
            var end = time + seconds - frameTime / 2;
            while (time < end) Step();
        }

        public static void Step()
        {
            frame++;
            time += frameTime;
            Input.BeginFrame();
            // Scripts created during the frame get Start next frame, so one list serves every phase.
            var scripts = objects.SelectMany(go => go.components).OfType<MonoBehaviour>().ToList();
            foreach (var mb in scripts.Where(mb => !mb.started))
            {
                if (!mb.live) continue;
                mb.started = true;
                Call(mb, "Start");
            }
            // FixedUpdate runs exactly once per step here, whereas Unity runs it zero or more
            // times per frame to keep a fixed timestep.
            Message(scripts, "FixedUpdate");
            foreach (var body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                if (body.bodyType != RigidbodyType2D.Static) body.transform.position += (Vector3)(body.velocity * frameTime);
            }
            // Contacts exist only through Touch and Leave, so overlapping colliders never meet by
            // their shapes, unlike Unity's physics.
            PhysicsStep();
            Message(scripts, "Update");
            RunTimers();
            Message(scripts, "LateUpdate");
            // Animators advance after LateUpdate here, whereas Unity evaluates animation between
            // Update and LateUpdate, so LateUpdate there sees the new pose and here the previous
            // one.
            foreach (var animator in Object.FindObjectsOfType<Animator>())
            {
                animator.Advance(frameTime);
            }
            foreach (var d in destroys.Where(d => d.at <= time + 1e-6).ToList())
            {
                destroys.Remove(d);
                DestroyNow(d.target);
            }
            if (pendingAsync != null && pendingAsync.allowSceneActivation)
            {
                pendingScene = pendingAsync.sceneName;
                pendingAsync = null;
            }
            if (pendingScene != null)
            {
                var name = pendingScene;
                pendingScene = null;
                LoadNow(name);
            }
        }

        static void Message(List<MonoBehaviour> scripts, string name)
        {
            foreach (var mb in scripts)
            {
                if (mb.live && mb.started) Call(mb, name);
            }
        }

        /// <summary>Unloads the scene (all but DontDestroyOnLoad objects) and builds the named one.</summary>
        public static void LoadNow(string name)
        {
            foreach (var root in Roots.Where(r => !r.dontDestroy).ToList()) DestroyNow(root);
            Out.WriteLine("[scene] " + name);
            building = true;
            // A name never passed to AddScene throws KeyNotFoundException after the old scene is
            // already gone, unlike Unity, which logs an error and keeps the current scene.
            try { scenes[name](); }
            finally { building = false; }
            foreach (var root in Roots.ToList()) RefreshTree(root);
        }

        internal static void RefreshTree(GameObject go)
        {
            foreach (var g in Tree(go).ToList())
            {
                foreach (var c in g.components.ToList()) Refresh(c);
            }
        }

        /// <summary>Sends Awake, OnEnable and OnDisable as the component's object and flag change.</summary>
        internal static void Refresh(Component c)
        {
            var go = c.gameObject;
            if (building || !go.inWorld) return;
            bool active = go.activeInHierarchy && !c.destroyed;
            if (c is MonoBehaviour mb && active && !mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
                active = go.activeInHierarchy && !c.destroyed;
            }
            bool live = active && c.Enabled;
            if (live == c.live) return;
            c.live = live;
            if (live) c.OnEngineEnable();
            else c.OnEngineDisable();
        }

        /// <summary>Calls a method by name on a component, private ones too; an exception is printed and play goes on.</summary>
        internal static void Call(Component c, string name, object arg = null)
        {
            if (!methods.TryGetValue((c.GetType(), name), out var found))
            {
                var list = new List<MethodInfo>();
                for (var t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                {
                    list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && m.GetParameters().Length <= 1));
                }
                methods[(c.GetType(), name)] = found = list.ToArray();
            }
            var method = found.FirstOrDefault(m => m.GetParameters().Length == 1 && arg != null && m.GetParameters()[0].ParameterType.IsInstanceOfType(arg))
                ?? found.FirstOrDefault(m => m.GetParameters().Length == 0);
            if (method == null) return;
            try
            {
                method.Invoke(c, method.GetParameters().Length == 1 ? new[] { arg } : null);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
            }
        }

        static void Report(Exception e)
        {
            Errors.Add(e);
            Out.WriteLine("[exception] " + e);
        }

        internal static void Advance(Coroutine c)
        {
            c.lastFrame = frame;
            try
            {
                if (!c.routine.MoveNext()) { c.done = true; return; }
            }
            catch (Exception e)
            {
                c.done = true;
                Report(e);
                return;
            }
            var y = c.routine.Current;
            c.waitingFor = y as Coroutine;
            // Any other yielded value, WaitForEndOfFrame and WaitForFixedUpdate included, resumes
            // on the next frame's timer pass, whereas Unity resumes those at the end of the same
            // frame and after the next FixedUpdate.
            c.resumeAt = y is WaitForSeconds w ? time + w.seconds : 0;
        }

        static void RunTimers()
        {
            foreach (var c in coroutines.ToList())
            {
                if (c.done || c.lastFrame == frame) continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
                if ((c.waitingFor != null && !c.waitingFor.done) || time + 1e-6 < c.resumeAt) continue;
                Advance(c);
            }
            coroutines.RemoveAll(c => c.done);
            foreach (var t in invokes.Where(t => t.at <= time + 1e-6).ToList())
            {
                invokes.Remove(t);
                if (!t.owner.destroyed) Call(t.owner, t.method);
            }
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj) destroys.Add(new Timer { target = obj, at = time + t });
        }

        static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                var tree = Tree(go).ToList();
                foreach (var g in tree) g.destroyed = true;
                foreach (var g in tree)
                {
                    foreach (var c in g.components.ToList()) { c.destroyed = true; Refresh(c); }
                    objects.Remove(g);
                }
                go.transform.SetParent(null, false);
            }
            else if (obj is Component c)
            {
                c.destroyed = true;
                Refresh(c);
                c.gameObject.components.Remove(c);
            }
            contacts.RemoveAll(k => k.a.destroyed || k.b.destroyed);
        }

        /// <summary>Clones an object or a component's object with its children, as Instantiate does.</summary>
        internal static T Clone<T>(T original) where T : Object
        {
            var source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject Copy(GameObject from, Transform parent)
            {
                var to = new GameObject(from.name) { tag = from.tag, activeSelfValue = from.activeSelfValue };
                map[from] = to;
                map[from.transform] = to.transform;
                to.transform.SetParent(parent, false);
                to.transform.localPosition = from.transform.localPosition;
                to.transform.localRotation = from.transform.localRotation;
                to.transform.localScale = from.transform.localScale;
                foreach (var c in from.components.Where(c => !(c is Transform)))
                {
                    var copy = (Component)Activator.CreateInstance(c.GetType());
                    copy.gameObject = to;
                    copy.name = to.name;
                    to.components.Add(copy);
                    map[c] = copy;
                }
                foreach (var child in from.transform.children) Copy(child.gameObject, to.transform);
                return to;
            }
            var root = Copy(source, null);
            root.name = source.name + "(Clone)";
            root.transform.position = source.transform.position;
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
            {
                CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map);
            }
            RefreshTree(root);
            return (T)map[original];
        }

        static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map)
        {
            for (var t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly && Serialized(f.FieldType))
                    {
                        f.SetValue(to, CopyValue(f.GetValue(from), map));
                    }
                }
            }
        }

        /// <summary>The field types Unity serializes: values, objects, arrays and lists of them, [Serializable] classes.</summary>
        static bool Serialized(Type t)
        {
            if (t.IsArray) return Serialized(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serialized(t.GetGenericArguments()[0]);
            // Any struct passes here, while Unity serializes a custom struct only when it is
            // marked [Serializable].
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t)
                || (t.IsClass && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && t.Namespace != "System");
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) array.SetValue(CopyValue(a.GetValue(i), map), i);
                    return array;
                case IList l:
                    var list = (IList)Activator.CreateInstance(l.GetType());
                    foreach (var item in l) list.Add(CopyValue(item, map));
                    return list;
                case string _: return value;
                default:
                    if (value.GetType().IsValueType) return value;
                    var copy = Activator.CreateInstance(value.GetType());
                    CopyFields(value, copy, value.GetType(), map);
                    return copy;
            }
        }

        /// <summary>Two colliders start touching: Enter now if both are live (else once they are), then Stay each step.</summary>
        public static void Touch(Collider2D a, Collider2D b)
        {
            if (contacts.Any(c => c.a == a && c.b == b || c.a == b && c.b == a)) return;
            var contact = new Contact { a = a, b = b, touching = Live(a) && Live(b) };
            contacts.Add(contact);
            if (contact.touching) Send(contact, "Enter");
        }

        /// <summary>Two colliders stop touching: Exit if they were.</summary>
        public static void Leave(Collider2D a, Collider2D b)
        {
            foreach (var c in contacts.Where(c => c.a == a && c.b == b || c.a == b && c.b == a).ToList())
            {
                contacts.Remove(c);
                if (c.touching) Send(c, "Exit");
            }
        }

        /// <summary>A collider disabled or deactivated ends its contacts' messages at once.</summary>
        internal static void EndContacts(Collider2D collider)
        {
            foreach (var c in contacts.Where(c => c.touching && (c.a == collider || c.b == collider)).ToList())
            {
                c.touching = false;
                Send(c, "Exit");
            }
        }

        static bool Live(Collider2D c) => c.live && c.gameObject.inWorld;

        static void PhysicsStep()
        {
            foreach (var c in contacts.ToList())
            {
                if (!Live(c.a) || !Live(c.b)) continue;
                var phase = c.touching ? "Stay" : "Enter";
                c.touching = true;
                Send(c, phase);
            }
        }

        static void Send(Contact c, string phase)
        {
            if (c.a.isTrigger || c.b.isTrigger)
            {
                c.a.gameObject.SendMessage("OnTrigger" + phase + "2D", c.b);
                c.b.gameObject.SendMessage("OnTrigger" + phase + "2D", c.a);
            }
            else
            {
                // The contact point is the midpoint of the two objects' positions, not a point
                // where the shapes meet as in Unity.
                Vector2 point = (c.a.transform.position + c.b.transform.position) / 2;
                c.a.gameObject.SendMessage("OnCollision" + phase + "2D", new Collision2D(c.b, point));
                c.b.gameObject.SendMessage("OnCollision" + phase + "2D", new Collision2D(c.a, point));
            }
        }
    }
}
