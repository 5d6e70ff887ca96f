/*
 * Runs the main menu screen. On load it hooks up the menu buttons, scales them on iPhone, and then
 * takes one of two paths: it plays an intro where the two player icons fly in, collide with a
 * flash and sparks, and settle at their anchors, or it goes straight to the finished state.
 * IntroFinished clears the intro flag in the game status service, starts the idle hints, runs a
 * one-time migration of saved ad settings, and may show a returning-user popup or an interstitial
 * depending on the previous view. Every destination button stores a flow action in
 * m_NextFlowLocation and runs the outro, whose completion triggers that action (through a buffer
 * scene on low-end devices). OnDestroy unhooks the handlers and kills the tweens, so no callback
 * runs on a destroyed view.
 */
using TelraTia.MoreApps;
using TelraTia.Settings.Configurations;
using Landano.Advertisements;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

[FlowAction("MAIN_MENU")]
public class MainMenuView : View
{
    /// <summary>
    /// Keys looked up in SaveManager and UserPreferences. The string values, not the constant
    /// names, are what is stored, so changing a value makes the code stop finding data saved under
    /// the old key. The two returning-user keys are only checked for presence, never read for their
    /// value.
    /// </summary>
    public static class SaveManagerKeys
    {
        public const string FIRST_LAUNCH_SINCE_UPDATE_2_0_KEY = "FIRST_LAUNCH_SINCE_UPDATE_2_0";
        public const string IS_RETURNING_USER_SINGLE_PLAYER_KEY = "NEXT_OPPONENT_SAVE_KEY";
        public const string IS_RETURNING_USER_TWO_PLAYER_KEY = "TWO_PLAYER_NEXT_TRACK_KEY";
        public const string ADVERTISEMENT_HELPER_PROMO_TOGGLE_KEY_1_4_TO_2_0 = "AdvertisementPromoKey";
        public const string CHARBOOST_PROMO_POPUP_KEY_1_4_TO_2_0             = "PromoPopup";
        public const string LEGACY_ADVERTISEMENTS_ENABLED = "isAdvertisementEnabled";
    }

    /// <summary>
    /// These sprite names replace the two-player button's up and down sprites when that mode is
    /// locked, so pressing the button keeps the locked look.
    /// </summary>
    private const string TWO_PLAYERS_LOCKED_SPRITE_NAME                    = "TwoPlayersSelect_Locked";
    private const string TWO_PLAYERS_LOCKED_SPRITE_NAME_PRESSED            = "TwoPlayersSelect_Locked_Press";
    private const float      CARD_COLLECTION_HINT_CYCLE_WAIT       = 2.0f;
    /// <summary>
    /// The hint timer fires PlayerOneHintAnimation after this wait. Player two's hint then restarts
    /// the timer, so the hints repeat every 15 seconds plus the punch durations while they are
    /// enabled.
    /// </summary>
    private const float      MAIN_MENU_ICONS_HINT_CYCLE_WAIT       = 15.0f;               //If the user is idle for this time then play the hint animations

    private const float      ELITE_PANEL_ANIMATION_DURATION        = 0.5f;

    /// <summary>
    /// Timings of the intro timeline built in PlayerIconsAnimation: a 0.25 s lead-in, a 0.8 s
    /// approach, and a 0.25 s tail before IntroFinished.
    /// </summary>
    private const float      PLAYER_ICONS_CLASH_START_DELAY        = 0.25f;
    private const float      PLAYER_ICONS_CLASH_AFTER_DELAY        = 2.0f;
    private const float      PLAYER_ICONS_CLASH_DURATION           = 0.8f;
    /// <summary>
    /// Squash-and-stretch factors. The icons start at height times 0.7. At impact they become width
    /// times 0.7 and height times 1.05, and they then return to their base scale.
    /// </summary>
    private const float      PLAYER_ICONS_CLASH_DEFORM_RATIO_MIN   = 0.7f;
    private const float      PLAYER_ICONS_CLASH_DEFORM_RATIO_MAX   = 1.05f;
    private const float      PLAYER_ICONS_CLASH_DEFORM_DURATION    = 0.7f;
    /// <summary>
    /// Used as a world x position in DOMove. On iPad, P1 flies to x = -165 and P2 to x = +165.
    /// </summary>
    private const float      PLAYER_ICONS_CLASH_DISTANCE_IPAD      = 165.0f;              //Overlap at intro time in pixels
    private const float      PLAYER_ICONS_CLASH_DISTANCE_IPHONE    = 185.0f;              //Overlap at intro time in pixels
    /// <summary>
    /// After impact each icon backs off by this amount. On iPad, P1 goes from -165 to -135 and P2
    /// from 165 to 135.
    /// </summary>
    private const float      PLAYER_ICONS_CLASH_MOMENTUM_DISTANCE  = 30;                  //Overlap Distance pushback after crash

    private const float      WHITE_FLASH_ALHPA_MAX                 = 0.65f;
    /// <summary>
    /// At the clash the flash alpha is set straight to this value, and the settle tween then fades
    /// it to WHITE_FLASH_ALHPA_MIN.
    /// </summary>
    private const float      WHITE_FLASH_ALHPA_MEDIUM              = 0.3f;
    private const float      WHITE_FLASH_ALHPA_MIN                 = 0.0f;
    private const float      WHITE_FLASH_FADE                      = 1.0f;

    /// <summary>
    /// Duration of the outro move that sends both icons back to their hidden anchors before the
    /// next flow action fires.
    /// </summary>
    private const float      MAIN_MENU_OUTRO_TIMER                 = 0.5f;


    //Debug
    [SerializeField]
    [Header("Debug Button")]
    protected UIButton      m_ForceCardUpgradeButton    = null;

    [Header("UI Components")]
    [SerializeField]
    protected UIButton      m_CardsCollectionButton     = null;
    [SerializeField]
    protected UIButton      m_OnePlayerButton           = null;
    [SerializeField]
    protected UIButton      m_TwoPlayerButton           = null;
    [SerializeField]
    protected GameObject    m_TwoPlayerAnimatedVisual   = null;
    [SerializeField]
    protected UIButton      m_StoreButton               = null;
    [SerializeField]
    protected UIButton      m_SettingsButton            = null;

    //Inactive Hints
    [Header("Inactive Hints")]
    [SerializeField]
    protected float         m_ButtonAnimationDuration   = 1.5f;
    [SerializeField]
    protected float         m_ButtonAnimationDelay      = 1.0f;
    [SerializeField]
    protected float         m_ButtonAnimationScale      = 1.1f;
    [SerializeField]
    protected float         m_ButtonAnimationRebound    = 0.5f;
    [SerializeField]
    protected bool          m_HintAnimation             = true;
    private   Tweener       m_PlayerOneInactiveHintTweener;
    private   Tweener       m_PlayerTwoInactiveHintTweener;

    /// <summary>
    /// The timer only advances through Update(). Its completion callback is set in OnViewLoaded,
    /// and it is started in IntroFinished and again after each player-two hint.
    /// </summary>
    private   Timer         m_HintTimer = new Timer(MAIN_MENU_ICONS_HINT_CYCLE_WAIT, false);

    [Header("Card Collection Hint")]
    [SerializeField]
    private GGTCardCollectionHint  m_CardCollectionHint = null;

    [Header("Intro Animation")]
    [SerializeField]
    protected GameObject                m_TouchBlocker                          = null;
    [SerializeField]
    private Transform                   m_PlayerOneShownAnchor                  = null;
    [SerializeField]
    private Transform                   m_PlayerOneHiddenAnchor                 = null;
    [SerializeField]
    private Transform                   m_PlayerTwoShownAnchor                  = null;
    [SerializeField]
    private Transform                   m_PlayerTwoHiddenAnchor                 = null;
    /// <summary>
    /// Applied in UIElementsAdjustments before the icon base scales are captured. This means the
    /// intro's scale restore returns the icons to the enlarged iPhone size.
    /// </summary>
    [SerializeField]
    private float                       m_IPhoneScaling                         = 1.1f;   //Multiplier scale for iPhone to compensate for it's width limitation
    [SerializeField]
    private ParticleSystem              m_ClashSparks                           = null;
    [SerializeField]
    private MeshRenderer                m_WhiteFlashMeshRenderer                = null;
    [SerializeField]
    private List<EliteUIPanel>          m_IntroElitePanels                      = new List<EliteUIPanel>();
    /// <summary>
    /// OnViewLoaded overwrites this value from GameStatusService.PlayMainMenuIntroAnimation. An
    /// inspector value or a PlayIntro assignment made before load therefore does not survive
    /// loading.
    /// </summary>
    [SerializeField]
    private bool                        m_PlayIntro                             = true;
    private Transform                   m_P1Transform;
    private Transform                   m_P2Transform;
    /// <summary>
    /// Captured in UIElementsAdjustments. They stay zero until then, and the intro and clash tweens
    /// scale relative to them.
    /// </summary>
    private Vector3                     m_P1BaseScale                           = Vector3.zero;
    private Vector3                     m_P2BaseScale                           = Vector3.zero;
    private Tweener                     m_WhiteFlashStartTweener;
    private Sequence                    m_IntroPlayerIconAnimationSequence;
    /// <summary>
    /// A runtime-created copy of the flash material that this view owns. OnDestroy destroys it
    /// explicitly, because Unity does not free runtime materials along with their GameObject.
    /// </summary>
    private Material                    m_CacheWhiteFlashMaterial;
    private Sequence                    m_OutroPlayerIconAnimationSequence;
    /// <summary>
    /// An empty value means no destination has been chosen, and MainMenuOutroComplete then does
    /// nothing.
    /// </summary>
    private string                      m_NextFlowLocation                      = string.Empty;

    [Header("Audio")]
    [SerializeField]
    private AudioClip                   m_PreClashSFX                           = null;
    [SerializeField]
    private AudioClip                   m_ClashSFX                              = null;
    [SerializeField]
    private AudioClip                   m_MainMenuMusic                         = null;

    /// <summary>
    /// To be used by external calls to determine if the MainMenuView plays intro animations and cinematics or not
    /// </summary>
    public bool PlayIntro
    {
        get
        {
            return m_PlayIntro;
        }
        set
        {
            m_PlayIntro = value;
        }
    }

    /// <summary>
    /// Instantiates the character prefabs and acquires all the needed character data.
    /// Sets the main menu button event callbacks.
    /// </summary>
    /// <param name="parameters"></param>
    public override void OnViewLoaded( Dictionary<string, object> parameters )
    {
        base.OnViewLoaded( parameters );

        if ( !MoreAppsManager.IsInstanceNull )
        {
            MoreAppsManager.Instance.OnMoreAppsFinished += OnMoreAppsClosed;
            MoreAppsManager.Instance.OnMoreAppsOpening += OnMoreAppsOpening;
        }

        //stop any currently playing VOs
        VOController.StopAllVoiceOvers();
        // The intro plays only while the game status flag is set. IntroFinished clears that flag,
        // so later loads of the menu skip the intro.
        m_PlayIntro = ApplicationServices.Instance.GameStatusService.PlayMainMenuIntroAnimation;

        if ( m_PlayIntro )
        {
            VOController.PlayVoiceOverQueuedOnce( "TITLESCREEN_ACCESSED" );
            ApplicationServices.Instance.CharactersService.CharacterDatas.SetAllCharacterCustomUserProperties();
        }

        // Resets the mode on every visit. Each destination handler sets the mode it needs before
        // the outro.
        ApplicationServices.Instance.GameStatusService.GameMode = GameEnums.eGameModes.NONE;

        // Avoids restarting the menu music when some track is already playing.
        if ( m_MainMenuMusic != null && !AudioManager.Instance.IsPlayingMusic )
        {
            ApplicationServices.Instance.AudioService.PlayMusic( m_MainMenuMusic );
        }

        if ( m_CardsCollectionButton != null )
        {
            m_CardsCollectionButton.ButtonFiredResponse += OnCardsCollectionButtonFired;
        }

        if ( m_OnePlayerButton != null )
        {
            m_OnePlayerButton.ButtonFiredResponse += OnOnePlayerButtonFired;
        }

        if ( m_TwoPlayerButton != null )
        {
            m_TwoPlayerButton.ButtonFiredResponse += OnTwoPlayerButtonFired;

            // Locked state: the button stays clickable but shows locked sprites and hides its
            // animated visual. OnTwoPlayerButtonFired repeats the same test to decide between the
            // lock popup and the normal flow.
            if (ABTestConfiguration.TWO_PLAYERS_LOCKED && !LorvoliaStoreUtility.HasUserPurchasedTrain)
            {
                m_TwoPlayerButton.SwitchSprite(TWO_PLAYERS_LOCKED_SPRITE_NAME);
                m_TwoPlayerButton.m_ButtonUpSpriteName = TWO_PLAYERS_LOCKED_SPRITE_NAME;
                m_TwoPlayerButton.m_ButtonDownSpriteName = TWO_PLAYERS_LOCKED_SPRITE_NAME_PRESSED;
                m_TwoPlayerAnimatedVisual.SetActive(false);
            }
        }

        if ( m_StoreButton != null )
        {
            // The store button is hooked up only when ApplicationServices exists and allows a
            // store. Otherwise the button is hidden rather than left without a handler.
            if ( !ApplicationServices.IsInstanceNull && ApplicationServices.Instance.ShowStoreButton )
            {
                m_StoreButton.ButtonFiredResponse += OnStoreButtonFired;
            }
            else
            {
                m_StoreButton.gameObject.SetActive( false );
            }
        }

        if ( m_SettingsButton != null )
        {
            m_SettingsButton.ButtonFiredResponse += OnSettingsButtonFired;
        }

        if ( m_CardCollectionHint != null )
        {
            m_CardCollectionHint.Init( CARD_COLLECTION_HINT_CYCLE_WAIT );
        }

        if ( m_HintTimer != null )
        {
            // Links the idle cycle: when the timer runs out, player one's punch hint starts, which
            // then chains into player two's.
            m_HintTimer.m_OnDone = PlayerOneHintAnimation;
        }

        // Order matters. UIElementsAdjustments sets m_P1Transform, m_P2Transform and the base
        // scales, all of which StartIntro and the intro tweens dereference right away.
        UIElementsAdjustments();
        StartIntro();

    //PackManager Telemetry
    if (!SaveManager.Instance.Load("TELEMETRY_FTUX_STARTED", false))
        {
            // Sent only while the TELEMETRY_FTUX_STARTED flag is missing or false. Saving true
            // afterwards keeps it from being sent again on later loads.
            Telemetry.FTUX_Solo_Started();
            SaveManager.Instance.Save("TELEMETRY_FTUX_STARTED", true);
        }
}

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Mirrors the subscriptions made in OnViewLoaded, so the More Apps manager, which outlives
        // this view, does not call back into a destroyed object.
        if ( !MoreAppsManager.IsInstanceNull )
        {
            MoreAppsManager.Instance.OnMoreAppsFinished -= OnMoreAppsClosed;
            MoreAppsManager.Instance.OnMoreAppsOpening -= OnMoreAppsOpening;
        }

        if ( m_CardsCollectionButton != null )
        {
            m_CardsCollectionButton.ButtonFiredResponse -= OnCardsCollectionButtonFired;
        }

        if ( m_OnePlayerButton != null )
        {
            m_OnePlayerButton.ButtonFiredResponse -= OnOnePlayerButtonFired;
        }

        if ( m_TwoPlayerButton != null )
        {
            m_TwoPlayerButton.ButtonFiredResponse -= OnTwoPlayerButtonFired;
            m_TwoPlayerButton.ButtonFiredResponse -= OnStoreButtonFired;
        }

        if ( m_StoreButton != null )
        {
            m_StoreButton.ButtonFiredResponse -= OnStoreButtonFired;
        }

        if ( m_SettingsButton != null )
        {
            m_SettingsButton.ButtonFiredResponse -= OnSettingsButtonFired;
        }

        if ( m_HintTimer != null )
        {
            // The tweens below are killed so that their completion callbacks (IntroFinished,
            // MainMenuOutroComplete, the hint chain) cannot fire after destruction.
            m_HintTimer.Stop();
        }

        if ( m_PlayerOneInactiveHintTweener != null )
        {
            m_PlayerOneInactiveHintTweener.Kill();
            m_PlayerOneInactiveHintTweener = null;
        }

        if ( m_PlayerTwoInactiveHintTweener != null )
        {
            m_PlayerTwoInactiveHintTweener.Kill();
            m_PlayerTwoInactiveHintTweener = null;
        }

        if (m_IntroPlayerIconAnimationSequence != null)
        {
            m_IntroPlayerIconAnimationSequence.Kill();
            m_IntroPlayerIconAnimationSequence = null;
        }

        if (m_OutroPlayerIconAnimationSequence != null)
        {
            m_OutroPlayerIconAnimationSequence.Kill();
            m_OutroPlayerIconAnimationSequence = null;
        }

        if (m_WhiteFlashStartTweener != null)
        {
            m_WhiteFlashStartTweener.Kill();
            m_WhiteFlashStartTweener = null;
        }

        if ( m_ClashSparks != null )
        {
            m_ClashSparks.Stop( true );
        }

        if (m_CacheWhiteFlashMaterial != null)
        {
            // Frees the material created in StartIntro.
            GameObject.Destroy(m_CacheWhiteFlashMaterial);
            m_CacheWhiteFlashMaterial = null;
        }
    }

    /// <summary>
    /// Each destination handler follows the same pattern: telemetry, game mode, flow action name,
    /// then the outro. The action only fires once the outro finishes.
    /// </summary>
    protected void OnCardsCollectionButtonFired()
    {
        Telemetry.MainMenu_Collection_Tapped();
        ApplicationServices.Instance.GameStatusService.GameMode = GameEnums.eGameModes.CARD_COLLECTION;
        m_NextFlowLocation = "GO_TO_CARD_COLLECTION";
        MainMenuOutro();
    }

    protected void OnOnePlayerButtonFired()
    {
        Telemetry.MainMenu_Solo_Tapped();
        ApplicationServices.Instance.GameStatusService.GameMode = GameEnums.eGameModes.SINGLE_PLAYER;
        m_NextFlowLocation = "GO_TO_PLAYER_SELECTION";
        MainMenuOutro();
    }

    protected void OnTwoPlayerButtonFired()
    {
        Telemetry.MainMenu_Multi_Tapped();
        // Locked path: the lock popup opens additively with no outro and no change of game mode.
        // The voice line plays at most once per session, because it is recorded as played right
        // after the check passes.
        if (ABTestConfiguration.TWO_PLAYERS_LOCKED && !LorvoliaStoreUtility.HasUserPurchasedTrain)
        {
            FlowManager.Instance.TriggerAction("GO_TO_TWO_PLAYER_LOCKED_POPUP", null, null, LoadSceneMode.Additive);
            if (ApplicationServices.Instance.AudioService.CanPlayOncePerSessionVO("TITLESCREEN_MULTI_LOCKED_ALT"))
            {
                VOController.PlayVoiceOverQueuedOnce("TITLESCREEN_MULTI_LOCKED_ALT");
                ApplicationServices.Instance.AudioService.AddToOncePerGameSessionVOs("TITLESCREEN_MULTI_LOCKED_ALT");
            }
        }
        else
        {
            ApplicationServices.Instance.GameStatusService.GameMode = GameEnums.eGameModes.TWO_PLAYERS;
            m_NextFlowLocation = "GO_TO_TWO_PLAYER_SELECTION";
            MainMenuOutro();
        }
    }

    protected void OnStoreButtonFired()
    {
        m_NextFlowLocation = "GO_TO_STORE";
        MainMenuOutro();
    }

    protected void OnSettingsButtonFired()
    {
        m_NextFlowLocation = "GO_TO_SETTINGS";
        MainMenuOutro();
    }

    /// <summary>
    /// Debug-only handler, hooked up in IntroFinished. It opens card evolution additively with the
    /// Force_Upgrade parameter set to true.
    /// </summary>
    protected void OnForceUpgradePayoffButton()
    {
        Dictionary<string,object> parameters = new Dictionary<string, object>();
        parameters.Add("Force_Upgrade", true);
        FlowManager.Instance.TriggerAction("GO_TO_CARD_EVOLUTION", parameters, null, LoadSceneMode.Additive);
    }

    /// <summary>
    /// Prepares the white flash and the player icons, then initiates the intro anim.
    /// </summary>
    protected void StartIntro()
    {
        if ( m_TouchBlocker != null )
        {
            // The blocker absorbs input only while the intro runs. IntroFinished turns it off
            // again.
            m_TouchBlocker.SetActive( m_PlayIntro );
        }

        if ( m_WhiteFlashMeshRenderer != null )
        {
            // The renderer is given its own material copy so that the alpha fades below affect
            // only this flash.
            m_CacheWhiteFlashMaterial = new Material(m_WhiteFlashMeshRenderer.material);
            m_WhiteFlashMeshRenderer.material = m_CacheWhiteFlashMaterial;

            if (m_PlayIntro)
            {
                m_WhiteFlashMeshRenderer.enabled = true;
                // Fades the flash from its current alpha to zero over one second. This runs
                // alongside the icon timeline.
                m_WhiteFlashStartTweener = m_WhiteFlashMeshRenderer.material.DOFade(0.0f, WHITE_FLASH_FADE);
            }
        }

        if ( m_PlayIntro )
        {
            // The icons are reparented to the hidden anchors with zero local position, so each one
            // starts exactly at its anchor, squashed to 70% of its base height.
            m_P1Transform.SetParent( m_PlayerOneHiddenAnchor );
            m_P1Transform.localPosition = Vector3.zero;
            m_P1Transform.localScale = new Vector3( m_P1BaseScale.x, m_P1BaseScale.y * PLAYER_ICONS_CLASH_DEFORM_RATIO_MIN, m_P1BaseScale.z );
        
            m_P2Transform.SetParent( m_PlayerTwoHiddenAnchor );
            m_P2Transform.localPosition = Vector3.zero;
            m_P2Transform.localScale = new Vector3( m_P2BaseScale.x, m_P2BaseScale.y * PLAYER_ICONS_CLASH_DEFORM_RATIO_MIN, m_P2BaseScale.z );

            PlayerIconsAnimation();
        }
        else
        {
            // Without an intro, the elite panels appear instantly (duration 0), and IntroFinished
            // runs at once on the same call path.
            ShowElitePanelButtons(m_PlayIntro);
            IntroFinished();
        }
    }

    /// <summary>
    /// Plays the intro sequence in which the player icons clash and settle at their shown anchors.
    /// </summary>
    protected void PlayerIconsAnimation()
    {
        // Killing any running sequence prevents two timelines from driving the same transforms.
        if (m_IntroPlayerIconAnimationSequence != null)
        {
            m_IntroPlayerIconAnimationSequence.Kill();
        }

        // Any device type other than iPad uses the iPhone distance.
        float overlapDistance = (GenericFunctions.DeviceType == GameEnums.eDeviceType.IPAD) ? PLAYER_ICONS_CLASH_DISTANCE_IPAD : PLAYER_ICONS_CLASH_DISTANCE_IPHONE;

        if (m_PreClashSFX != null)
        {
            AudioManager.Instance.PlaySFX(m_PreClashSFX);
        }

        m_IntroPlayerIconAnimationSequence = DOTween.Sequence();
        // Timeline, about 1.82 s in total. First a 0.25 s wait. Then a 0.8 s InExpo approach to
        // ±overlapDistance, where the end of P2's move fires OnMenuIconsClash. Next a 0.12 s
        // bounce back by 30 units with the squash. After that a 0.4 s OutBack move to the shown
        // anchors, which restores the base scales and fades the flash to zero. A final 0.25 s wait
        // precedes IntroFinished. Every move keeps the icon's current z.
        m_IntroPlayerIconAnimationSequence
            .PrependInterval            (PLAYER_ICONS_CLASH_START_DELAY)
            .Append                     (m_P1Transform.DOMove(new Vector3(-overlapDistance, 0.0f, m_P1Transform.position.z), PLAYER_ICONS_CLASH_DURATION).SetEase(Ease.InExpo))
            .Join                       (m_P2Transform.DOMove(new Vector3(overlapDistance, 0.0f, m_P2Transform.position.z), PLAYER_ICONS_CLASH_DURATION).SetEase(Ease.InExpo).OnComplete(OnMenuIconsClash))
            .Append                     (m_P1Transform.DOMove(new Vector3(-overlapDistance + PLAYER_ICONS_CLASH_MOMENTUM_DISTANCE, 0.0f, m_P1Transform.position.z), 0.12f).SetEase(Ease.OutExpo))
            .Join                       (m_P2Transform.DOMove(new Vector3(overlapDistance - PLAYER_ICONS_CLASH_MOMENTUM_DISTANCE, 0.0f, m_P2Transform.position.z), 0.12f).SetEase(Ease.OutExpo))
            .Join                       (m_P1Transform.DOScale(new Vector3(m_P1BaseScale.x * PLAYER_ICONS_CLASH_DEFORM_RATIO_MIN, m_P1BaseScale.y * PLAYER_ICONS_CLASH_DEFORM_RATIO_MAX, m_P1BaseScale.z), 0.12f).SetEase(Ease.OutExpo))
            .Join                       (m_P2Transform.DOScale(new Vector3(m_P2BaseScale.x * PLAYER_ICONS_CLASH_DEFORM_RATIO_MIN, m_P2BaseScale.y * PLAYER_ICONS_CLASH_DEFORM_RATIO_MAX, m_P2BaseScale.z), 0.12f).SetEase(Ease.OutExpo))
            .AppendCallback             ( () => 
                                        {
                                            // Runs after the bounce, about 1.17 s in (0.25 + 0.8 +
                                            // 0.12), just as the icons start moving to their shown
                                            // anchors.
                                            if ( m_ClashSFX != null )
                                            {
                                                AudioManager.Instance.PlaySFX( m_ClashSFX );
                                            }
                                        } )
            .Append                     (m_P1Transform.DOMove(new Vector3( m_PlayerOneShownAnchor.position.x, m_PlayerOneShownAnchor.position.y, m_P1Transform.position.z ), 0.4f).SetEase(Ease.OutBack))
            .Join                       (m_P2Transform.DOMove(new Vector3( m_PlayerTwoShownAnchor.position.x, m_PlayerTwoShownAnchor.position.y, m_P2Transform.position.z ), 0.4f).SetEase(Ease.OutBack))
            .Join                       (m_P1Transform.DOScale(new Vector3(m_P1BaseScale.x, m_P1BaseScale.y, m_P1BaseScale.z), 0.4f).SetEase(Ease.OutBack))
            .Join                       (m_P2Transform.DOScale(new Vector3(m_P2BaseScale.x, m_P2BaseScale.y, m_P2BaseScale.z), 0.4f).SetEase(Ease.OutBack))
            .Join                       (m_WhiteFlashMeshRenderer.material.DOFade(WHITE_FLASH_ALHPA_MIN, 0.4f).SetEase(Ease.OutBack))
            .AppendInterval             (PLAYER_ICONS_CLASH_START_DELAY)
            .OnComplete                 (IntroFinished);
    }

    protected void IntroFinished()
    {
        // Clearing the flag makes the next load of this view skip the intro.
        ApplicationServices.Instance.GameStatusService.PlayMainMenuIntroAnimation = false;

        if ( m_TouchBlocker != null )
        {
            m_TouchBlocker.SetActive( false );
        }

        if ( m_WhiteFlashMeshRenderer != null )
        {
            m_WhiteFlashMeshRenderer.enabled = false;
        }

        MoreAppsManager.Instance.ShowMoreAppsButton("MainMenu", "Prefabs/MoreApps/MainMenu_MoreAppsAnchor");

        // The card collection hint takes priority. When cards need flipping it plays, and the idle
        // punch-hint cycle is turned off for this visit.
        if ( m_CardCollectionHint != null && ApplicationServices.Instance.GameStatusService.TrainCollection.CardsNeedFlipping())
        {
          m_CardCollectionHint.PlayHint( true );
            m_HintAnimation = false;
        }

        if ( m_HintAnimation )
        {
            m_HintTimer.Start();
        }

        bool triggerReturningUserPopup = true;
        // Only the key's presence is checked, not its value. The block therefore runs once, and
        // the key is saved on its first line.
        bool firstLaunchSinceUpdate2 = !SaveManager.Instance.ContainsKey(SaveManagerKeys.FIRST_LAUNCH_SINCE_UPDATE_2_0_KEY);

        if (firstLaunchSinceUpdate2)
        {
            SaveManager.Instance.Save(SaveManagerKeys.FIRST_LAUNCH_SINCE_UPDATE_2_0_KEY, true);
            TransferAdvertisementPopupSetting();
            // TriggerReturningUserPopup returns true when it opened the popup, and the
            // interstitial is then skipped. Example: a first launch by a paid user who has either
            // returning-user key shows the popup with no ad. Any other case falls through to
            // TriggerAdvertisement.
            triggerReturningUserPopup = !TriggerReturningUserPopup();
        }

        if (triggerReturningUserPopup)
        {
            TriggerAdvertisement();
        }
        if (m_ForceCardUpgradeButton != null)
        {
            m_ForceCardUpgradeButton.ButtonFiredResponse += OnForceUpgradePayoffButton;
        }
    }

    protected void MainMenuOutro()
    {
        if ( m_TouchBlocker != null )
        {
            // Blocks further taps during the outro, so a second button press cannot overwrite
            // m_NextFlowLocation or start a second outro.
            m_TouchBlocker.SetActive( true );
        }

        HideElitePanelButtons();

        // Both icons take 0.5 s (InExpo) to reach their hidden anchors. The completion callback is
        // attached to P2's tween, which ends at the same moment as P1's.
        m_OutroPlayerIconAnimationSequence = DOTween.Sequence();
        m_OutroPlayerIconAnimationSequence
            .Append(m_P1Transform.DOMove(m_PlayerOneHiddenAnchor.position, MAIN_MENU_OUTRO_TIMER).SetEase(Ease.InExpo))
            .Join(m_P2Transform.DOMove(m_PlayerTwoHiddenAnchor.position, MAIN_MENU_OUTRO_TIMER).SetEase(Ease.InExpo).OnComplete(MainMenuOutroComplete));

        MoreAppsManager.Instance.HideMoreAppsButtonImmediately(true);
    }

    protected void MainMenuOutroComplete()
    {
        if ( m_NextFlowLocation != string.Empty )
        {
            // On low-end devices the action is routed through WaitAndLaunch and the buffer flow.
            // Otherwise the action is triggered additively right away.
            if ( IsLowEnd() )
            {
                StartCoroutine( WaitAndLaunch() );
            }
            else
            {
                FlowManager.Instance.TriggerAction( m_NextFlowLocation, null, null, LoadSceneMode.Additive );
            }
        }
    }

    /// <summary>
    /// Waits for end of frame and then relaunch the flow while keeping the main menu rendering camera disabled
    /// This allows for better control over game flow timings
    /// </summary>
    /// <returns></returns>
    protected IEnumerator WaitAndLaunch()
    {
        // Waits until the current frame finishes rendering before the cameras are switched off.
        yield return new WaitForEndOfFrame();

        CameraManager.Instance.MainCamera.enabled = false;
        CameraManager.Instance.GUICamera.enabled = false;
        // Once disabled, the cameras stop rendering on their own. This explicit call draws the GUI
        // camera one more time before the buffer flow loads.
        CameraManager.Instance.GUICamera.Render();

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        // The buffer flow receives the real destination under NEXT_ACTION.
        parameters.Add( "NEXT_ACTION", m_NextFlowLocation );

        FlowManager.Instance.TriggerAction( "GO_TO_BUFFER", parameters, null, LoadSceneMode.Additive );
    }

    protected void Update()
    {
        // The hint timer has no driver of its own and only counts down through this per-frame
        // call.
        m_HintTimer.Update();
    }

    protected void OnMoreAppsClosed()
    {
        // Undoes OnMoreAppsOpening: all five buttons are re-enabled and the touch limit goes back
        // from 1 to 5.
        m_SettingsButton.m_IsEnabled = true;
        m_StoreButton.m_IsEnabled = true;
        m_CardsCollectionButton.m_IsEnabled = true;
        m_OnePlayerButton.m_IsEnabled = true;
        m_TwoPlayerButton.m_IsEnabled = true;
        TouchManager.Instance.MaxTouchesCount = 5;
    }

    protected void OnMoreAppsOpening()
    {
        m_SettingsButton.m_IsEnabled = false;
        m_StoreButton.m_IsEnabled = false;
        m_CardsCollectionButton.m_IsEnabled = false;
        m_OnePlayerButton.m_IsEnabled = false;
        m_TwoPlayerButton.m_IsEnabled = false;
        TouchManager.Instance.MaxTouchesCount = 1;
    }

    protected override void OnFocusGain()
    {
        base.OnFocusGain();
        // Shows the More Apps button again with the same anchor IntroFinished uses whenever this
        // view regains focus.
        MoreAppsManager.Instance.ShowMoreAppsButton("MainMenu", "Prefabs/MoreApps/MainMenu_MoreAppsAnchor");
    }

    /// <summary>
    /// Plays the clash sparks, sets the white flash to medium and shows the elite panels
    /// </summary>
    private void OnMenuIconsClash()
    {
        if ( m_ClashSparks != null )
        {
            m_ClashSparks.Play();
        }

        if ( m_WhiteFlashMeshRenderer != null )
        {
            m_WhiteFlashMeshRenderer.enabled = true;
            // The alpha is set directly, with no tween, for an instant flash. The settle tween in
            // the intro sequence then fades it to zero.
            Color whiteFlashColor = m_WhiteFlashMeshRenderer.material.color;
            whiteFlashColor.a = WHITE_FLASH_ALHPA_MEDIUM;
            m_WhiteFlashMeshRenderer.material.color = whiteFlashColor;
        }

        // Only reached from the intro timeline, so m_PlayIntro is true here and the panels animate
        // over 1.0 s.
        ShowElitePanelButtons(m_PlayIntro);
    }

    private void ShowElitePanelButtons(bool isIntro)
    {
        for ( int i = 0; i < m_IntroElitePanels.Count; i++ )
        {
            // With the intro the duration is 0.5 × 2 = 1.0 s. Without it the duration is 0, so the
            // panels appear at once.
            m_IntroElitePanels[i].AnimationDuration = isIntro ? ELITE_PANEL_ANIMATION_DURATION * 2.0f : 0.0f;
            m_IntroElitePanels[i].Show( false, true);
        }
    }

    private void HideElitePanelButtons()
    {
        for ( int i = 0; i < m_IntroElitePanels.Count; i++ )
        {
            // Hiding uses 0.5 s, the same length as MAIN_MENU_OUTRO_TIMER, so the panels and icons
            // leave together.
            m_IntroElitePanels[i].AnimationDuration = ELITE_PANEL_ANIMATION_DURATION;
            m_IntroElitePanels[i].Hide(false, true);
        }
    }

    private void PlayerOneHintAnimation()
    {
        // The punch tween is created on first use and kept alive with SetAutoKill(false). Each
        // cycle then rewinds and replays it instead of building a new tween.
        if ( m_PlayerOneInactiveHintTweener == null )
        {
            m_PlayerOneInactiveHintTweener = m_OnePlayerButton.transform.DOPunchScale( new Vector3( m_ButtonAnimationScale, m_ButtonAnimationScale, 1.0f ), m_ButtonAnimationDuration, 2, m_ButtonAnimationRebound );
            m_PlayerOneInactiveHintTweener.SetAutoKill( false );
        }

        m_PlayerOneInactiveHintTweener.Rewind( true );
        // Chains player two's hint onto this tween's completion. OnComplete replaces any earlier
        // callback, so repeated cycles do not stack handlers.
        m_PlayerOneInactiveHintTweener.Play().OnComplete( PlayerTwoHintAnimation );
        VOController.PlayVoiceOver("TITLESCREEN_HINT", null, 30.0f, string.Empty, null);
    }

    private void PlayerTwoHintAnimation()
    {
        if ( m_PlayerTwoInactiveHintTweener == null )
        {
            m_PlayerTwoInactiveHintTweener = m_TwoPlayerButton.transform.DOPunchScale( new Vector3( m_ButtonAnimationScale, m_ButtonAnimationScale, 1.0f ), m_ButtonAnimationDuration, 2, m_ButtonAnimationRebound );
            m_PlayerTwoInactiveHintTweener.SetAutoKill( false );
        }

        m_PlayerTwoInactiveHintTweener.Rewind( true );
        // When player two's punch finishes, the idle timer restarts, which closes the hint loop.
        m_PlayerTwoInactiveHintTweener.Play().OnComplete( m_HintTimer.Start );
    }

    private void TriggerAdvertisement()
    {
        // Chooses an interstitial placement from the view shown just before this one. Launch-time
        // views use "Launch", and returns from selection or collection use "HomeButton". Any other
        // key shows nothing, and every case also requires ChartBoostEnabled.
        switch (FlowManager.Instance.LastActiveViewKey)
        {
            case "ADVERTISEMENT_WARNING":
                {
                    if ( ApplicationServices.Instance.ChartBoostEnabled )
                    {
                        AdvertisementHelper.ShowInterstitial("Launch");
                    }
                    break;
                }
            case "DIALOG_PROMPT":
                {
                    if ( ApplicationServices.Instance.ChartBoostEnabled )
                    {
                        AdvertisementHelper.ShowInterstitial("Launch");
                    }
                    break;
                }
            case "GAME_RELATED_INITIALIZER":
                {
                    if ( ApplicationServices.Instance.ChartBoostEnabled )
                    {
                        AdvertisementHelper.ShowInterstitial("Launch");
                    }
                    break;
                }
            case "PLAYER_SELECTION":
                {
                    if ( ApplicationServices.Instance.ChartBoostEnabled )
                    {
                        AdvertisementHelper.ShowInterstitial("HomeButton");
                    }
                    break;
                }
            case "TWO_PLAYER_SELECTION":
                {
                    if ( ApplicationServices.Instance.ChartBoostEnabled )
                    {
                        AdvertisementHelper.ShowInterstitial("HomeButton");
                    }
                    break;
                }
            case "CARD_COLLECTION":
                {
                    if ( ApplicationServices.Instance.ChartBoostEnabled )
                    {
                        AdvertisementHelper.ShowInterstitial("HomeButton");
                    }
                    break;
                }
        }
    }

    private bool TriggerReturningUserPopup()
    {
        bool isPaidUser = TelraTia.PackDefinitionModule.PackStoreUtility.IsPaidUser();
        // Either saved selection key is enough. Both a paid user and such a key are needed to open
        // the popup.
        bool hasSaveKeys = SaveManager.Instance.ContainsKey(SaveManagerKeys.IS_RETURNING_USER_SINGLE_PLAYER_KEY) || SaveManager.Instance.ContainsKey(SaveManagerKeys.IS_RETURNING_USER_TWO_PLAYER_KEY);

        bool canTriggerReturningUserPopup = isPaidUser && hasSaveKeys;

        if (canTriggerReturningUserPopup)
        {
            FlowManager.Instance.TriggerAction("GO_TO_RETURNING_USER_POPUP", null, null, LoadSceneMode.Additive);
            return true;
        }

        return false;
    }

    private void UIElementsAdjustments()
    {
        // Only iPhone buttons are enlarged. Example: with m_IPhoneScaling 1.1, a button's local
        // scale of 1 becomes 1.1 in x and y, while z stays unchanged.
        if (GenericFunctions.DeviceType == GameEnums.eDeviceType.IPHONE)
        {
            if (m_OnePlayerButton != null)
            {
                GenericFunctions.MultiplyLocalScale(m_OnePlayerButton.gameObject, m_IPhoneScaling, m_IPhoneScaling, 1.0f);
            }

            if (m_TwoPlayerButton != null)
            {
                GenericFunctions.MultiplyLocalScale(m_TwoPlayerButton.gameObject, m_IPhoneScaling, m_IPhoneScaling, 1.0f);
            }

            if (m_StoreButton != null)
            {
                GenericFunctions.MultiplyLocalScale(m_StoreButton.gameObject, m_IPhoneScaling, m_IPhoneScaling, 1.0f);
            }

            if (m_SettingsButton != null)
            {
                GenericFunctions.MultiplyLocalScale(m_SettingsButton.gameObject, m_IPhoneScaling, m_IPhoneScaling, 1.0f);
            }

            if (m_CardsCollectionButton != null)
            {
                GenericFunctions.MultiplyLocalScale(m_CardsCollectionButton.gameObject, m_IPhoneScaling, m_IPhoneScaling, 1.0f);
            }
        }

        // Captured after the iPhone scaling, so the base scales used by the intro already include
        // the multiplier. The player buttons are dereferenced without a null check here.
        m_P1Transform = m_OnePlayerButton.gameObject.transform;
        m_P2Transform = m_TwoPlayerButton.gameObject.transform;

        m_P1BaseScale = m_OnePlayerButton.gameObject.transform.localScale;
        m_P2BaseScale = m_TwoPlayerButton.gameObject.transform.localScale;
    }

    private void TransferAdvertisementPopupSetting()
    {
        // Load defaults to true, so a missing legacy key changes nothing. Only a saved false turns
        // ads off.
        bool migrateAdvertisementFlag = !SaveManager.Instance.Load(SaveManagerKeys.LEGACY_ADVERTISEMENTS_ENABLED, true);
        if (migrateAdvertisementFlag)
        {
            UserPreferences.AdvertisementsEnabled = false;
        }

        //if either of these is false, it means that the promo was over or the popup was already dismissed in card collection
        bool migratePromoTracking = !UserPreferences.Load<bool>(SaveManagerKeys.ADVERTISEMENT_HELPER_PROMO_TOGGLE_KEY_1_4_TO_2_0, true) || !UserPreferences.Load<bool>(SaveManagerKeys.CHARBOOST_PROMO_POPUP_KEY_1_4_TO_2_0, true);
        if (migratePromoTracking)
        {
            UserPreferences.AdvertisementsEnabled = false;
        }
    }
}
