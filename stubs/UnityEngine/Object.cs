// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform): only what the game's scripts call. Host runs their life cycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_Destroyed;
        string m_Name = "";

        public virtual string name { get { return m_Name; } set { m_Name = value; } }

        internal virtual bool Alive { get { return !m_Destroyed; } }

        // A destroyed object compares equal to null, as the engine's objects do.
        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || !a.Alive, bn = b is null || !b.Alive;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !(o is null) && o.Alive; }

        /// <summary>
        /// Only a GameObject may be cloned in this stub: any other Object, such as a component,
        /// fails the cast and throws, whereas Unity's Instantiate accepts any Object and returns a
        /// clone of the same type.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = Host.Clone((GameObject)original);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        public static void Destroy(Object obj) { Host.Destroy(obj); }

        public static void DestroyObject(Object obj) { Host.Destroy(obj); }

        /// <summary>
        /// This stub does nothing here, whereas Unity keeps the object alive when a new scene
        /// loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj) { }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_Scene;
        public int layer;
        public Transform transform { get; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            m_Scene = !Host.Building;
            transform = new Transform();
            transform.m_GameObject = this;
            m_Components.Add(transform);
            Host.s_Objects.Add(this);
        }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get { return m_ActiveSelf && (transform.m_Parent == null || transform.m_Parent.gameObject.activeInHierarchy); }
        }

        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

        public void SetActive(bool value)
        {
            if (value == m_ActiveSelf)
                return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            Host.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is MonoBehaviour mb && m_Scene && activeInHierarchy)
                Host.Wake(mb);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
                if (c is T t)
                    return t;
            return default(T);
        }

        public T[] GetComponents<T>() { return m_Components.OfType<T>().ToArray(); }

        // Searches this object whatever its state, and its active children with everything under them.
        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            Collect(found);
            return found.ToArray();
        }

        void Collect<T>(List<T> found)
        {
            foreach (Component c in m_Components)
                if (c is T t)
                    found.Add(t);
            foreach (Transform child in transform.m_Children)
                if (child.gameObject.m_ActiveSelf)
                    child.gameObject.Collect(found);
        }

        public void SendMessage(string methodName, object value)
        {
            foreach (Component c in m_Components.ToArray())
                Host.Call(c, methodName, value);
        }

        /// <summary>
        /// The options argument is only passed down to the children and is never checked, so
        /// RequireReceiver raises no error when nothing handles the message, unlike Unity.
        /// </summary>
        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            if (!activeInHierarchy)
                return;
            foreach (Component c in m_Components.ToArray())
                Host.Call(c, methodName);
            foreach (Transform child in transform.m_Children.ToArray())
                child.gameObject.BroadcastMessage(methodName, options);
        }

        /// <summary>
        /// The whole argument is compared against each object's name, so a name containing '/' only
        /// matches an object named exactly that, whereas Unity reads it as a path through the
        /// hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in Host.s_Objects)
                if (go.m_Scene && go.name == name && go.activeInHierarchy)
                    return go;
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }

        public Transform transform { get { return m_GameObject == null ? null : m_GameObject.transform; } }

        public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }

        internal override bool Alive { get { return !m_Destroyed && !(m_GameObject is null) && !m_GameObject.m_Destroyed; } }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }

        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }

        public void BroadcastMessage(string methodName, SendMessageOptions options) { m_GameObject.BroadcastMessage(methodName, options); }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                if (this is MonoBehaviour mb)
                    Host.Refresh(mb);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_Live, m_Started;
        internal readonly List<Coroutine> m_Routines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine) { return Host.Run(this, routine); }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine((IEnumerator)Host.Call(this, methodName)); }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in m_Routines)
                c.m_Done = true;
            m_Routines.Clear();
        }
    }

    public class Transform : Component
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        Vector3 m_Position, m_Euler, m_Scale = Vector3.one;
        Quaternion m_Rotation = Quaternion.identity;

        public Vector3 localPosition { get { return m_Position; } set { m_Position = value; } }

        public Vector3 localScale { get { return m_Scale; } set { m_Scale = value; } }

        public Vector3 localEulerAngles
        {
            get { return m_Euler; }
            set { m_Euler = value; m_Rotation = Quaternion.Euler(value); }
        }

        public Quaternion localRotation
        {
            get { return m_Rotation; }
            set { m_Rotation = value; m_Euler = value.eulerAngles; }
        }

        internal Quaternion rotation
        {
            get { return m_Parent == null ? m_Rotation : m_Parent.rotation * m_Rotation; }
            set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } }

        public Vector3 position
        {
            get { return m_Parent == null ? m_Position : m_Parent.TransformPoint(m_Position); }
            set { m_Position = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        Vector3 lossyScale { get { return m_Parent == null ? m_Scale : Vector3.Scale(m_Parent.lossyScale, m_Scale); } }

        Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = m_Position + m_Rotation * Vector3.Scale(m_Scale, point);
            return m_Parent == null ? p : m_Parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            if (m_Parent != null)
                point = m_Parent.InverseTransformPoint(point);
            return Divide(Quaternion.Inverse(m_Rotation) * (point - m_Position), m_Scale);
        }

        static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
        }

        public Transform parent { get { return m_Parent; } set { SetParent(value); } }

        // Keeps the world position, rotation and scale, as the engine does.
        public void SetParent(Transform newParent)
        {
            bool was = gameObject.activeInHierarchy;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            if (m_Parent != null)
                m_Parent.m_Children.Remove(this);
            m_Parent = newParent;
            if (newParent != null)
                newParent.m_Children.Add(this);
            position = pos;
            rotation = rot;
            m_Scale = newParent == null ? scale : Divide(scale, newParent.lossyScale);
            Host.ActiveChanged(gameObject, was);
        }

        public int childCount { get { return m_Children.Count; } }

        public Transform GetChild(int index) { return m_Children[index]; }
    }

    public class SerializeField : Attribute { }

    public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

    public class ExecuteInEditMode : Attribute { }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
