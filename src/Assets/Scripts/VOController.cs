using System;
using System.Collections.Generic;
using TelraTia.Voiceovers;
using TelraTia.Voiceovers.VoiceoverResources;
using UnityEngine;

/// <summary>
/// Plays the game's voiceovers by name (the VOConstants keys) through the VoiceoverManager.
/// PlayVoiceOver plays at once, and is ignored while another voiceover plays; PlayVoiceOverQueuedOnce plays after the
/// voiceovers before it, and is not queued again while it is playing or queued. A delay waits on a timer (VOTimers, by name)
/// before playing; CancelVO and StopAllVoiceOvers drop those timers too. The callback is called once the voiceover has played,
/// or at once when it is ignored. The voiceovers are read from Resources/Voiceovers/[name][localization sub id].
/// </summary>
public static class VOController
{
	#region Enums

	public enum eVoiceOvers
	{
		RACING_LAP_1,
		RACING_LAP_2,
		RACING_LAP_3,
		RACING_LAP_4,
		RACING_LAP_5
	}

	public enum eVOID
	{
		FTUX_ACCELERATION_HINT_1,
		FTUX_ACCELERATION_HINT_2,
		RACING_BOOST_HINT
	}

	#endregion

	#region Constants

	private const string VOICEOVERS_PATH = "Voiceovers/";

	#endregion

	#region Members

	private static Dictionary<string, Timer> m_VOTimers = new Dictionary<string, Timer>();

	#endregion

	#region Properties

	/// <summary>
	/// The timers of the voiceovers waiting for their delay, by name.
	/// </summary>
	public static Dictionary<string, Timer> VOTimers
	{
		get { return m_VOTimers; }
	}

	#endregion

	static VOController()
	{
		UpdateRunner.UpdateCallback += UpdateTimers;
	}

	#region Public Methods

	public static void PlayVoiceOver(string VOName, Action<VoiceoverResource> onComplete = null, float delay = 0.0f, string locSubID = "", float? duration = null)
	{
		if (delay > 0.0f)
		{
			StartTimer(VOName, delay, () => PlayVoiceOver(VOName, onComplete, 0.0f, locSubID, duration));
			return;
		}

		VoiceoverManager.Instance.Play(LoadVoiceover(VOName + locSubID), onComplete, duration);
	}

	public static void PlayVoiceOverQueuedOnce(string VOName, Action<VoiceoverResource> onComplete = null, float delay = 0.0f)
	{
		if (delay > 0.0f)
		{
			StartTimer(VOName, delay, () => PlayVoiceOverQueuedOnce(VOName, onComplete));
			return;
		}

		VoiceoverManager.Instance.Enqueue(LoadVoiceover(VOName), onComplete);
	}

	public static void PlayVoiceOverQueuedOnce(eVOID voID)
	{
		PlayVoiceOverQueuedOnce(voID.ToString());
	}

	public static void CancelVO(string VOName)
	{
		StopTimer(VOName);
		VoiceoverManager.Instance.Stop(VOName);
	}

	public static void StopAllVoiceOvers()
	{
		foreach (Timer timer in m_VOTimers.Values)
		{
			timer.Stop();
		}

		m_VOTimers.Clear();
		VoiceoverManager.Instance.StopAll();
	}

	#endregion

	#region Private Methods

	private static VoiceoverResource LoadVoiceover(string VOName)
	{
		return Resources.Load<VoiceoverResource>(VOICEOVERS_PATH + VOName);
	}

	private static void StartTimer(string VOName, float delay, Timer.OnDone onDone)
	{
		StopTimer(VOName);

		Timer timer = new Timer(delay);
		timer.IsHandlingPauseManager = true;
		timer.m_OnDone = () =>
		{
			m_VOTimers.Remove(VOName);
			onDone();
		};

		m_VOTimers[VOName] = timer;
		timer.Start();
	}

	private static void StopTimer(string VOName)
	{
		Timer timer;

		if (m_VOTimers.TryGetValue(VOName, out timer))
		{
			timer.Stop();
			m_VOTimers.Remove(VOName);
		}
	}

	private static void UpdateTimers()
	{
		foreach (Timer timer in new List<Timer>(m_VOTimers.Values))
		{
			timer.Update();
		}
	}

	#endregion
}
