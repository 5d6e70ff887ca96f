/*
 * Runs the card payoff scene: on load it builds a card and hands it to the cog payoff, cog upgrade
 * and laser components, then starts the payoff either at once or once a passed-in camera's white
 * screen hides. Control then moves through callbacks: when the payoff finishes, it either starts
 * the upgrade sequence or closes the scene, and when the upgrade finishes, it records whether to
 * evolve and closes. Closing resets the pending reward and train, stops music, sends one-time
 * telemetry steps guarded by saved flags, and triggers the next flow action chosen by game mode.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CardEvolutionSceneView : View
{
    // Key for parameters
    public const string FORCE_UPGRADE_KEY = "Force_Upgrade";
    /// <summary>
    /// Parameter holding an existing PayoffTrainCamera; when present it is reparented under this
    /// view and the payoff start waits for its white screen to hide.
    /// </summary>
    public const string PAYOFF_TRAIN_CAMERA_PARAMETER = "PAYOFF_TRAIN_CAMERA_PARAMETER";

    // Cog SEquences
    [SerializeField]
    protected CogUpgradeSequence m_CogUpgradeSequence = null;

    [SerializeField]
    protected CogPayoff m_CogPayoff = null;

    // Payoff Laser
    [SerializeField]
    protected PayoffLaser m_PayoffLaser = null;

    // Card reference
    protected CharacterCard m_Card = null;
    public CharacterCard Card
    {
        get
        {
            return m_Card;
        }
    }
    [SerializeField]
    protected Transform m_CardOffscreenAnchor = null;

    // Cog sequence data
    private bool m_ShouldEvolveCard = false;

    // Music
    [Header("Audio")]
    [SerializeField]
    protected AudioClip m_CardEvolutionMusic = null;

    protected override void OnDestroy()
    {
        base.OnDestroy();

        CleanUp();
    }

    public override void OnViewLoaded(Dictionary<string, object> parameters)
    {
        base.OnViewLoaded(parameters);

        PayoffTrainCamera payoffTrainCamera = null;
        if (parameters.ContainsKey(PAYOFF_TRAIN_CAMERA_PARAMETER))
        {
            payoffTrainCamera = parameters[PAYOFF_TRAIN_CAMERA_PARAMETER] as PayoffTrainCamera;
            payoffTrainCamera.transform.parent = transform;
        }

        //Init the cog and payoff before we activate the gameobject
        if (parameters.ContainsKey(FORCE_UPGRADE_KEY))
        {
            // Only the presence of FORCE_UPGRADE_KEY is checked; its value is ignored.
            InitPayoff(true, payoffTrainCamera);
        }
        else
        {
            InitPayoff(false, payoffTrainCamera);
        }
        
        // Music is stopped even when no clip is assigned, so the scene is silent rather than
        // keeping the previous track.
        ApplicationServices.Instance.AudioService.StopMusic();
        if (m_CardEvolutionMusic != null)
        {
            ApplicationServices.Instance.AudioService.PlayMusic(m_CardEvolutionMusic, true, true);
        }

        // With a passed-in camera, InitPayoff has not started the laser or the payoff;
        // OnWhiteScreenHidden starts them once the white screen reports hidden.
        if (payoffTrainCamera != null)
        {
            payoffTrainCamera.WhiteScreenController.OnCompleteCallback = OnWhiteScreenHidden;
            payoffTrainCamera.OnCardPayoffReady();
        }

        // The saved flag limits the PAYOFF_STARTED step to once per save rather than once per
        // payoff.
        if (!SaveManager.Instance.Load("TELEMETRY_FTUX_PAYOFF_STARTED", false))
        {
            Telemetry.FTUX_Solo_Steps(GameEnums.eTelemetryFtuxSteps.PAYOFF_STARTED.ToString());
            SaveManager.Instance.Save("TELEMETRY_FTUX_PAYOFF_STARTED", true);
        }
    }

    /// <summary>
    /// Acts only when isHidden is true, then makes the same two start calls that the no-camera
    /// branch of InitPayoff makes immediately.
    /// </summary>
    protected void OnWhiteScreenHidden(bool isHidden, WhiteScreenController whiteScreenController)
    {
        if (isHidden)
        {
            m_PayoffLaser.StartLaser(0f);
            m_CogPayoff.StartPayoffSequence();
        }
    }

    /// <summary>
    /// Replaces m_Card with a fresh instance initialised for the train with stats hidden and parked
    /// at the offscreen anchor's origin; it must run before the cog Init calls, which receive
    /// m_Card.
    /// </summary>
    protected void LoadCard(GameEnums.eTrainIDs id)
    {
        CharacterCard cardPrefab = Resources.Load<CharacterCard>("Prefabs/CharacterCard/CharacterCard");

        // Create card
        m_Card = Instantiate<CharacterCard>(cardPrefab);
        m_Card.Initalize(id, false /* show stats */);
        m_Card.transform.SetParent(m_CardOffscreenAnchor);
        m_Card.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Inits the payoff.
    /// </summary>
    /// <param name="forceUpgrade">If set to <c>true</c> force upgrade.</param>
    protected void InitPayoff(bool forceUpgrade, PayoffTrainCamera payoffTrainCamera)
    {
        // Init Cog Payoff Controller
        GameEnums.eTrainIDs id = ApplicationServices.Instance.GameStatusService.TrainAwaitingPayoff;
        // NONE falls back to NIA so the visual path lookup and card initialisation receive a real
        // train id.
        if (id == GameEnums.eTrainIDs.NONE)
        {
            //This should never happen, fall back to a default train.
            id = GameEnums.eTrainIDs.NIA;
        }

        // Without a passed-in camera the view builds its own; if that prefab fails to load, no
        // card, cog or laser setup happens at all.
        if (payoffTrainCamera == null)
        {
            // Load scene (Including train visual)
            PayoffTrainCamera payoffTrainCameraPrefab = Resources.Load<PayoffTrainCamera>("Prefabs/Payoff/PayoffTrainCamera");
            if (payoffTrainCameraPrefab != null)
            {
                payoffTrainCamera = Instantiate<PayoffTrainCamera>(payoffTrainCameraPrefab, transform);
                TrainVisual trainVisual = Instantiate<TrainVisual>(Resources.Load<TrainVisual>(GameConstants.TRAIN_IDS_TO_TRAIN_VISUALS_PREFAB_PATH[id]));
                payoffTrainCamera.Init(trainVisual);
                payoffTrainCamera.TrainVisual.transform.position = new Vector3(-200f, -125f, -500f);

                LoadCard(id);

                m_CogUpgradeSequence.Init(m_Card, OnCogUpgradeDone);
                m_CogPayoff.Init(m_Card, id, OnCogPayoffDone, payoffTrainCamera, forceUpgrade);
                m_PayoffLaser.Init();
                // No white screen exists in this branch, so the laser and payoff start right away.
                m_PayoffLaser.StartLaser(0f);
                m_CogPayoff.StartPayoffSequence();
            }
        }
        else
        {
            LoadCard(id);

            m_CogUpgradeSequence.Init(m_Card, OnCogUpgradeDone);
            m_CogPayoff.Init(m_Card, id, OnCogPayoffDone, payoffTrainCamera, forceUpgrade);
            m_PayoffLaser.Init();
        }
    }

    /// <summary>
    /// Called from OnDestroy; clears only the card reference and releases the payoff and laser.
    /// </summary>
    protected void CleanUp()
    {
        m_Card = null;
        m_CogPayoff.Cleanup();
        m_PayoffLaser.CleanUp();
    }

    #region Payoff Interface
    /// <summary>
    /// Callback from m_CogPayoff; the laser stops in both cases. True leads on to the upgrade
    /// sequence, which later calls OnCogUpgradeDone; false closes directly, leaving
    /// m_ShouldEvolveCard false.
    /// </summary>
    private void OnCogPayoffDone(bool shouldUpgrade)
    {
        m_PayoffLaser.StopLaser();

        if (shouldUpgrade)
        {
            m_CogUpgradeSequence.StartSequence();
        }
        else
        {
            CloseScene();
        }
    }

    private void OnCogUpgradeDone(bool shouldEvolve)
    {
        //Cog sequence is done
        m_ShouldEvolveCard = shouldEvolve;

        CloseScene();
    }

    /// <summary>
    /// Pending train is reset to NONE, so a later InitPayoff with no new train set would take the
    /// NIA fallback.
    /// </summary>
    private void CloseScene()
    {
        //Reset Mission Stuffs
        ApplicationServices.Instance.GameStatusService.CurrentMissionReward = 0;
        ApplicationServices.Instance.GameStatusService.TrainAwaitingPayoff = GameEnums.eTrainIDs.NONE;
        ApplicationServices.Instance.AudioService.StopMusic();

        if (!SaveManager.Instance.Load("TELEMETRY_FTUX_PAYOFF_COMPLETED", false))
        {
            Telemetry.FTUX_Solo_Steps(GameEnums.eTelemetryFtuxSteps.PAYOFF_COMPLETED.ToString());
            SaveManager.Instance.Save("TELEMETRY_FTUX_PAYOFF_COMPLETED", true);
        }

        // Single player sends two more one-time telemetry steps and passes the evolve flag to
        // mission selection; any other mode goes to two-player selection without data.
        if (ApplicationServices.Instance.GameStatusService.GameMode == GameEnums.eGameModes.SINGLE_PLAYER)
        {
            if (!SaveManager.Instance.Load("TELEMETRY_FTUX_RETURN_TO_MISSION_MAP", false))
            {
                Telemetry.FTUX_Solo_Steps(GameEnums.eTelemetryFtuxSteps.RETURN_TO_MISSION_MAP.ToString());
                SaveManager.Instance.Save("TELEMETRY_FTUX_RETURN_TO_MISSION_MAP", true);
            }

            if (!SaveManager.Instance.Load("TELEMETRY_FTUX_COMPLETED", false))
            {
                Telemetry.FTUX_Solo_Completed();
                SaveManager.Instance.Save("TELEMETRY_FTUX_COMPLETED", true);
            }

            Dictionary<string, object> data = new Dictionary<string, object>();
            data["SHOULD_EVOLVE_CARD"] = m_ShouldEvolveCard;
            FlowManager.Instance.TriggerAction("GO_TO_MISSION_SELECTION", data, null, LoadSceneMode.Additive);
        }
        else
        {
            FlowManager.Instance.TriggerAction("GO_TO_TWO_PLAYER_SELECTION", null, null, LoadSceneMode.Additive);
        }
    }
    #endregion
}
