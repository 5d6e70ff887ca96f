/*
 * Groups one player's race HUD pieces (controls, tachometer, boost meter and speed-line effect) so
 * a race can reset, pause or resume them together. Each piece is optional, and the bulk calls skip
 * any reference that is still null. The speed-line setter initialises the effect with the current
 * side, so RaceUISide should be set before SpeedLinesUI.
 */
using UnityEngine;

public class PlayerRaceUI
{
	public enum eRaceUISide
	{
		NONE,
		LEFT,
		RIGHT
	}

	protected eRaceUISide m_RaceUISide;
	protected PlayerControls m_PlayerControls;
	protected Tachometer m_Tachometer;
	protected BoostMeter m_BoostMeter;
	protected UISpeedLinesVFX m_SpeedLinesUI;

	public eRaceUISide RaceUISide
	{
		get
		{
			return m_RaceUISide;
		}

		set
		{
			m_RaceUISide = value;
		}
	}

	public PlayerControls PlayerControls
	{
		get
		{
			return m_PlayerControls;
		}

		set
		{
			m_PlayerControls = value;
		}
	}

	public Tachometer Tachometer
	{
		get
		{
			return m_Tachometer;
		}

		set
		{
			m_Tachometer = value;
		}
	}

	public BoostMeter BoostMeter
	{
		get
		{
			return m_BoostMeter;
		}

		set
		{
			m_BoostMeter = value;
		}
	}

	public UISpeedLinesVFX SpeedLinesUI
	{
		get
		{
			return m_SpeedLinesUI;
		}

		set
		{
			m_SpeedLinesUI = value;
			// Init gets whatever side is stored at this moment; changing RaceUISide afterwards
			// does not re-run it.
			m_SpeedLinesUI.Init(m_RaceUISide);
		}
	}

	//------------------------------------------------------------------------/
	// PUBLIC METHODS
	//------------------------------------------------------------------------/
	public void Reset()
	{
		if(m_PlayerControls != null)
		{
			m_PlayerControls.Reset();
		}

		if(m_Tachometer != null)
		{
			m_Tachometer.Reset();
		}

		if(m_BoostMeter != null)
		{
			m_BoostMeter.Reset();
		}

		// Speed lines have no reset of their own here, so resetting stops the effect instead.
		if(m_SpeedLinesUI != null)
		{
			m_SpeedLinesUI.Stop();
		}
	}

	public void Pause()
	{
		if(m_PlayerControls != null)
		{
			m_PlayerControls.Pause();
		}

		if(m_Tachometer != null)
		{
			m_Tachometer.Pause();
		}

		// The boost meter is paused through PauseMeter, and resumed through ResumeMeter below.
		if(m_BoostMeter != null)
		{
			m_BoostMeter.PauseMeter();
		}

		if(m_SpeedLinesUI != null)
		{
			m_SpeedLinesUI.Pause();
		}
	}

	public void Resume()
	{
		if(m_PlayerControls != null)
		{
			m_PlayerControls.Resume();
		}

		if(m_Tachometer != null)
		{
			m_Tachometer.Resume();
		}

		if(m_BoostMeter != null)
		{
			m_BoostMeter.ResumeMeter();
		}

		if(m_SpeedLinesUI != null)
		{
			m_SpeedLinesUI.Resume();
		}
	}
}
