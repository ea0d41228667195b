// Stand-in for the Unity engine (UnityEngine): Resources.Load/LoadAll from the build's Resources folder
// (EngineHost.ResourcesRoot; paths without extension, case-insensitive) and TextAsset. Text files give a TextAsset,
// a .prefab file is a placeholder prefab: a text naming, one a line, the components on its root; audio files give
// an AudioClip and images a Texture2D or Sprite of that name. Assets are loaded once and kept.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        public TextAsset(string text)
        {
            m_Bytes = Encoding.UTF8.GetBytes(text);
        }

        internal TextAsset(byte[] bytes)
        {
            m_Bytes = bytes;
        }

        public string text
        {
            get
            {
                string s = Encoding.UTF8.GetString(m_Bytes);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }

        public byte[] bytes
        {
            get { return m_Bytes; }
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        static Object Load(string path, Type type)
        {
            string dir = Dir(Path.GetDirectoryName(path));
            if (dir == null)
                return null;
            string file = Path.GetFileName(path);
            // When several files share the name, a .prefab is tried first. A file of the wrong
            // kind is passed over for the next one.
            foreach (string f in Directory.GetFiles(dir).OrderBy(f => Path.GetExtension(f) == ".prefab" ? 0 : 1))
                if (string.Equals(Path.GetFileNameWithoutExtension(f), file, StringComparison.OrdinalIgnoreCase))
                {
                    Object o = FromFile(f, type);
                    if ((object)o != null)
                        return o;
                }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> r = new List<T>();
            string dir = Dir(path);
            if (dir != null)
                foreach (string f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                {
                    T o = FromFile(f, typeof(T)) as T;
                    if ((object)o != null)
                        r.Add(o);
                }
            return r.ToArray();
        }

        static string Dir(string rel)
        {
            string cur = EngineHost.ResourcesRoot;
            if (!Directory.Exists(cur))
                return null;
            foreach (string seg in (rel ?? "").Split('/', '\\'))
            {
                if (seg.Length == 0)
                    continue;
                cur = Directory.GetDirectories(cur).FirstOrDefault(d => string.Equals(Path.GetFileName(d), seg, StringComparison.OrdinalIgnoreCase));
                if (cur == null)
                    return null;
            }
            return cur;
        }

        static Object FromFile(string file, Type type)
        {
            Type made;
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".prefab":
                    made = typeof(GameObject);
                    break;
                case ".json": case ".txt": case ".csv": case ".xml": case ".bytes":
                    made = typeof(TextAsset);
                    break;
                case ".wav": case ".mp3": case ".ogg":
                    made = typeof(AudioClip);
                    break;
                case ".png": case ".jpg":
                    made = type.IsAssignableFrom(typeof(Texture2D)) ? typeof(Texture2D) : typeof(Sprite);
                    break;
                // Any other extension loads nothing in this stub, whereas Unity's Resources also
                // loads imported materials, fonts, meshes and other asset kinds.
                default:
                    return null;
            }
            bool component = typeof(Component).IsAssignableFrom(type);
            if (!type.IsAssignableFrom(made) && !(component && made == typeof(GameObject)))
                return null;
            string key = file + "|" + made.Name;
            Object o;
            if (!s_Cache.TryGetValue(key, out o) || o == null)
            {
                string name = Path.GetFileNameWithoutExtension(file);
                if (made == typeof(GameObject))
                    o = Prefab(file, name);
                else if (made == typeof(TextAsset))
                    o = new TextAsset(File.ReadAllBytes(file));
                else
                    o = (Object)EngineHost.Create(made);
                o.m_Name = name;
                s_Cache[key] = o;
            }
            return component ? ((GameObject)o).GetComponent(type) : o;
        }

        static GameObject Prefab(string file, string name)
        {
            GameObject go = new GameObject(name, false);
            foreach (string line in File.ReadAllLines(file))
            {
                string n = line.Trim();
                if (n.Length == 0)
                    continue;
                Type t = FindType(n);
                if (t == null)
                    Debug.LogWarning("Prefab '" + name + "': unknown component '" + n + "' skipped.");
                else
                    go.AddComponent(t);
            }
            return go;
        }

        static Type FindType(string n)
        {
            Type found;
            if (s_Types.TryGetValue(n, out found))
                return found;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = a.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (Type t in types)
                    if (typeof(Component).IsAssignableFrom(t) && (t.FullName == n || (t.Name == n && found == null)))
                        found = t;
            }
            s_Types[n] = found;
            return found;
        }
    }
}
