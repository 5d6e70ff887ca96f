using UnityEngine;

/// <summary>
/// A countdown ticked by hand: its owner calls Update once a frame, and the timer adds the frame's
/// time until its duration (StartTime) is spent, then calls m_OnDone once.
/// A timer that closes on done stops itself then; one that doesn't stays done (IsDone, Ratio 1)
/// until it is started, stopped or reset again.
/// When IsHandlingPauseManager is set, the timer does not advance while the PauseManager is paused.
/// </summary>
public class Timer
{
	#region Delegates

	public delegate void OnDone();
	public delegate void OnUpdate();

	public OnDone m_OnDone;
	public OnUpdate m_OnUpdate;

	#endregion

	#region Members

	private float m_StartTime;
	private float m_TimeSpent;

	private bool m_IsStarted;
	private bool m_IsDone;
	private bool m_IsPaused;
	private bool m_AutoCloseOnDone;

	private bool m_IsHandlingPauseManager;

	#endregion

	#region Constructors

	public Timer() : this(0f)
	{
	}

	public Timer(float duration) : this(duration, true)
	{
	}

	public Timer(float duration, bool autoCloseOnDone)
	{
		m_StartTime = duration;
		m_AutoCloseOnDone = autoCloseOnDone;
	}

	#endregion

	#region Properties

	/// <summary>
	/// The duration of the countdown.
	/// </summary>
	public float StartTime
	{
		get { return m_StartTime; }
		set { m_StartTime = value; }
	}

	public float TimeSpent
	{
		get { return m_TimeSpent; }
	}

	public float TimeLeft
	{
		get { return Mathf.Max(0f, m_StartTime - m_TimeSpent); }
	}

	/// <summary>
	/// How much of the countdown is spent, from 0 to 1.
	/// </summary>
	public float Ratio
	{
		get
		{
			if (m_StartTime <= 0f)
			{
				return m_IsDone ? 1f : 0f;
			}
			return Mathf.Clamp01(m_TimeSpent / m_StartTime);
		}
	}

	public bool IsStarted
	{
		get { return m_IsStarted; }
	}

	public bool IsDone
	{
		get { return m_IsDone; }
	}

	public bool IsPaused
	{
		get { return m_IsPaused; }
	}

	public bool IsHandlingPauseManager
	{
		get { return m_IsHandlingPauseManager; }
		set { m_IsHandlingPauseManager = value; }
	}

	#endregion

	#region Methods

	public void Start()
	{
		Start(m_StartTime);
	}

	public void Start(float duration)
	{
		m_StartTime = duration;
		m_TimeSpent = 0f;
		m_IsStarted = true;
		m_IsDone = false;
		m_IsPaused = false;
	}

	/// <summary>
	/// Starts the countdown again with its current duration.
	/// </summary>
	public void Restart()
	{
		Start(m_StartTime);
	}

	public void Stop()
	{
		m_IsStarted = false;
		m_IsPaused = false;
	}

	public void Reset()
	{
		Stop();
		m_TimeSpent = 0f;
		m_IsDone = false;
	}

	public void Pause()
	{
		if (m_IsStarted)
		{
			m_IsPaused = true;
		}
	}

	public void Resume()
	{
		m_IsPaused = false;
	}

	public void Update()
	{
		if (!m_IsStarted || m_IsDone || m_IsPaused)
		{
			return;
		}

		if (m_IsHandlingPauseManager && !PauseManager.IsInstanceNull && PauseManager.Instance.IsPaused)
		{
			return;
		}

		m_TimeSpent = Mathf.Min(m_TimeSpent + Time.deltaTime, Mathf.Max(m_StartTime, 0f));

		bool isDone = m_TimeSpent >= m_StartTime;
		if (isDone)
		{
			m_IsDone = true;
			if (m_AutoCloseOnDone)
			{
				m_IsStarted = false;
			}
		}

		if (m_OnUpdate != null)
		{
			m_OnUpdate();
		}

		// The callback may start the timer again, so it comes last.
		if (isDone && m_OnDone != null)
		{
			m_OnDone();
		}
	}

	#endregion
}
