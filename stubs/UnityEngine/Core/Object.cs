// Stand-in for the Unity engine (UnityEngine): Object with Unity's null semantics (a destroyed object == null),
// Instantiate (clones a GameObject tree with its components and remaps references inside the tree the way the
// serializer would), Destroy deferred to the end of the frame, DontDestroyOnLoad and FindObject(s)OfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_Destroyed;
        internal string m_Name;

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName()
        {
            return m_Name;
        }

        internal virtual void SetName(string value)
        {
            m_Name = value;
        }

        public override string ToString()
        {
            return m_Destroyed ? "null" : name + " (" + GetType().FullName + ")";
        }

        // A component made with `new` (on no GameObject) has no engine object behind it: it compares equal to null.
        static bool Dead(Object o)
        {
            return (object)o == null || o.m_Destroyed || (o is Component && (object)((Component)o).m_GameObject == null);
        }

        public static bool operator ==(Object x, Object y)
        {
            bool a = Dead(x), b = Dead(y);
            return a || b ? a && b : ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object exists)
        {
            return !Dead(exists);
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if ((object)obj != null)
                EngineHost.s_Destroys.Add(new KeyValuePair<Object, double>(obj, EngineHost.s_Time + t));
        }

        public static void DontDestroyOnLoad(Object target)
        {
            Component c = target as Component;
            GameObject go = (object)c != null ? c.gameObject : target as GameObject;
            if ((object)go == null)
                return;
            if ((object)go.transform.m_Parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.transform.Unlink();
            go.transform.Link(null, SceneManagement.SceneManager.s_Ddol);
        }

        public static Object FindObjectOfType(Type type)
        {
            List<Object> r = FindAll(type, true);
            return r.Count > 0 ? r[0] : null;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return FindAll(type, false).ToArray();
        }

        static List<Object> FindAll(Type type, bool first)
        {
            List<Object> r = new List<Object>();
            foreach (GameObject go in EngineHost.AllObjects(true))
            {
                if (type.IsInstanceOfType(go))
                    r.Add(go);
                foreach (Component c in go.m_Components)
                    if (type.IsInstanceOfType(c))
                        r.Add(c);
                if (first && r.Count > 0)
                    break;
            }
            return r;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone(original, null, false, false, default(Vector3), default(Quaternion));
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, false, false, default(Vector3), default(Quaternion));
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Clone(original, parent, worldPositionStays, false, default(Vector3), default(Quaternion));
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Clone(original, null, false, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, false, true, position, rotation);
        }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return Clone(original, parent, instantiateInWorldSpace, false, default(Vector3), default(Quaternion));
        }

        static Object Clone(Object original, Transform parent, bool worldStays, bool setPos, Vector3 pos, Quaternion rot)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            Component comp = original as Component;
            GameObject src = (object)comp != null ? comp.gameObject : original as GameObject;
            if ((object)src == null)
            {
                // A shallow MemberwiseClone, so lists, arrays and nested [Serializable] objects
                // are shared with the original. Unity's Instantiate of a non-GameObject asset
                // copies its serialized data into new instances.
                Object copy = (Object)original.MemberwiseClone();
                copy.m_Name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject go = CloneTree(src, map);
            go.m_Name = src.m_Name + "(Clone)";
            Transform t = go.transform;
            Vector3 world = src.transform.position;
            t.Link(parent, SceneManagement.SceneManager.Target);
            if (setPos)
            {
                t.position = pos;
                // The rotation is stored as the local rotation, so under a parent it is relative
                // to that parent. Unity applies the given rotation in world space.
                t.m_LocalRotation = rot;
            }
            else if ((object)parent == null || worldStays)
                t.position = world;
            foreach (KeyValuePair<Object, Object> p in map)
                if (p.Key is Component && !(p.Key is Transform))
                    CopyFields(p.Key, p.Value, map, 0);
            if (go.Live)
                EngineHost.Activate(go);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.m_Name, src.transform is RectTransform);
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.m_Tag = src.m_Tag;
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.CopyFrom(src.transform);
            for (int i = 1; i < src.m_Components.Count; i++)
            {
                Component c = src.m_Components[i];
                Component n = (Component)EngineHost.Create(c.GetType());
                n.m_GameObject = go;
                go.m_Components.Add(n);
                map[c] = n;
                Behaviour b = c as Behaviour;
                if ((object)b != null)
                    ((Behaviour)n).m_Enabled = b.m_Enabled;
            }
            foreach (Transform ch in src.transform.m_Children)
                CloneTree(ch.gameObject, map).transform.Link(go.transform, null);
            return go;
        }

        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        // Fields the serializer would copy: every field of an engine/plug-in stand-in type (their state), and on
        // game types the public and [SerializeField] ones; delegates and readonly fields are never copied.
        static FieldInfo[] SerializedFields(Type type)
        {
            FieldInfo[] r;
            if (s_Fields.TryGetValue(type, out r))
                return r;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                bool stub = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType)
                        && (stub || (f.IsPublic && (f.Attributes & FieldAttributes.NotSerialized) == 0) || f.IsDefined(typeof(SerializeField), false)))
                        list.Add(f);
            }
            r = list.ToArray();
            s_Fields[type] = r;
            return r;
        }

        // As Unity's serializer leaves them on a new component: null serialized strings, arrays, lists and
        // [Serializable] game classes of a game script become empty values (object references stay null).
        internal static void FillSerializedDefaults(object o, int depth)
        {
            if (o.GetType().Assembly == typeof(Object).Assembly || depth > 7)
                return;
            foreach (FieldInfo f in SerializedFields(o.GetType()))
            {
                Type t = f.FieldType;
                if (f.GetValue(o) != null || typeof(Object).IsAssignableFrom(t))
                    continue;
                if (t == typeof(string))
                    f.SetValue(o, "");
                else if (t.IsArray && t.GetArrayRank() == 1)
                    f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                    f.SetValue(o, Activator.CreateInstance(t));
                else if (t.IsClass && !t.IsAbstract && (t.Attributes & TypeAttributes.Serializable) != 0 && (t.Namespace == null || !t.Namespace.StartsWith("System")))
                {
                    object v = EngineHost.Create(t);
                    FillSerializedDefaults(v, depth + 1);
                    f.SetValue(o, v);
                }
            }
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(src.GetType()))
            {
                object v;
                if (TryCloneValue(f.GetValue(src), map, depth, out v))
                    f.SetValue(dst, v);
            }
        }

        // false: the value is not something the serializer copies, so the clone keeps its own (constructed) value.
        static bool TryCloneValue(object v, Dictionary<Object, Object> map, int depth, out object r)
        {
            r = v;
            if (v == null || v is string)
                return true;
            Object o = v as Object;
            if ((object)o != null)
            {
                Object m;
                if (map.TryGetValue(o, out m))
                    r = m;
                return true;
            }
            Type t = v.GetType();
            // A boxed struct is copied whole. Object references inside it keep pointing at the
            // originals instead of the cloned tree, and non-[Serializable] structs are copied too.
            // Unity's serializer remaps references inside serializable structs and leaves other
            // structs at their constructed values.
            if (t.IsValueType)
                return true;
            if (v is Delegate || depth > 7)
                return false;
            Array a = v as Array;
            if (a != null)
            {
                if (a.Rank != 1)
                    return false;
                Array n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    object e;
                    if (!TryCloneValue(a.GetValue(i), map, depth + 1, out e))
                        return false;
                    n.SetValue(e, i);
                }
                r = n;
                return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList l = (IList)Activator.CreateInstance(t);
                foreach (object x in (IList)v)
                {
                    object e;
                    if (!TryCloneValue(x, map, depth + 1, out e))
                        return false;
                    l.Add(e);
                }
                r = l;
                return true;
            }
            if ((t.Attributes & TypeAttributes.Serializable) == 0 || (t.Namespace != null && t.Namespace.StartsWith("System")))
                return false;
            object c = EngineHost.Create(t);
            CopyFields(v, c, map, depth + 1);
            r = c;
            return true;
        }
    }
}
