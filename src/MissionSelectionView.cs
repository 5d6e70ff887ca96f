using UnityEngine;
using System.Collections.Generic;
using TelraTia.Voiceovers;
using TelraTia.Voiceovers.VoiceoverResources;
using Landano.Advertisements;

/// <summary>
/// Mission map view. It hooks the back handlers on load and removes them in CleanUp when the view
/// is destroyed.
/// </summary>
public class MissionSelectionView : View
{
    public const string FROM_PLAYER_SELECTION_KEY = "FROM_PLAYER_SELECTION_KEY";
    public const string SHOULD_EVOLVE_CARD_KEY = "SHOULD_EVOLVE_CARD";

    [SerializeField]
    protected MissionMap m_MissionMap;

    [Header("UI Components")]
    [SerializeField]
    private UIButton m_BackButton;

    private GGTTrainDataItem m_Train;

    // Use this for initialization
    public override void OnViewLoaded(Dictionary<string, object> parameters)
    {
        base.OnViewLoaded(parameters);
        m_Train = ApplicationServices.Instance.GameStatusService.TrainData1;
        UIElementsAdjustments();

        if (m_BackButton != null)
        {
            m_BackButton.ButtonFiredResponse += OnBackButtonFired;
        }

        // Added with += rather than assigned, so CleanUp must remove it with -= or it keeps firing
        // after this view is gone.
        FlowManager.Instance.OnBackButtonPressed += OnBackButtonFired;

        //Telemetry to send when the players access worldmap for the first time - this is only sent once per player
        if (!SaveManager.Instance.Load<bool>("TELEMETRY_FTUX_MISSION_MAP_ACCESSED", false))
        {
            Telemetry.FTUX_Solo_Steps(GameEnums.eTelemetryFtuxSteps.MISSION_MAP_ACCESSED.ToString());
            SaveManager.Instance.Save("TELEMETRY_FTUX_MISSION_MAP_ACCESSED", true);
        }
    }

    protected override void OnViewOpened()
    {
        base.OnViewOpened();

        //Not playing main menu when we go back from Card Evolution
        bool shouldEvolveCard = m_Parameters.ContainsKey(SHOULD_EVOLVE_CARD_KEY) && (bool)m_Parameters[SHOULD_EVOLVE_CARD_KEY] == true;
        // Music is skipped only when both are true: the last view was card evolution and the
        // evolve flag is set. Either one alone still restarts the main menu loop.
        if (FlowManager.Instance.LastActiveViewKey != "CARD_EVOLUTION" || !shouldEvolveCard)
        {
            //Playing main menu if we load the view again after touring for more character,
            //or it is already set to start from mission map
            ApplicationServices.Instance.AudioService.PlayMusic("GGT2_Music_MainMenu", true, true);
        }

        // m_Train comes from TrainData1, read in OnViewLoaded. PlayerSelectionView sets it before
        // triggering GO_TO_MISSION_SELECTION.
        m_MissionMap.Init(m_Train.TrainID, shouldEvolveCard);

        //VO plays when transitioning from player selection to MissionSelection
        if (m_Parameters.ContainsKey(FROM_PLAYER_SELECTION_KEY) && !shouldEvolveCard)
        {
            VOController.PlayVoiceOverQueuedOnce("WORLD_MAP_ACCESSED");
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        CleanUp();
    }

    private void OnBackButtonFired()
    {
        if (m_MissionMap != null)
        {
            // Stopped before the flow change so map timers do not run on into player selection.
            m_MissionMap.StopTimers();
        }

        FlowManager.Instance.TriggerAction("GO_TO_PLAYER_SELECTION");
    }

    protected void CleanUp()
    {
        if (m_BackButton != null)
        {
            m_BackButton.ButtonFiredResponse -= OnBackButtonFired;
        }

        FlowManager.Instance.OnBackButtonPressed -= OnBackButtonFired;

        m_MissionMap.CleanUp();
    }

    private void UIElementsAdjustments()
    {
        if (GenericFunctions.DeviceType == GameEnums.eDeviceType.IPAD)
        {
            if (m_BackButton != null)
            {
                GenericFunctions.MultiplyLocalScale(m_BackButton.gameObject, 0.9f, 0.9f, 1);
            }
        }
    }
}
