using System.Collections.Generic;
using System;
using TelraTia.Extensions;
using UnityEngine;

/// <summary>
/// Manages the mission map gameobject, which contains all the tracks.
/// </summary>
public class MissionMap : MonoBehaviour
{
    #region Constants

    /// <summary>
    /// Save key used to save track mission.
    /// </summary>
    public const string MISSION_TRACK_SAVE_KEY = "_MissionTrack";

    /// <summary>
    /// Save key used to save rival mission.
    /// </summary>
    public const string MISSION_RIVAL_SAVE_KEY = "_MissionRivalID";

    /// <summary>
    /// Save key used to save rival level progression.
    /// </summary>
    public const string MISSION_RIVAL_LEVEL_SAVE_KEY = "_MissionRivalLevel";

    /// <summary>
    /// Save key used to save defeated rivals.
    /// </summary>
    public const string DEFEATED_RIVALS_SAVE_KEY = "_DefeatedRivalsID";

    /// <summary>
    /// Save key used to save recently defeated track.
    /// </summary>
    public const string RECENTLY_DEFEATED_TRACK_SAVE_KEY = "_RecentlyDefeatedTrack";

    /// <summary>
    /// Save key used to save recently defeated rival.
    /// </summary>
    public const string RECENTLY_DEFEATED_RIVAL_SAVE_KEY = "_RecentlyDefeatedRivalID";

    /// <summary>
    /// Save key used to save purchased tracks. Suffix with character name when used.
    /// </summary>
    public const string PURCHASED_TRACK_SAVE_KEY = "_PurchasedTrack";

    /// <summary>
    /// Save key that determines whether or not a player has reached the funnel tunnel race.
    /// </summary>
    public const string FTUX_COMPLETED_KEY = "MISSION_FTUX_COMPLETED";

    /// <summary>
    /// Save key used for Defeated rivals.
    /// </summary>
    public const string UI_DEFEATED_RIVALS_KEY = "UI_DEFEATED_RIVALS";

    /// <summary>
    /// Save key for Total Rivals.
    /// </summary>
    public const string UI_TOTAL_RIVALS_KEY = "UI_TOTAL_RIVALS";

    /// <summary>
    /// Save key used to save played tracks.
    /// </summary>
    public const string TRACK_PLAYED_SAVE_KEY = "_TRACK_PlAYED";

    /// <summary>
    /// Save key used to save the app version for which the progression has been validated.
    /// </summary>
    public const string UPDATE_PROGRESSION_VALIDATED = "UPDATE_PROGRESSION_VALIDATED";

    /// <summary>
    /// Dictionary containing track save key for purchased tracks.
    /// </summary>
    private static readonly Dictionary<GameEnums.eTrackTypes, string> TRACK_TO_PURCHASED_SAVE_KEY = new Dictionary<GameEnums.eTrackTypes, string>
    {
        { GameEnums.eTrackTypes.CHILLY_CASTLE, "_PurchasedClassyCastle"},
        { GameEnums.eTrackTypes.DARING_DOCKS, "_PurchasedDaringDocks"},
        { GameEnums.eTrackTypes.ROARING_FALLS, "_PurchasedRoaringFalls"}
    };

    /// <summary>
    /// Matches anchors that are unlocked and not in use.
    /// </summary>
    private static readonly Predicate<MissionAnchor> AVAILABLE_ANCHOR_PREDICATE = m => !m.m_IsInUse && m.m_IsUnlocked;

    /// <summary>
    /// Matches anchors that are not in use.
    /// </summary>
    private static readonly Predicate<MissionAnchor> UNUSED_ANCHOR_PREDICATE = m => !m.m_IsInUse;

    #endregion

    #region Fields

    /// <summary>
    /// Whether or not to show the debug button.
    /// </summary>
    [Header("Editor")]
    [SerializeField]
    protected bool m_ShowDebugButtons = true;

    /// <summary>
    /// Max number of missions at once.
    /// </summary>
    private const int MAX_MISSIONS_AT_ONCE = 2;

    /// <summary>
    /// Rival count per wave at rival level 7 and above.
    /// </summary>
    private const int ALL_MISSIONS = 4;

    /// <summary>
    /// Path to the rival mission icon prefab.
    /// </summary>
    private const string RIVAL_MISSION_ICON_PREFAB_PATH = "Prefabs/MissionSelection/RivalMissionIcon";

    /// <summary>
    /// Passed to the VO controller with the upsell line.
    /// </summary>
    private const float TIME_BETWEEN_UPSELL_VO = 300f;

    /// <summary>
    /// Delay before the first hint voice over.
    /// </summary>
    private const float INITIAL_HINT_TIMER_DURATION = 10f;

    /// <summary>
    /// Delay between following hint voice overs.
    /// </summary>
    private const float HINT_TIMER_DURATION = 30f;

    private const float UNLOCK_RIVAL_DELAY = 1f;

    /// <summary>
    /// Mission anchors placed on the map.
    /// </summary>
    [Header("")]
    [SerializeField]
    protected List<MissionAnchor> m_SerializedMissionAnchors;

    /// <summary>
    /// List of possible aerial controllers the map might need to utilize.
    /// </summary>
    [SerializeField]
    protected List<MapAerialObjectsController> m_AerialControllers = new List<MapAerialObjectsController>();

    /// <summary>
    /// Corresponding UI class to mission map.
    /// </summary>
    [SerializeField]
    protected MissionSelectionUI m_MissionSelectionUI;

    /// <summary>
    /// Transform that ties with the visual board of the map.
    /// </summary>
    [SerializeField]
    protected Transform m_MapVisualContainer;

    /// <summary>
    /// Sequence for handling the card evolution logic when evolving this character.
    /// </summary>
    [SerializeField]
    protected CardEvolutionSequence m_CardEvolutionSequence;

    /// <summary>
    /// List of mission anchors included in this instance of the mission map.
    /// </summary>
    protected List<MissionAnchor> m_MissionAnchors = new List<MissionAnchor>();

    /// <summary>
    /// List of defeated rivals.
    /// </summary>
    protected List<GameEnums.eTrainIDs> m_DefeatedRivals = new List<GameEnums.eTrainIDs>();

    /// <summary>
    /// List of missions currently in use.
    /// </summary>
    private List<RivalMissionIcon> m_CurrentMissions = new List<RivalMissionIcon>();

    /// <summary>
    /// Assigned train id for racing on this map.
    /// </summary>
    private GameEnums.eTrainIDs m_PlayerTrainId;

    /// <summary>
    /// Last defeated track before heading to mission map.
    /// </summary>
    private GameEnums.eTrackTypes m_LastDefeatedTrack;

    /// <summary>
    /// Current rival level. It is loaded from save with a fallback to the characters service, and 7
    /// is treated as the top level.
    /// </summary>
    private int m_RivalLevel;

    /// <summary>
    /// List of rivals that haven't yet been defeated.
    /// </summary>
    private List<GameEnums.eTrainIDs> m_RivalPool = new List<GameEnums.eTrainIDs>();

    /// <summary>
    /// Counter for hint animations.
    /// </summary>
    private int m_HintCounter;

    /// <summary>
    /// Timer that controls the initial hint delay.
    /// </summary>
    private Timer m_HintTimer = new Timer(0f, false);

    /// <summary>
    /// Countdown for new rivals popping into the view after a build up.
    /// </summary>
    private Timer m_RivalHoverTimer = new Timer(1f, false);

    /// <summary>
    /// Timer for hint animation so all animations don't trigger at once.
    /// </summary>
    private Timer m_RivalHintTimer = new Timer(5f, false);

    /// <summary>
    /// Fires UnlockRival after its delay.
    /// </summary>
    private Timer m_UnlockedRivalTimer = new Timer(1f, false);

    /// <summary>
    /// Fires TriggerInterstitial. It is not started while a card evolves.
    /// </summary>
    private Timer m_AdvertisementTimer = new Timer(3f, false);

    /// <summary>
    /// Mission that plays the unlock animation in UnlockRival. It is null when there is none.
    /// </summary>
    private RivalMissionIcon m_RivalToUnlock;

    private CharacterDatas.CharacterData m_CharacterData;

    /// <summary>
    /// Number of contiguous played-track keys, which is also the next free index.
    /// </summary>
    private int m_TrackRotationCounter = 0;

    private bool m_IsEvolvingCard;

    /// <summary>
    /// Set by ValidateProgression so InitializeIcons ignores the erased save.
    /// </summary>
    private bool m_ForceCreateNewRivals;

    #endregion

    #region Properties

    /// <summary>
    /// Boolean for when the current user has blocked progression.
    /// </summary>
    public bool IsUserProgressionBlocked
    {
        get
        {
            // Blocked once the rival level reaches the A/B threshold and no track has been
            // purchased.
            return m_RivalLevel >= ABTestConfiguration.GetRivalLevelProgressionBlock() && !LorvoliaStoreUtility.HasUserPurchasedTrack;
        }
    }

    /// <summary>
    /// Returns the corresponding mission selection UI.
    /// </summary>
    public MissionSelectionUI MissionMapUI
    {
        get
        {
            return m_MissionSelectionUI;
        }
    }

    /// <summary>
    /// Returns true if there is missions saved.
    /// </summary>
    protected bool IsMapSaved
    {
        get
        {
            // The rival-level key is written last by SaveMapState, so its presence marks a saved
            // campaign.
            return SaveManager.Instance.ContainsKey(GetFormattedSaveKey(m_PlayerTrainId, MISSION_RIVAL_LEVEL_SAVE_KEY));
        }
    }

    /// <summary>
    /// At least one tracks available that can be played.
    /// </summary>
    protected bool IsAtLeastOnePlayableMission
    {
        get
        {
            for (int i = 0; i < m_CurrentMissions.Count; i++)
            {
                // A mission counts only when its anchor is unlocked.
                if (m_CurrentMissions[i].MissionAnchor != null && m_CurrentMissions[i].MissionAnchor.m_IsUnlocked)
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Returns the count of number of in use anchors that are unlocked.
    /// </summary>
    protected int NumberOfPlayableTracksInUse
    {
        get
        {
            int unlockedAndInUseCount = 0;

            foreach (MissionAnchor anchor in m_MissionAnchors)
            {
                // Uses the store's current unlock state, not the m_IsUnlocked value cached at
                // anchor Init.
                if (LorvoliaStoreUtility.IsTrackUnlocked(anchor.m_TrackType) && anchor.m_IsInUse)
                {
                    unlockedAndInUseCount++;
                }
            }

            return unlockedAndInUseCount;
        }
    }

    /// <summary>
    /// Returns the adjusted rival level based off of if the user has purchased a track and if they're within the game progression
    /// Used to properly assign rival train.
    /// </summary>
    protected int AdjustedRivalLevel
    {
        get
        {
            if (m_RivalLevel >= ABTestConfiguration.GetRivalLevelProgressionBlock() && !LorvoliaStoreUtility.HasUserPurchasedTrack)
            {
                // When progression is blocked, the pool is taken one level lower. Example: block
                // level 3, rival level 3, no purchase gives the pool for level 2.
                return m_RivalLevel - 1;
            }
            return m_RivalLevel;
        }
    }

    /// <summary>
    /// Returns the count of number of anchors that are locked.
    /// </summary>
    protected int NumberOfLockedTracks
    {
        get
        {
            int count = 0;
            for(int i = 0; i < m_MissionAnchors.Count; i++)
            {
                if(!m_MissionAnchors[i].m_IsUnlocked)
                {
                    count = count + 1;
                }
            }

            return count;
        }
    }

    #endregion

    #region Private Methods

    private void Update()
    {
        m_HintTimer.Update();
        m_RivalHoverTimer.Update();
        m_RivalHintTimer.Update();
        m_UnlockedRivalTimer.Update();
        m_AdvertisementTimer.Update();
    }

    private void OnGUI()
    {

    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Initializes the mission map.
    /// </summary>
    public void Init(GameEnums.eTrainIDs trainId, bool shouldEvolveCard)
    {
        m_PlayerTrainId = trainId;
        m_CharacterData = ApplicationServices.Instance.CharactersService.CharacterDatas.GetData(m_PlayerTrainId);
        m_IsEvolvingCard = shouldEvolveCard;

        // Static flag. It is reset so a selection from a previous map visit does not carry over.
        RivalMissionIcon.s_MissionSelected = false;

        // Setup Text
        m_MissionSelectionUI.Init(trainId, !shouldEvolveCard);

        // Check if evolution for "wait to show" check
        m_MissionSelectionUI.gameObject.SetActive(
            !(CharactersService.GetCharacterEvolution(m_CharacterData.CogPiecesCollected) == CharacterCard.eCharacterEvolution.FOIL 
            && !shouldEvolveCard));

        m_CardEvolutionSequence.Init(m_PlayerTrainId);

        // Handle Rival Level
        m_RivalLevel = SaveManager.Instance.Load<int>(GetFormattedSaveKey(m_PlayerTrainId, MISSION_RIVAL_LEVEL_SAVE_KEY), ApplicationServices.Instance.CharactersService.GetRivalLevel(m_PlayerTrainId));
        // Must follow the rival-level load and precede HandleInvalidProgression and
        // LoadDefeatedRivals, which both size their key loops by this pool.
        m_RivalPool = GetRivalPool(m_RivalLevel);
        // May rewrite defeated-rival keys and set m_ForceCreateNewRivals, so it must run before
        // LoadDefeatedRivals and InitializeIcons.
        HandleInvalidProgression();

        m_LastDefeatedTrack = (GameEnums.eTrackTypes)SaveManager.Instance.Load(GetFormattedSaveKey(m_PlayerTrainId, RECENTLY_DEFEATED_TRACK_SAVE_KEY), (int)GameEnums.eTrackTypes.NONE);
        bool playedDefeatedTrackSequence = m_LastDefeatedTrack != GameEnums.eTrackTypes.NONE;

        LoadDefeatedRivals();

        // Restore track rotation progress from saved played tracks
        m_TrackRotationCounter = 0;
        // Counts consecutive played-track keys from index 0 and stops at the first gap. The next
        // defeat writes at this index.
        while (SaveManager.Instance.ContainsKey(GetFormattedSaveKey(m_PlayerTrainId, TRACK_PLAYED_SAVE_KEY, m_TrackRotationCounter)))
        {
            m_TrackRotationCounter++;
        }

        // Get mission anchors
        m_MissionAnchors.AddRange(m_SerializedMissionAnchors);
        for (int i = 0; i < m_MissionAnchors.Count; i++)
        {
            m_MissionAnchors[i].Init();
            m_MissionAnchors[i].OnTrackPressedCallback += OnMapRegionPressed;
        }

        InitializeIcons();

        if (playedDefeatedTrackSequence)
        {
            // After a win, a mission on a locked anchor moves to a different free locked anchor
            // before the defeat plays.
            ChangeLockedRival();
            // Requires a current mission on m_LastDefeatedTrack. DefeatRival runs later as the
            // sequence callback.
            PlayDefeatedRivalSequence();
        }

        // Trigger initiial hint sequence
        m_HintTimer.IsHandlingPauseManager = true;

        // While a card evolves, hints are not started here.
        if (!shouldEvolveCard)
            m_HintTimer.Start(INITIAL_HINT_TIMER_DURATION);

        // The callback re-arms itself, so after the first hint a line plays every
        // HINT_TIMER_DURATION.
        m_HintTimer.m_OnDone = () =>
        {
            // Play a vo line
            VOController.PlayVoiceOverQueuedOnce(VOUtilities.GetRandomVO("WORLD_MAP_HINT_A", "WORLD_MAP_HINT_B"));

            // Trigger hint timer
            m_HintTimer.Start(HINT_TIMER_DURATION);
        };

        m_AdvertisementTimer.IsHandlingPauseManager = true;
        m_AdvertisementTimer.m_OnDone = TriggerInterstitial;

        // Trigger rival unlock sequence if user purchased a track
        m_UnlockedRivalTimer.m_OnDone = UnlockRival;
        // HandleUnlockAnimation below restarts this timer as well.
        m_UnlockedRivalTimer.Start();
        HandleUnlockAnimation();

        // Refresh UI
        RefreshUI();
        ShowMissions();
        ABTestConfiguration.ValidateProgression();
        if(!SaveManager.Instance.ContainsKey(FTUX_COMPLETED_KEY))
        {
            // A won race means the first-time flow is over. Otherwise the map shows only the
            // funnel tunnel mission.
            if (playedDefeatedTrackSequence)
                SaveManager.Instance.Save(FTUX_COMPLETED_KEY, true);
            else
                OnlyShowFunnelTunnel();
        }

        // This key has no character prefix, so the upsell telemetry is sent only once across all
        // characters.
        if (!SaveManager.Instance.Load("TELEMETRY_UPSELL_SHOWN", false) && IsUserProgressionBlocked)
        {
            Telemetry.Upsell_Reached(m_CharacterData.GetCurrentCharacterEvolution().ToString());
            SaveManager.Instance.Save("TELEMETRY_UPSELL_SHOWN", true);
        }

        if (!m_IsEvolvingCard)
            m_AdvertisementTimer.Start();

        // Saves even freshly created missions, so the next Init loads the same set.
        SaveMapState();
    }

    /// <summary>
    /// If any timers exist, stop them.
    /// </summary>
    public void StopTimers()
    {
        if(m_HintTimer != null)
        {
            m_HintTimer.Stop();
        }

        if (m_AdvertisementTimer != null)
        {
            m_AdvertisementTimer.Stop();
        }
    }

    /// <summary>
    /// Performs cleanup with any events and actions performed.
    /// </summary>
    public void CleanUp()
    {
        for (int i = 0; i < m_CurrentMissions.Count; i++)
        {
            m_CurrentMissions[i].CleanUp();
        }

        // Missions are cleaned before their anchors are released.
        m_CurrentMissions.Clear();

        for (int i = 0; i < m_MissionAnchors.Count; i++)
        {
            m_MissionAnchors[i].OnTrackPressedCallback -= OnMapRegionPressed;
            m_MissionAnchors[i].Cleanup();
        }

        if (m_MissionAnchors != null)
        {
            m_MissionAnchors.Clear();
            // The list is left null after cleanup.
            m_MissionAnchors = null;
        }

        if (m_HintTimer != null)
        {
            m_HintTimer.Stop();
            m_HintTimer.m_OnDone = null;
        }

        if (m_UnlockedRivalTimer != null)
        {
            m_UnlockedRivalTimer.Stop();
            m_UnlockedRivalTimer.m_OnDone = null;
        }

        if (m_RivalHintTimer != null)
        {
            m_RivalHintTimer.Stop();
            m_RivalHintTimer.m_OnDone = null;
        }

        if (m_AdvertisementTimer != null)
        {
            m_AdvertisementTimer.Stop();
            m_AdvertisementTimer.m_OnDone = null;
        }
    }

    #region Static Methods

    /// <summary>
    /// Prefixes the key with the character name. It throws for ids missing from
    /// TRAIN_IDS_TO_CHARACTER_NAME.
    /// </summary>
    public static string GetFormattedSaveKey(GameEnums.eTrainIDs id, string key)
    {
        return GameConstants.TRAIN_IDS_TO_CHARACTER_NAME[id] + key;
    }

    /// <summary>
    /// Returns formatted save key for Mission Map.
    /// </summary>
    public static string GetFormattedSaveKey(GameEnums.eTrainIDs id, string key, int index)
    {
        // Example: name + "_MissionRivalID" + "_2".
        return GetFormattedSaveKey(id, key) + "_" + index;
    }

    /// <summary>
    /// Returns formatted save key for Mission Map.
    /// </summary>
    public static string GetFormattedSaveKey(GameEnums.eTrainIDs id, string key, string suffix)
    {
        return GetFormattedSaveKey(id, key) + "_" + suffix;
    }

    /// <summary>
    /// Clears out all progression data.
    /// </summary>
    public static void ResetAllProgression()
    {
        // Ids without a character name are skipped, since key formatting would throw for them.
        foreach (GameEnums.eTrainIDs id in Enum.GetValues(typeof(GameEnums.eTrainIDs)))
        {
            if (!GameConstants.TRAIN_IDS_TO_CHARACTER_NAME.ContainsKey(id))
            {
                continue;
            }

            SaveManager.Instance.Remove(GetFormattedSaveKey(id, RECENTLY_DEFEATED_TRACK_SAVE_KEY));
            SaveManager.Instance.Remove(GetFormattedSaveKey(id, MISSION_RIVAL_LEVEL_SAVE_KEY));
            SaveManager.Instance.Remove(GetFormattedSaveKey(id, UI_DEFEATED_RIVALS_KEY));
            SaveManager.Instance.Remove(GetFormattedSaveKey(id, UI_TOTAL_RIVALS_KEY));

            // Fixed slot counts. Played-track, purchase and FTUX keys are not removed here.
            for (int i = 0; i < 6; i++)
            {
                SaveManager.Instance.Remove(GetFormattedSaveKey(id, DEFEATED_RIVALS_SAVE_KEY, i));
            }

            for (int i = 0; i < 4; i++)
            {
                SaveManager.Instance.Remove(GetFormattedSaveKey(id, MISSION_TRACK_SAVE_KEY, i));
                SaveManager.Instance.Remove(GetFormattedSaveKey(id, MISSION_RIVAL_SAVE_KEY, i));
            }
        }
    }
    #endregion

    #endregion

    #region Protected Methods

    /// <summary>
    /// Processes the UI and generates new rival icons to populate map.
    /// </summary>
    protected void InitializeIcons()
    {
        // Determine if we are loading from queue or generating fresh set of rivals
        if (IsMapSaved && ABTestConfiguration.ProgressionBlockChange == ABTestConfiguration.eProgressionValidation.NONE && !m_ForceCreateNewRivals)
        {
            // The saved campaign is used only when a map is saved, no A/B progression change is
            // pending and ValidateProgression has not forced a rebuild.
            LoadCampain();
        }
        else
        {
            CreateNewRivals(MAX_MISSIONS_AT_ONCE);
        }

        // Hover and hint sequences start even when no missions were created.
        StartRivalHoverSequence();
        StartRivalHintSequence();

    }

    /// <summary>
    /// Takes the current values of the mission map and refreshes the UI.
    /// </summary>
    protected void RefreshUI()
    {
        CharacterCard.eCharacterEvolution evolution = CharactersService.GetCharacterEvolution(m_CharacterData.CogPiecesCollected);

        int defeated = SaveManager.Instance.Load(GetFormattedSaveKey(m_PlayerTrainId, UI_DEFEATED_RIVALS_KEY), 0);
        // With no saved total, the COPPER race requirement is used.
        int total = SaveManager.Instance.Load(GetFormattedSaveKey(m_PlayerTrainId, UI_TOTAL_RIVALS_KEY), MissionSelectionUI.EVOLUTION_TO_REQUIRED_RACES_WON[CharacterCard.eCharacterEvolution.COPPER]);

        m_MissionSelectionUI.SetupText(defeated, total);
    }

    /// <summary>
    /// Creates a set of missions until max capacity is reached.
    /// </summary>
    protected void CreateNewRivals(int amount)
    {
        // Overwrites the level loaded in Init with the service's current level.
        m_RivalLevel = ApplicationServices.Instance.CharactersService.GetRivalLevel(m_PlayerTrainId);
        List<GameEnums.eTrainIDs> trainsAvailable = GetAvailableUndefeatedRivals();

        // If no undefeated current pool of rivals
        if (trainsAvailable.Count <= 0)
        {
            // No rivals left: if nothing is playable, the first mission moves to a usable anchor.
            // This requires at least one current mission.
            if (!IsAtLeastOnePlayableMission)
                ReassignToAvailableAnchor(m_CurrentMissions[0]);

            return;
        }  
        
        RivalMissionIcon prefabMission = UnityEngine.Resources.Load<RivalMissionIcon>(RIVAL_MISSION_ICON_PREFAB_PATH);

        if (prefabMission != null)
        {
            // Never creates more than remain. Example: amount 4 with 3 available creates 3.
            int loop = Math.Min(amount, trainsAvailable.Count);
            for (int i = 0; i < loop; i++)
            {
                RivalMissionIcon mission = Instantiate(prefabMission, transform);
                // Rivals are taken in pool order, not at random.
                mission.Init(trainsAvailable[i], m_RivalLevel);

                m_CurrentMissions.Add(mission);
                mission.OnMissionSelectedCallback += OnMissionSelected;

                AssignMissionToAnchor(mission);
            }
        }

        // Play first VO, the "New Challenger" one
        if (amount == 1 && !m_IsEvolvingCard)
        {
            VOController.PlayVoiceOverQueuedOnce("WORLD_MAP_NEW_CHALLENGER");
        }
    }

    /// <summary>
    /// Initializes all the missions with the saved values.
    /// </summary>
    protected void LoadCampain()
    {
        List<GameEnums.eTrainIDs> rivals = new List<GameEnums.eTrainIDs>();
        List<GameEnums.eTrackTypes> previousTracks = new List<GameEnums.eTrackTypes>();
        // Scans every index up to the number of track types, so gaps left by ClearRivalSaveData
        // are skipped.
        for (int i = 0; i < Enum.GetValues(typeof(GameEnums.eTrackTypes)).Length; i++)
        {
            if (SaveManager.Instance.ContainsKey(GetFormattedSaveKey(m_PlayerTrainId, MISSION_RIVAL_SAVE_KEY, i)))
            {
                GameEnums.eTrainIDs rivalId = (GameEnums.eTrainIDs)SaveManager.Instance.Load(GetFormattedSaveKey(m_PlayerTrainId, MISSION_RIVAL_SAVE_KEY, i), -1);
                rivals.Add(rivalId);

                // A missing track key gives -1, which matches no anchor. Find then yields null and
                // AssignMissionToAnchor picks an anchor itself.
                GameEnums.eTrackTypes previousTrack = (GameEnums.eTrackTypes)SaveManager.Instance.Load(GetFormattedSaveKey(m_PlayerTrainId, MISSION_TRACK_SAVE_KEY, i), -1);
                previousTracks.Add(previousTrack);
            }
        }

        m_RivalLevel = SaveManager.Instance.Load(GetFormattedSaveKey(m_PlayerTrainId, MISSION_RIVAL_LEVEL_SAVE_KEY), ApplicationServices.Instance.CharactersService.GetRivalLevel(m_PlayerTrainId));
        RivalMissionIcon prefabMission = UnityEngine.Resources.Load<RivalMissionIcon>(RIVAL_MISSION_ICON_PREFAB_PATH);
        if (prefabMission != null)
        {
            for (int i = 0; i < rivals.Count; i++)
            {
                var missionObject = Instantiate(prefabMission, this.transform);
                missionObject.Init(rivals[i], m_RivalLevel);

                m_CurrentMissions.Add(missionObject);
                missionObject.OnMissionSelectedCallback += OnMissionSelected;

                // Pair mission with its respected anchor track
                MissionAnchor previousAnchor = m_MissionAnchors.Find(m => m.m_TrackType == previousTracks[i]);
                AssignMissionToAnchor(missionObject, previousAnchor);
            }
        }
    }

    /// <summary>
    /// Loads defeated rivals.
    /// </summary>
    protected void LoadDefeatedRivals()
    {
        m_DefeatedRivals.Clear();
        // Indices at or past the pool size are not read.
        for (int i = 0; i < m_RivalPool.Count; i++)
        {
            string formattedKey = GetFormattedSaveKey(m_PlayerTrainId, DEFEATED_RIVALS_SAVE_KEY, i);
            if (SaveManager.Instance.ContainsKey(formattedKey))
            {
                GameEnums.eTrainIDs trainId = (GameEnums.eTrainIDs)SaveManager.Instance.Load(formattedKey, 0);
                m_DefeatedRivals.Add(trainId);
            }
        }
    }

    protected void ShowMissions()
    {
        for (int i = 0; i < m_CurrentMissions.Count; i++)
        {
            // Animate in each mission
            m_CurrentMissions[i].ScaleVisual(true, false);
        }
    }

    /// <summary>
    /// Assigns the mission to the anchor. If none is specified, it just assigns the next available anchor.
    /// </summary>
    protected void AssignMissionToAnchor(RivalMissionIcon mission, MissionAnchor anchor = null)
    {
        // Shuffling first makes the Find calls below pick a random matching anchor instead of
        // always the first serialized one.
        m_MissionAnchors.Shuffle();
        // Missions that already have an anchor are left in place, although the shuffle above has
        // still run.
        if (mission.MissionAnchor != null)
        {
            return;
        }

        // Handle anchor assignment
        if (anchor == null)
        {
            List<MissionAnchor> anchorsAvailable = new List<MissionAnchor>();
            anchorsAvailable.AddRange(m_MissionAnchors);

            // Resets the rotation once playable in-use tracks plus played tracks cover every
            // available track. Example: 4 available, 1 in use and 3 played gives 4 >= 4, so the
            // played list is cleared and a free track stays selectable.
            if (NumberOfPlayableTracksInUse + m_TrackRotationCounter >= LorvoliaStoreUtility.NumberOfAvailableTracks)
            {
                ClearTrackRotationSaveData();
            }

            // Remove recently played tracks from anchor availability
            for (int i = 0; i < m_SerializedMissionAnchors.Count; i++)
            {
                if (SaveManager.Instance.ContainsKey(GetFormattedSaveKey(m_PlayerTrainId, TRACK_PLAYED_SAVE_KEY, i)))
                {
                    GameEnums.eTrackTypes trackType = (GameEnums.eTrackTypes)SaveManager.Instance.Load(GetFormattedSaveKey(m_PlayerTrainId, TRACK_PLAYED_SAVE_KEY, i), 0);
                    // If no anchor has that track, Find yields null and List.Remove(null) changes
                    // nothing.
                    anchorsAvailable.Remove(anchorsAvailable.Find(m => m.m_TrackType == trackType));
                }
            }

            // Keeps the new rival off the track just won. This applies only after a purchase and
            // below rival level 7.
            if (m_LastDefeatedTrack != GameEnums.eTrackTypes.NONE && LorvoliaStoreUtility.HasUserPurchasedTrack && m_RivalLevel != 7)
            {
                anchorsAvailable.Remove(anchorsAvailable.Find(m => m.m_TrackType == m_LastDefeatedTrack));
            }

            // If some current mission is already playable, a locked anchor is acceptable.
            // Otherwise the anchor must be unlocked so at least one mission can be raced.
            anchor = anchorsAvailable.Find(IsAtLeastOnePlayableMission ? UNUSED_ANCHOR_PREDICATE : AVAILABLE_ANCHOR_PREDICATE);
        }

        if (anchor.m_TrackType != GameEnums.eTrackTypes.FUNNEL_TUNNEL)
        {
            // If there are locked zones available, use this mission for purchasing later
            if(!SaveManager.Instance.ContainsKey(TRACK_TO_PURCHASED_SAVE_KEY[anchor.m_TrackType]) && LorvoliaStoreUtility.IsTrackPurchased(anchor.m_TrackType))
            {
                m_RivalToUnlock = mission;
                mission.SetupLock(true);
            }
        }
        else if (IsUserProgressionBlocked)
        {
            GameEnums.eTrainIDs upsellTrain = GameEnums.eTrainIDs.NONE;

            if (ApplicationServices.Instance.GameStatusService.GameMode == GameEnums.eGameModes.SINGLE_PLAYER)
            {
                // Outside single player, upsellTrain stays NONE.
                upsellTrain = ApplicationServices.Instance.GameStatusService.TrainData1.TrainID;
            }

            // The upsell line plays once per train, and not while a WORLD_MAP_NO_GEAR_SEQUENCE
            // entry sits in VOController.VOTimers.
            if (VOUtilities.TrainUpsellVOPlayedFor != upsellTrain && !VOController.VOTimers.ContainsKey("WORLD_MAP_NO_GEAR_SEQUENCE"))
            {
                VOController.PlayVoiceOverQueuedOnce("WORLD_MAP_NO_GEAR_SEQUENCE", null, TIME_BETWEEN_UPSELL_VO);
                VOUtilities.TrainUpsellVOPlayedFor = upsellTrain;
            }

        }

        // Handle mission setup
        mission.transform.parent = anchor.m_TrackAnchor;
        mission.transform.localPosition = Vector3.zero;
        mission.MissionAnchor = anchor;

        // Handle Anchor setup
        anchor.m_ZoneBorder.gameObject.SetActive(true);
        anchor.m_IsInUse = true;

        mission.StartCogRewardHoverSequence();
    }

    protected void ReassignToAvailableAnchor(RivalMissionIcon mission)
    {
        MissionAnchor anchor = null;

        anchor = m_MissionAnchors.Find(IsAtLeastOnePlayableMission ? UNUSED_ANCHOR_PREDICATE : AVAILABLE_ANCHOR_PREDICATE);

        ReassignToAnchor(mission, anchor);
    }

    protected void ReassignToAnchor(RivalMissionIcon mission, MissionAnchor anchor)
    {
        m_MissionAnchors.Shuffle();

        // Cog visuals move back onto the mission before the old anchor is reset.
        mission.ReparentCogRewardVisuals(mission.transform);

        // The mission must already have an anchor.
        mission.MissionAnchor.Reset();

        // Handle mission setup
        mission.transform.parent = anchor.m_TrackAnchor;
        mission.transform.localPosition = Vector3.zero;
        mission.MissionAnchor = anchor;

        // Handle Anchor setup
        anchor.m_ZoneBorder.gameObject.SetActive(true);
        anchor.m_IsInUse = true;

        // Restarting the hint sequence also advances m_HintCounter.
        StartRivalHintSequence();
        StartRivalHoverSequence();
    }

    protected void SaveMapState()
    {
        // Reset previous save data
        for (int i = 0; i < m_MissionAnchors.Count; i++)
        {
            if (SaveManager.Instance.ContainsKey(GetFormattedSaveKey(m_PlayerTrainId, MISSION_RIVAL_SAVE_KEY, i)))
            {
                SaveManager.Instance.Remove(GetFormattedSaveKey(m_PlayerTrainId, MISSION_RIVAL_SAVE_KEY, i));
            }
            if (SaveManager.Instance.ContainsKey(GetFormattedSaveKey(m_PlayerTrainId, MISSION_TRACK_SAVE_KEY, i)))
            {
                SaveManager.Instance.Remove(GetFormattedSaveKey(m_PlayerTrainId, MISSION_TRACK_SAVE_KEY, i));
            }
        }

        // Save new set of missions
        for (int i = 0; i < m_CurrentMissions.Count; i++)
        {
            // Slot i is the mission's position in m_CurrentMissions. Every mission must have an
            // anchor here.
            SaveManager.Instance.Save(GetFormattedSaveKey(m_PlayerTrainId, MISSION_RIVAL_SAVE_KEY, i), (int)m_CurrentMissions[i].RivalId);
            SaveManager.Instance.Save(GetFormattedSaveKey(m_PlayerTrainId, MISSION_TRACK_SAVE_KEY, i), (int)m_CurrentMissions[i].MissionAnchor.m_TrackType);
        }

        // Written last. IsMapSaved tests this key to decide whether a campaign exists.
        SaveManager.Instance.Save(GetFormattedSaveKey(m_PlayerTrainId, MISSION_RIVAL_LEVEL_SAVE_KEY), m_RivalLevel);
    }

    protected void ClearRivalSaveData(GameEnums.eTrackTypes track)
    {
        for (int i = 0; i < m_MissionAnchors.Count; i++)
        {
            // Removes only the first slot on that track. This leaves a gap that LoadCampain
            // tolerates.
            if ((int)track == SaveManager.Instance.Load(GetFormattedSaveKey(m_PlayerTrainId, MISSION_TRACK_SAVE_KEY, i), (int)GameEnums.eTrackTypes.NONE))
            {
                SaveManager.Instance.Remove(GetFormattedSaveKey(m_PlayerTrainId, MISSION_RIVAL_SAVE_KEY, i));
                SaveManager.Instance.Remove(GetFormattedSaveKey(m_PlayerTrainId, MISSION_TRACK_SAVE_KEY, i));
                break;
            }
        }
    }

    protected bool IsRivalSaved(GameEnums.eTrainIDs rival)
    {
        // Only slots below the current mission count are checked.
        for (int i = 0; i < m_CurrentMissions.Count; i++)
        {
            if (SaveManager.Instance.ContainsKey(GetFormattedSaveKey(m_PlayerTrainId, MISSION_RIVAL_SAVE_KEY, i)))
            {
                GameEnums.eTrainIDs savedRival = (GameEnums.eTrainIDs)SaveManager.Instance.Load(GetFormattedSaveKey(m_PlayerTrainId, MISSION_RIVAL_SAVE_KEY, i), 0);
                if (rival == savedRival)
                {
                    return true;
                }
            }
        }

        return false;
    }

    protected void PlayDefeatedRivalSequence()
    {
        RivalMissionIcon defeatedMission = m_CurrentMissions.Find(m => m.MissionAnchor.m_TrackType == m_LastDefeatedTrack);
        defeatedMission.PlayDefeatedRivalSequence(DefeatRival);
    }

    protected void DefeatRival()
    {
        RivalMissionIcon defeatedMission = m_CurrentMissions.Find(m => m.MissionAnchor.m_TrackType == m_LastDefeatedTrack);

        // Post-increment writes at the current counter and then advances it, keeping played-track
        // keys contiguous.
        SaveManager.Instance.Save(GetFormattedSaveKey(m_PlayerTrainId, TRACK_PLAYED_SAVE_KEY, m_TrackRotationCounter++), (int)m_LastDefeatedTrack);
        defeatedMission.HideIcon();
        m_CurrentMissions.Remove(defeatedMission);
        // The removed mission still holds its anchor, so its track is still readable.
        ClearRivalSaveData(defeatedMission.MissionAnchor.m_TrackType);

        m_DefeatedRivals.Add(defeatedMission.RivalId);
        // Index is Count - 1, which keeps defeated keys contiguous from 0, as LoadDefeatedRivals
        // expects.
        SaveManager.Instance.Save(GetFormattedSaveKey(m_PlayerTrainId, DEFEATED_RIVALS_SAVE_KEY, m_DefeatedRivals.Count - 1), (int)defeatedMission.RivalId);
        defeatedMission = null;

        if (IsUserProgressionBlocked)
        {
            // A blocked user's defeated count on the UI is reset to 0.
            SaveManager.Instance.Save(GetFormattedSaveKey(m_PlayerTrainId, UI_DEFEATED_RIVALS_KEY), 0);
        }
        else
        {
            // Wraps at the total. Example: 2 defeated of 3 becomes (2 + 1) % 3 = 0.
            SaveManager.Instance.Save(GetFormattedSaveKey(m_PlayerTrainId, UI_DEFEATED_RIVALS_KEY), (m_MissionSelectionUI.RivalsDefeated + 1) % m_MissionSelectionUI.TotalRivals);
        }
        
        SaveManager.Instance.Save(GetFormattedSaveKey(m_PlayerTrainId, UI_TOTAL_RIVALS_KEY), MissionSelectionUI.EVOLUTION_TO_REQUIRED_RACES_WON[CharactersService.GetCharacterEvolution(m_CharacterData.CogPiecesCollected)]);

        // Spawns before RefreshUI so the UI reads the updated save values.
        SpawnNewRival();

        // Don't refresh UI if about to do evolution
        if (!m_IsEvolvingCard)
        {
            RefreshUI();
        }
        else
        {
            // Evolve card
            StartEvolutionSequence();
        }

        // Clear out
        m_LastDefeatedTrack = GameEnums.eTrackTypes.NONE;
        // Cleared so the next Init does not replay the defeat sequence.
        SaveManager.Instance.Remove(GetFormattedSaveKey(m_PlayerTrainId, RECENTLY_DEFEATED_TRACK_SAVE_KEY));
    }

    /// <summary>
    /// Spawns a new rival to take the slot.
    /// </summary>
    protected void SpawnNewRival()
    {
        // An empty mission list means the whole wave is defeated, so a new wave and pool start.
        if (m_CurrentMissions.Count == 0)
        {
            // Check for VO cues after level up
            if (!m_IsEvolvingCard)
            {
                // Play Max Level VO
                if (m_RivalLevel >= 7)
                {
                    VOController.PlayVoiceOverQueuedOnce("WORLD_MAP_7_STAR_CHALLENGERS");
                }
                else
                {
                    VOController.PlayVoiceOverQueuedOnce("WORLD_MAP_NEW_WAVE");
                }
            }

            // Clear out all defeated rival progress
            for (int i = 0; i < m_DefeatedRivals.Count; i++)
            {
                // Removes keys 0 to Count - 1, matching how DefeatRival writes them.
                SaveManager.Instance.Remove(GetFormattedSaveKey(m_PlayerTrainId, DEFEATED_RIVALS_SAVE_KEY, i));
            }

            m_DefeatedRivals.Clear();

            // The level is re-read before the pool, because GetRivalPool depends on it.
            m_RivalLevel = ApplicationServices.Instance.CharactersService.GetRivalLevel(m_PlayerTrainId);

            m_RivalPool = GetRivalPool(m_RivalLevel);

            // Check if 7-star 
            if (m_RivalLevel >= 7)
            {
                CreateNewRivals(ALL_MISSIONS);
            }
            else
            {
                CreateNewRivals(MAX_MISSIONS_AT_ONCE);
            }            
        }
        else
        {
            CreateNewRivals(1);
        }

        ShowMissions();
        SaveMapState();
    }

    #region Helper Methods

    /// <summary>
    /// Returns a list of undefeated rivals.
    /// </summary>
    protected List<GameEnums.eTrainIDs> GetUndefeatedRivals()
    {
        List<GameEnums.eTrainIDs> undefeatedRivals = new List<GameEnums.eTrainIDs>();
        undefeatedRivals.AddRange(m_RivalPool);

        // Remove defeated rivals from current rival pool
        for (int i = 0; i < m_DefeatedRivals.Count; i++)
        {
            for (int j = 0; j < undefeatedRivals.Count; j++)
            {
                if (m_DefeatedRivals[i] == undefeatedRivals[j])
                {
                    // Removes one occurrence per defeated entry, so a rival listed twice in the
                    // pool needs two defeats.
                    undefeatedRivals.RemoveAt(j);
                    break;
                }
            }
        }

        return undefeatedRivals;
    }

    /// <summary>
    /// Returns the next interator of rivals from the current pool that have not been defeated.
    /// </summary>
    protected List<GameEnums.eTrainIDs> GetAvailableUndefeatedRivals()
    {
        List<GameEnums.eTrainIDs> undefeatedRivals = GetUndefeatedRivals();

        // Remove currently playing rivals
        for (int i = 0; i < m_CurrentMissions.Count; i++)
        {
            for (int j = 0; j < undefeatedRivals.Count; j++)
            {
                if (m_CurrentMissions[i].RivalId == undefeatedRivals[j])
                {
                    undefeatedRivals.RemoveAt(j);
                    break;
                }
            }
        }

        return undefeatedRivals;
    }

    /// <summary>
    /// Starts a sequence for rivals to get a hover effect off.
    /// </summary>
    protected void StartRivalHoverSequence()
    {
        // Alternate initial hovers
        for (int i = 0; i < m_CurrentMissions.Count; i++)
        {
            // Even indices hover now and odd ones when m_RivalHoverTimer finishes. Missions on
            // locked anchors never hover.
            if (i % 2 == 0 && m_CurrentMissions[i].MissionAnchor.m_IsUnlocked)
            {
                m_CurrentMissions[i].StartHover();
            }

            m_CurrentMissions[i].StartCogRewardHoverSequence();
        }

        // Hover the other rival after a short delay
        m_RivalHoverTimer.Start();
        // Timers only advance in Update, so assigning m_OnDone right after Start still catches
        // completion.
        m_RivalHoverTimer.m_OnDone = () =>
        {
            for (int i = 0; i < m_CurrentMissions.Count; i++)
            {
                if (i % 2 != 0 && m_CurrentMissions[i].MissionAnchor.m_IsUnlocked)
                {
                    m_CurrentMissions[i].StartHover();
                }
            }
        };
    }

    /// <summary>
    /// Starts the sequence of rivals playing a hint animation.
    /// </summary>
    protected void StartRivalHintSequence()
    {
        // Increments then wraps, so with MAX_MISSIONS_AT_ONCE at 2 the counter alternates 1, 0, 1,
        // 0. Each tick hints only the missions whose index modulo 2 matches, so the icons take
        // turns.
        m_HintCounter = (m_HintCounter += 1) % MAX_MISSIONS_AT_ONCE;

        m_RivalHintTimer.Start();
        m_RivalHintTimer.m_OnDone = () =>
        {
            for (int i = 0; i < m_CurrentMissions.Count; i++)
            {
                if (i % MAX_MISSIONS_AT_ONCE == m_HintCounter && m_CurrentMissions[i].MissionAnchor.m_IsUnlocked)
                {
                    m_CurrentMissions[i].PlayHint();
                }
            }

            // Re-arms the same timer from inside its own callback, so hints repeat every timer
            // period until CleanUp stops the timer and clears m_OnDone.
            StartRivalHintSequence();
        };
    }

    #endregion

    #region Events

    /// <summary>
    /// Handles when a mission icon is selected.
    /// </summary>
    protected void OnMissionSelected()
    {
        if (m_AdvertisementTimer != null)
        {
            m_AdvertisementTimer.Stop();
        }

        if (m_HintTimer != null)
        {
            m_HintTimer.Stop();
        }

        for (int i = 0; i < m_CurrentMissions.Count; i++)
        {
            // Disables every anchor and icon button so a second mission cannot be picked. Nothing
            // here re-enables them.
            m_CurrentMissions[i].MissionAnchor.m_Button.m_IsEnabled = false;
            m_CurrentMissions[i].Button.m_IsEnabled = false;
        }
    }

    protected void OnMapRegionPressed(GameEnums.eTrackTypes track)
    {
        for (int i = 0; i < m_CurrentMissions.Count; i++)
        {
            if (m_CurrentMissions[i].MissionAnchor.m_TrackType == track)
            {
                m_CurrentMissions[i].OnMissionSelected();
            }
        }
    }

    #endregion

    #region Purchase Tracks Methods
    /// <summary>
    /// Reconciles saved progression with app-version changes, purchases and A/B block changes.
    /// </summary>
    protected void HandleInvalidProgression()
    {
        // Version validation runs first. Its result stops ValidateProgression from running a
        // second time in the same Init.
        bool updatedThisFrame = HandleUpdateValidation();

        // A purchase made since the last saved purchase flag counts as gained progression.
        if(!SaveManager.Instance.Load(GetFormattedSaveKey(m_PlayerTrainId, PURCHASED_TRACK_SAVE_KEY), false) && LorvoliaStoreUtility.HasUserPurchasedTrack)
        {
            ABTestConfiguration.ProgressionBlockChange = ABTestConfiguration.eProgressionValidation.GAINED_PROGRESSION;
        }

        // If rival level progression isn't blocked
        if (ABTestConfiguration.ProgressionBlockChange != ABTestConfiguration.eProgressionValidation.NONE && !SaveManager.Instance.Load(GetFormattedSaveKey(m_PlayerTrainId, PURCHASED_TRACK_SAVE_KEY), false))
        {
            // If regained access and not yet reached the block
            if (ABTestConfiguration.ProgressionBlockChange == ABTestConfiguration.eProgressionValidation.LOST_PROGRESSION && m_RivalLevel < ABTestConfiguration.GetRivalLevelProgressionBlock())
            {
                // Rival level is still under the block, so losing access needs no rebuild. The
                // purchase flag is saved before returning.
                ABTestConfiguration.ProgressionBlockChange = ABTestConfiguration.eProgressionValidation.NONE;
                SaveManager.Instance.Save(GetFormattedSaveKey(m_PlayerTrainId, PURCHASED_TRACK_SAVE_KEY), LorvoliaStoreUtility.HasUserPurchasedTrack);
                return;
            }
            else if (ABTestConfiguration.ProgressionBlockChange == ABTestConfiguration.eProgressionValidation.GAINED_PROGRESSION && m_RivalLevel < ABTestConfiguration.SavedRivalLevelProgressionBlock)
            {
                // Rival level is under the previously saved block, so the purchase needs no
                // rebuild either.
                ABTestConfiguration.ProgressionBlockChange = ABTestConfiguration.eProgressionValidation.NONE;
                SaveManager.Instance.Save(GetFormattedSaveKey(m_PlayerTrainId, PURCHASED_TRACK_SAVE_KEY), LorvoliaStoreUtility.HasUserPurchasedTrack);
                return;
            }
            else if(!updatedThisFrame)
            {
                ValidateProgression();
            }
        }
        // Records the current purchase state, so the next Init detects only new purchases.
        SaveManager.Instance.Save(GetFormattedSaveKey(m_PlayerTrainId, PURCHASED_TRACK_SAVE_KEY), LorvoliaStoreUtility.HasUserPurchasedTrack);
    }

    protected bool HandleUpdateValidation()
    {
        // The key embeds Application.version, so validation runs once per character per app
        // version. Example: name + "UPDATE_PROGRESSION_VALIDATED" + "_" + version.
        string versionCheck = GetFormattedSaveKey(m_PlayerTrainId, UPDATE_PROGRESSION_VALIDATED, Application.version);
        if(!SaveManager.Instance.ContainsKey(versionCheck))
        {
            ValidateProgression();
            SaveManager.Instance.Save(versionCheck, true);

            return true;
        }
        return false;
    }

    /// <summary>
    /// Updates save values based off of how many rivals should be defeated based off of cog pieces collected.
    /// </summary>
    protected void ValidateProgression()
    {
        // Wipes the saved mission and defeat state, then rebuilds the defeated list from cog
        // pieces collected.
        SaveManager.Instance.Remove(GetFormattedSaveKey(m_PlayerTrainId, RECENTLY_DEFEATED_TRACK_SAVE_KEY));

        // Clear out current rival data
        for (int i = 0; i < m_RivalPool.Count; i++)
        {
            SaveManager.Instance.Remove(GetFormattedSaveKey(m_PlayerTrainId, DEFEATED_RIVALS_SAVE_KEY, i));
        }

        // Clear out track data
        for (int i = 0; i < m_SerializedMissionAnchors.Count; i++)
        {
            SaveManager.Instance.Remove(GetFormattedSaveKey(m_PlayerTrainId, MISSION_TRACK_SAVE_KEY, i));
            SaveManager.Instance.Remove(GetFormattedSaveKey(m_PlayerTrainId, MISSION_RIVAL_SAVE_KEY, i));
        }

        CharacterDatas.CharacterData data = ApplicationServices.Instance.CharactersService.CharacterDatas.GetData(m_PlayerTrainId);
        int defeatedRivals = RivalDataService.CalculateRivalsDefeatedFromCogPiecesCollected(m_RivalLevel, data.CogPiecesCollected);

        // Set defeated rivals
        SaveManager.Instance.Save(GetFormattedSaveKey(m_PlayerTrainId, UI_DEFEATED_RIVALS_KEY), defeatedRivals);

        // Update current defeated rivals
        for (int i = 0; i < defeatedRivals; i++)
        {
            // The first N pool entries are marked defeated. This requires defeatedRivals to be no
            // larger than m_RivalPool.Count.
            GameEnums.eTrainIDs rivalToDefeat = m_RivalPool[i];

            // Appends without clearing. During Init, LoadDefeatedRivals then clears the list and
            // reloads it from the keys written here.
            m_DefeatedRivals.Add(rivalToDefeat);
            SaveManager.Instance.Save(GetFormattedSaveKey(m_PlayerTrainId, DEFEATED_RIVALS_SAVE_KEY, m_DefeatedRivals.Count - 1), (int)rivalToDefeat);
        }

        // The saved campaign keys were just removed, so InitializeIcons must build new rivals
        // instead of loading.
        m_ForceCreateNewRivals = true;
    }

    #endregion

    /// <summary>
    /// Processes the two available missions on the mission map and removes the lowest progressed unlocked mission if there is a new track to access.
    /// </summary>
    protected void ChangeLockedRival()
    {
        RivalMissionIcon mission = null;
        for(int i = 0; i < m_CurrentMissions.Count; i++)
        {
            // The first mission sitting on a locked anchor.
            if (!m_CurrentMissions[i].MissionAnchor.m_IsUnlocked)
            {
                mission = m_CurrentMissions[i];
                break;
            }
        }

        if(mission != null)
        {
            m_MissionAnchors.Shuffle();
            for(int i = 0; i < m_MissionAnchors.Count; i++)
            {
                // Only another free locked anchor qualifies, never the one the mission already
                // holds.
                if (!m_MissionAnchors[i].m_IsUnlocked && !m_MissionAnchors[i].m_IsInUse && m_MissionAnchors[i].m_TrackType != mission.MissionAnchor.m_TrackType)
                {
                    ReassignToAnchor(mission, m_MissionAnchors[i]);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Hide all missions except for funnel tunnel.
    /// </summary>
    protected void OnlyShowFunnelTunnel()
    {
        bool shownFunnelTunnel = false;
        for(int i = 0; i < m_CurrentMissions.Count; i++)
        {
            if (m_CurrentMissions[i].MissionAnchor.m_TrackType == GameEnums.eTrackTypes.FUNNEL_TUNNEL)
            {
                shownFunnelTunnel = true;
            }
            else if (!shownFunnelTunnel && i == m_CurrentMissions.Count - 1)
            {
                // No mission was on the funnel tunnel by the last index, so the last mission is
                // moved there.
                MissionAnchor anchor = m_MissionAnchors.Find(a => a.m_TrackType == GameEnums.eTrackTypes.FUNNEL_TUNNEL);
                ReassignToAnchor(m_CurrentMissions[i], anchor);
            }
            else
            {
                m_CurrentMissions[i].HideIcon();
                // Hidden missions stay in m_CurrentMissions. Only their anchors are freed.
                m_CurrentMissions[i].MissionAnchor.Reset();
            }
        }
    }

    protected void HandleUnlockAnimation()
    {
        for(int i = 0; i < m_CurrentMissions.Count; i++)
        {
            // Removes the lock set in AssignMissionToAnchor before the unlock animation plays.
            if(m_CurrentMissions[i] == m_RivalToUnlock)
            {
                m_CurrentMissions[i].SetupLock(false);
                break;
            }
        }

        // Unlocking a rival that was already introduced, so we find the most viable candidate to unlock
        if(m_RivalToUnlock == null)
        {
            // No mission was flagged during assignment, so the first locked-anchor mission moves
            // to a newly purchased track instead.
            RivalMissionIcon rival = m_CurrentMissions.Find(m => !m.MissionAnchor.m_IsUnlocked);

            if(rival != null)
            {
                foreach (GameEnums.eTrackTypes track in TRACK_TO_PURCHASED_SAVE_KEY.Keys)
                {
                    if (!SaveManager.Instance.ContainsKey(TRACK_TO_PURCHASED_SAVE_KEY[track]) && LorvoliaStoreUtility.IsTrackPurchased(track))
                    {
                        m_RivalToUnlock = rival;
                        ReassignToAnchor(rival, m_MissionAnchors.Find(m => m.m_TrackType == track));
                        rival.SetupLock(false);
                        break;
                    }
                }
            }
        }

        m_UnlockedRivalTimer.Start();
    }

    /// <summary>
    /// Plays the unlock sequence for a rival if a preexisting rival can be unlocked.
    /// </summary>
    protected void UnlockRival()
    {
        if(m_RivalToUnlock != null)
        {
            // The purchase sound plays only after the first-time flow is complete.
            if (SaveManager.Instance.ContainsKey(FTUX_COMPLETED_KEY))
            {
                AudioManager.Instance.PlaySFX("GGT2_Purchase_1pLevelSelect", false, 0f, 1f);
            }
            m_RivalToUnlock.PlayUnlockAnimation();
        }

        foreach (GameEnums.eTrackTypes track in TRACK_TO_PURCHASED_SAVE_KEY.Keys)
        {
            if (!SaveManager.Instance.ContainsKey(TRACK_TO_PURCHASED_SAVE_KEY[track]) && LorvoliaStoreUtility.IsTrackPurchased(track))
            {
                // Marks the purchase as acknowledged, so later assignments no longer lock a
                // mission for it.
                SaveManager.Instance.Save(TRACK_TO_PURCHASED_SAVE_KEY[track], true);
            }
        }
    }

    /// <summary>
    /// Handles resetting the track rotation when we have played all the tracks.
    /// </summary>
    protected void ClearTrackRotationSaveData()
    {
        // Clears indices up to the serialized anchor count, then restarts rotation at 0.
        for (int i = 0; i < m_SerializedMissionAnchors.Count; i++)
        {
            if (SaveManager.Instance.ContainsKey(GetFormattedSaveKey(m_PlayerTrainId, TRACK_PLAYED_SAVE_KEY, i)))
            {
                SaveManager.Instance.Remove(GetFormattedSaveKey(m_PlayerTrainId, TRACK_PLAYED_SAVE_KEY, i));
            }
        }

        m_TrackRotationCounter = 0;
    }

    /// <summary>
    /// Plays card evolution sequence.
    /// </summary>
    protected void StartEvolutionSequence()
    {
        SingletonComponent<TouchManager>.Instance.CancelAllTouches();
        // Touch handling is turned off here, and nothing in this class turns it back on.
        SingletonComponent<TouchManager>.Instance.IsHandlingTouches = false;
        m_CardEvolutionSequence.StartEvolutionPayoff();
    }

    protected void TriggerInterstitial()
    {
        // The interstitial is considered only when returning from card evolution and not evolving
        // again.
        if (FlowManager.Instance.LastActiveViewKey == "CARD_EVOLUTION" && !m_IsEvolvingCard)
        {
            // TriggerPopup runs only when rate-this-app is enabled. The ad shows only if no popup
            // appeared.
            if (!ApplicationServices.Instance.RateThisAppEnabled || !SingletonComponent<RateThisAppManager>.Instance.TriggerPopup())
            {
                if (ApplicationServices.Instance.ChartBoostEnabled)
                    Landano.Advertisements.AdvertisementHelper.ShowInterstitial("RacePayoff");
            }
        }
    }

    private List<GameEnums.eTrainIDs> GetRivalPool(int rivalLevel)
    {
        // The pool is chosen through AdjustedRivalLevel, which reads m_RivalLevel, so m_RivalLevel
        // must be assigned before this is called.
        List<GameEnums.eTrainIDs> pool = ApplicationServices.Instance.RivalDataService.RivalDataScriptableObject.GetPoolOfRivals(m_PlayerTrainId, AdjustedRivalLevel);

        return pool;
    }

    #endregion

    #region Data Structures

    /// <summary>
    /// Used to handle animating
    /// </summary>
    [Serializable]
    public class MissionAnchor
    {
        #region Constants

        public const string SELECTED_BORDER_TEXTURE_PATH = "Textures/MapSelection/ZoneSelection_Selecteds";

        public const string ZONE_BORDER_VIBRANCE_PROPERTY = "_ColorVibranceRatio";

        #endregion

        #region Fields

        /// <summary>
        /// Indicates if zone is unlocked.
        /// </summary>
        [HideInInspector]
        public bool m_IsUnlocked = true;

        /// <summary>
        /// Type of track.
        /// </summary>
        public GameEnums.eTrackTypes m_TrackType;

        /// <summary>
        /// Represents the root transform for the selected track.
        /// </summary>
        public Transform m_TrackAnchor;

        /// <summary>
        /// Board ground used for animating the selected border.
        /// </summary>
        public Renderer m_ZoneBorder;

        /// <summary>
        /// Highlight mesh for zoning out the selected track.
        /// </summary>
        public Transform m_SelectedHighlight;

        /// <summary>
        /// Board ground for the given track in use.
        /// </summary>
        public Transform m_SelectedZoneHighlight;

        /// <summary>
        /// Represents the attached button for this mission anchor.
        /// </summary>
        public UIButton m_Button;

        /// <summary>
        /// Whether or not the zone is in use.
        /// </summary>
        [HideInInspector]
        public bool m_IsInUse;

        /// <summary>
        /// Copy of the renderer material, so each anchor has a separate material instance.
        /// </summary>
        private Material m_BorderMaterialCopy;

        private Action<GameEnums.eTrackTypes> m_OnTrackPressedCallback;

        #endregion

        #region Public Methods

        public event Action<GameEnums.eTrackTypes> OnTrackPressedCallback
        {
            add
            {
                // Removing before adding keeps a handler from being subscribed twice, so repeated
                // Init calls never make one press fire OnMapRegionPressed more than once.
                m_OnTrackPressedCallback -= value;
                m_OnTrackPressedCallback += value;
            }
            remove
            {
                m_OnTrackPressedCallback -= value;
            }
        }

        public void Init()
        {
            m_ZoneBorder.gameObject.SetActive(false);
            m_SelectedHighlight.gameObject.SetActive(false);
            m_SelectedZoneHighlight.gameObject.SetActive(false);
            // An anchor with track NONE is always locked. Others follow the store's unlock state
            // at Init time.
            m_IsUnlocked = m_TrackType == GameEnums.eTrackTypes.NONE ? false : LorvoliaStoreUtility.IsTrackUnlocked(m_TrackType);

            m_Button.ButtonFiredResponse += OnTrackPressed;

            // Handle unique material instance
            m_BorderMaterialCopy = new Material(m_ZoneBorder.sharedMaterial);
            m_BorderMaterialCopy.name += "_Copy";
            m_ZoneBorder.sharedMaterial = m_BorderMaterialCopy;
        }

        public void Cleanup()
        {
            m_Button.ButtonFiredResponse -= OnTrackPressed;

            // Clean up copy of material
            if (m_BorderMaterialCopy != null)
            {
                // The copy was created at runtime, so it is destroyed here.
                UnityEngine.Object.Destroy(m_BorderMaterialCopy);
                m_BorderMaterialCopy = null;
            }
        }

        /// <summary>
        /// Frees the anchor but keeps m_IsUnlocked as it is.
        /// </summary>
        public void Reset()
        {
            m_ZoneBorder.gameObject.SetActive(false);
            m_IsInUse = false;
        }

        #endregion

        #region Protected Methods

        protected void OnTrackPressed()
        {
            // Writes to this anchor's material copy only.
            m_ZoneBorder.sharedMaterial.SetFloat(ZONE_BORDER_VIBRANCE_PROPERTY, 1);
            if (m_OnTrackPressedCallback != null)
            {
                m_OnTrackPressedCallback(m_TrackType);
            }
        }
        #endregion
    }

    #endregion
}
