// EngineHost: NOT Unity API. The host's and the tests' side of the engine stand-in (UnityEngine): the build list of
// scenes and what each scene holds (RegisterScene's setup runs each time that scene is activated, with new objects
// going into it), the frame loop (Step: scene operations, pending Starts, Update, Invoke, coroutines, end-of-frame
// coroutines, deferred Destroys; Run/RunFor/RunUntil for tests, RunRealTime for the host), application pause/quit,
// the Resources and persistent data folders, and LogMessage (kind: Log, Warning, Error, Exception).
// Messages are found by name on the script's class and its bases (private too) and cached per type; an exception
// in a message or coroutine step is logged and ends only that routine. To give a scene object its fields before
// Awake, build it inactive, set the fields, then SetActive(true).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal sealed class Invocation
        {
            internal MonoBehaviour owner;
            internal string method;
            internal double at;
        }

        internal static double s_Time, s_LevelStart;
        internal static float s_Delta;
        internal static int s_Frame;
        static bool s_InStep, s_InEnd, s_Quitting;
        internal static readonly List<KeyValuePair<Object, double>> s_Destroys = new List<KeyValuePair<Object, double>>();
        internal static readonly List<Invocation> s_Invokes = new List<Invocation>();
        static readonly List<Coroutine> s_Routines = new List<Coroutine>();
        static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> s_Updaters = new List<MonoBehaviour>();
        static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();
        static readonly Dictionary<Type, List<Type>> s_Required = new Dictionary<Type, List<Type>>();

        public static string ResourcesRoot { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static string PersistentDataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "PersistentData");

        public static string Version { get; set; } = "1.0";

        public static SystemLanguage SystemLanguage { get; set; } = SystemLanguage.English;

        public static event Action<string, string> LogMessage;

        public static bool QuitRequested
        {
            get { return s_Quitting; }
        }

        public static int FrameCount
        {
            get { return s_Frame; }
        }

        public static void SetBuildScenes(params string[] names)
        {
            SceneManager.s_Build.Clear();
            SceneManager.s_Build.AddRange(names);
        }

        public static void RegisterScene(string sceneName, Action setup)
        {
            SceneManager.s_Setups[sceneName] = setup;
        }

        public static void Step(float deltaTime)
        {
            s_Frame++;
            s_Delta = deltaTime;
            s_Time += deltaTime;
            s_InStep = true;
            try
            {
                SceneManager.Tick();
                RunStarts();
                foreach (MonoBehaviour mb in s_Updaters.ToArray())
                    if (mb.m_Live && mb.m_Started && !mb.m_Destroyed)
                        Send(mb, "Update", null);
                s_Updaters.RemoveAll(m => m.m_Destroyed);
                foreach (Invocation i in s_Invokes.ToArray())
                    if (i.owner.m_Destroyed || s_Time >= i.at)
                    {
                        s_Invokes.Remove(i);
                        if (!i.owner.m_Destroyed)
                            CallInvoke(i);
                    }
                foreach (Coroutine c in s_Routines.ToArray())
                    if (!c.m_Done && c.m_Wait != 2 && Ready(c))
                        Advance(c);
                s_InEnd = true;
                foreach (Coroutine c in s_Routines.ToArray())
                    if (!c.m_Done && c.m_Wait == 2 && s_Frame > c.m_Frame && Alive(c))
                        Advance(c);
                s_InEnd = false;
                // Destroys that are due are carried out only after the end-of-frame coroutines
                // have run, so those coroutines still see the objects; Unity destroys after the
                // Update loop and before rendering, ahead of WaitForEndOfFrame.
                for (int n = 0; n < 10; n++)
                {
                    List<KeyValuePair<Object, double>> due = s_Destroys.FindAll(d => d.Value <= s_Time);
                    if (due.Count == 0)
                        break;
                    s_Destroys.RemoveAll(d => d.Value <= s_Time);
                    foreach (KeyValuePair<Object, double> d in due)
                        DestroyNow(d.Key);
                }
                s_Routines.RemoveAll(c => c.m_Done);
            }
            finally
            {
                s_InStep = false;
                s_InEnd = false;
                Input.EndFrame();
            }
        }

        public static void Run(int frames, float deltaTime = 1f / 30f)
        {
            for (int i = 0; i < frames; i++)
                Step(deltaTime);
        }

        public static void RunFor(float seconds, float deltaTime = 1f / 30f)
        {
            for (double end = s_Time + seconds - 1e-6; s_Time < end;)
                Step(deltaTime);
        }

        public static bool RunUntil(Func<bool> condition, float maxSeconds, float deltaTime = 1f / 30f)
        {
            for (double end = s_Time + maxSeconds; !condition(); Step(deltaTime))
                if (s_Time >= end)
                    return false;
            return true;
        }

        // Real time at Application.targetFrameRate (30 when unset) until stop() is true or the game quits.
        public static void RunRealTime(Func<bool> stop)
        {
            Stopwatch sw = Stopwatch.StartNew();
            double last = sw.Elapsed.TotalSeconds;
            while (!s_Quitting && (stop == null || !stop()))
            {
                double frame = 1.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);
                double now = sw.Elapsed.TotalSeconds;
                // Each step's delta is at least one target frame and at most a third of a second.
                // At 30 fps, 0.01 s of real time still steps 0.0333 s, and a 2 s stall steps 0.333
                // s. Unity's deltaTime is instead the measured gap, capped by
                // Time.maximumDeltaTime.
                Step((float)Math.Min(Math.Max(now - last, frame), 1.0 / 3));
                last = now;
                double wait = frame - (sw.Elapsed.TotalSeconds - now);
                if (wait > 0)
                    Thread.Sleep(TimeSpan.FromSeconds(wait));
            }
        }

        public static void SendApplicationPause(bool paused)
        {
            Broadcast("OnApplicationPause", new object[] { paused });
        }

        // Sends OnApplicationQuit once (also what Application.Quit does) and sets QuitRequested.
        public static void SendApplicationQuit()
        {
            if (s_Quitting)
                return;
            s_Quitting = true;
            Broadcast("OnApplicationQuit", null);
        }

        internal static void RaiseLog(string kind, string text)
        {
            Action<string, string> h = LogMessage;
            if (h != null)
                h(kind, text);
        }

        static void Broadcast(string message, object[] args)
        {
            List<MonoBehaviour> targets = new List<MonoBehaviour>();
            foreach (GameObject go in AllObjects(true))
                foreach (Component c in go.m_Components)
                    if (c is MonoBehaviour && Method(c.GetType(), message, true) != null)
                        targets.Add((MonoBehaviour)c);
            foreach (MonoBehaviour mb in targets)
                if (!mb.m_Destroyed && mb.m_GameObject.Live)
                    Send(mb, message, args);
        }

        // Every object of the loaded scenes and DontDestroyOnLoad, depth first in hierarchy order.
        internal static List<GameObject> AllObjects(bool activeOnly)
        {
            List<GameObject> r = new List<GameObject>();
            List<SceneData> scenes = new List<SceneData>(SceneManager.s_Scenes);
            scenes.Add(SceneManager.s_Ddol);
            foreach (SceneData s in scenes)
                foreach (GameObject go in s.roots)
                    AddTree(go, r, activeOnly);
            return r;
        }

        static void AddTree(GameObject go, List<GameObject> r, bool activeOnly)
        {
            if (activeOnly && !go.m_ActiveSelf)
                return;
            r.Add(go);
            foreach (Transform ch in go.transform.m_Children)
                AddTree(ch.gameObject, r, activeOnly);
        }

        internal static object Create(Type t)
        {
            try
            {
                return Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(t);
            }
        }

        internal static List<Type> Required(Type type)
        {
            List<Type> r;
            if (s_Required.TryGetValue(type, out r))
                return r;
            r = new List<Type>();
            foreach (RequireComponent a in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in new Type[] { a.m_Type0, a.m_Type1, a.m_Type2 })
                    if (t != null && !t.IsAbstract && !r.Contains(t))
                        r.Add(t);
            s_Required[type] = r;
            return r;
        }

        // A method by name on the type or its bases below MonoBehaviour (any access); messages take no parameter
        // (OnApplicationPause may take a bool).
        internal static MethodInfo Method(Type type, string name, bool message)
        {
            string key = type.AssemblyQualifiedName + ":" + name;
            MethodInfo found;
            if (s_Methods.TryGetValue(key, out found))
                return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    ParameterInfo[] p = m.GetParameters();
                    if (m.Name == name && !m.IsGenericMethodDefinition
                        && (p.Length == 0 || (message && p.Length == 1 && p[0].ParameterType == typeof(bool) && name == "OnApplicationPause")))
                    {
                        found = m;
                        break;
                    }
                }
            s_Methods[key] = found;
            return found;
        }

        static object Send(MonoBehaviour mb, string message, object[] args)
        {
            MethodInfo m = Method(mb.GetType(), message, true);
            if (m == null)
                return null;
            try
            {
                return m.Invoke(mb, m.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        static void CallInvoke(Invocation i)
        {
            MethodInfo m = Method(i.owner.GetType(), i.method, false);
            if (m == null)
                Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
            else
                Send(i.owner, i.method, null);
        }

        internal static void AwakeAndEnable(MonoBehaviour mb)
        {
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Send(mb, "Awake", null);
            }
            if (!mb.m_Enabled || mb.m_Live || mb.m_Destroyed || !mb.m_GameObject.Live)
                return;
            mb.m_Live = true;
            if (!mb.m_InUpdates && Method(mb.GetType(), "Update", true) != null)
            {
                mb.m_InUpdates = true;
                s_Updaters.Add(mb);
            }
            if (!mb.m_Started && !mb.m_StartQueued)
            {
                mb.m_StartQueued = true;
                s_PendingStart.Add(mb);
            }
            Send(mb, "OnEnable", null);
        }

        internal static void Disable(MonoBehaviour mb)
        {
            if (!mb.m_Live)
                return;
            mb.m_Live = false;
            Send(mb, "OnDisable", null);
        }

        // go has just become active in a loaded scene: Awake (first time) and OnEnable down its hierarchy.
        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!go.Live)
                    return;
                MonoBehaviour mb = c as MonoBehaviour;
                if ((object)mb != null && !mb.m_Destroyed)
                    AwakeAndEnable(mb);
            }
            foreach (Transform ch in go.transform.m_Children.ToArray())
                if (ch.gameObject.m_ActiveSelf && ch.m_Parent == go.transform)
                    Activate(ch.gameObject);
        }

        // go has just become inactive: OnDisable down its hierarchy; its coroutines stop.
        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if ((object)mb == null)
                    continue;
                mb.StopAllCoroutines();
                Disable(mb);
            }
            foreach (Transform ch in go.transform.m_Children.ToArray())
                if (ch.gameObject.m_ActiveSelf)
                    Deactivate(ch.gameObject);
        }

        internal static void DestroyNow(Object o)
        {
            if (o.m_Destroyed)
                return;
            GameObject go = o as GameObject;
            if ((object)go != null)
            {
                if (go.Live)
                    Deactivate(go);
                List<GameObject> all = new List<GameObject>();
                AddTree(go, all, false);
                foreach (GameObject g in all)
                    foreach (Component c in g.m_Components.ToArray())
                    {
                        MonoBehaviour mb = c as MonoBehaviour;
                        if ((object)mb != null && mb.m_Awoken && !mb.m_Destroyed)
                            Send(mb, "OnDestroy", null);
                    }
                foreach (GameObject g in all)
                {
                    g.m_Destroyed = true;
                    foreach (Component c in g.m_Components)
                        c.m_Destroyed = true;
                }
                go.transform.Unlink();
                return;
            }
            Component comp = o as Component;
            if ((object)comp == null)
            {
                o.m_Destroyed = true;
                return;
            }
            if (comp is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            MonoBehaviour b = comp as MonoBehaviour;
            if ((object)b != null)
            {
                b.StopAllCoroutines();
                Disable(b);
                if (b.m_Awoken)
                    Send(b, "OnDestroy", null);
            }
            comp.m_Destroyed = true;
            if ((object)comp.m_GameObject != null)
                comp.m_GameObject.m_Components.Remove(comp);
        }

        static void RunStarts()
        {
            for (int n = 0; n < 100 && s_PendingStart.Count > 0; n++)
            {
                MonoBehaviour[] batch = s_PendingStart.ToArray();
                s_PendingStart.Clear();
                foreach (MonoBehaviour mb in batch)
                {
                    mb.m_StartQueued = false;
                    if (mb.m_Started || mb.m_Destroyed || !mb.m_Live)
                        continue;
                    mb.m_Started = true;
                    IEnumerator e = Send(mb, "Start", null) as IEnumerator;
                    if (e != null)
                        StartRoutine(mb, e);
                }
            }
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine();
            c.m_Owner = owner;
            c.m_Stack.Push(routine);
            if (owner.m_Routines == null)
                owner.m_Routines = new List<Coroutine>();
            owner.m_Routines.Add(c);
            s_Routines.Add(c);
            Advance(c);
            return c;
        }

        internal static void Finish(Coroutine c)
        {
            c.m_Done = true;
            c.m_Owner.m_Routines.Remove(c);
        }

        static bool Alive(Coroutine c)
        {
            if (!c.m_Owner.m_Destroyed && c.m_Owner.m_GameObject.Live)
                return true;
            Finish(c);
            return false;
        }

        static bool Ready(Coroutine c)
        {
            if (s_Frame <= c.m_Frame || !Alive(c))
                return false;
            if (c.m_Wait == 1)
                return s_Time >= c.m_Until;
            if (c.m_Wait == 3)
            {
                Coroutine o = c.m_On as Coroutine;
                return o != null ? o.m_Done : ((AsyncOperation)c.m_On).isDone;
            }
            return true;
        }

        // Runs the routine to its next yield: nested IEnumerators (CustomYieldInstruction too) run first; the
        // yielded value sets the wait (0 next frame, 1 seconds, 2 end of frame, 3 a Coroutine or AsyncOperation).
        static void Advance(Coroutine c)
        {
            while (!c.m_Done)
            {
                IEnumerator top = c.m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (c.m_Done)
                    return;
                if (!more)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0)
                        Finish(c);
                    continue;
                }
                object y = top.Current;
                IEnumerator nested = y as IEnumerator;
                if (nested != null)
                {
                    c.m_Stack.Push(nested);
                    continue;
                }
                WaitForSeconds w = y as WaitForSeconds;
                c.m_On = y;
                c.m_Frame = s_Frame;
                c.m_Wait = w != null ? 1 : y is WaitForEndOfFrame ? 2 : y is Coroutine || y is AsyncOperation ? 3 : 0;
                if (w != null)
                    c.m_Until = s_Time + w.m_Seconds - 1e-6;
                else if (c.m_Wait == 2 && s_InStep && !s_InEnd)
                    c.m_Frame = s_Frame - 1;
                return;
            }
        }
    }
}
