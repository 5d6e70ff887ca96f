/*
 * Runs the single-player character selection screen. On load it forces single-player mode, clears
 * the second train slot, makes sure the main menu music and an intro voiceover play, and picks the
 * iPad or iPhone scroller. It also wires the buttons and scroller events, loads all train
 * resources and may show an interstitial ad. The active scroller raises OnButtonSwitch to swap the
 * proceed and store buttons, and OnSinglePlayerProceed to move on. Proceeding stores the chosen
 * card in TrainData1 and, one second later, opens mission selection additively with
 * FROM_PLAYER_SELECTION_KEY set. Closing the view unloads the train resources, and destroying it
 * removes every subscription.
 */
using UnityEngine;
using System.Collections.Generic;
using Landano.Advertisements;

public class PlayerSelectionView : View
{
	#region Public Serialized Fields

	[Header("UI Components")]
	[SerializeField]
	private UIButton m_BackButton;
	[SerializeField]
	private UIButton m_ProceedButton;
	[SerializeField]
	private UIButton m_StoreButton;

	[Header("Scroller Components")]
	[SerializeField]
	private GGTCharacterScrollController m_ChrSelectScrollCtrl_iPhone;
	[SerializeField]
	private GGTCharacterScrollController m_ChrSelectScrollCtrl_iPad;

    [Header("Lighting and VFX")]
    [SerializeField]
    protected AmbientLightController m_AmbientLightController;

	#endregion

	#region Private Fields

	//chaneable var depende on the smartphone device type.
	private GGTCharacterScrollController m_ChrSelectScrollCtrl;

	#endregion

	#region Public Methods

	// Use this for initialization
	public override void OnViewLoaded (System.Collections.Generic.Dictionary<string, object> parameters)
	{
		base.OnViewLoaded (parameters);

		SingletonComponent<TouchManager>.Instance.Clear ();


		//Making sure we are in single player mode
		ApplicationServices.Instance.GameStatusService.GameMode = GameEnums.eGameModes.SINGLE_PLAYER;

		// The MoreApps handlers are attached only when the manager exists. While its overlay is
		// open, they disable the three buttons and limit touches to one.
		if (!TelraTia.MoreApps.MoreAppsManager.IsInstanceNull)
		{
			TelraTia.MoreApps.MoreAppsManager.Instance.OnMoreAppsFinished += OnMoreAppsClosed;
			TelraTia.MoreApps.MoreAppsManager.Instance.OnMoreAppsOpening += OnMoreAppsOpening;
		}

		//Making sure Main Menu music loop is playing
		if (!AudioManager.Instance.IsPlayingMusic || FlowManager.Instance.LastActiveViewKey == "CARD_EVOLUTION")
		{
			// Music restarts when nothing is playing or when returning from CARD_EVOLUTION.
			// MissionSelectionView skips the main menu music when it is reopened from card
			// evolution with the evolve flag set, so the loop is started again here.
			ApplicationServices.Instance.AudioService.PlayMusic("GGT2_Music_MainMenu", true, true);
		}

		PlayViewLoadedVO ();

		// Only TrainData1 is filled by this screen, on proceed, so the second slot is emptied.
		ApplicationServices.Instance.GameStatusService.TrainData2 = null;

		// UIElementsAdjustments is the only place that sets m_ChrSelectScrollCtrl. Without both
		// scrollers assigned it stays null, and OnProceedButtonFired then does nothing.
		if (m_ChrSelectScrollCtrl_iPhone != null && m_ChrSelectScrollCtrl_iPad != null)
		{
			UIElementsAdjustments();
		}

		if (m_BackButton != null)
		{
		    m_BackButton.ButtonFiredResponse += OnBackButtonFired;
            // This is a plain assignment, so it replaces any handler another view left on the
            // platform back button. It is done only when a back button exists.
            FlowManager.Instance.OnBackButtonPressed = OnBackButtonFired;
			
		}
		if(m_ProceedButton != null)
		{
			m_ProceedButton.ButtonFiredResponse += OnProceedButtonFired;
		}

		if(m_StoreButton != null)
		{
			m_StoreButton.ButtonFiredResponse += OnStoreButtonFired;
		}
        if (m_AmbientLightController != null)
        {
            m_AmbientLightController.Initialize();
        }
		//Loading all the train resources from the scene
		ApplicationServices.Instance.TrainResourcesService.LoadAllTrainResources();

         TelraTia.MoreApps.MoreAppsManager.Instance.ShowMoreAppsButton("CharacterSelection", "Prefabs/MoreApps/CharacterSelection_MoreAppsAnchor");

         // The interstitial is shown only when the player comes back from GAME_SCENE and
         // ChartBoost is enabled.
         if (FlowManager.Instance.LastActiveViewKey == "GAME_SCENE" && ApplicationServices.Instance.ChartBoostEnabled)
         {
            AdvertisementHelper.ShowInterstitial("CharacterSelection");
        }
        
    }

	protected override void OnViewClosed()
	{
		// This unloads the resources loaded by LoadAllTrainResources in OnViewLoaded.
		base.OnViewClosed ();
		//Unloading all the train resources to prevent memory issues
		ApplicationServices.Instance.TrainResourcesService.UnloadAllTrainResources();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy ();

		//Removing MoreApps events
		if (!TelraTia.MoreApps.MoreAppsManager.IsInstanceNull)
		{
			TelraTia.MoreApps.MoreAppsManager.Instance.OnMoreAppsFinished -= OnMoreAppsClosed;
			TelraTia.MoreApps.MoreAppsManager.Instance.OnMoreAppsOpening -= OnMoreAppsOpening;
		}

		if(m_BackButton != null)
		{
		    m_BackButton.ButtonFiredResponse -= OnBackButtonFired;
		}

		if(m_ProceedButton != null)
		{
			m_ProceedButton.ButtonFiredResponse -= OnProceedButtonFired;
		}

		if(m_StoreButton != null)
		{
			m_StoreButton.ButtonFiredResponse -= OnStoreButtonFired;
		}

		// The scroller events may already have been removed in OnProceedButtonFired, and removing
		// a handler that is not attached has no effect.
		if(m_ChrSelectScrollCtrl != null)
		{
			m_ChrSelectScrollCtrl.OnButtonSwitch -= SwitchButtons;
			m_ChrSelectScrollCtrl.OnSinglePlayerProceed -= OnProceedButtonFired;
		}
        if (m_AmbientLightController != null)
        {
            m_AmbientLightController.CleanUp();
        }
	}
	#endregion

	#region Private Methods
	/// <summary>
	/// Proceeds with the selected train to the mission selection.
	/// </summary>
	private void OnProceedButtonFired()
	{
		// Locked cards cannot proceed; for them SwitchButtons shows the store button instead.
		if (m_ChrSelectScrollCtrl != null && m_ChrSelectScrollCtrl.TrainCard.Unlocked)
		{
			// The scroller events are unhooked and scrolling and buttons are disabled, so neither
			// a second tap nor a scroller proceed can start another transition during the
			// one-second delay.
			m_ChrSelectScrollCtrl.OnButtonSwitch -= SwitchButtons;
			m_ChrSelectScrollCtrl.OnSinglePlayerProceed -= OnProceedButtonFired;
			m_ChrSelectScrollCtrl.DisableScrolling();
			m_BackButton.SetEnabled(false);
			m_ProceedButton.SetEnabled(false);
			m_ProceedButton.gameObject.SetActive (false);
			// MissionSelectionView reads TrainData1 in OnViewLoaded and passes its TrainID to the
			// mission map.
			ApplicationServices.Instance.GameStatusService.TrainData1 = m_ChrSelectScrollCtrl.TrainCard;
			FlowManager.Instance.OnBackButtonPressed = null;
			m_ChrSelectScrollCtrl.SaveScrollerIndexMemory();
			Telemetry.Character_SelectionSolo(m_ChrSelectScrollCtrl.TrainCard.TrainID.ToString());

			//Telemetry to send when the player proceeds past the character selection - this is only sent once per player
			if (!SaveManager.Instance.Load<bool>("TELEMETRY_FTUX_CHARACTER_SELECTED", false))
			{
				// The saved flag makes this step report once per player.
				Telemetry.FTUX_Solo_Steps(GameEnums.eTelemetryFtuxSteps.CHARACTER_SELECTED.ToString());
				SaveManager.Instance.Save ("TELEMETRY_FTUX_CHARACTER_SELECTED", true);
			}
            TelraTia.MoreApps.MoreAppsManager.Instance.HideMoreAppsButtonImmediately();


            Dictionary<string, object> parameters = new Dictionary<string, object>();


			// MissionSelectionView checks for this key to play the WORLD_MAP_ACCESSED voiceover,
			// unless a card evolution is pending.
			parameters[MissionSelectionView.FROM_PLAYER_SELECTION_KEY] = true;

			m_ChrSelectScrollCtrl.PlaySelectedTrainWhistle();
            // The whistle starts first, and one second later the mission selection scene is loaded
            // additively with the parameters built above.
            DelayCall.BySeconds(1f, () =>
                {
                    FlowManager.Instance.TriggerAction("GO_TO_MISSION_SELECTION", parameters, null, UnityEngine.SceneManagement.LoadSceneMode.Additive);
                });
		}
	}

	/// <summary>
	/// Opens the store from the character scroller.
	/// </summary>
	private void OnStoreButtonFired()
	{
		// The back handler is cleared before the scroller opens the store.
		FlowManager.Instance.OnBackButtonPressed = null;
		m_ChrSelectScrollCtrl.OnStoreButtonFired ();
	}

	private void OnBackButtonFired()
	{
		FlowManager.Instance.OnBackButtonPressed = null;
		FlowManager.Instance.TriggerAction("GO_TO_MAIN_MENU");
	}

	protected void OnMoreAppsClosed()
	{
		// These lines undo OnMoreAppsOpening: the buttons are enabled again and up to five touches
		// are allowed.
		m_StoreButton.m_IsEnabled = true;
		m_ProceedButton.m_IsEnabled = true;
		m_BackButton.m_IsEnabled = true;

		SingletonComponent<TouchManager>.Instance.MaxTouchesCount = 5;
	}

	protected void OnMoreAppsOpening()
	{
		m_StoreButton.m_IsEnabled = false;
		m_ProceedButton.m_IsEnabled = false;
		m_BackButton.m_IsEnabled = false;
		
		SingletonComponent<TouchManager>.Instance.MaxTouchesCount = 1;
	}

	private void PlayViewLoadedVO()
	{
		// An empty foil upsell name picks CHAR_SELECT_ACCESSED; any other name picks
		// CARD_EVOLUTION_FOIL_UPSELL.
		string voKey = CharactersService.GetFoilUpSellCharacterName() == string.Empty ? "CHAR_SELECT_ACCESSED" : "CARD_EVOLUTION_FOIL_UPSELL";
        VOController.StopAllVoiceOvers();
		// The callback runs after the voiceover has been handled. Until then the scroller's own
		// voiceovers stay off.
		VOController.PlayVoiceOverQueuedOnce(voKey, (obj) => {

			//Enabling voicers because player have heard any or all of them.
			m_ChrSelectScrollCtrl.EnableVOs = true;

			//Deleting foil card so it does not hasppen again in the next play session
			if (CharactersService.GetFoilUpSellCharacterName() != string.Empty)
			{
				// Saving an empty string under this key clears the stored foil upsell name.
				SaveManager.Instance.Save("FOIL_UPSELL_CHARACTER_NAME", string.Empty); 
			}
		});
	}

	private void SwitchButtons()
	{
		if(m_ProceedButton != null && m_StoreButton != null)
		{
			// A null card is treated like a locked one and shows the store button.
			if (m_ChrSelectScrollCtrl.TrainCard != null && m_ChrSelectScrollCtrl.TrainCard.Unlocked)
			{
				m_ProceedButton.gameObject.SetActive(true);
				m_StoreButton.gameObject.SetActive(false);
			}
			else
			{
				m_ProceedButton.gameObject.SetActive(false);
				m_StoreButton.gameObject.SetActive(true);
			}
		}
	}

	private void UIElementsAdjustments()
	{
        // On iPad the iPad scroller is used and the back button is shrunk to 0.9 scale. On iPhone
        // the iPhone scroller is used. On any other device type m_ChrSelectScrollCtrl is left
        // unset, so nothing is initialized or subscribed below.
        if (GenericFunctions.DeviceType == GameEnums.eDeviceType.IPAD)
		{

			m_ChrSelectScrollCtrl =  m_ChrSelectScrollCtrl_iPad;
			m_ChrSelectScrollCtrl_iPhone.gameObject.SetActive (false);

			if(m_BackButton != null)
			{
				GenericFunctions.MultiplyLocalScale(m_BackButton.gameObject, 0.9f, 0.9f, 1);
			}
		}
		else if(GenericFunctions.DeviceType == GameEnums.eDeviceType.IPHONE)
		{
			m_ChrSelectScrollCtrl_iPad.gameObject.SetActive (false);

			m_ChrSelectScrollCtrl =  m_ChrSelectScrollCtrl_iPhone;
		}

		if(m_ChrSelectScrollCtrl != null)
		{
			m_ChrSelectScrollCtrl.gameObject.SetActive(true);
            m_ChrSelectScrollCtrl.Initialize();
			// These subscriptions are removed in OnDestroy, and also in OnProceedButtonFired once
			// a card is chosen.
			m_ChrSelectScrollCtrl.OnButtonSwitch += SwitchButtons;
			m_ChrSelectScrollCtrl.OnSinglePlayerProceed += OnProceedButtonFired;
		}
	}
	#endregion
}
