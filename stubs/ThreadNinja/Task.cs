// Stand-in for Thread Ninja's Task (CielaSpike): run as a plain coroutine it steps the wrapped routine on the
// frame loop; a yielded plain object (the Ninja.JumpBack/JumpToUnity markers) is a one-frame wait.
using System.Collections;
using UnityEngine;

namespace CielaSpike
{
    public class Task : IEnumerator
    {
        private readonly IEnumerator routine;

        public Task(IEnumerator routine)
        {
            this.routine = routine;
        }

        public object Current
        {
            get
            {
                object current = routine.Current;
                return current is YieldInstruction || current is IEnumerator ? current : null;
            }
        }

        public bool MoveNext()
        {
            return routine.MoveNext();
        }

        public void Reset()
        {
            routine.Reset();
        }
    }
}
