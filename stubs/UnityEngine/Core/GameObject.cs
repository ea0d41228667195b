// Stand-in for the Unity engine (UnityEngine): GameObject with its components (AddComponent with Awake/OnEnable,
// RequireComponent), the GetComponent family (by type, interface or name), activation and GameObject.Find.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal string m_Tag = "Untagged";
        internal SceneData m_Scene;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
            transform.Link(null, SceneManager.Target);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components)
                AddComponent(t);
        }

        // A GameObject in no scene (prefab assets, clones before they are placed).
        internal GameObject(string name, bool rect)
        {
            m_Name = name;
            Transform t = rect ? new RectTransform() : new Transform();
            t.m_GameObject = this;
            m_Components.Add(t);
        }

        public Transform transform
        {
            get { return (Transform)m_Components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public string tag
        {
            get { return m_Tag; }
            // Any string is accepted as a tag in this stub, unlike Unity, which throws when the
            // tag is not defined in the project's tag list.
            set { m_Tag = value; }
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; (object)t != null; t = t.m_Parent)
                    if (!t.gameObject.m_ActiveSelf)
                        return false;
                return true;
            }
        }

        // Active in a loaded scene (or DontDestroyOnLoad), not destroyed: the objects that receive messages.
        internal bool Live
        {
            get
            {
                if (m_Destroyed)
                    return false;
                for (Transform t = transform; ; t = t.m_Parent)
                {
                    if (!t.gameObject.m_ActiveSelf)
                        return false;
                    if ((object)t.m_Parent == null)
                        return t.gameObject.m_Scene != null;
                }
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
                return;
            bool was = Live;
            m_ActiveSelf = value;
            bool now = Live;
            if (was && !now)
                EngineHost.Deactivate(this);
            else if (now && !was)
                EngineHost.Activate(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            // Only [RequireComponent] types are handled here. [DisallowMultipleComponent] is never
            // checked, so a second component of such a type is added, whereas Unity refuses to add
            // it.
            foreach (Type req in EngineHost.Required(componentType))
                if ((object)GetComponent(req) == null)
                    AddComponent(req);
            if (typeof(Transform).IsAssignableFrom(componentType))
                return componentType == typeof(RectTransform) ? transform.MakeRect() : transform;
            Component c = (Component)EngineHost.Create(componentType);
            Object.FillSerializedDefaults(c, 0);
            c.m_GameObject = this;
            m_Components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if ((object)mb != null && Live)
                EngineHost.AwakeAndEnable(mb);
            return c;
        }

        public T GetComponent<T>()
        {
            // For a T that is neither a Component nor an interface, this stub returns default(T).
            // Unity instead throws an ArgumentException.
            foreach (Component c in m_Components)
                if (c is T)
                    return (T)(object)c;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components)
                if (c.GetType().Name == type)
                    return c;
            return null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            List<T> r = new List<T>();
            Collect(this, r, includeInactive, true);
            return r.Count > 0 ? r[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> r = new List<T>();
            Collect(this, r, includeInactive, false);
            return r.ToArray();
        }

        static bool Collect<T>(GameObject go, List<T> r, bool includeInactive, bool first)
        {
            if (!includeInactive && !go.activeInHierarchy)
                return false;
            foreach (Component c in go.m_Components)
                if (c is T)
                {
                    r.Add((T)(object)c);
                    if (first)
                        return true;
                }
            foreach (Transform ch in go.transform.m_Children)
                if (Collect(ch.gameObject, r, includeInactive, first))
                    return true;
            return false;
        }

        internal T GetComponentInParent<T>()
        {
            for (Transform t = transform; (object)t != null; t = t.m_Parent)
                if (t.gameObject.activeInHierarchy)
                {
                    T c = t.gameObject.GetComponent<T>();
                    if (c != null)
                        return c;
                }
            return default(T);
        }

        // Active objects only; "A/B" finds an object named A and walks the path below it.
        public static GameObject Find(string name)
        {
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in EngineHost.AllObjects(true))
            {
                if (go.m_Name != parts[0])
                    continue;
                Transform t = go.transform;
                for (int i = 1; i < parts.Length && (object)t != null; i++)
                {
                    t = t.Find(parts[i]);
                    if ((object)t != null && !t.gameObject.activeInHierarchy)
                        t = null;
                }
                if ((object)t != null)
                    return t.gameObject;
            }
            return null;
        }
    }
}
