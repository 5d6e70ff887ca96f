/*
 * Drives the game scene from its loading screen to the race start, and back out to another scene,
 * and pauses or resumes the race when the app or view loses or regains focus. Opening the view
 * starts the loading manager's Load coroutine. Its completion hides the loading screen, and the
 * hidden event runs Init, which wires UI and race events and starts a short timer that calls
 * InitRace. Leaving runs the other way: a UI button or mission success picks a flow action,
 * TriggerNextScene cleans up and runs Unload, and on completion GoToNextScene fires that action
 * additively.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameSceneView : View
{
  #region MEMBERS

  /// <summary>
  /// Seconds between Init finishing its setup and InitRace being called.
  /// </summary>
  private const float DELAY_LOADING_DURATION = 0.5f; 

  [SerializeField]
  protected GameSceneLoadingManager m_LoadingManager;

  private PayoffTrainCamera m_PayoffTrainCamera;
  /// <summary>
  /// Flow action name used by GoToNextScene; TriggerNextScene overwrites it before every unload.
  /// </summary>
  private string m_NextSceneName = "GO_TO_MAIN_MENU";
  /// <summary>
  /// Advanced only from this view's Update; its m_OnDone is assigned in Init.
  /// </summary>
  private Timer m_LoadingDelayTimer = new Timer( DELAY_LOADING_DURATION );

  #endregion

  #region FUNCTIONS

  public void Update()
  {
    m_LoadingDelayTimer.Update();
  }

  public override void OnViewLoaded( Dictionary<string, object> parameters )
  {
    base.OnViewLoaded( parameters );

    // Stays true until OnLoadingScreenHidden clears it.
    FlowManager.Instance.IsLoading = true;

    PauseManager.Instance.Resume();

    TouchManager.Instance.MaxTouchesCount = 5;
  }

  protected override void OnViewOpened()
  {
    base.OnViewOpened();

    // The main camera stays off for the whole scene: OnFocusGain and OnApplicationFocus switch it
    // off again, and OnViewClosed restores it.
    CameraManager.Instance.MainCamera.enabled = false;

    // Subscribed before StartCoroutine, because Unity runs the coroutine up to its first yield
    // inside that call and a completion raised there would otherwise be missed.
    m_LoadingManager.m_OnLoadingCompleted += OnLoadingCompleted;

    StartCoroutine( m_LoadingManager.Load() );
  }

  protected override void OnViewClosed()
  {
    base.OnViewClosed();

    // Also runs from TriggerNextScene; on a second call the event removals find nothing to remove.
    CleanUp();

    CameraManager.Instance.MainCamera.enabled = true;
  }

  protected override void OnFocusLost()
  {
    base.OnFocusLost();

    // Pauses only when the pause menu is not already open. A pause the player opened through the
    // menu is left to the menu, and the same guard keeps OnFocusGain from resuming it.
    if ( !GameSceneServices.IsInstanceNull &&
         GameSceneServices.Instance.GameUIService != null &&
         GameSceneServices.Instance.GameUIService.PauseMenuController != null &&
         !GameSceneServices.Instance.GameUIService.PauseMenuController.IsPauseUIActive &&
         !PauseManager.IsInstanceNull )
    {
      PauseManager.Instance.Pause();

      GameSceneServices.Instance.OnPause();
    }
  }

  protected override void OnFocusGain()
  {
    base.OnFocusGain();

    if ( !GameSceneServices.IsInstanceNull &&
         GameSceneServices.Instance.GameUIService != null &&
         GameSceneServices.Instance.GameUIService.PauseMenuController != null &&
         !GameSceneServices.Instance.GameUIService.PauseMenuController.IsPauseUIActive &&
         !PauseManager.IsInstanceNull )
    {
      PauseManager.Instance.Resume();

      GameSceneServices.Instance.OnResume();
    }

    // Runs whether or not the guard above passed, keeping the main camera off as set in
    // OnViewOpened.
    CameraManager.Instance.MainCamera.enabled = false;
  }

  protected void OnApplicationFocus( bool focus )
  {
    if ( !GameSceneServices.IsInstanceNull &&
         GameSceneServices.Instance.GameUIService != null &&
         GameSceneServices.Instance.GameUIService.PauseMenuController != null &&
         !GameSceneServices.Instance.GameUIService.PauseMenuController.IsPauseUIActive &&
         !PauseManager.IsInstanceNull )
    {
      // Same guard as OnFocusLost and OnFocusGain: losing focus pauses and regaining it resumes,
      // but nothing changes while the pause menu is open.
      if ( !focus )
      {
        PauseManager.Instance.Pause();

        GameSceneServices.Instance.OnPause();
      }
      else
      {
        PauseManager.Instance.Resume();

        GameSceneServices.Instance.OnResume();
      }
    }

    if ( focus )
    {
      CameraManager.Instance.MainCamera.enabled = false;
    }
  }

  protected void OnLoadingCompleted()
  {
    // One-shot: unsubscribed first so a later load completion does not hide the screen again.
    m_LoadingManager.m_OnLoadingCompleted -= OnLoadingCompleted;

    HideLoadingScreen();
  }

  protected void HideLoadingScreen()
  {
    ApplicationServices.Instance.LoadingScreenService.m_OnLoadingScreenHidden += OnLoadingScreenHidden;
    ApplicationServices.Instance.LoadingScreenService.Hide();
  }

  protected void OnLoadingScreenHidden()
  {
    ApplicationServices.Instance.LoadingScreenService.m_OnLoadingScreenHidden -= OnLoadingScreenHidden;

    // Loading ends only here, after the loading screen is fully hidden, not when the scene data
    // finished loading.
    FlowManager.Instance.IsLoading = false;

    Init();
  }

  protected void Init()
  {
    SetShadowRendering();

    // Removed again in CleanUp; the character-select and quit handlers also remove themselves when
    // fired.
    GameSceneServices.Instance.GameUIService.m_OnRestartAction += OnRestartButtonFired;
    GameSceneServices.Instance.GameUIService.m_OnCharacterSelectAction += OnCharacterSelectionButtonFired;
    GameSceneServices.Instance.GameUIService.m_OnQuitOrMapSelectionAction += OnQuitOrMapSelectionButtonFired;

    // Removed only by TriggerCardPayoff when it fires.
    GameSceneServices.Instance.RaceController.m_OnMissionSuccess += TriggerCardPayoff;

    // Reads track and train data from GameStatusService to set LapCount.
    SetupLapCount();

    // Train On Track should be switched randomly 50% times in case of single player                
    ApplicationServices.Instance.GameStatusService.TrainsOnTracksSwitched = ( !ApplicationServices.Instance.DisableTrackRandomization &&
      ApplicationServices.Instance.GameStatusService.GameMode == GameEnums.eGameModes.SINGLE_PLAYER &&
      UnityEngine.Random.Range( 0, 2 ) > 0 );

    GameSceneServices.Instance.Init();

    // Zero duration: the white screen appears at once.
    GameSceneServices.Instance.GameUIService.WhiteScreenController.Show( Color.white, 0.0f, DG.Tweening.Ease.Linear, false );

    GameSceneServices.Instance.GameCamerasController.AssignVehicles( m_LoadingManager.TrainControllerOne.Vehicle, m_LoadingManager.TrainControllerTwo.Vehicle );

    // InitRace runs about 0.5 s later, once Update has advanced the timer to its end; the restart
    // path calls InitRace directly instead.
    m_LoadingDelayTimer.Start();

    m_LoadingDelayTimer.m_OnDone = delegate ()
    {
      GameSceneServices.Instance.RaceController.InitRace( m_LoadingManager.TrainControllerOne, m_LoadingManager.TrainControllerTwo );
    };

    SetReflectionCameras();
  }

  protected void SetShadowRendering()
  {
    if ( !ApplicationServices.IsInstanceNull )
    {
      // TWO_PLAYERS counts as multiplayer; every other mode does not.
      bool isMultiplayer = ( ApplicationServices.Instance.GameStatusService.GameMode == GameEnums.eGameModes.TWO_PLAYERS );

      switch ( ApplicationServices.Instance.TierService.CurrentTier )
      {
        // The LOW tier leaves QualitySettings.shadows as it was; MID and HIGH disable shadows in
        // both single and two-player modes.
        case TierService.eDeviceTier.LOW:
          break;

        case TierService.eDeviceTier.MID:
        case TierService.eDeviceTier.HIGH:
          {
            if ( isMultiplayer )
            {
              QualitySettings.shadows = ShadowQuality.Disable;
            }
            else
            {
              QualitySettings.shadows = ShadowQuality.Disable;
            }
            break;
          }
      }
    }
  }

  protected void SetReflectionCameras()
  {
    if ( !GameSceneServices.IsInstanceNull &&
         GameSceneServices.Instance.ReflectionService != null )
    {
      // Both split cameras are registered, in single-player too.
      GameSceneServices.Instance.ReflectionService.RegisterCamera( GameSceneServices.Instance.GameCamerasController.LeftCamera );
      GameSceneServices.Instance.ReflectionService.RegisterCamera( GameSceneServices.Instance.GameCamerasController.RightCamera );
    }
  }

  protected void OnRestartButtonFired()
  {
    // Set before the white screen fades in over 0.25 s; the rest of the restart waits for its
    // completion callback.
    GameSceneServices.Instance.RaceController.IsRaceRestarted = true;

    GameSceneServices.Instance.GameUIService.WhiteScreenController.OnCompleteCallback = OnWhiteScreenShownAndReadyToRestart;
    GameSceneServices.Instance.GameUIService.WhiteScreenController.Show( Color.white, 0.25f, DG.Tweening.Ease.Linear, true );
  }

  protected void OnWhiteScreenShownAndReadyToRestart( bool isHidden, WhiteScreenController WhiteScreenController )
  {
    // Cleared first so this runs once per restart and a later Show does not trigger another reset.
    GameSceneServices.Instance.GameUIService.WhiteScreenController.OnCompleteCallback = null;

    PauseManager.Instance.Resume();

    GameSceneServices.Instance.OnResume();
    // Reset then Init rebuild the race services in place, and InitRace is called at once without
    // the startup delay.
    GameSceneServices.Instance.Reset();
    GameSceneServices.Instance.Init();
    GameSceneServices.Instance.RaceController.InitRace( m_LoadingManager.TrainControllerOne, m_LoadingManager.TrainControllerTwo );
  }

  protected void OnCharacterSelectionButtonFired()
  {
    // Unsubscribed on fire so a second press cannot start a second unload.
    GameSceneServices.Instance.GameUIService.m_OnCharacterSelectAction -= OnCharacterSelectionButtonFired;
    // When final score is calculated, if on character selection button fired, we resume the pause
    PauseManager.Instance.Resume();

    AudioManager.Instance.StopMusic(stopMusicAfterFade: false);

    // Any mode other than SINGLE_PLAYER goes to the two-player selection.
    if ( ApplicationServices.Instance.GameStatusService.GameMode == GameEnums.eGameModes.SINGLE_PLAYER )
    {
      TriggerNextScene( "GO_TO_PLAYER_SELECTION" ); 
    }
    else
    {
      TriggerNextScene( "GO_TO_TWO_PLAYER_SELECTION" ); 
    }
  }

  protected void OnQuitOrMapSelectionButtonFired()
  {
    GameSceneServices.Instance.GameUIService.m_OnQuitOrMapSelectionAction -= OnQuitOrMapSelectionButtonFired;

    // A winner that is not human sends the player to mission selection; a human winner goes to the
    // main menu.
    if ( !GameSceneServices.Instance.RaceController.Winner.IsHuman )
    {
      TriggerNextScene( "GO_TO_MISSION_SELECTION" );
    }
    else
    {
      TriggerNextScene( "GO_TO_MAIN_MENU" );
    }
  }

  protected void TriggerCardPayoff( PayoffTrainCamera winnerTrainCamera )
  {
    GameSceneServices.Instance.RaceController.m_OnMissionSuccess -= TriggerCardPayoff;
    // Kept until GoToNextScene passes it to the card evolution scene.
    m_PayoffTrainCamera = winnerTrainCamera;
    TriggerNextScene( "GO_TO_CARD_EVOLUTION" );
  }

  protected void TriggerNextScene( string nextSceneName )
  {
    m_NextSceneName = nextSceneName;

    // Cleanup runs before unloading, so UI buttons no longer reach this view while the scene is
    // torn down.
    CleanUp();

    m_LoadingManager.m_OnUnloadingCompleted += OnUnloadingCompleted;

    StartCoroutine( m_LoadingManager.Unload() );
  }

  protected void OnUnloadingCompleted()
  {
    m_LoadingManager.m_OnUnloadingCompleted -= OnUnloadingCompleted;

    GoToNextScene();
  }

  protected void GoToNextScene()
  {
    Dictionary<string, object> parameters = new Dictionary<string, object>();

    // The camera is sent once and then cleared; other transitions carry an empty parameter
    // dictionary.
    if ( m_PayoffTrainCamera != null )
    {
      parameters.Add( "PAYOFF_TRAIN_CAMERA_PARAMETER", m_PayoffTrainCamera );
      m_PayoffTrainCamera = null;
    }
    // Here check if low-tier device, send the parameters to the buffer scene
    if ( IsLowEnd() )
    {
      // The real target travels as NEXT_ACTION. For example, a low-end device leaving with
      // "GO_TO_MAIN_MENU" fires "GO_TO_BUFFER" carrying NEXT_ACTION = "GO_TO_MAIN_MENU", plus any
      // payoff camera.
      parameters.Add( "NEXT_ACTION", m_NextSceneName );
      FlowManager.Instance.TriggerAction( "GO_TO_BUFFER", parameters, null, UnityEngine.SceneManagement.LoadSceneMode.Additive );

    }
    else  // otherwise, just invoke to the actual view
    {
      FlowManager.Instance.TriggerAction( m_NextSceneName, parameters, null, UnityEngine.SceneManagement.LoadSceneMode.Additive );
    }
  }

  protected void CleanUp()
  {
    // Each part is skipped when its singleton or service is missing.
    if ( !GameSceneServices.IsInstanceNull )
    {
      if ( GameSceneServices.Instance.GameUIService != null )
      {
        GameSceneServices.Instance.GameUIService.m_OnRestartAction -= OnRestartButtonFired;
        GameSceneServices.Instance.GameUIService.m_OnCharacterSelectAction -= OnCharacterSelectionButtonFired;
        GameSceneServices.Instance.GameUIService.m_OnQuitOrMapSelectionAction -= OnQuitOrMapSelectionButtonFired;
      }

      GameSceneServices.Instance.CleanUp();
    }

    if ( !RaceUtilities.IsInstanceNull )
    {
      RaceUtilities.Instance.CleanUp();
    }

    if ( !ApplicationServices.IsInstanceNull &&
           ApplicationServices.Instance.AudioService != null )
    {
      ApplicationServices.Instance.AudioService.ResetAudioListenerParent();
    }
  }

  private void SetupLapCount()
  {
    GameEnums.eTrackTypes eTrackType = ApplicationServices.Instance.GameStatusService.TrackData.TrackTypeID;
    // Fallbacks used when no train data or character data exists: COPPER evolution and the
    // LORVOLIA train.
    CharacterCard.eCharacterEvolution eEvolution = CharacterCard.eCharacterEvolution.COPPER;
    GameEnums.eTrainIDs eTrainID = GameEnums.eTrainIDs.LORVOLIA;
    if ( ApplicationServices.Instance.GameStatusService.TrainData1 != null )
    {
      eTrainID = ApplicationServices.Instance.GameStatusService.TrainData1.TrainID;
    }
    CharacterDatas.CharacterData trainerData = ApplicationServices.Instance.CharactersService.CharacterDatas.GetData( eTrainID );
    if ( trainerData != null )
    {
      eEvolution = trainerData.GetCurrentCharacterEvolution();
    }

    Dictionary<CharacterCard.eCharacterEvolution, int> lapDictionary;

    // Two lookups: track type to a per-evolution table, then evolution to a lap count. A copper
    // trainer on a listed track, for example, gets that track's COPPER entry. If either key is
    // missing, LapCount keeps its earlier value.
    if ( GameConstants.TRACK_IDS_TO_LAP_DICTIONARY.TryGetValue( eTrackType, out lapDictionary ) )
    {
      int currentLapCount;

      if ( lapDictionary.TryGetValue( eEvolution, out currentLapCount ) )
      {
        ApplicationServices.Instance.GameStatusService.LapCount = currentLapCount;
      }
    }
  }

  #endregion
}
