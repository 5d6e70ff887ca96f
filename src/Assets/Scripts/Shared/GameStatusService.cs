/*
 * Holds the player's current match choices and session flags, such as game mode, the two trains,
 * track, rival level, pending payoff, lap count and reverse-track state, for other screens to read
 * and write. Init builds the track and train collections and then sets the mode to NONE. Every
 * mode change clears the chosen trains and track, so those choices have to be made after the mode
 * is set. Reversed tracks need both a stored flag and a configuration value that is read on every
 * access.
 */
using UnityEngine;

public class GameStatusService : GGTService
{
	/// <summary>
	/// Configuration key read by UseReversedTracks.
	/// </summary>
	protected const string CONFIG_ENABLE_REVERSED_TRACK = "EnableReversedTracks";

    #region Members

    private GameEnums.eGameModes m_GameMode;
    
    private GGTTrainDataItem m_Train1;
    private GGTTrainDataItem m_Train2;

    private GGTTrackDataItem m_Track;

    /// <summary>
    /// Both collections are created with the service and filled by InitData in Init; neither field
    /// is reassigned afterwards.
    /// </summary>
    private GGTTrackCollectionData m_TrackCollection = new GGTTrackCollectionData();
    private GGTTrainCollectionData m_TrainCollection = new GGTTrainCollectionData();

    private int m_RivalLevel;
    private GameEnums.eTrainIDs m_TrainAwaitingPayoff;
    private int m_CurrentMissionReward;

    /// <summary>
    /// Both start as empty strings, not null.
    /// </summary>
    private string m_LeftCharacter_ScrollerMemory = string.Empty;
    private string m_RightCharacter_ScrollerMemory = string.Empty;

    private bool m_PlayMainMenuIntroAnimation = true;

    private bool m_NewCardVOPlayedInCurrentSession;
    private GameEnums.eTrainIDs m_TrialTrainInUse;

    /// <summary>
    /// One lap until set otherwise.
    /// </summary>
    private int m_LapCount = 1;

    private bool m_TrainsOnTracksSwitched = false;

    private bool m_EnableReversedTracks = true;

    private bool m_IsReversed = false;
    #endregion

    #region Properties

    public GGTTrackCollectionData TrackCollection
    {
        get { return m_TrackCollection; }
    }

    public GGTTrainCollectionData TrainCollection
    {
        get { return m_TrainCollection; }
    }
    
    /// <summary>
    /// Setting the mode, even to its current value, runs OnGameModeChange and so clears TrainData1,
    /// TrainData2 and TrackData.
    /// </summary>
    public GameEnums.eGameModes GameMode
    {
        get { return m_GameMode; }
        set
        {
            m_GameMode = value;
            OnGameModeChange(m_GameMode);
        }
    }

    public GGTTrainDataItem TrainData1
    {
        get { return m_Train1; }
        set { m_Train1 = value; }
    }

    public GGTTrainDataItem TrainData2
    {
        get { return m_Train2; }
        set { m_Train2 = value; }
    }

    public string LeftCharacter_ScrollerMemory
    {
        get { return m_LeftCharacter_ScrollerMemory; }
        set { m_LeftCharacter_ScrollerMemory = value; }
    }

    public string RightCharacter_ScrollerMemory
    {
        get { return m_RightCharacter_ScrollerMemory; }
        set { m_RightCharacter_ScrollerMemory = value; }
    }

    public GGTTrackDataItem TrackData
    {
        get { return m_Track; }
        set { m_Track = value; }
    }
    public int CurrentMissionReward
    {
        get { return m_CurrentMissionReward; }
        set { m_CurrentMissionReward = value; }
    }
    public GameEnums.eTrainIDs TrainAwaitingPayoff
    {
        get { return m_TrainAwaitingPayoff; }
        set { m_TrainAwaitingPayoff = value; }
    }

    /// <summary>
    /// ID of the train that is not awaiting payoff, or NONE when nothing awaits payoff or either
    /// train is unset. Example: with trains A and B and A awaiting payoff, this gives B; an
    /// awaiting ID that matches neither train gives TrainData1's ID.
    /// </summary>
    public GameEnums.eTrainIDs DefeatedTrain
    {
        get
        {
            if (m_TrainAwaitingPayoff == GameEnums.eTrainIDs.NONE || TrainData1 == null || TrainData2 == null)
            {
                return GameEnums.eTrainIDs.NONE;
            }

            return m_TrainAwaitingPayoff == TrainData1.TrainID ? TrainData2.TrainID : TrainData1.TrainID;
        }
    }
    public int RivalLevel
    {
        get { return m_RivalLevel; }
        set { m_RivalLevel = value; }
    }
    public bool PlayMainMenuIntroAnimation
    {
        get { return m_PlayMainMenuIntroAnimation; }
        set { m_PlayMainMenuIntroAnimation = value; }
    }
    public bool NewCardVOPlayedInCurrentSession
    {
        get { return m_NewCardVOPlayedInCurrentSession; }
        set { m_NewCardVOPlayedInCurrentSession = value; }
    }
    public GameEnums.eTrainIDs TrialTrainInUse
    {
        get { return m_TrialTrainInUse; }
        set { m_TrialTrainInUse = value; }
    }
    public int LapCount
    {
        get { return m_LapCount; }
        set { m_LapCount = value; }
    }

    public bool TrainsOnTracksSwitched
    {
        get { return m_TrainsOnTracksSwitched; }
        set { m_TrainsOnTracksSwitched = value; }
    }

    /// <summary>
    /// Reads the configuration on every access and passes true as the fallback value.
    /// </summary>
    public bool UseReversedTracks
    {
        get
        {
            return ConfigurationManager.Instance.GetBoolValue(CONFIG_ENABLE_REVERSED_TRACK, true);
        }
    }

    /// <summary>
    /// True only when reversal was requested and the configuration allows it; the stored flag
    /// survives while the configuration disables it, so re-enabling brings it back.
    /// </summary>
    public bool IsReversed
    {
        get { return m_IsReversed && UseReversedTracks; }
        set { m_IsReversed = value; }
    }
    #endregion

    #region BaseService Methods

    // Init Service.
    // 'Init' is called just after the service is created and added to the service manager. (In Awake - see base-class)
    public override void Init()
    {
        base.Init();

        // The collections are set up before GameMode, and setting NONE also clears the train and
        // track choices.
        m_TrackCollection.InitData();
        m_TrainCollection.InitData();

        GameMode = GameEnums.eGameModes.NONE;
    }

    // Clean Service. (Prepare the service to be destroyed.)
    // 'CleanUp' should be used to release all references to prevent memory leaks when the service is destroyed.
    public override void CleanUp()
    {
        base.CleanUp();
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Runs for every mode value, so any stored train and track choice is dropped on each mode
    /// change.
    /// </summary>
    private void OnGameModeChange(GameEnums.eGameModes gameMode)
    {
        TrainData1 = null;
        TrainData2 = null;

        TrackData = null;

        switch (gameMode)
        {
            case GameEnums.eGameModes.NONE:
                break;
            case GameEnums.eGameModes.SINGLE_PLAYER:
                break;
            case GameEnums.eGameModes.TWO_PLAYERS:
                break;
        }
    }
    #endregion
}
