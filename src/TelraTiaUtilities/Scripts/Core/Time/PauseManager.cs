using UnityEngine;

/// <summary>
/// Holds whether the game is paused. Timers that handle the pause manager, and scripts that ask
/// IsPaused, hold still while it is paused; the engine's time keeps running.
/// </summary>
public class PauseManager : SingletonComponent<PauseManager>
{
	#region Members

	private bool m_IsPaused;

	#endregion

	#region Properties

	public bool IsPaused
	{
		get { return m_IsPaused; }
	}

	#endregion

	#region Methods

	public void Pause()
	{
		m_IsPaused = true;
	}

	public void Resume()
	{
		m_IsPaused = false;
	}

	#endregion
}
