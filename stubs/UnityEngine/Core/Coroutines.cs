// Stand-in for the Unity engine (UnityEngine): the yield instructions a coroutine can wait on (stepped by EngineHost)
// and AsyncOperation (scene loads and unloads).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// There is no fixed step in this stub: a coroutine yielding this resumes on the next frame,
    /// like a null yield, not after the next FixedUpdate as in Unity.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal int m_Wait, m_Frame;
        internal double m_Until;
        internal object m_On;
        internal bool m_Done;

        internal Coroutine()
        {
        }
    }

    // Waits while keepWaiting is true (a coroutine runs it as a nested routine).
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal float m_Progress;
        internal bool m_Done, m_Sync;
        internal Action m_Work;

        public AsyncOperation()
        {
            allowSceneActivation = true;
        }

        public float progress
        {
            get { return m_Progress; }
        }

        public bool isDone
        {
            get { return m_Done; }
        }

        public bool allowSceneActivation { get; set; }

        internal void Complete()
        {
            m_Progress = 1f;
            try
            {
                m_Work();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            m_Done = true;
        }
    }
}
