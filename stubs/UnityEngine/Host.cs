// Stand-in for the Unity engine's player loop: frames, messages, coroutines, instantiation and
// destruction. Host is the part the starting program drives (the engine has no such class).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>Objects made while this is set are assets (prefabs, templates): no messages until instantiated.</summary>
        public static bool Building;

        /// <summary>The host's contacts: called after a rigidbody has moved, with where it came from.</summary>
        public static Action<Rigidbody, Vector3> Moved;

        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Routines = new List<Coroutine>();
        static readonly List<Object> s_Destroy = new List<Object>();
        static readonly List<Action> s_Later = new List<Action>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        static int s_Frame;

        /// <summary>Starts afresh: drops every scene object, with the time, input and pending work.</summary>
        public static void Start(string dataPath, string identifier)
        {
            foreach (GameObject go in s_Objects.ToArray())
                if (go.m_Scene && !go.m_Destroyed)
                    Kill(go);
            s_Behaviours.Clear();
            s_Routines.Clear();
            s_Destroy.Clear();
            s_Later.Clear();
            s_Frame = 0;
            Time.time = Time.deltaTime = 0f;
            Time.timeScale = 1f;
            Input.Clear();
            Input.s_Mouse = false;
            Directory.CreateDirectory(dataPath);
            Application.persistentDataPath = Path.GetFullPath(dataPath);
            Application.identifier = identifier;
            PlayerPrefs.Load();
        }

        /// <summary>Loads a scene built in code: its objects join the scene and wake in the given script order.</summary>
        public static void Load(IEnumerable<GameObject> roots, params Type[] order)
        {
            List<MonoBehaviour> all = new List<MonoBehaviour>();
            foreach (GameObject root in roots)
                Join(root, all);
            foreach (MonoBehaviour mb in all.OrderBy(b => Rank(order, b.GetType())).ToList())
                if (mb.gameObject.activeInHierarchy)
                    Wake(mb);
        }

        static int Rank(Type[] order, Type type)
        {
            int i = Array.IndexOf(order, type);
            return i < 0 ? order.Length : i;
        }

        static void Join(GameObject go, List<MonoBehaviour> all)
        {
            go.m_Scene = true;
            foreach (Component c in go.m_Components)
            {
                if (c is MonoBehaviour mb)
                {
                    Defaults(mb);
                    all.Add(mb);
                }
            }
            foreach (Transform child in go.transform.m_Children)
                Join(child.gameObject, all);
        }

        public static void AddPrefab(string path, GameObject prefab) { Resources.s_Prefabs[path] = prefab; }

        /// <summary>Every component of type T on a scene object.</summary>
        public static IEnumerable<T> All<T>()
        {
            foreach (GameObject go in s_Objects.ToArray())
                if (go.m_Scene && !go.m_Destroyed)
                    foreach (Component c in go.m_Components)
                        if (c is T t)
                            yield return t;
        }

        /// <summary>Runs an action in the next frame, before Update (how the plug-ins deliver their callbacks).</summary>
        public static void Later(Action action) { s_Later.Add(action); }

        public static void KeyDown(KeyCode key) { Input.s_Keys.Add(key); }

        public static void Mouse(bool held, bool pressed, float y)
        {
            Input.s_Mouse = held;
            Input.s_MouseDown = pressed;
            Input.s_MousePosition = new Vector3(0f, y, 0f);
        }

        /// <summary>One frame of 1/60 s.</summary>
        public static void Frame()
        {
            s_Frame++;
            // Every frame lasts a fixed sixtieth of a second scaled by timeScale, unlike Unity,
            // where deltaTime follows the real time the frame took.
            Time.deltaTime = Time.timeScale / 60f;
            Time.time += Time.deltaTime;

            // Physics here only adds gravity and moves each active non-kinematic body once per
            // frame, before Start and Update, with no collision or drag. Unity steps physics at
            // its own fixed timestep, apart from the frame rate.
            foreach (Rigidbody rb in All<Rigidbody>().ToList())
            {
                if (rb.isKinematic || !rb.gameObject.activeInHierarchy)
                    continue;
                rb.velocity += Physics.gravity * Time.deltaTime;
                Vector3 from = rb.transform.position;
                rb.transform.position = from + rb.velocity * Time.deltaTime;
                if (Moved != null)
                    Safe(() => Moved(rb, from));
            }

            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Live && !mb.m_Started && mb.Alive)
                {
                    mb.m_Started = true;
                    Safe(() => Call(mb, "Start"));
                }
            }
            Action[] later = s_Later.ToArray();
            s_Later.Clear();
            foreach (Action a in later)
                Safe(a);
            // Only Start and Update run each frame. Unity also sends FixedUpdate and LateUpdate,
            // which are never called here.
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (mb.m_Live && mb.m_Started && mb.Alive)
                    Safe(() => Call(mb, "Update"));

            foreach (Coroutine c in s_Routines.ToArray())
            {
                // A coroutine that yields another Coroutine resumes on the next frame whether or
                // not that one has finished, unlike Unity, which waits until the yielded coroutine
                // ends.
                if (c.m_Done || c.m_Frame == s_Frame || c.m_Wait is WaitForEndOfFrame)
                    continue;
                if (c.m_Wait is WaitForSeconds && Time.time < c.m_Until)
                    continue;
                Step(c);
            }
            foreach (Coroutine c in s_Routines.ToArray())
                if (!c.m_Done && c.m_Wait is WaitForEndOfFrame)
                    Step(c);
            s_Routines.RemoveAll(c => c.m_Done);

            Object[] dead = s_Destroy.ToArray();
            s_Destroy.Clear();
            foreach (Object o in dead)
            {
                if (o is GameObject go)
                {
                    if (go.Alive)
                        Kill(go);
                }
                else
                    o.m_Destroyed = true;
            }
            Input.Clear();
        }

        internal static Coroutine Run(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine();
            c.m_Routine = routine;
            c.m_Owner = owner;
            owner.m_Routines.Add(c);
            s_Routines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            c.m_Frame = s_Frame;
            bool more = false;
            Safe(() => more = c.m_Routine.MoveNext());
            if (!more)
            {
                c.m_Done = true;
                c.m_Owner.m_Routines.Remove(c);
                return;
            }
            c.m_Wait = c.m_Routine.Current;
            if (c.m_Wait is WaitForSeconds w)
                c.m_Until = Time.time + w.m_Seconds;
        }

        internal static void Destroy(Object obj)
        {
            if (!(obj is null))
                s_Destroy.Add(obj);
        }

        static void Kill(GameObject go)
        {
            if (go.activeInHierarchy)
                Deactivate(go);
            if (go.transform.m_Parent != null)
                go.transform.m_Parent.m_Children.Remove(go.transform);
            go.transform.m_Parent = null;
            // No OnDestroy message reaches the object's behaviours or those of its children,
            // unlike Unity, which sends OnDestroy to each when the object is destroyed.
            Bury(go);
        }

        static void Bury(GameObject go)
        {
            go.m_Destroyed = true;
            s_Objects.Remove(go);
            foreach (Component c in go.m_Components)
            {
                c.m_Destroyed = true;
                if (c is MonoBehaviour mb)
                {
                    mb.StopAllCoroutines();
                    s_Behaviours.Remove(mb);
                }
            }
            foreach (Transform child in go.transform.m_Children)
                Bury(child.gameObject);
        }

        // Awake once, then OnEnable when the behaviour is enabled and its object still active.
        internal static void Wake(MonoBehaviour mb)
        {
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                s_Behaviours.Add(mb);
                Safe(() => Call(mb, "Awake"));
            }
            Refresh(mb);
        }

        internal static void Refresh(MonoBehaviour mb)
        {
            if (!mb.m_Awoken)
                return;
            bool live = mb.m_Enabled && mb.gameObject.m_Scene && mb.gameObject.activeInHierarchy && mb.Alive;
            if (live == mb.m_Live)
                return;
            mb.m_Live = live;
            Safe(() => Call(mb, live ? "OnEnable" : "OnDisable"));
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            if (!go.m_Scene || was == go.activeInHierarchy)
                return;
            if (was)
                Deactivate(go);
            else
                Activate(go);
        }

        static void Activate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy)
                    return;
                if (c is MonoBehaviour mb)
                    Wake(mb);
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
                if (child.gameObject.m_ActiveSelf && go.activeInHierarchy)
                    Activate(child.gameObject);
        }

        // Disables what is under the object; a deactivated behaviour's coroutines end.
        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    mb.StopAllCoroutines();
                    if (mb.m_Live)
                    {
                        mb.m_Live = false;
                        Safe(() => Call(mb, "OnDisable"));
                    }
                }
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
                Deactivate(child.gameObject);
        }

        static MethodInfo Method(Type type, string name)
        {
            if (s_Methods.TryGetValue((type, name), out MethodInfo m))
                return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name);
            s_Methods[(type, name)] = m;
            return m;
        }

        /// <summary>The message method of that name, whatever its access, or null.</summary>
        public static MethodInfo Message(Type type, string method) { return Method(type, method); }

        /// <summary>Calls a message method by name, whatever its access; what it returns, or null when there is none.</summary>
        public static object Call(object target, string method, params object[] args)
        {
            MethodInfo m = Method(target.GetType(), method);
            if (m == null)
                return null;
            int n = m.GetParameters().Length;
            try
            {
                return m.Invoke(target, args.Take(n).Concat(Enumerable.Repeat<object>(null, Math.Max(0, n - args.Length))).ToArray());
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        // As the engine does, an exception in a script is printed and the frame goes on.
        static void Safe(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Print(e);
            }
        }

        /// <summary>Prints an exception as the engine's log does.</summary>
        public static void Print(Exception e) { Console.WriteLine("Exception " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace); }

        /// <summary>Instantiates a whole hierarchy, with the references inside it pointing to the copy.</summary>
        internal static GameObject Clone(GameObject original)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = Copy(original, map);
            copy.name = original.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (!(pair.Key is Component from) || from is Transform)
                    continue;
                Component to = (Component)pair.Value;
                foreach (FieldInfo f in Fields(from.GetType()))
                    f.SetValue(to, Remap(f.GetValue(from), map));
                if (from is Behaviour b)
                    ((Behaviour)to).m_Enabled = b.m_Enabled;
                if (to is MonoBehaviour mb)
                    Defaults(mb);
            }
            if (copy.m_Scene)
                Activate(copy);
            return copy;
        }

        static GameObject Copy(GameObject original, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(original.name);
            copy.layer = original.layer;
            copy.m_ActiveSelf = original.m_ActiveSelf;
            map[original] = copy;
            map[original.transform] = copy.transform;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localEulerAngles = original.transform.localEulerAngles;
            copy.transform.localScale = original.transform.localScale;
            foreach (Component c in original.m_Components)
            {
                if (c is Transform)
                    continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.m_GameObject = copy;
                copy.m_Components.Add(n);
                map[c] = n;
            }
            foreach (Transform child in original.transform.m_Children)
            {
                Transform t = Copy(child.gameObject, map).transform;
                t.m_Parent = copy.transform;
                copy.transform.m_Children.Add(t);
            }
            return copy;
        }

        // What the engine serializes: the stand-ins' own fields; a script's public and [SerializeField] fields.
        static IEnumerable<FieldInfo> Fields(Type type)
        {
            bool engine = type.Assembly == typeof(Host).Assembly;
            for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly || !(engine || f.IsPublic || f.IsDefined(typeof(SerializeField))))
                        continue;
                    Type ft = f.FieldType;
                    // Fields of a custom [Serializable] class type are skipped, so a clone does
                    // not get them copied, unlike Unity's Instantiate, which copies them. Such
                    // fields in arrays or lists are shared with the original rather than copied.
                    if (ft.IsValueType || ft == typeof(string) || typeof(Object).IsAssignableFrom(ft) || ft.IsArray
                        || (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)))
                        yield return f;
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
                return map.TryGetValue(o, out Object m) ? m : o;
            if (value is Array a)
            {
                Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                    copy.SetValue(Remap(a.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && !(value is Array))
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                    copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }

        // As the engine deserializes them, a script's serialized arrays, lists and strings are never null.
        static void Defaults(MonoBehaviour mb)
        {
            if (mb.GetType().Assembly == typeof(Host).Assembly)
                return;
            foreach (FieldInfo f in Fields(mb.GetType()))
            {
                if (f.GetValue(mb) != null)
                    continue;
                if (f.FieldType == typeof(string))
                    f.SetValue(mb, "");
                else if (f.FieldType.IsArray)
                    f.SetValue(mb, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                else if (!typeof(Object).IsAssignableFrom(f.FieldType))
                    f.SetValue(mb, Activator.CreateInstance(f.FieldType));
            }
        }
    }

    public static class Time
    {
        public static float time;
        public static float deltaTime;
        public static float timeScale = 1f;
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator m_Routine;
        internal MonoBehaviour m_Owner;
        internal object m_Wait;
        internal int m_Frame;
        internal float m_Until;
        internal bool m_Done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
}
