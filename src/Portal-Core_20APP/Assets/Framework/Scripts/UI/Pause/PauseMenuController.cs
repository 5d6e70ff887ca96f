/*
 * Pause menu for the race that shows one of two button sets, single-player or two-player, and
 * forwards each press to a public Action set by its owner. Init must run first: it wires all
 * assigned buttons, hides the container that does not match the game mode and hides the menu.
 * CleanUp, also run from OnDestroy, unwires them and clears three of the callbacks. In
 * single-player a switch-controls button plays a panel animation. Once the panel is shown a 0.3 s
 * timer starts, its end hides the panel, and the hidden callback resets the state and refreshes
 * the button sprite.
 */
using System;
using UnityEngine;

public class PauseMenuController : MonoBehaviour
{
  #region MEMBERS

  /// <summary>
  /// Callbacks for the owner; the button handlers call each one only when it is non-null.
  /// </summary>
  public Action m_OnResumeAction;
  public Action m_OnRestartAction;
  public Action m_OnCharacterSelectAction;
  public Action m_OnSwitchControlsAction;

  /// <summary>
  /// Set only by Show and Hide; read through IsPauseUIActive.
  /// </summary>
  protected bool m_IsActive = false;

  [SerializeField]
  protected GameObject m_Container;

  [HeaderAttribute( "Multiplayer Mode" )]

  [SerializeField]
  protected GameObject m_MultiplayerContainer;
  [SerializeField]
  protected UIButton m_PauseResumeButtonMP;
  [SerializeField]
  protected UIButton m_PauseRestartButtonMP;
  [SerializeField]
  protected UIButton m_PauseCharacterSelectButtonMP;

  [HeaderAttribute( "Singleplayer Mode" )]

  [SerializeField]
  protected GameObject m_SingleplayerContainer;
  [SerializeField]
  protected UIButton m_PauseResumeButtonSP;
  [SerializeField]
  protected UIButton m_PauseRestartButtonSP;
  [SerializeField]
  protected UIButton m_PauseCharacterSelectButtonSP;
  [SerializeField]
  protected UIButton m_PauseSwitchControlsButtonSP;

  [SerializeField]
  protected Transform m_SwitchPanelContainer;
  [SerializeField]
  protected EliteUIPanel m_SwitchControlsAnimationPanel;
  [SerializeField]
  protected AccelerationButton m_SwitchControlsAccelerationButton;

  /// <summary>
  /// Seconds the switch-controls panel stays shown before it is hidden.
  /// </summary>
  private const float DELAY_TIMER_DURATION = 0.3f;

  private const string SWITCH_LEFTY_UP_NAME = "Lefty_Up";
  private const string SWITCH_LEFTY_PRESS_NAME = "Lefty_Press";
  private const string SWITCH_RIGHTY_UP_NAME = "Righty_Up";
  private const string SWITCH_RIGHTY_PRESS_NAME = "Righty_Press";

  /// <summary>
  /// True from the start of the switch animation until the panel has hidden; presses in between are
  /// ignored.
  /// </summary>
  private bool m_IsSwitchingControls = false;
  /// <summary>
  /// Advanced from Update; its done event is wired in Init for single-player only.
  /// </summary>
  private Timer m_SwichControlsDelayTimer = new Timer( DELAY_TIMER_DURATION );

  #endregion

  #region PROPERTIES

  /// <summary>
  /// True between Show and Hide. The game scene checks it so that focus changes do not pause or
  /// resume under an open menu.
  /// </summary>
  public bool IsPauseUIActive
  {
    get
    {
      return m_IsActive;
    }
  }

  public UIButton PauseResumeButtonSP                         { get { return m_PauseResumeButtonSP; } }
  public UIButton PauseRestartButtonSP                        { get { return m_PauseRestartButtonSP; } }
  public UIButton PauseCharacterSelectButtonSP                { get { return m_PauseCharacterSelectButtonSP; } }
  public UIButton PauseSwitchControlsButtonSP                 { get { return m_PauseSwitchControlsButtonSP; } }

  #endregion

  #region FUNCTIONS

  /// <summary>
  /// Unwires the buttons even if the owner never called CleanUp.
  /// </summary>
  protected void OnDestroy()
  {
    CleanUp();
  }

  protected void Update()
  {
    m_SwichControlsDelayTimer.Update();
  }

  public void Init()
  {
    // Each button is wired only when assigned in the Inspector; a missing one is skipped.
    if ( m_PauseResumeButtonMP != null )
    {
      m_PauseResumeButtonMP.ButtonFiredResponse += OnResumeButtonFired;
    }

    if ( m_PauseRestartButtonMP != null )
    {
      m_PauseRestartButtonMP.ButtonFiredResponse += OnRestartButtonFired;
    }

    if ( m_PauseCharacterSelectButtonMP != null )
    {
      m_PauseCharacterSelectButtonMP.ButtonFiredResponse += OnCharacterSelectButtonFired;
    }

    if ( m_PauseResumeButtonSP != null )
    {
      m_PauseResumeButtonSP.ButtonFiredResponse += OnResumeButtonFired;
    }

    if ( m_PauseRestartButtonSP != null )
    {
      m_PauseRestartButtonSP.ButtonFiredResponse += OnRestartButtonFired;
    }

    if ( m_PauseCharacterSelectButtonSP != null )
    {
      m_PauseCharacterSelectButtonSP.ButtonFiredResponse += OnCharacterSelectButtonFired;
    }

    if ( m_PauseSwitchControlsButtonSP != null )
    {
      m_PauseSwitchControlsButtonSP.ButtonFiredResponse += OnSwitchControlsButtonFired;
    }

    // The switch panel starts hidden; PlaySwitchControlsAnimation turns it on.
    if ( m_SwitchControlsAnimationPanel != null )
    {
      m_SwitchPanelContainer.gameObject.SetActive( false );
    }

    // Single-player hides the multiplayer buttons; any other mode hides the single-player ones and
    // skips the switch-controls setup.
    if ( ApplicationServices.Instance.GameStatusService.GameMode == GameEnums.eGameModes.SINGLE_PLAYER )
    {
      m_MultiplayerContainer.SetActive( false );

      // Removing before adding keeps a single subscription if Init runs more than once.
      if ( m_SwitchControlsAnimationPanel != null )
      {
        m_SwitchControlsAnimationPanel.OnCompleteCallback -= OnSwitchControlsPanelAnimationComplete;
        m_SwitchControlsAnimationPanel.OnCompleteCallback += OnSwitchControlsPanelAnimationComplete;
      }

      m_SwichControlsDelayTimer.m_OnDone += OnSwitchControlsDelayTimerDone;

      // Sets the switch button's sprites to match the stored side preference before the menu is
      // first shown.
      SwitchControlButtonSprite();
    }
    else
    {
      m_SingleplayerContainer.SetActive( false );
    }

    // Init always leaves the menu hidden; Show opens it.
    Hide();
  }

  public void CleanUp()
  {
    m_OnResumeAction = null;
    m_OnRestartAction = null;
    m_OnCharacterSelectAction = null;

    if ( m_PauseResumeButtonMP != null )
    {
      m_PauseResumeButtonMP.ButtonFiredResponse -= OnResumeButtonFired;
    }

    if ( m_PauseRestartButtonMP != null )
    {
      m_PauseRestartButtonMP.ButtonFiredResponse -= OnRestartButtonFired;
    }

    if ( m_PauseCharacterSelectButtonMP != null )
    {
      m_PauseCharacterSelectButtonMP.ButtonFiredResponse -= OnCharacterSelectButtonFired;
    }

    if ( m_PauseResumeButtonSP != null )
    {
      m_PauseResumeButtonSP.ButtonFiredResponse -= OnResumeButtonFired;
    }

    if ( m_PauseRestartButtonSP != null )
    {
      m_PauseRestartButtonSP.ButtonFiredResponse -= OnRestartButtonFired;
    }

    if ( m_PauseCharacterSelectButtonSP != null )
    {
      m_PauseCharacterSelectButtonSP.ButtonFiredResponse -= OnCharacterSelectButtonFired;
    }

    if ( m_PauseSwitchControlsButtonSP != null )
    {
      m_PauseSwitchControlsButtonSP.ButtonFiredResponse -= OnSwitchControlsButtonFired;
    }

    m_SwichControlsDelayTimer.Stop();
    m_SwichControlsDelayTimer.m_OnDone -= OnSwitchControlsDelayTimerDone;
  }
  
  /// <summary>
  /// Only the outer container is toggled; the mode-specific container chosen in Init stays as set.
  /// </summary>
  public void Show()
  {
    m_IsActive = true;
    m_Container.gameObject.SetActive( true );
  }

  public void Hide()
  {
    m_IsActive = false;
    m_Container.gameObject.SetActive( false );
  }

  /// <summary>
  /// Toggles m_IsEnabled on every assigned button of both sets, whether or not it is visible.
  /// </summary>
  public void SetButtonsEnabled( bool enabled )
  {
    if ( m_PauseResumeButtonMP != null )
    {
      m_PauseResumeButtonMP.m_IsEnabled = enabled;
    }

    if ( m_PauseRestartButtonMP != null )
    {
      m_PauseRestartButtonMP.m_IsEnabled = enabled;
    }

    if ( m_PauseCharacterSelectButtonMP != null )
    {
      m_PauseCharacterSelectButtonMP.m_IsEnabled = enabled;
    }

    if ( m_PauseResumeButtonSP != null )
    {
      m_PauseResumeButtonSP.m_IsEnabled = enabled;
    }

    if ( m_PauseRestartButtonSP != null )
    {
      m_PauseRestartButtonSP.m_IsEnabled = enabled;
    }

    if ( m_PauseCharacterSelectButtonSP != null )
    {
      m_PauseCharacterSelectButtonSP.m_IsEnabled = enabled;
    }

    if ( m_PauseSwitchControlsButtonSP != null )
    {
      m_PauseSwitchControlsButtonSP.m_IsEnabled = enabled;
    }
  }

  /// <summary>
  /// Forwards the press; nothing happens when no owner callback is set.
  /// </summary>
  protected void OnResumeButtonFired()
  {
    if ( m_OnResumeAction != null )
    {
      m_OnResumeAction();
    }
  }

  protected void OnRestartButtonFired()
  {
    if ( m_OnRestartAction != null )
    {
      m_OnRestartAction();
    }
  }

  protected void OnCharacterSelectButtonFired()
  {
    if ( m_OnCharacterSelectAction != null )
    {
      m_OnCharacterSelectAction();
    }
  }

  protected void OnSwitchControlsButtonFired()
  {
    PlaySwitchControlsAnimation();
  }

  private void PlaySwitchControlsAnimation()
  {
    // Re-entry guard; it is cleared in OnSwitchControlsAnimationDone.
    if ( m_IsSwitchingControls )
    {
      return;
    }

    m_IsSwitchingControls = true;

    m_SwitchPanelContainer.gameObject.SetActive( true );

    // The acceleration stat comes from the human train: the left one if it is human, otherwise the
    // right one.
    int accelerationStat = GameSceneServices.Instance.RaceController.TrainControllerLeft.IsHuman ?
      GameSceneServices.Instance.RaceController.TrainControllerLeft.EngineRacingStats.AccelerationStat :
      GameSceneServices.Instance.RaceController.TrainControllerRight.EngineRacingStats.AccelerationStat;

    m_SwitchControlsAccelerationButton.Init( accelerationStat );

    // The panel is placed and scaled over the opposite side's PlayerControls: the right side's
    // when the left train is human, the left side's otherwise.
    PlayerControls currentPlayerControls = GameSceneServices.Instance.RaceController.TrainControllerLeft.IsHuman ?
      GameSceneServices.Instance.RaceController.TrainControllerRight.PlayerRaceUI.PlayerControls :
      GameSceneServices.Instance.RaceController.TrainControllerLeft.PlayerRaceUI.PlayerControls;

    m_SwitchPanelContainer.transform.position = currentPlayerControls.transform.position;
    m_SwitchPanelContainer.transform.localScale = currentPlayerControls.transform.localScale;

    m_SwitchControlsAnimationPanel.Show();

    // The owner is notified as the animation starts, not when it ends.
    if ( m_OnSwitchControlsAction != null )
    {
      m_OnSwitchControlsAction();
    }
  }

  private void OnSwitchControlsAnimationDone()
  {
    m_SwitchPanelContainer.gameObject.SetActive( false );
    m_IsSwitchingControls = false;
    SwitchControlButtonSprite();
  }

  private void OnSwitchControlsPanelAnimationComplete( bool isHidden, EliteUIPanel panel )
  {
    // The panel reports both ends of its animation: after showing, it starts the delay timer;
    // after hiding, it finishes the switch.
    if ( isHidden )
    {
      OnSwitchControlsAnimationDone();
    }
    else
    {
      m_SwichControlsDelayTimer.Start();
    }
  }

  private void OnSwitchControlsDelayTimerDone()
  {
    m_SwitchControlsAnimationPanel.Hide();
  }

  private void SwitchControlButtonSprite()
  {
    // When SwitchPlayerSideEnabled is true the Righty pair is used, otherwise the Lefty pair. Both
    // the shown sprite and the up/down names are set, so later presses keep the matching pair.
    if ( GGTUserPreferences.SwitchPlayerSideEnabled )
    {
      m_PauseSwitchControlsButtonSP.SwitchSprite( SWITCH_RIGHTY_UP_NAME );
      m_PauseSwitchControlsButtonSP.m_ButtonUpSpriteName = SWITCH_RIGHTY_UP_NAME;
      m_PauseSwitchControlsButtonSP.m_ButtonDownSpriteName = SWITCH_RIGHTY_PRESS_NAME;
    }
    else
    {
      m_PauseSwitchControlsButtonSP.SwitchSprite( SWITCH_LEFTY_UP_NAME );
      m_PauseSwitchControlsButtonSP.m_ButtonUpSpriteName = SWITCH_LEFTY_UP_NAME;
      m_PauseSwitchControlsButtonSP.m_ButtonDownSpriteName = SWITCH_LEFTY_PRESS_NAME;
    }
  }

  #endregion
}
