// Stand-in for the Unity engine (UnityEngine.Events): events that keep runtime listeners and call them in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        private List<Delegate> listeners = new List<Delegate>();

        protected void Add(Delegate call)
        {
            listeners.Add(call);
        }

        /// <summary>
        /// Only the first equal delegate is removed, while Unity's RemoveListener removes every
        /// runtime listener with the same target and method.
        /// </summary>
        protected void Remove(Delegate call)
        {
            listeners.Remove(call);
        }

        protected void Call(object[] args)
        {
            // A listener that throws is logged and the others still run.
            foreach (Delegate call in listeners.ToArray())
            {
                try
                {
                    call.DynamicInvoke(args);
                }
                catch (System.Reflection.TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            Remove(call);
        }

        public void Invoke()
        {
            Call(null);
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            Remove(call);
        }

        public void Invoke(T0 arg0)
        {
            Call(new object[] { arg0 });
        }
    }
}
