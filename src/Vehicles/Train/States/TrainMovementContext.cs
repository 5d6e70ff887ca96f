using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds and controls individual states for the train.
/// </summary>
public class TrainMovementContext : Context 
{
	/// <summary>
	/// Maps input to the matching handler on the current state. Inputs missing from this map are
	/// ignored by OnPlayerInput.
	/// </summary>
	private static readonly Dictionary<PlayerControls.ePlayerInput, Action<BasicTrainState>> PLAYER_INPUT_DICTIONARY = new Dictionary<PlayerControls.ePlayerInput, Action<BasicTrainState>>
	{
		{ PlayerControls.ePlayerInput.TAP,		(BasicTrainState state) => { state.OnTap();	} },
		{ PlayerControls.ePlayerInput.BOOST,	(BasicTrainState state) => { state.OnBoost(); } },
		{ PlayerControls.ePlayerInput.EVENT,	(BasicTrainState state) => { state.OnEventButton(); } },
	};

	/// <summary>
	/// Original train controller used to apply movement calculations from.
	/// </summary>
	protected TrainController m_TrainController;

	[SerializeField]
	protected TrainMovementSFXController m_TrainMovementSFXController;

	// Indicates if the state is paused
	private bool m_IsPaused;

	/// <summary>
	/// Gets or sets a TrainController object.
	/// </summary>
	public TrainController TrainController
	{
		get
		{
			return m_TrainController;
		}

		set
		{
			m_TrainController = value;
		}
	}

	/// <summary>
	/// Gets or sets a TrainMovementSFXController object.
	/// </summary>
	public TrainMovementSFXController TrainMovementSFXController
	{
		get 
		{
			return m_TrainMovementSFXController;
		}

		set
		{
			m_TrainMovementSFXController = value;
		}
	}

	/// <summary>
	/// Gets the current train state.
	/// </summary>
	public BasicTrainState CurrentTrainState
	{
		get 	
		{
			return m_CurrentState as BasicTrainState;
		}
	}

	/// <summary>
	/// Gets or sets the current velocity.
	/// </summary>
	public float CurrentVelocity
	{
		get
		{
			return m_TrainController.CurrentVelocity;
		}
		
		set
		{
			m_TrainController.CurrentVelocity = value;
		}
	}

	protected override void Awake() 
	{
		base.Awake();
		// Set at Awake so a state exists before Init wires up input.
		SetCurrentState(eTrainStateID.IDLE);
	}

	public void Init()
	{
		// The SFX controller is initialized before the states because
		// TrainTapState.InitializeState fetches its looping SFX from it.
		TrainMovementSFXController.Initialize(m_TrainController);

		// Assigning null removes every listener on m_OnPlayerInput, not just this one. After Init,
		// this context is the only subscriber, even if Init runs more than once.
		m_TrainController.PlayerRaceUI.PlayerControls.m_OnPlayerInput = null; //To prevent double adding
		m_TrainController.PlayerRaceUI.PlayerControls.m_OnPlayerInput += OnPlayerInput;

		InitializeStates();
	}

	#region Callbacks
	public void OnPlayerInput(PlayerControls.ePlayerInput input)
	{
		Action<BasicTrainState> action = null;
		// Input that arrives before any state is set is dropped.
		if (PLAYER_INPUT_DICTIONARY.TryGetValue(input, out action))
		{
			if (CurrentTrainState != null)
			{
				action(CurrentTrainState);
			}
		}
	}
	#endregion

	/// <summary>
	/// Called every update.
	/// </summary>
	protected override void Update()
    {
		// While paused, base.Update is skipped entirely. PauseState and ResumeState toggle this
		// flag.
		if (!m_IsPaused)
        {
            base.Update();
        }
    }

    /// <summary>
    /// Pauses the current state
    /// </summary>
    public void PauseState()
    {
        m_IsPaused = true;
        if (CurrentTrainState != null)
        {
            CurrentTrainState.Pause();
        }
    }

    /// <summary>
    /// Resumes the current state
    /// </summary>
    public void ResumeState()
    {
        m_IsPaused = false;
        if (CurrentTrainState != null)
        {
            CurrentTrainState.Resume();
        }
    }

	/// <summary>
	/// Initializes all of the states.
	/// </summary>
	protected void InitializeStates()
	{
		for (int count = 0; count < m_States.Count; ++count)
		{
			// Every entry in m_States must be a BasicTrainState. Any other entry gives null here
			// and InitializeState throws.
			BasicTrainState state = m_States[count] as BasicTrainState;
			state.InitializeState();
		}
	}
}
