/*
 * Drives one rival icon on the mission map, from its first appearance to the hand-off into a race.
 * Init stores the rival id and level, builds per-icon material copies tinted with the rival's
 * colour ramp, adds a star container or a rainbow border, and snaps the icon to scale zero.
 * Assigning MissionAnchor later refreshes the sprite, lock state and cog reward. A tap runs
 * OnMissionSelected, which writes the race setup into GameStatusService and plays a bounce. A
 * timer ticked from Update then shows the loading screen and triggers the game scene. CleanUp
 * undoes Init, and the static s_MissionSelected flag is shared by every icon.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using System;

public class RivalMissionIcon : MonoBehaviour
{
    /// <summary>
    /// One half-cycle of the hover yoyo in StartHover, and HINT_TIMER is the first value passed to
    /// both pulse hints in Init.
    /// </summary>
    public const float HOVER_DURATION = 1f;
    public const float HINT_TIMER = 5f;
    /// <summary>
    /// Delay between the end of the selection bounce and the loading screen, run by
    /// m_MissionStartTimer.
    /// </summary>
    private const float DELAYED_MISSION_START_DURATION = 1f;
    private const float SCALE_DURATION = 0.5f;
    /// <summary>
    /// Each half of the defeat flip takes half of this, so scaling to zero and back takes 0.25 s
    /// each.
    /// </summary>
    private const float SPIN_DURATION = 0.5f;
    private const string UNLOCK_ANIMATION = "Play";

    /// <summary>
    /// Selection bounce: 0.15 s up to 1.1, then 0.15 s back to 1, then a 0.15 s pause, so OnTapDone
    /// runs about 0.45 s after the tap.
    /// </summary>
    private const float SELECTION_SCALE_DURATION = 0.15f;
    private const float SELECTION_SCALE_UP = 1.1f;
    private const float SELECTION_SCALE_DOWN = 1f;

    /// <summary>
    /// Levels 1 to 6 get a star prefab, and any other level, such as the default 0 or 7, gets the
    /// rainbow border in SetupVisual instead.
    /// </summary>
    private static readonly Dictionary<int, string> LEVEL_TO_STARS_PREFAB_DICTIONARY = new Dictionary<int, string>()
    {
        { 1, "Prefabs/MissionSelection/IconLevelOneStars" },
        { 2, "Prefabs/MissionSelection/IconLevelTwoStars" },
        { 3, "Prefabs/MissionSelection/IconLevelThreeStars" },
        { 4, "Prefabs/MissionSelection/IconLevelFourStars" },
        { 5, "Prefabs/MissionSelection/IconLevelFiveStars" },
        { 6, "Prefabs/MissionSelection/IconLevelSixStars" }
    };

    /// <summary>
    /// Sprite names per rival, where STREAMLINED_GORDON reuses GORDON's sprite, and an id missing
    /// here leaves the current sprite unchanged in UpdateRivalIcon.
    /// </summary>
    public static readonly Dictionary<GameEnums.eTrainIDs, string> TRAIN_ID_TO_ICON_SPRITE_DICTIONARY = new Dictionary<GameEnums.eTrainIDs, string>()
    {
        { GameEnums.eTrainIDs.LORVOLIA, "MapMarkerIcon_Lorvolia" },
        { GameEnums.eTrainIDs.SPENCER, "MapMarkerIcon_Spencer" },
        { GameEnums.eTrainIDs.ASHIMA, "MapMarkerIcon_Ashima" },
        { GameEnums.eTrainIDs.BELLE, "MapMarkerIcon_Belle" },
        { GameEnums.eTrainIDs.DIESEL, "MapMarkerIcon_Diesel" },
        { GameEnums.eTrainIDs.DIESEL_10, "MapMarkerIcon_Diesel10" },
        { GameEnums.eTrainIDs.EDWARD, "MapMarkerIcon_Edward" },
        { GameEnums.eTrainIDs.EMILY, "MapMarkerIcon_Emily" },
        { GameEnums.eTrainIDs.FLYNN, "MapMarkerIcon_Flynn" },
        { GameEnums.eTrainIDs.GORDON, "MapMarkerIcon_Gordon" },
        { GameEnums.eTrainIDs.HENRY, "MapMarkerIcon_Henry" },
        { GameEnums.eTrainIDs.JAMES, "MapMarkerIcon_James" },
        { GameEnums.eTrainIDs.MARVIS, "MapMarkerIcon_Marvis" },
        { GameEnums.eTrainIDs.NIA, "MapMarkerIcon_Nia" },
        { GameEnums.eTrainIDs.PERCY, "MapMarkerIcon_Percy" },
        { GameEnums.eTrainIDs.REBECCA, "MapMarkerIcon_Rebecca" },
        { GameEnums.eTrainIDs.ROSIE, "MapMarkerIcon_Rosie" },
        { GameEnums.eTrainIDs.RYAN, "MapMarkerIcon_Ryan" },
        { GameEnums.eTrainIDs.STREAMLINED_GORDON, "MapMarkerIcon_Gordon" },
        { GameEnums.eTrainIDs.STREAMLINED_LORVOLIA, "MapMarkerIcon_LorvoliaStreamline" },
        { GameEnums.eTrainIDs.TOBY, "MapMarkerIcon_Toby" },
        { GameEnums.eTrainIDs.VICTOR, "MapMarkerIcon_Victor" },
        { GameEnums.eTrainIDs.YONG_BAO, "MapMarkerIcon_YongBao" },
    };

    [SerializeField] protected Transform m_VisualContainer = null;
    [SerializeField] protected AlriLix m_RivalIcon = null;
    [SerializeField] protected AlriLix m_FrameSprite = null;
    [SerializeField] protected UIButton m_Button = null;
    [SerializeField] protected Transform m_MapMarkerContainer = null;
    [SerializeField] protected TapPulseHint m_TapPulseHint = null;
    [SerializeField] protected TapPulseHint m_OnTappedPulseHint = null;
    [SerializeField] protected Animation m_UnlockedAnimation = null;
    [SerializeField] protected Transform m_LockedPiece = null;
    [SerializeField] protected Transform m_Checkmark = null;
    [SerializeField] protected Material m_RainbowMat = null;
    [SerializeField] protected Renderer m_IconBorderRenderer = null;
    [SerializeField] protected Transform m_CogRewardAnchor = null;
    [SerializeField] protected Transform m_CogRewardAnchorParent = null;
    [SerializeField] protected Transform m_LeftCogReward = null;
    [SerializeField] protected Transform m_RightCogReward = null;
    [SerializeField] protected ParticleSystem m_RewardParticles = null;

    /// <summary>
    /// Stays null until the MissionAnchor setter runs, and ScaleVisual's hide path, HideIcon and
    /// OnMissionSelected all dereference it.
    /// </summary>
    private MissionMap.MissionAnchor m_MissionAnchor = null;

    private MissionStarsContainer m_StarsContainer = null;
    private Tweener m_ScaleTweener = null;
    private Tweener m_HoverTween = null;
    private Tweener m_LeftPieceRewardTweener = null;
    private Tweener m_RightPieceRewardTweener = null;
    private Sequence m_SpinSequence = null;
    private Sequence m_Sequence = null;
    private GameEnums.eTrainIDs m_RivalId = GameEnums.eTrainIDs.LORVOLIA;
    private int m_RivalLevel = 0;
    private int m_RewardedCogs = 0;
    /// <summary>
    /// These three copies are made per icon, so setting a texture on them leaves the shared assets
    /// untouched, and CleanUp destroys them.
    /// </summary>
    private Material m_IconFrameMaterialCopy = null;
    private Material m_IconStarsContainerMaterialCopy = null;
    private Material m_RainbowMaterialCopy = null;
    private Action m_OnMissionSelectedCallback = null;

    //private 
    private Timer m_MissionStartTimer = new Timer(DELAYED_MISSION_START_DURATION);

    //public static
    public static bool s_MissionSelected = false;

    //public events
    public event Action OnMissionSelectedCallback
    {
        // Removing the handler before adding it means a handler subscribed twice is stored once,
        // so it fires once per selection.
        add
        {
            m_OnMissionSelectedCallback -= value;
            m_OnMissionSelectedCallback += value;
        }
        remove
        {
            m_OnMissionSelectedCallback -= value;
        }
    }


    #region properties
    /// <summary>
    /// A non-null anchor refreshes the sprite and lock and recomputes the cog reward from
    /// m_RivalLevel, so Init should run before this is assigned. Assigning null only clears the
    /// field.
    /// </summary>
    public MissionMap.MissionAnchor MissionAnchor { get { return m_MissionAnchor; } set { m_MissionAnchor = value; if(m_MissionAnchor != null) { UpdateRivalIcon(); SetupCogReward(); m_MissionAnchor.m_Button.m_IsEnabled = true; } } }

    public GameEnums.eTrainIDs RivalId { get { return m_RivalId; } }

    public UIButton Button { get { return m_Button; } }
    #endregion

    #region MonoBehaviour functions
    private void Update()
    {
        m_MissionStartTimer.Update();
    }
    #endregion

    #region public functions
    /// <summary>
    /// The id and level must be stored before SetupVisual reads them. ScaleVisual with snap set
    /// puts the icon at scale zero, with no sound and no callback, so it stays hidden until
    /// ScaleVisual(true, ...) is called.
    /// </summary>
    public void Init(GameEnums.eTrainIDs rivalId, int rivalLevel)
    {
        m_RivalId = rivalId;
        m_RivalLevel = rivalLevel;

        m_Button.ButtonFiredResponse += OnMissionSelected;

        SetupVisual();
        ScaleVisual(false, true);

        m_OnTappedPulseHint.Init(HINT_TIMER, 0.3f);
        m_TapPulseHint.Init(HINT_TIMER, 0.3f);

        m_Checkmark.gameObject.SetActive(false);
    }


    /// <summary>
    /// Undoes Init by unsubscribing the button, killing every tween and destroying the material
    /// copies. The instantiated star container is only dereferenced and stays under
    /// m_MapMarkerContainer.
    /// </summary>
    public void CleanUp()
    {
        m_Button.ButtonFiredResponse -= OnMissionSelected;

        m_StarsContainer = null;

        if (m_ScaleTweener != null)
        {
            m_ScaleTweener.Kill();
        }

        if (m_Sequence != null)
        {
            m_Sequence.Kill();
        }

        if (m_HoverTween != null)
        {
            m_HoverTween.Kill();
        }

        if (m_LeftPieceRewardTweener != null)
        {
            m_LeftPieceRewardTweener.Kill();
        }
        if (m_RightPieceRewardTweener != null)
        {
            m_RightPieceRewardTweener.Kill();
        }

        if (m_SpinSequence != null)
        {
            m_SpinSequence.Kill();
        }

        if (m_IconFrameMaterialCopy != null)
        {
            Destroy(m_IconFrameMaterialCopy);
        }

        if (m_RainbowMaterialCopy != null)
        {
            Destroy(m_RainbowMaterialCopy);
        }

        if(m_IconStarsContainerMaterialCopy != null)
        {
            Destroy(m_IconStarsContainerMaterialCopy);
        }

        m_TapPulseHint.CleanUp();
        m_OnTappedPulseHint.CleanUp();

        m_MissionAnchor = null;
    }

    /// <summary>
    /// Kill(true) completes any running scale tween first, so its OnComplete (anchor reset,
    /// callback) still runs before the new scale starts. Snapping sets the scale and calls
    /// onComplete at once, with no sound, no anchor reset and no change to touch handling.
    /// </summary>
    public void ScaleVisual(bool show, bool snap, Action onComplete = null)
    {
        if (m_ScaleTweener != null)
        {
            m_ScaleTweener.Kill(true);
        }

        float endScale = show == true ? 1f : 0f;

        if (snap == true)
        {
            m_VisualContainer.localScale = Vector3.one * endScale;

            if (onComplete != null)
            {
                onComplete();
            }
        }
        else
        {
            if(show == true)
            {
                AudioManager.Instance.PlaySFX("GGT2_Map_NewRival");
            }
            else
            {
                AudioManager.Instance.PlaySFX("GGT2_Map_RivalLeaves");
            }            

            // Grows with OutBounce and shrinks with InBack over 0.5 s. Only a hide resets the
            // anchor, and touches are switched back on only when a callback was passed.
            m_ScaleTweener = m_VisualContainer.DOScale(endScale, SCALE_DURATION).SetEase(show == true ? Ease.OutBounce : Ease.InBack).OnComplete(() =>
            {
                if (show == false)
                {
                    m_MissionAnchor.Reset();
                }

                if (onComplete != null)
                {
                    TouchManager.Instance.IsHandlingTouches = true;
                    onComplete();
                }
            });
        }
    }

    /// <summary>
    /// Touches are cancelled and disabled for the whole sequence. The cog reward anchor is detached
    /// so flipping this transform's X scale doesn't squash it. X scale goes to 0, the checkmark
    /// appears at the midpoint, then X returns to the saved value and the icon hides.
    /// </summary>
    public void PlayDefeatedRivalSequence(Action onComplete = null)
    {
        //keep a copy of the current x scale, as the flip below overwrites it
        float scaleX = transform.localScale.x;

        TouchManager.Instance.CancelAllTouches();
        TouchManager.Instance.IsHandlingTouches = false;

        m_CogRewardAnchor.transform.SetParent(null);

        if (m_SpinSequence != null)
        {
            m_SpinSequence.Kill();
        }

        m_SpinSequence = DOTween.Sequence();

        m_SpinSequence.Append(this.transform.DOScaleX(0, SPIN_DURATION / 2f).SetEase(Ease.Linear).OnComplete(() =>
        {
            m_Checkmark.gameObject.SetActive(true);
            AudioManager.Instance.PlaySFX("GGT2_Map_CheckMark");
        }));

        m_SpinSequence.Append(this.transform.DOScaleX(scaleX, SPIN_DURATION / 2f).SetEase(Ease.Linear).OnComplete(() =>
        {
            // Passing an empty delegate instead of null makes ScaleVisual run its callback branch,
            // which turns touch handling back on.
            ScaleVisual(false, false, onComplete ?? delegate { });
            m_CogRewardAnchor.transform.SetParent(m_CogRewardAnchorParent);
        }));
    }

    /// <summary>
    /// StopHover first, so repeated calls don't stack tweens. The container moves to local Y 30 (an
    /// absolute target) and back forever, one second each way.
    /// </summary>
    public void StartHover()
    {
        StopHover();

        m_HoverTween = m_VisualContainer.DOLocalMoveY(30f, HOVER_DURATION).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);
    }

    public void PlayHint()
    {
        m_TapPulseHint.Reset();
        m_TapPulseHint.PlayHint(false, true);
    }

    public void StopHover()
    {
        if (m_HoverTween != null)
        {
            m_HoverTween.Kill();
        }
    }

    /// <summary>
    /// Needs an assigned anchor, since both the icon's button and the anchor's button are disabled
    /// here.
    /// </summary>
    public void HideIcon()
    {
        m_CogRewardAnchor.gameObject.SetActive(false);
        m_VisualContainer.gameObject.SetActive(false);

        m_Button.m_IsEnabled = false;
        m_MissionAnchor.m_Button.m_IsEnabled = false;
    }

    public void ReparentCogRewardVisuals(Transform parent)
    {
        // Setting Transform.parent keeps the cog reward's world position.
        m_CogRewardAnchor.transform.parent = parent;
        if (m_LeftPieceRewardTweener != null) m_LeftPieceRewardTweener.Kill();
    }

    /// <summary>
    /// SetupLock hides the locked piece on locked icons, so it is shown here before the "Play" clip
    /// runs.
    /// </summary>
    public void PlayUnlockAnimation()
    {
        m_LockedPiece.gameObject.SetActive(true);
        m_UnlockedAnimation.Play(UNLOCK_ANIMATION);
    }

    /// <summary>
    /// Re-attaches the cog reward and centres it. Each cog turns 360° about local Y every 3 s
    /// without end, and SetRelative makes each loop add a turn to the current rotation.
    /// </summary>
    public void StartCogRewardHoverSequence()
    {
        m_CogRewardAnchor.SetParent(m_CogRewardAnchorParent);
        m_CogRewardAnchor.transform.localPosition = Vector3.zero;

        m_LeftPieceRewardTweener = m_LeftCogReward.DOLocalRotate(Vector3.up * (360f), 3f, RotateMode.Fast).SetLoops(-1).SetRelative().SetEase(Ease.Linear);
        m_RightPieceRewardTweener = m_RightCogReward.DOLocalRotate(Vector3.up * (360f), 3f, RotateMode.Fast).SetLoops(-1).SetRelative().SetEase(Ease.Linear); 
    }
    #endregion

    #region private/protected functions
    /// <summary>
    /// The ramp texture comes from the rival's character data and goes into the frame copy and, for
    /// levels 1 to 6, the star container copy. If the prefab at the mapped path fails to load, the
    /// icon gets neither stars nor rainbow border.
    /// </summary>
    protected void SetupVisual()
    {
        //load in the rival's color ramp

        Texture colorRamp = ApplicationServices.Instance.CharactersService.CharacterScriptableObject.GetData(m_RivalId).MainColorRampTexture;

        // Copying the shared material and assigning the copy gives this icon its own _RampTex
        // without changing other icons.
        m_IconFrameMaterialCopy = new Material(m_FrameSprite.MeshRenderer.sharedMaterial);
        m_IconFrameMaterialCopy.SetTexture("_RampTex", colorRamp);
        m_FrameSprite.MeshRenderer.material = m_IconFrameMaterialCopy;
        
        UpdateRivalIcon();

        //setup our rival race level visuals
        string iconStarsPrefabPath;
        if (LEVEL_TO_STARS_PREFAB_DICTIONARY.TryGetValue(m_RivalLevel, out iconStarsPrefabPath))
        {
            MissionStarsContainer starsContainerPrefab = Resources.Load<MissionStarsContainer>(iconStarsPrefabPath);

            if (starsContainerPrefab != null)
            {
                m_StarsContainer = Instantiate<MissionStarsContainer>(starsContainerPrefab, m_MapMarkerContainer);
                m_StarsContainer.transform.localPosition = Vector3.zero;

                m_IconStarsContainerMaterialCopy = new Material(m_StarsContainer.StarsContainerSprite.MeshRenderer.sharedMaterial);
                m_IconStarsContainerMaterialCopy.SetTexture("_RampTex", colorRamp);

                m_StarsContainer.StarsContainerSprite.MeshRenderer.material = m_IconStarsContainerMaterialCopy;
            }
        }
        else
        {
            // The rainbow copy is assigned through sharedMaterial, so the renderer uses this copy
            // directly and no further instance is made.
            m_RainbowMaterialCopy = new Material(m_RainbowMat);

            m_IconBorderRenderer.sharedMaterial = m_RainbowMaterialCopy;
        }
    }

    public void OnMissionSelected()
    {
        if(s_MissionSelected == true)
        {
            return;
        }

        s_MissionSelected = true;

        //inform the user that this mission isn't purchased
        if(m_Sequence != null || m_MissionAnchor.m_IsUnlocked == false)
        {
            Dictionary<string, object> parameterDictionary = new Dictionary<string, object>();
            // The anchor's track type selects the track pack passed to the store under
            // "SnapToPack". s_MissionSelected stays set after this branch.
            parameterDictionary["SnapToPack"] = GameConstants.TRACK_ID_TO_TRACK_PACK[m_MissionAnchor.m_TrackType];

            AudioManager.Instance.PlaySFX("GGT2_UI_GenericButton");
            FlowManager.Instance.TriggerAction("GO_TO_STORE", parameterDictionary);
            return;
        }

        // From here the selection commits: GameStatusService receives level, reward, track data,
        // reverse flag and rival train for the race.
        FlowManager.Instance.OnBackButtonPressed = null;
        ApplicationServices.Instance.GameStatusService.RivalLevel = m_RivalLevel;
        ApplicationServices.Instance.GameStatusService.CurrentMissionReward = m_RewardedCogs;
        ApplicationServices.Instance.GameStatusService.TrackData = ApplicationServices.Instance.GameStatusService.TrackCollection.FindByType(m_MissionAnchor.m_TrackType);

        //update whether or not this track is supposed to be played in reverse
        if (GameConstants.REVERSABLE_TRACKS.Contains(m_MissionAnchor.m_TrackType) == true)
        {
            //the character direction is always opposite of the track direction
            bool isCharacterDirectionRight = SaveManager.Instance.Load(m_MissionAnchor.m_TrackType.ToString() + GameConstants.TRACK_DIRECTION_ON_LAST_PLAY_SAVE_KEY, true);
            // The save defaults to true, so a reversible track never played before has IsReversed
            // = !true = false. A saved false makes it reversed.
            ApplicationServices.Instance.GameStatusService.IsReversed = !isCharacterDirectionRight;
        }
        else
        {
            ApplicationServices.Instance.GameStatusService.IsReversed = false;
        }

        ApplicationServices.Instance.GameStatusService.TrainData2 = ApplicationServices.Instance.GameStatusService.TrainCollection.FindById(m_RivalId);

        if (m_ScaleTweener != null)
        {
            // Completes any pending appear or hide tween so the bounce starts from its final
            // scale.
            m_ScaleTweener.Kill(true);
        }

        //turn on the selected zone
        m_MissionAnchor.m_SelectedHighlight.gameObject.SetActive(true);

        //update the zone border color

        Texture zoneSelectionTexture = Resources.Load<Texture>("Textures/MapSelection/ZoneSelection_Selecteds");
        // Setting the texture on sharedMaterial changes every renderer that shares this material,
        // not only this zone.
        m_MissionAnchor.m_ZoneBorder.sharedMaterial.SetTexture("_MainTex", zoneSelectionTexture);

        StopHover();
        m_TapPulseHint.Stop();
        m_OnTappedPulseHint.PlayHint(false, true);

        // Appends the up and down scale and a pause, then OnTapDone, with the timing given at the
        // selection constants.
        m_Sequence = DOTween.Sequence();

        m_Sequence.Append(m_VisualContainer.DOScale(SELECTION_SCALE_UP, SELECTION_SCALE_DURATION).SetEase(Ease.OutBack))
                  .Append(m_VisualContainer.DOScale(SELECTION_SCALE_DOWN, SELECTION_SCALE_DURATION).SetEase(Ease.OutExpo))
                  .AppendInterval(SELECTION_SCALE_DURATION).OnComplete(OnTapDone);

        // The saved flag makes this telemetry step send once per save, on the first rival ever
        // selected.
        if(SaveManager.Instance.Load("TELEMETRY_FTUX_RIVAL_SELECTED", false) == false)
        {
            Telemetry.FTUX_Solo_Steps(GameEnums.eTelemetryFtuxSteps.RIVAL_SELECTED.ToString());
            SaveManager.Instance.Save("TELEMETRY_FTUX_RIVAL_SELECTED", true);
        }

        AudioManager.Instance.PlaySFX("GGT2_UI_LocationSelect");

        // Subscribers run synchronously right after the bounce starts, well before the loading
        // screen.
        if(m_OnMissionSelectedCallback != null)
        {
            m_OnMissionSelectedCallback();
        }
    }

    /// <summary>
    /// When the one-second timer finishes, the handler subscribes to the loading-screen event,
    /// shows the screen and hides the icon.
    /// </summary>
    protected void OnTapDone()
    {
        m_MissionStartTimer.Start();
        m_MissionStartTimer.m_OnDone = () =>
        {
            ApplicationServices.Instance.LoadingScreenService.m_OnLoadingScreenShown += OnLoadingScreenShown;
            ApplicationServices.Instance.LoadingScreenService.Show();
            HideIcon();
        };
    }

    protected void OnLoadingScreenShown()
    {
        // Unsubscribing first makes the handler run once per selection even if the screen is shown
        // again. Character data is released before the scene change.
        ApplicationServices.Instance.LoadingScreenService.m_OnLoadingScreenShown -= OnLoadingScreenShown;
        ApplicationServices.Instance.CharactersService.CleanUpCharacterScriptableObject();
        FlowManager.Instance.TriggerAction("GO_TO_GAMESCENE");
    }

    /// <summary>
    /// Unknown ids keep the existing sprite. During Init the anchor may still be null, so the lock
    /// is set when the MissionAnchor setter calls this again.
    /// </summary>
    protected void UpdateRivalIcon()
    {
        string spritePath = string.Empty;
        if (TRAIN_ID_TO_ICON_SPRITE_DICTIONARY.TryGetValue(m_RivalId, out spritePath) == true)
        {
            m_RivalIcon.CurrentSprite = spritePath;
        }

        if(m_MissionAnchor != null)
        {
            SetupLock(m_MissionAnchor.m_IsUnlocked);
        }
    }

    /// <summary>
    /// Unlocked icons hide the unlock animation object. Locked ones show it with the locked piece
    /// off until PlayUnlockAnimation turns that piece on.
    /// </summary>
    public void SetupLock(bool isUnlocked)
    {
        if(isUnlocked == true)
        {
            m_UnlockedAnimation.gameObject.SetActive(false);
        }
        else
        {
            m_UnlockedAnimation.gameObject.SetActive(true);

            m_LockedPiece.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The reward is zero when the level reaches the A/B progression block, the track is not
    /// purchased and the anchor is unlocked. Otherwise it comes from the level table. With a block
    /// of 3 and level 4, an unpurchased unlocked track gives 0 and hides the cogs; if any condition
    /// fails, the table value is used.
    /// </summary>
    protected void SetupCogReward()
    {
        m_RewardedCogs = m_RivalLevel >= ABTestConfiguration.GetRivalLevelProgressionBlock() && LorvoliaStoreUtility.HasUserPurchasedTrack == false && m_MissionAnchor.m_IsUnlocked == true ? 0 : RivalDataService.RIVAL_LEVEL_TO_REWARDED_COGS[m_RivalLevel];

        bool showCogReward = m_RewardedCogs > 0;

        // Update reward Cog
        m_LeftCogReward.gameObject.SetActive(showCogReward);
        m_RightCogReward.gameObject.SetActive(showCogReward);

        //the cog particles carry the animating cog image, so they are toggled too
        m_RewardParticles.gameObject.SetActive(showCogReward);
    }
    #endregion
}
