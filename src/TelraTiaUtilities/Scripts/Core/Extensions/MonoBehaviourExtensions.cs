using System.Collections;
using UnityEngine;

namespace TelraTia.Extensions
{
	public static class MonoBehaviourExtensions
	{
		/// <summary>
		/// Starts the routine on the behaviour and returns a handle that stops it.
		/// When isHandlingPauseManager is set, the routine holds still while the PauseManager is paused.
		/// </summary>
		public static StoppableCoroutine StartStoppableCoroutine(this MonoBehaviour behaviour, IEnumerator routine, bool isHandlingPauseManager = true)
		{
			StoppableCoroutine coroutine = new StoppableCoroutine(routine, isHandlingPauseManager);
			coroutine.Start(behaviour);
			return coroutine;
		}
	}
}
