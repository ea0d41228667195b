// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes by build list (EngineHost.SetBuildScenes),
// single and additive loads (sync loads happen on the next frame; async ones reach 0.9 over two frames and hold
// there while allowSceneActivation is false; activations run in call order), unloading, the active scene and
// MergeScenes. A scene holds what EngineHost.RegisterScene's setup puts into it when it is activated.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    internal sealed class SceneData
    {
        internal string name;
        internal int buildIndex, handle;
        internal bool loaded;
        internal readonly List<GameObject> roots = new List<GameObject>();
    }

    public struct Scene
    {
        internal SceneData d;

        internal Scene(SceneData data)
        {
            d = data;
        }

        public string name
        {
            get { return d == null ? null : d.name; }
        }

        public int buildIndex
        {
            get { return d == null ? -1 : d.buildIndex; }
        }

        public int handle
        {
            get { return d == null ? 0 : d.handle; }
        }

        public bool isLoaded
        {
            get { return d != null && d.loaded; }
        }

        public bool IsValid()
        {
            return d != null && (d == SceneManager.s_Ddol || SceneManager.s_Scenes.Contains(d));
        }

        public GameObject[] GetRootGameObjects()
        {
            if (!isLoaded)
                throw new ArgumentException("The scene is not loaded.");
            return d.roots.ToArray();
        }

        public static bool operator ==(Scene a, Scene b)
        {
            return a.d == b.d;
        }

        public static bool operator !=(Scene a, Scene b)
        {
            return a.d != b.d;
        }

        public override bool Equals(object other)
        {
            return other is Scene && ((Scene)other).d == d;
        }

        public override int GetHashCode()
        {
            return handle;
        }
    }

    public static class SceneManager
    {
        internal static readonly List<SceneData> s_Scenes = new List<SceneData>();
        internal static readonly SceneData s_Ddol = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1, handle = -1, loaded = true };
        internal static readonly List<string> s_Build = new List<string>();
        internal static readonly Dictionary<string, Action> s_Setups = new Dictionary<string, Action>();
        static readonly List<AsyncOperation> s_Ops = new List<AsyncOperation>();
        static SceneData s_Active, s_Loading;
        static int s_NextHandle = 1;

        // Where new root objects go: the scene being set up, else the active scene (an "Untitled" one if none).
        internal static SceneData Target
        {
            get
            {
                if (s_Loading != null)
                    return s_Loading;
                if (s_Active == null)
                {
                    s_Active = new SceneData { name = "Untitled", buildIndex = -1, handle = s_NextHandle++, loaded = true };
                    s_Scenes.Add(s_Active);
                }
                return s_Active;
            }
        }

        public static int sceneCount
        {
            get { return s_Scenes.Count; }
        }

        public static Scene GetActiveScene()
        {
            return new Scene(s_Active);
        }

        public static Scene GetSceneAt(int index)
        {
            return new Scene(s_Scenes[index]);
        }

        public static Scene GetSceneByName(string name)
        {
            return new Scene(s_Scenes.Find(s => s.name == name));
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (scene.d == null || !scene.d.loaded || !s_Scenes.Contains(scene.d))
                throw new ArgumentException("SceneManager.SetActiveScene failed; scene '" + scene.name + "' is not loaded and therefore cannot be set active");
            s_Active = scene.d;
            return true;
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Begin(sceneName, -1, mode, true);
        }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Begin(null, sceneBuildIndex, mode, true);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            return Begin(sceneName, -1, mode, false);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            return Begin(null, sceneBuildIndex, mode, false);
        }

        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex)
        {
            return BeginUnload(s_Scenes.Find(s => s.loaded && s.buildIndex == sceneBuildIndex));
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            return BeginUnload(s_Scenes.Find(s => s.loaded && s.name == sceneName));
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            return BeginUnload(scene.d);
        }

        public static void MergeScenes(Scene sourceScene, Scene destinationScene)
        {
            SceneData src = sourceScene.d, dst = destinationScene.d;
            if (!sourceScene.isLoaded || !destinationScene.isLoaded || src == dst)
                throw new ArgumentException("MergeScenes: both scenes must be loaded and different.");
            foreach (GameObject go in src.roots)
            {
                go.m_Scene = dst;
                dst.roots.Add(go);
            }
            src.roots.Clear();
            bool wasActive = s_Active == src;
            Remove(src);
            if (wasActive)
                s_Active = dst;
        }

        static AsyncOperation Begin(string name, int index, LoadSceneMode mode, bool sync)
        {
            if (name == null)
                name = index >= 0 && index < s_Build.Count ? s_Build[index] : null;
            else
                index = s_Build.IndexOf(name);
            // A scene name that is registered only through s_Setups loads here with buildIndex -1.
            // Unity rejects any scene that is not in the build settings.
            if (name == null || (index < 0 && !s_Setups.ContainsKey(name)))
            {
                Debug.LogError("Scene '" + (name ?? index.ToString()) + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            SceneData sd = new SceneData { name = name, buildIndex = index, handle = s_NextHandle++ };
            s_Scenes.Add(sd);
            AsyncOperation op = new AsyncOperation();
            op.m_Sync = sync;
            op.m_Work = () => Activate(sd, mode);
            s_Ops.Add(op);
            return op;
        }

        static AsyncOperation BeginUnload(SceneData sd)
        {
            if (sd == null || !s_Scenes.Contains(sd))
            {
                Debug.LogError("Scene to unload is invalid");
                return null;
            }
            if (s_Scenes.FindAll(s => s.loaded && s != sd).Count == 0)
            {
                Debug.LogWarning("Unloading the last loaded scene " + sd.name + " is not supported.");
                return null;
            }
            AsyncOperation op = new AsyncOperation();
            op.m_Work = () =>
            {
                if (s_Scenes.Contains(sd))
                    Unload(sd);
            };
            s_Ops.Add(op);
            return op;
        }

        static void Activate(SceneData sd, LoadSceneMode mode)
        {
            if (!s_Scenes.Contains(sd))
                return;
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData o in s_Scenes.ToArray())
                    if (o != sd && o.loaded)
                        Unload(o);
                s_Active = sd;
                EngineHost.s_LevelStart = EngineHost.s_Time;
            }
            sd.loaded = true;
            if (s_Active == null)
                s_Active = sd;
            Action setup;
            if (!s_Setups.TryGetValue(sd.name, out setup))
                return;
            SceneData prev = s_Loading;
            s_Loading = sd;
            try
            {
                setup();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                s_Loading = prev;
            }
        }

        static void Unload(SceneData sd)
        {
            foreach (GameObject go in sd.roots.ToArray())
                EngineHost.DestroyNow(go);
            Remove(sd);
        }

        static void Remove(SceneData sd)
        {
            sd.loaded = false;
            s_Scenes.Remove(sd);
            if (s_Active == sd)
                s_Active = s_Scenes.Find(s => s.loaded);
        }

        // Once a frame: sync loads complete; async operations go 0.5, then 0.9, and complete when allowed and every
        // earlier operation is done.
        internal static void Tick()
        {
            bool blocked = false;
            foreach (AsyncOperation op in s_Ops.ToArray())
            {
                if (op.m_Sync)
                    op.Complete();
                else
                {
                    // Progress follows a fixed two-frame schedule, 0.5 and then 0.9, whatever the
                    // scene contains. In Unity, progress reflects the actual loading work.
                    op.m_Progress = op.m_Progress == 0f ? 0.5f : 0.9f;
                    if (op.m_Progress == 0.9f && !blocked && op.allowSceneActivation)
                        op.Complete();
                }
                blocked |= !op.m_Done;
            }
            s_Ops.RemoveAll(o => o.m_Done);
        }
    }
}
