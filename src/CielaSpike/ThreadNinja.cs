/*
 * Declares two marker objects and MonoBehaviour extensions that wrap a routine in a Task and start
 * that Task as a coroutine, optionally handing the Task back.
 */
using System.Collections;

using UnityEngine;

namespace CielaSpike {
	public static class Ninja {
#pragma warning disable 0414
		public static readonly object JumpToUnity = new object();
		public static readonly object JumpBack = new object();
#pragma warning restore 0414
	}
	
	public static class ThreadNinjaMonoBehaviourExtensions {
		public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine, out Task task) {
			task = new Task (routine);
			return behaviour.StartCoroutine (task);
		}
		
		/// <summary>
		/// Overload that discards the Task, for callers that need only the Coroutine.
		/// </summary>
		public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine) {
			Task task;
			return behaviour.StartCoroutineAsync (routine, out task);
		}
	}
}
