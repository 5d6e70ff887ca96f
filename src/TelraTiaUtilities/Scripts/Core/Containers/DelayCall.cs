/*
 * Schedules callbacks to run later from Unity's update loop, either across a frame boundary
 * (ByOneFrame) or after a number of seconds of scaled game time (BySeconds). Each path subscribes
 * its handler to UpdateRunner.UpdateCallback only while work is pending and unsubscribes once
 * nothing is left. Timed calls live in a list of structs whose finished slots are recycled, and
 * each gets a numeric ID that can cancel it, as an optional tag can. Callback exceptions are
 * caught and logged, so one failure does not stop the others.
 */
using UnityEngine;
using System.Collections.Generic;

public static class DelayCall
{
	const int DEFAULT_QUEUE_SIZE = 5;

	public delegate void DelayedDelegate();

	static bool m_DelayedSubscribed;
	/// <summary>
	/// Holds callbacks registered since the last InvokeDelayedCalls; the next update promotes them
	/// to m_DelayedInvoke, and the update after that runs them.
	/// </summary>
	static DelayedDelegate m_QueuedDelayedInvoke;
	static DelayedDelegate m_DelayedInvoke;

	static List<TimeDelayedCall> m_TimeDelayedCalls;
	static bool m_TimedCallsUpdateSubscribed;

	static DelayCall()
	{
		m_TimeDelayedCalls = new List<TimeDelayedCall>(DEFAULT_QUEUE_SIZE);
	}
		
	public static void ByOneFrame(DelayedDelegate callback)
	{
		m_QueuedDelayedInvoke += callback;

		if(!m_DelayedSubscribed)
		{
			UpdateRunner.UpdateCallback += InvokeDelayedCalls;
			m_DelayedSubscribed = true;
		}
	}

	public static int BySeconds(float length, DelayedDelegate callback, string tag = "")
	{
		TimeDelayedCall timeCall;
		timeCall = new TimeDelayedCall();

		bool added = false;

		// Reuses the first finished or cancelled slot, so the list only grows when every entry is
		// still pending.
		for(int i = 0; i < m_TimeDelayedCalls.Count; i++)
		{
			timeCall = m_TimeDelayedCalls[i];

			if(timeCall.IsComplete)
			{
				timeCall.SecondsRemaining = length;
				timeCall.SetCallback(callback);
				timeCall.IsComplete = false;
				timeCall.Tag = tag;
				timeCall.UpdateID();

				added = true;


				// TimeDelayedCall is a struct, so the changed copy must be written back into the
				// list; the cancel and update loops do the same.
				m_TimeDelayedCalls[i] = timeCall;
				break;
			}
		}

		if(!added)
		{
			timeCall = new TimeDelayedCall(length, callback, tag);
			m_TimeDelayedCalls.Add(timeCall);
		}

		if(!m_TimedCallsUpdateSubscribed)
		{
			m_TimedCallsUpdateSubscribed = true;
			UpdateRunner.UpdateCallback += TimedCallsUpdate;
		}

		return timeCall.ID;
	}

	public static bool CancelWithID(int callID)
	{
		for(int i = 0; i < m_TimeDelayedCalls.Count; i++)
		{
			var call = m_TimeDelayedCalls[i];
			if(!call.IsComplete && call.ID == callID)
			{
				call.IsComplete = true;
				m_TimeDelayedCalls[i] = call;
				return true;
			}
		}

		return false;
	}

	public static bool CancelWithTag(string callTag)
	{
		bool result = false;

		// An empty tag matches nothing, so untagged calls, whose tag defaults to "", cannot be
		// cancelled in bulk.
		if(string.IsNullOrEmpty(callTag))
			return result;

		TimeDelayedCall call;
		for(int i = 0; i < m_TimeDelayedCalls.Count; i++)
		{
			call = m_TimeDelayedCalls[i];
			if(!call.IsComplete && call.Tag == callTag)
			{
				call.IsComplete = true;
				m_TimeDelayedCalls[i] = call;
				result = true;
			}
		}

		return result;
	}

	static void TimedCallsUpdate()
	{
		bool stayActive = false;

		for(int i = 0; i < m_TimeDelayedCalls.Count; i++)
		{
			var call = m_TimeDelayedCalls[i];
			if(!call.IsComplete)
			{
				call.Tick(Time.deltaTime);
				// A call that fires during this tick still counts as active, so the handler
				// unsubscribes on the first update where every call was already complete.
				stayActive = true;
			}

			m_TimeDelayedCalls[i] = call;
		}

		if(!stayActive)
		{
			UpdateRunner.UpdateCallback -= TimedCallsUpdate;
			m_TimedCallsUpdateSubscribed = false;
		}
	}

	static void InvokeDelayedCalls()
	{
		// Invoking each delegate separately means an exception in one callback does not skip the
		// rest of the batch.
		if(m_DelayedInvoke != null)
			foreach(System.Delegate d in m_DelayedInvoke.GetInvocationList())
				InvokeCallback((DelayedDelegate)d);

		// Callbacks that the batch just run queued through ByOneFrame are promoted here and run on
		// the next update.
		m_DelayedInvoke = m_QueuedDelayedInvoke;
		m_QueuedDelayedInvoke = null;

		if(m_DelayedInvoke == null)
		{
			UpdateRunner.UpdateCallback -= InvokeDelayedCalls;
			m_DelayedSubscribed = false;
		}
	}

	static void InvokeCallback(DelayedDelegate callback)
	{
		try
		{
			callback();
		}
		catch(MissingReferenceException e)
		{
			if(callback.Method != null)
			{
				Debug.LogError("The Unity Object assigned to the callback'" + callback.Method.DeclaringType.Name + ":" + callback.Method.Name + "' Delayed call has been destroyed. Make sure you cancel any requests that you don't need before cleaning up");
			}
			else
			{
				Debug.LogError("The Unity Object assigned to the callback has been destroyed. Make sure you cancel any requests that you don't need before cleaning up. " + e);
			}
		}
		catch (System.Exception e)
		{
			Debug.LogException(e);
		}
	}

	struct TimeDelayedCall
	{
		public float SecondsRemaining;
		public bool IsComplete;
		public int ID;
		public string Tag;

		DelayedDelegate m_Callback;

		string m_TargetName;

		static ushort m_NextID;

		public TimeDelayedCall(float seconds, DelayedDelegate callback, string tag)
		{
			SecondsRemaining = seconds;
			m_Callback = callback;

			IsComplete = false;

			m_TargetName = "[Non-Debug Build]";

			ID = GetNextID();
			Tag = tag;
		}

		public void SetCallback(DelayedDelegate callback)
		{
			if(callback != null)
				m_Callback = callback;
		}

		public void Tick(float delta)
		{
			if(!IsComplete)
			{
				SecondsRemaining -= delta;

				// For example, 1.5 seconds with a steady deltaTime of 0.5 fires on the third tick;
				// a length of zero or less fires on the first tick.
				if(SecondsRemaining <= 0)
				{
					try
					{
						m_Callback();
					}
					catch(System.Exception ex)
					{
						Debug.LogError("Unable to invoke delayed call '" + m_TargetName + "' as an exception was thrown");
						Debug.LogException(ex);
					}

					m_Callback = null;
					IsComplete = true;
				}
			}
		}

		public void UpdateID()
		{
			ID = GetNextID();
		}

		static ushort GetNextID()
		{
			// m_NextID is shared by all calls and wraps after 65535; skipping 0 keeps IDs in the
			// range 1 to 65535.
			m_NextID++;

			if (m_NextID == 0)
			{
				m_NextID++;
			}

			return m_NextID;
		}
	}
}
