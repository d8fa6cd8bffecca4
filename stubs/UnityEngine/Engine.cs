// Stand-in for Unity's player loop; not a Unity API. Engine.Frame() runs one frame the way Unity
// does: Start, FixedUpdate steps (60 a second of scaled time) with physics, Update, Invokes,
// coroutines, LateUpdate, OnGUI, then deferred Destroy. Messages are found by name on the runtime
// type, private and inherited ones included. The host and the tests call Frame() and Reset().
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static List<GameObject> objects = new List<GameObject>();
        static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static List<Coroutine> coroutines = new List<Coroutine>();
        static List<KeyValuePair<float, Object>> timedDestroys = new List<KeyValuePair<float, Object>>();
        static List<Object> destroyQueue = new List<Object>();
        static List<Invocation> invokes = new List<Invocation>();
        static Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static double fixedAccumulator;

        // Set by Application.Quit; the host's loop ends on it.
        public static bool quitRequested;
        // Every exception thrown by a message, coroutine or invoke, and every Debug.LogError.
        public static List<string> errors = new List<string>();
        public static event Action EndOfFrame;
        static List<Action> answers = new List<Action>();
        internal static event Action PhysicsStep;
        internal static event Action ResetState;

        class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float time;
        }

        public static void Frame()
        {
            Time.BeginFrame();
            RunStarts();
            fixedAccumulator += Time.deltaTime;
            int steps = 0;
            // At most four fixed steps run in one frame, and the leftover time is then dropped.
            // Unity instead bounds catch-up through Time.maximumDeltaTime, which at this step rate
            // allows more steps per frame.
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6 && steps < 4)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Send("FixedUpdate", null);
                if (PhysicsStep != null)
                {
                    PhysicsStep();
                }
                Time.EndFixedStep();
                RunStarts();
                steps++;
            }
            if (steps == 4)
            {
                fixedAccumulator = 0;
            }
            Send("Update", null);
            RunInvokes();
            RunCoroutines();
            RunStarts();
            Send("LateUpdate", null);
            RunGUI();
            RunDestroys();
            Input.EndFrame();
            if (EndOfFrame != null)
            {
                EndOfFrame();
            }
            RunAnswers();
        }

        // A service's answer to a request (sign-in, store, server), delivered at the end of the
        // frame; those it asks for come a frame later.
        internal static void Later(Action answer)
        {
            answers.Add(answer);
        }

        // As in Unity, a callback that throws is logged and the others still run.
        static void RunAnswers()
        {
            Action[] due = answers.ToArray();
            answers.Clear();
            foreach (Action answer in due)
            {
                try
                {
                    answer();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        // Empties the scene without running its messages, and restarts time and input; the tests'
        // fresh start.
        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
            }
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            timedDestroys.Clear();
            destroyQueue.Clear();
            invokes.Clear();
            answers.Clear();
            errors.Clear();
            fixedAccumulator = 0;
            quitRequested = false;
            Time.Reset();
            Input.Reset();
            Resources.Reset();
            if (ResetState != null)
            {
                ResetState();
            }
        }

        // Calls a method by name on every active MonoBehaviour that has it, as plugins' callbacks do.
        public static void Broadcast(string methodName, params object[] args)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (Live(mb))
                {
                    Call(mb, methodName, args.Length == 0 ? null : args);
                }
            }
        }

        // Scene objects depth first from the roots, in the order they were made.
        public static List<GameObject> SceneObjects()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parent == null)
                {
                    AddTree(go, list);
                }
            }
            return list;
        }

        static void AddTree(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go.transform.children.ToArray())
            {
                AddTree(child.gameObject, list);
            }
        }

        internal static int RootIndex(GameObject go)
        {
            int i = 0;
            foreach (GameObject o in objects)
            {
                if (o == go)
                {
                    return i;
                }
                if (o.transform.parent == null)
                {
                    i++;
                }
            }
            return -1;
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static void ComponentAdded(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null)
            {
                return;
            }
            behaviours.Add(mb);
            if (c.gameObject.activeInHierarchy)
            {
                Wake(mb);
            }
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake", null);
            }
            if (mb.enabled && !mb.destroyed)
            {
                Call(mb, "OnEnable", null);
            }
        }

        // Runs Awake/OnEnable or OnDisable on the part of the hierarchy whose activity changed.
        internal static void ActivationChanged(GameObject root, bool wasActive)
        {
            bool now = root.activeInHierarchy;
            if (now == wasActive)
            {
                return;
            }
            ActivateTree(root, now);
        }

        // The root's own components change with it; below it, an inactive child stays as it was.
        static void ActivateTree(GameObject go, bool now)
        {
            if (go.destroyed)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed)
                {
                    continue;
                }
                if (now)
                {
                    Wake(mb);
                }
                else if (mb.awoken && mb.enabled)
                {
                    Call(mb, "OnDisable", null);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    ActivateTree(child.gameObject, now);
                }
            }
        }

        static bool Live(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy;
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.started && Live(mb))
                {
                    mb.started = true;
                    Call(mb, "Start", null);
                }
            }
        }

        static void Send(string message, object[] args)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started && Live(mb))
                {
                    Call(mb, message, args);
                }
            }
        }

        static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            (Type, string, int) key = (type, name, argCount);
            MethodInfo found;
            if (methods.TryGetValue(key, out found))
            {
                return found;
            }
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= argCount)
                    {
                        if (found == null || m.GetParameters().Length > found.GetParameters().Length)
                        {
                            found = m;
                        }
                    }
                }
            }
            methods[key] = found;
            return found;
        }

        // Calls a message by name; false when the object has no such method.
        internal static bool Call(MonoBehaviour mb, string name, object[] args)
        {
            if (mb == null)
            {
                return false;
            }
            MethodInfo m = FindMethod(mb.GetType(), name, args == null ? 0 : args.Length);
            if (m == null)
            {
                return false;
            }
            object[] pass = m.GetParameters().Length == 0 ? null : Convert(args, m.GetParameters());
            try
            {
                object result = m.Invoke(mb, pass);
                IEnumerator routine = result as IEnumerator;
                if (routine != null)
                {
                    StartCoroutine(mb, routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        static object[] Convert(object[] args, ParameterInfo[] parameters)
        {
            object[] pass = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                object a = args[i];
                Type p = parameters[i].ParameterType;
                pass[i] = a == null || p.IsInstanceOfType(a) ? a : p.IsEnum ? Enum.Parse(p, a.ToString()) : System.Convert.ChangeType(a, p, System.Globalization.CultureInfo.InvariantCulture);
            }
            return pass;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine();
            co.owner = owner;
            co.routine = routine;
            Step(co);
            if (!co.done)
            {
                coroutines.Add(co);
            }
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in coroutines)
            {
                if (co.owner == owner && (routine == null || co.routine == routine))
                {
                    co.done = true;
                }
            }
        }

        static void Step(Coroutine co)
        {
            try
            {
                if (!co.routine.MoveNext())
                {
                    co.done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                co.done = true;
                return;
            }
            object y = co.routine.Current;
            co.resumeTime = Time.frameCount;
            if (y is WaitForSeconds)
            {
                co.resumeTime = Time.time + ((WaitForSeconds)y).seconds;
            }
            else if (y is IEnumerator)
            {
                y = StartCoroutine(co.owner, (IEnumerator)y);
            }
            co.waitingOn = y;
        }

        static bool Ready(Coroutine co)
        {
            object y = co.waitingOn;
            if (y is WaitForSeconds)
            {
                return Time.time >= co.resumeTime;
            }
            if (y is Coroutine)
            {
                return ((Coroutine)y).done;
            }
            if (y is AsyncOperation)
            {
                return ((AsyncOperation)y).isDone;
            }
            if (y is CustomYieldInstruction)
            {
                return !((CustomYieldInstruction)y).keepWaiting;
            }
            // Any other yielded value resumes in the next frame's coroutine pass. Unity resumes
            // WaitForEndOfFrame at the end of the same frame and WaitForFixedUpdate after the next
            // physics step, while this stub treats both like null.
            return Time.frameCount > co.resumeTime;
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done)
                {
                    continue;
                }
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                }
                else if (Ready(co))
                {
                    Step(co);
                }
            }
            coroutines.RemoveAll(co => co.done);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay)
        {
            Invocation inv = new Invocation();
            inv.owner = owner;
            inv.method = method;
            inv.time = Time.time + delay;
            invokes.Add(inv);
        }

        static void RunInvokes()
        {
            foreach (Invocation inv in invokes.ToArray())
            {
                if (inv.owner.destroyed)
                {
                    invokes.Remove(inv);
                }
                else if (Time.time >= inv.time)
                {
                    invokes.Remove(inv);
                    // If the owner has no method of that name, nothing happens and nothing is
                    // logged, whereas Unity logs an error when Invoke cannot find the method.
                    Call(inv.owner, inv.method, null);
                }
            }
        }

        // OnGUI runs once per GUI event: Layout, the host's click (mouse down and up) and Repaint.
        static void RunGUI()
        {
            // Only one Layout pass runs, ahead of all the other events, whereas Unity sends a
            // Layout event before each event it delivers to OnGUI.
            List<EventType> passes = new List<EventType>();
            passes.Add(EventType.Layout);
            if (Input.clicked)
            {
                passes.Add(EventType.MouseDown);
                passes.Add(EventType.MouseUp);
            }
            passes.Add(EventType.Repaint);
            foreach (EventType type in passes)
            {
                Event.current = new Event();
                Event.current.type = type;
                Event.current.mousePosition = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
                Send("OnGUI", null);
            }
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (Object.IsNull(obj) || obj.destroyQueued)
            {
                return;
            }
            if (delay > 0)
            {
                timedDestroys.Add(new KeyValuePair<float, Object>(Time.time + delay, obj));
                return;
            }
            obj.destroyQueued = true;
            destroyQueue.Add(obj);
        }

        static void RunDestroys()
        {
            foreach (KeyValuePair<float, Object> pair in timedDestroys.ToArray())
            {
                if (Time.time >= pair.Key)
                {
                    timedDestroys.Remove(pair);
                    Destroy(pair.Value, 0);
                }
            }
            while (destroyQueue.Count > 0)
            {
                Object obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj))
            {
                return;
            }
            GameObject go = obj as GameObject;
            Component c = obj as Component;
            if (go != null)
            {
                if (!go.inScene)
                {
                    return;
                }
                List<GameObject> tree = new List<GameObject>();
                AddTree(go, tree);
                if (go.activeInHierarchy)
                {
                    ActivateTree(go, false);
                }
                foreach (GameObject g in tree)
                {
                    foreach (Component comp in g.components.ToArray())
                    {
                        MonoBehaviour mb = comp as MonoBehaviour;
                        if (mb != null && mb.awoken && !mb.destroyed)
                        {
                            Call(mb, "OnDestroy", null);
                        }
                    }
                }
                if (go.transform.parent != null)
                {
                    go.transform.parent.children.Remove(go.transform);
                    go.transform.parentTransform = null;
                }
                foreach (GameObject g in tree)
                {
                    g.destroyed = true;
                    foreach (Component comp in g.components)
                    {
                        comp.destroyed = true;
                        if (comp is MonoBehaviour)
                        {
                            behaviours.Remove((MonoBehaviour)comp);
                        }
                    }
                    objects.Remove(g);
                }
            }
            else if (c != null)
            {
                // Destroying a Transform is silently ignored here, whereas Unity refuses it and
                // logs an error.
                if (c is Transform || !c.gameObject.inScene)
                {
                    return;
                }
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                {
                    if (mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy)
                    {
                        Call(mb, "OnDisable", null);
                    }
                    if (mb.awoken)
                    {
                        Call(mb, "OnDestroy", null);
                    }
                    behaviours.Remove(mb);
                }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else
            {
                obj.destroyed = true;
            }
        }

        // Instantiate: a deep copy of the hierarchy whose references into the original point at the
        // copy. Fields are copied as Unity serializes them: public or [SerializeField] fields of
        // serializable types (all fields of the stand-ins' own components).
        internal static Object Clone(Object original, Transform parent, bool place, Vector3 position, Quaternion rotation)
        {
            GameObject srcRoot = original as GameObject;
            if (srcRoot == null && original is Component)
            {
                srcRoot = ((Component)original).gameObject;
            }
            if (srcRoot == null)
            {
                // Objects that are neither GameObjects nor components get a shallow memberwise
                // copy, so lists and other reference fields stay shared with the original. Unity's
                // Instantiate makes a serialized copy instead.
                Object copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneTree(srcRoot, map);
            foreach (KeyValuePair<object, object> pair in map)
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, map, 0);
                }
            }
            root.name = srcRoot.name + "(Clone)";
            if (parent != null)
            {
                root.transform.SetParent(parent, false);
            }
            if (place)
            {
                root.transform.position = position;
                root.transform.rotation = rotation;
            }
            List<GameObject> tree = new List<GameObject>();
            AddTree(root, tree);
            foreach (GameObject g in tree)
            {
                g.inScene = true;
                objects.Add(g);
                foreach (Component comp in g.components)
                {
                    if (comp is MonoBehaviour)
                    {
                        behaviours.Add((MonoBehaviour)comp);
                    }
                }
            }
            if (root.activeInHierarchy)
            {
                ActivateTree(root, true);
            }
            return original is GameObject ? root : (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            Transform t = (Transform)Activator.CreateInstance(src.transform.GetType(), true);
            GameObject dst = new GameObject(src.name, t, false);
            dst.active = src.active;
            dst.layer = src.layer;
            dst.tag = src.tag;
            map[src] = dst;
            map[src.transform] = t;
            for (int i = 1; i < src.components.Count; i++)
            {
                Component c = (Component)Activator.CreateInstance(src.components[i].GetType(), true);
                c.go = dst;
                dst.components.Add(c);
                map[src.components[i]] = c;
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject cc = CloneTree(child.gameObject, map);
                cc.transform.parentTransform = t;
                t.children.Add(cc.transform);
            }
            return dst;
        }

        static bool OwnType(Type t)
        {
            return t.Assembly == typeof(Engine).Assembly;
        }

        internal static bool Serializable(Type t, bool own)
        {
            // Every value type counts as serializable here. Unity's serializer copies only
            // primitives, enums, its own structs and structs marked [Serializable].
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsValueType)
            {
                return true;
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && Serializable(t.GetElementType(), own);
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Serializable(t.GetGenericArguments()[0], own);
            }
            if (typeof(Delegate).IsAssignableFrom(t) || t.Namespace != null && t.Namespace.StartsWith("System"))
            {
                return false;
            }
            return t.IsClass && (own || t.IsSerializable);
        }

        internal static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            for (Type t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool own = OwnType(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || f.IsLiteral)
                    {
                        continue;
                    }
                    if (!own && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
                    {
                        continue;
                    }
                    if (!Serializable(f.FieldType, own))
                    {
                        continue;
                    }
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
                }
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            // A null field stays null in the copy. Unity's serializer gives a field of a
            // serializable plain class a fresh instance, so the Unity copy is never null.
            if (v == null || v is string || v.GetType().IsValueType)
            {
                return v;
            }
            object mapped;
            if (v is Object)
            {
                return map.TryGetValue(v, out mapped) ? mapped : v;
            }
            Array array = v as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map, depth), i);
                }
                return copy;
            }
            IList list = v as IList;
            if (list != null)
            {
                IList copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (object item in list)
                {
                    copy.Add(CopyValue(item, map, depth));
                }
                return copy;
            }
            if (depth >= 10)
            {
                return null;
            }
            object n = Activator.CreateInstance(v.GetType(), true);
            CopyFields(v, n, map, depth + 1);
            return n;
        }
    }

    public enum EventType
    {
        MouseDown = 0,
        MouseUp = 1,
        Repaint = 7,
        Layout = 8
    }

    // The current IMGUI event; Engine sets one for each OnGUI pass.
    public sealed class Event
    {
        public static Event current { get; set; }
        public EventType type { get; set; }
        public Vector2 mousePosition { get; set; }
    }
}
