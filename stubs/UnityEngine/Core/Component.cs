// Stand-in for the Unity engine (UnityEngine): Component, Behaviour (enabled with OnEnable/OnDisable) and
// MonoBehaviour (coroutines and Invoke; its messages are sent by name by EngineHost).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject
        {
            get { return m_GameObject; }
        }

        public Transform transform
        {
            get { return (object)m_GameObject == null ? null : m_GameObject.transform; }
        }

        internal override string GetName()
        {
            return (object)m_GameObject != null ? m_GameObject.name : m_Name;
        }

        internal override void SetName(string value)
        {
            if ((object)m_GameObject != null)
                m_GameObject.name = value;
            else
                m_Name = value;
        }

        public T GetComponent<T>()
        {
            return m_GameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return m_GameObject.GetComponent(type);
        }

        public Component GetComponent(string type)
        {
            return m_GameObject.GetComponent(type);
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return m_GameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return m_GameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return m_GameObject.GetComponentInParent<T>();
        }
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
                MonoBehaviour mb = this as MonoBehaviour;
                if ((object)mb == null || (object)m_GameObject == null || !m_GameObject.Live)
                    return;
                if (value)
                    EngineHost.AwakeAndEnable(mb);
                else
                    EngineHost.Disable(mb);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_Enabled && (object)m_GameObject != null && m_GameObject.Live; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_Live, m_Started, m_StartQueued, m_InUpdates;
        internal List<Coroutine> m_Routines;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if ((object)m_GameObject == null || !m_GameObject.Live)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return EngineHost.StartRoutine(this, routine);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = EngineHost.Method(GetType(), methodName, false);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return StartCoroutine((IEnumerator)m.Invoke(this, null));
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.m_Owner == this)
                EngineHost.Finish(routine);
        }

        public void StopAllCoroutines()
        {
            if (m_Routines != null)
                foreach (Coroutine c in m_Routines.ToArray())
                    EngineHost.Finish(c);
        }

        public void Invoke(string methodName, float time)
        {
            EngineHost.s_Invokes.Add(new EngineHost.Invocation { owner = this, method = methodName, at = EngineHost.s_Time + time - 1e-6 });
        }

        public void CancelInvoke(string methodName)
        {
            EngineHost.s_Invokes.RemoveAll(i => i.owner == this && i.method == methodName);
        }
    }
}
