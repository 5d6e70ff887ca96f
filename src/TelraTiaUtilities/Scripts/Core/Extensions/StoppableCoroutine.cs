using System.Collections;
using UnityEngine;

namespace TelraTia.Extensions
{
	/// <summary>
	/// A coroutine that can be stopped from outside, and that may hold still while the PauseManager
	/// is paused. Started by MonoBehaviour.StartStoppableCoroutine.
	/// </summary>
	public class StoppableCoroutine
	{
		#region Members

		private readonly IEnumerator m_Routine;
		private readonly bool m_IsHandlingPauseManager;

		private MonoBehaviour m_Owner;
		private Coroutine m_Coroutine;
		private bool m_IsStopped;

		#endregion

		#region Constructors

		public StoppableCoroutine(IEnumerator routine, bool isHandlingPauseManager)
		{
			m_Routine = routine;
			m_IsHandlingPauseManager = isHandlingPauseManager;
		}

		#endregion

		#region Methods

		public void Start(MonoBehaviour owner)
		{
			m_Owner = owner;
			m_Coroutine = owner.StartCoroutine(Run());
		}

		public void Stop()
		{
			m_IsStopped = true;
			if (m_Owner != null && m_Coroutine != null)
			{
				m_Owner.StopCoroutine(m_Coroutine);
			}
		}

		private IEnumerator Run()
		{
			while (!m_IsStopped)
			{
				if (m_IsHandlingPauseManager && !PauseManager.IsInstanceNull && PauseManager.Instance.IsPaused)
				{
					yield return null;
					continue;
				}

				if (!m_Routine.MoveNext())
				{
					yield break;
				}
				yield return m_Routine.Current;
			}
		}

		#endregion
	}
}
