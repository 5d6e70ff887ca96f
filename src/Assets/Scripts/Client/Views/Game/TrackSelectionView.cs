/*
 * Drives a track-selection screen. On load it wires the button and scroller events and reads a
 * second train to decide where Back leads. It then either scrolls to a newly purchased track and
 * plays an unlock animation, or scrolls to a default track. The scroller's OnButtonSwitch event
 * swaps between Proceed and Store depending on whether the shown track is unlocked. Proceed stores
 * the chosen track in the game status service, shows the loading screen and, once that screen
 * reports shown, moves to the game scene. While the view lacks focus, copied materials of non-card
 * renderers are pushed into fixed render-queue bands; regaining focus restores their saved queues,
 * and the copies are destroyed with the view.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TrackSelectionView : View
{
	[Header("UI Components")]
	[SerializeField]
	private UIButton m_BackButton;
	[SerializeField]
	private UIButton m_ProceedButton;
	[SerializeField]
	private UIButton m_StoreButton;
	[SerializeField]
	private Animation m_StoreButtonAnimation;
	[SerializeField]
	private TouchBlocker m_TouchBlocker;

	[SerializeField, Header("Scroller Components")]
	private GGTTrackScrollController m_TrackSelectScrollCtrl;
	private GGTTrainDataItem m_Train2;

	[SerializeField]
	List<Renderer> m_NonCardsRenderers = new List<Renderer>();
	/// <summary>
	/// Keys are copies of the non-card renderers' materials, made on the first focus loss; values
	/// are each copy's render queue at the moment it was made.
	/// </summary>
	Dictionary<Material, int> m_NonCardsMaterialCopies = new Dictionary<Material, int>();

	const string UNLOCK_ANIMATION = "Unlock";
	/// <summary>
	/// Appended to a track's scene name to form the save key recording that the track's unlock
	/// animation has already played.
	/// </summary>
	const string TRACK_UNLOCKED_PLAYED_KEY = "_TrackUnlockPlayed";

	/// <summary>
	/// Runs for the length of the unlock animation; its completion callback re-enables Proceed and
	/// hides the touch blocker, so Update must tick it every frame.
	/// </summary>
	Timer m_DisableButtonPressTimer = new Timer(0.0f, false);

	private void Update()
	{
		m_DisableButtonPressTimer.Update();
	}

	public override void OnViewLoaded(Dictionary<string, object> parameters)
	{
		base.OnViewLoaded(parameters);

		m_TouchBlocker.gameObject.SetActive(false);

		UIElementsAdjustments();

		if (m_BackButton != null)
		{
			m_BackButton.ButtonFiredResponse += OnBackButtonFired;
		}

        // Routes the platform back action to the same handler; each handler that leaves the screen
        // clears this before acting.
        FlowManager.Instance.OnBackButtonPressed = OnBackButtonFired;

        if (m_ProceedButton != null)
		{
			m_ProceedButton.ButtonFiredResponse += OnProceedButtonFired;
		}

		if (m_StoreButton != null)
		{
			m_StoreButton.ButtonFiredResponse += OnStoreButtonFired;
		}

		if (m_TrackSelectScrollCtrl != null)
		{
			m_TrackSelectScrollCtrl.Initialize();
			m_TrackSelectScrollCtrl.OnButtonSwitch += SwitchButtons;
		}

		// A non-null second train sends Back to two-player selection instead of player selection.
		m_Train2 = ApplicationServices.Instance.GameStatusService.TrainData2;

		m_StoreButtonAnimation.gameObject.SetActive(false);

		// Runs after the scroller is initialized, because it scrolls to tracks found in the
		// scroller's collection.
		HandleTrackPurchase();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (m_BackButton != null)
		{
			m_BackButton.ButtonFiredResponse -= OnBackButtonFired;
		}
		if (m_ProceedButton != null)
		{
			m_ProceedButton.ButtonFiredResponse -= OnProceedButtonFired;
		}
		if (m_StoreButton != null)
		{
			m_StoreButton.ButtonFiredResponse -= OnStoreButtonFired;
		}
		if (m_TrackSelectScrollCtrl != null)
		{
			m_TrackSelectScrollCtrl.OnButtonSwitch -= SwitchButtons;
		}

		if ( m_NonCardsMaterialCopies != null )
		{
			foreach( KeyValuePair<Material,int> materialPair in m_NonCardsMaterialCopies )
			{
				if ( materialPair.Key != null )
				{
					Object.Destroy( materialPair.Key );
				}
			}
			m_NonCardsMaterialCopies.Clear();
			m_NonCardsMaterialCopies = null;
		}
	}

	protected override void OnFocusLost()
	{
		base.OnFocusLost();
		// Copies are created only once; later focus losses reuse the same copies and their saved
		// queues.
		if ( m_NonCardsMaterialCopies.Count == 0 )
		{
			for ( int i=0; i<m_NonCardsRenderers.Count; ++i )
			{
				Material oldMaterial = m_NonCardsRenderers[i].material;
				Material copyMaterial = new Material(oldMaterial);
				m_NonCardsMaterialCopies.Add( copyMaterial, copyMaterial.renderQueue );
				m_NonCardsRenderers[i].material = copyMaterial;
			}
		}

		// Collapses each queue to the start of its band: for example, 2450 becomes 2000, and 3100
		// becomes 3000.
		foreach( KeyValuePair<Material,int> materialPair in m_NonCardsMaterialCopies )
		{
			if ( materialPair.Key.renderQueue < 3000 )
			{
				materialPair.Key.renderQueue = 2000;
			}
			else
			{
				materialPair.Key.renderQueue = 3000;
			}
		}
	}

	public override void GainFocus( Dictionary<string,object> parameters )
	{
		base.GainFocus(parameters);

		// Puts back the queue each copy had when it was created, undoing the change made on focus
		// loss.
		foreach( KeyValuePair<Material,int> materialPair in m_NonCardsMaterialCopies )
		{
			materialPair.Key.renderQueue = materialPair.Value;
		}
	}

	protected void OnBackButtonFired()
	{
        FlowManager.Instance.OnBackButtonPressed = null;

        if (m_Train2 == null)
		{
			FlowManager.Instance.TriggerAction( "GO_TO_PLAYER_SELECTION", null, null, LoadSceneMode.Single );
		}
		else
		{
			FlowManager.Instance.TriggerAction( "GO_TO_TWO_PLAYER_SELECTION", null, null, LoadSceneMode.Single );
		}
	}

	protected void OnProceedButtonFired()
	{
        FlowManager.Instance.OnBackButtonPressed = null;

		// Only an unlocked track leads on to the game; otherwise nothing happens here.
		if (m_TrackSelectScrollCtrl != null && 
			m_TrackSelectScrollCtrl.Track != null && 
			LorvoliaStoreUtility.IsTrackUnlocked(m_TrackSelectScrollCtrl.Track.TrackTypeID))
		{
			// Unsubscribed so the scroller stops toggling buttons while the view is leaving.
			m_TrackSelectScrollCtrl.OnButtonSwitch -= SwitchButtons;
			string track = m_TrackSelectScrollCtrl.Track.Name;
			GenericFunctions.GGTTelemetryData telemetryData = GenericFunctions.GetGenericTelemetryData();
			if (ApplicationServices.Instance.GameStatusService.GameMode == GameEnums.eGameModes.TWO_PLAYERS)
			{
				// Telemetry is sent only in two-player mode, with both trains joined by a comma.
				Telemetry.Race_Location_Selected_Multi(track, telemetryData.TrainPlayer1 + "," + telemetryData.TrainPlayer2);
			}
			AudioManager.Instance.PlaySFX("GGT2_UI_LocationSelect", false, 0f, 1f);
			m_TrackSelectScrollCtrl.gameObject.SetActive(false);
			ApplicationServices.Instance.GameStatusService.TrackData = m_TrackSelectScrollCtrl.Track;
			ApplicationServices.Instance.GameStatusService.IsReversed = m_TrackSelectScrollCtrl.Track.IsReversed;

			// The scene change waits until the loading screen reports it is shown;
			// OnLoadingScreenShown removes itself, so it runs once.
			ApplicationServices.Instance.LoadingScreenService.m_OnLoadingScreenShown += OnLoadingScreenShown;
			ApplicationServices.Instance.LoadingScreenService.Show();
		}
	}

	protected void OnStoreButtonFired()
	{
        FlowManager.Instance.OnBackButtonPressed = null;

		if (m_TrackSelectScrollCtrl.Track != null)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			// Opens the store scrolled to the pack that contains the current track.
			parameters["SnapToPack"] = GameConstants.TRACK_ID_TO_TRACK_PACK[m_TrackSelectScrollCtrl.Track.TrackTypeID];
			FlowManager.Instance.TriggerAction( "GO_TO_STORE", parameters, null, LoadSceneMode.Single );
		}
	}
    
	protected void OnLoadingScreenShown()
	{
		ApplicationServices.Instance.LoadingScreenService.m_OnLoadingScreenShown -= OnLoadingScreenShown;

		ApplicationServices.Instance.CharactersService.CleanUpCharacterScriptableObject();

		FlowManager.Instance.TriggerAction( "GO_TO_GAMESCENE", null, null, LoadSceneMode.Single );
	}
    
	protected void SwitchButtons()
	{
		// Does nothing until the scroller has a current track and both buttons exist.
		if (m_ProceedButton != null && m_StoreButton != null && m_TrackSelectScrollCtrl.Track != null)
		{
			if (m_TrackSelectScrollCtrl.Track.Unlocked)
			{
				m_ProceedButton.gameObject.SetActive(true);
				m_StoreButton.gameObject.SetActive(false);
			}
			else // locked
			{
				m_ProceedButton.gameObject.SetActive(false);
				m_StoreButton.gameObject.SetActive(true);
				// Hides any unlock animation left visible from an earlier purchase.
				m_StoreButtonAnimation.gameObject.SetActive(false);
			}
		}
	}

	protected void HandleTrackPurchase()
	{
		bool snapToTrack = false;
		// Checks every track type except the default track and NONE. A track that is purchased but
		// has no save key counts as newly bought. Only the first such track in enum order is
		// scrolled to and animated, but the key is saved for each one. For example, if two tracks
		// were bought, the earlier one animates, the later one is marked silently, and neither
		// animates again.
		foreach (GameEnums.eTrackTypes trackType in System.Enum.GetValues(typeof(GameEnums.eTrackTypes)))
		{
			if (trackType == GameEnums.eTrackTypes.FUNNEL_TUNNEL || trackType == GameEnums.eTrackTypes.NONE)
			{
				continue;
			}

			if (!SaveManager.Instance.ContainsKey(GetFormattedSaveKey(trackType)) && LorvoliaStoreUtility.IsTrackPurchased(trackType))
			{
				if (!snapToTrack)
				{
					m_TrackSelectScrollCtrl.ScrollTo(m_TrackSelectScrollCtrl.TrackCollectionData.FindByType(trackType).Name, true);
					PlayUnlockAnimation();

					snapToTrack = true;
				}
				SaveManager.Instance.Save(GetFormattedSaveKey(trackType), true);
			}
		}

		if (!snapToTrack) // default snap if no purchase happened
		{
			// FUNNEL_TUNNEL, which the loop skips, is the landing track when nothing new was
			// bought.
			m_TrackSelectScrollCtrl.ScrollTo(m_TrackSelectScrollCtrl.TrackCollectionData.FindByType(GameEnums.eTrackTypes.FUNNEL_TUNNEL).Name, false);
		}
	}

	protected void PlayUnlockAnimation()
	{
		m_ProceedButton.gameObject.SetActive(true);
		m_StoreButtonAnimation.gameObject.SetActive(true);
		m_StoreButton.gameObject.SetActive(false);
		// The timer lasts exactly the Unlock clip's length, so Proceed and touches stay blocked
		// until the animation ends.
		m_DisableButtonPressTimer.Start(m_StoreButtonAnimation.GetClip(UNLOCK_ANIMATION).length);
		m_ProceedButton.SetEnabled(false);
		m_TouchBlocker.gameObject.SetActive(true);
		m_DisableButtonPressTimer.m_OnDone = () =>
		{
			m_ProceedButton.SetEnabled(true);
			m_TouchBlocker.gameObject.SetActive(false);
		};

		AudioManager.Instance.PlaySFX("GGT2_Purchase_2pLevelSelect", false, 0f, 1f);
		m_StoreButtonAnimation.Play(UNLOCK_ANIMATION);
	}

	protected string GetFormattedSaveKey(GameEnums.eTrackTypes track)
	{
		// The key is the track's scene name followed by the constant suffix, so a scene named "A"
		// gives "A_TrackUnlockPlayed".
		return GameConstants.TRACK_IDS_TO_SCENE_NAME[track] + TRACK_UNLOCKED_PLAYED_KEY;
	}
	
    private void UIElementsAdjustments()
    {
		// On iPad the Back button is scaled to 90% in x and y, with z left unchanged.
		if (GenericFunctions.DeviceType == GameEnums.eDeviceType.IPAD && m_BackButton != null)
        {
            GenericFunctions.MultiplyLocalScale(m_BackButton.gameObject, 0.9f, 0.9f, 1f);
        }
    }
}
