/*
 * Drives a vertical race meter UI that shows two train face icons moving between a start anchor
 * and an end anchor, lap notches, and first/second position labels. Init reads the race setup,
 * sets the icons and frame ramps, places the meter, maps each track side to its face icon, hooks
 * the timer to PositionCheck, adds lap notches and calls Reset. After that, callers move the icons
 * with UpdateTrainPosition and fade the meter with SetVisual. StartPositionCheck begins a
 * timer-driven loop in which each PositionCheck compares the icons' heights, updates labels, plays
 * tweens, particles and voice-over, raises m_OnRaceLeaderChange and reschedules itself. Cleanup
 * unhooks the loop and drops the side map and notch list, so UpdateTrainPosition needs Init to
 * have run first.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;

public class RaceMeter : MonoBehaviour
{
    /// <summary>
    /// Who PositionCheck last saw in front. NONE means no check has found a leader since Reset, or
    /// the icons were level.
    /// </summary>
    private enum eCurrentRaceLeaders
    {
        NONE,
        LEFT_TRAIN,
        RIGHT_TRAIN
    }

    private const string RACE_TRACKER_ICON_PREFIX = "RaceTrackerIcon_";
    private const string FIRST_POSITION_TEXT_SPRITE_PREFIX = "RaceTrack_Position_1_";
    private const string SECOND_POSITION_TEXT_SPRITE_PREFIX = "RaceTrack_Position_2_";
    /// <summary>
    /// The other poll delays are multiples of this value: 0.35 s before the first check, 0.5 s
    /// while not racing, and 0.6 s after a lead change.
    /// </summary>
    private const float CHECK_POSITION_INTERVAL = 0.1f; // Check position of race face sprites every 0.1 seconds
    private const float POSITION_TEXT_ENLARGE_SCALE = 1.7f;
    private const float POSITION_TEXT_SHRINK_SCALE = 1.25f;
    /// <summary>
    /// Passed as the duration argument to every lead-change voice-over.
    /// </summary>
    private const float POSITION_CHANGE_VO_DELAY = 10f;
    private const float VO_COOLDOWN_DURATION = 10f;
    private const float FADE_DURATION = 2f;
    private const string LAP_NOTCH_PREFAB_PATH = "Prefabs/UI/LapNotch";

    [SerializeField]
    protected AlriLix m_MeterSprite = null;
    [SerializeField]
    protected AlriLix m_LeftFaceSprite = null;
    [SerializeField]
    protected AlriLix m_RightFaceSprite = null;
    [SerializeField]
    protected MeshRenderer m_LeftFaceFrame = null; // Uses a material to tint the sprite.
    [SerializeField]
    protected MeshRenderer m_RightFaceFrame = null; // Uses a material to tint the sprite.

    [SerializeField]
    protected AlriLix m_LeftTrainPositionTextSprite = null;
    [SerializeField]
    protected AlriLix m_RightTrainPositionTextSprite = null;
    [SerializeField]
    protected LocalizedSprite m_LeftTrainPositionTextLocalizedSprite = null;
    [SerializeField]
    protected LocalizedSprite m_RightTrainPositionTextLocalizedSprite = null;
    [SerializeField]
    protected Transform m_MeterStartAnchor = null;
    [SerializeField]
    protected Transform m_MeterEndAnchor = null;
    [SerializeField]
    protected Transform m_SinglePlayerLeftAnchor = null;
    [SerializeField]
    protected Transform m_SinglePlayerRightAnchor = null;
    [SerializeField]
    protected Transform m_MultiPlayerAnchor = null;
    [SerializeField]
    protected ParticleSystem m_LeftParticleBurst = null;
    [SerializeField]
    protected ParticleSystem m_RightParticleBurst = null;

    /// <summary>
    /// Invoked with the new leader's side only when the lead changes to a definite leader. A tie
    /// never triggers it.
    /// </summary>
    public Action<RaceLane.eTrackSide> m_OnRaceLeaderChange = null;

    /// <summary>
    /// Notch sprites created by AddLapNotches. SetVisual fades them along with the rest of the
    /// meter.
    /// </summary>
    private List<AlriLix> m_LapNotches = new List<AlriLix>();
    private Timer m_Timer = new Timer();

    private Sequence m_FadeSequence = null;

    /// <summary>
    /// Reference scales for the position labels, reset to one in StartPositionCheck. The tweens
    /// scale the labels to 1.25x or 1.7x of these values.
    /// </summary>
    private Vector3 m_LeftPositionTextBaseScale = Vector3.zero;
    private Vector3 m_RightPositionTextBaseScale = Vector3.zero;

    /// <summary>
    /// Because a tie resets this to NONE, the same train regaining the lead after a tie counts as a
    /// lead change again.
    /// </summary>
    private eCurrentRaceLeaders m_CurrentRaceLeader = eCurrentRaceLeaders.NONE;
    private bool m_IsSinglePlayer = false;
    private Dictionary<RaceLane.eTrackSide, AlriLix> m_SideToSpriteDictionary = null;
    /// <summary>
    /// Created with auto-kill off so that each lead change can rewind and replay them instead of
    /// building new tweens.
    /// </summary>
    private Tweener m_LeftPositionTweenerFirstToSecond = null;
    private Tweener m_LeftPositionTweenerSecondToFirst = null;
    private Tweener m_RightPositionTweenerFirstToSecond = null;
    private Tweener m_RightPositionTweenerSecondToFirst = null;

    /// <summary>
    /// Kills all tweens so that none keeps writing to this object's transforms or materials after
    /// it is destroyed.
    /// </summary>
    protected void OnDestroy()
    {
        m_OnRaceLeaderChange = null;

        this.DestroyTweens();
        this.DestroyPositionIndicatorTweens();
    }

    public void Init()
    {
        // The face icons, ramp textures and meter placement are set only when the status service
        // is available.
        if (!ApplicationServices.IsInstanceNull && ApplicationServices.Instance.GameStatusService != null)
        {
            // When the trains are switched on the tracks, TrainData2 is shown on the left face and
            // TrainData1 on the right. A missing train gives an empty name, so only the prefix is
            // used for the sprite and ramp lookups.
            GGTTrainDataItem firstTrainData = ApplicationServices.Instance.GameStatusService.TrainsOnTracksSwitched ? ApplicationServices.Instance.GameStatusService.TrainData2 : ApplicationServices.Instance.GameStatusService.TrainData1;
            GGTTrainDataItem secondTrainData = ApplicationServices.Instance.GameStatusService.TrainsOnTracksSwitched ? ApplicationServices.Instance.GameStatusService.TrainData1 : ApplicationServices.Instance.GameStatusService.TrainData2;
            string firstTrait = firstTrainData != null ? firstTrainData.Name : string.Empty;
            string secondTrait = secondTrainData != null ? secondTrainData.Name : string.Empty;
            this.m_LeftFaceSprite.SwitchSprite(RACE_TRACKER_ICON_PREFIX + firstTrait);
            this.m_RightFaceSprite.SwitchSprite(RACE_TRACKER_ICON_PREFIX + secondTrait);
            // The character-specific colour ramp is found by train name. If none is found, the
            // frame keeps the ramp it already had.
            Texture frame = Resources.Load<Texture>("Textures/ColorRamps_CharacterSpecific/" + firstTrait);
            if (frame != null)
            {
                this.m_LeftFaceFrame.material.SetTexture("_RampTex", frame);
            }
            frame = Resources.Load<Texture>("Textures/ColorRamps_CharacterSpecific/" + secondTrait);
            if (frame != null)
            {
                this.m_RightFaceFrame.material.SetTexture("_RampTex", frame);
            }
        
            this.m_IsSinglePlayer = (ApplicationServices.Instance.GameStatusService.GameMode == GameEnums.eGameModes.SINGLE_PLAYER);
            // Multiplayer uses the shared anchor. Single player uses the right anchor when the
            // player-side switch is on, and the left anchor otherwise.
            this.m_MeterSprite.transform.position = !this.m_IsSinglePlayer ? this.m_MultiPlayerAnchor.position :
                GGTUserPreferences.SwitchPlayerSideEnabled ? this.m_SinglePlayerRightAnchor.position : this.m_SinglePlayerLeftAnchor.position;
        }

        // UpdateTrainPosition resolves a lane to its icon through this map.
        this.m_SideToSpriteDictionary = new Dictionary<RaceLane.eTrackSide, AlriLix>()
        {
            { RaceLane.eTrackSide.LEFT, this.m_LeftFaceSprite },
            { RaceLane.eTrackSide.RIGHT, this.m_RightFaceSprite }
        };

        if (this.m_Timer != null)
        {
            // PositionCheck restarts the timer at its end, so this single assignment creates a
            // repeating check loop.
            this.m_Timer.m_OnDone = this.PositionCheck;
            this.m_Timer.IsHandlingPauseManager = true;
        }

        this.AddLapNotches();

        // Reset snaps every alpha to zero, so the meter starts hidden until SetVisual fades it in.
        this.Reset();
    }

    /// <summary>
    /// Re-applies the meter placement after the game mode or side preference changes. It hides both
    /// labels, lets StartPositionCheck re-show the ones that apply and rebuild their tweens, then
    /// runs a check at once so the labels update immediately.
    /// </summary>
    public void RefreshPosition()
    {
        this.m_IsSinglePlayer = (ApplicationServices.Instance.GameStatusService.GameMode == GameEnums.eGameModes.SINGLE_PLAYER);
        this.m_MeterSprite.transform.position = !this.m_IsSinglePlayer ? this.m_MultiPlayerAnchor.position :
                GGTUserPreferences.SwitchPlayerSideEnabled ? this.m_SinglePlayerRightAnchor.position : this.m_SinglePlayerLeftAnchor.position;
        this.m_LeftTrainPositionTextLocalizedSprite.gameObject.SetActive(false);
        this.m_RightTrainPositionTextLocalizedSprite.gameObject.SetActive(false);

        this.StartPositionCheck();
        this.PositionCheck();
    }

    public void Cleanup()
    {
        // Removing PositionCheck as the timer's callback breaks the self-rescheduling loop.
        this.m_Timer.m_OnDone = null;

        this.m_SideToSpriteDictionary.Clear();
        this.m_SideToSpriteDictionary = null;

        // This only drops the list references. The notch objects stay as children of the meter
        // sprite.
        this.CleanLapNotches();
        this.DestroyTweens();
        this.DestroyPositionIndicatorTweens();

        if (this.m_LeftParticleBurst != null)
        {
            this.m_LeftParticleBurst.Stop();
        }
        if (this.m_RightParticleBurst != null)
        {
            this.m_RightParticleBurst.Stop();
        }
    }

    /// <summary>
    /// Moves both icons to the start anchor, hides everything instantly and clears the leader. The
    /// first leader found afterwards is treated as a lead change.
    /// </summary>
    public void Reset()
    {
        this.UpdateTrainPosition(RaceLane.eTrackSide.LEFT, 0f);
        this.UpdateTrainPosition(RaceLane.eTrackSide.RIGHT, 0f);
        this.SetVisual(true, 0f);

        this.m_CurrentRaceLeader = eCurrentRaceLeaders.NONE;

        this.m_LeftTrainPositionTextLocalizedSprite.gameObject.SetActive(false);
        this.m_RightTrainPositionTextLocalizedSprite.gameObject.SetActive(false);
    }

    /// <summary>
    /// With snap, all alphas are set to fadeValue at once. Otherwise they tween from their current
    /// values to fadeValue over FADE_DURATION (2 s). Either way, a fade already running is killed
    /// first so two fades never fight over the same alphas.
    /// </summary>
    public void SetVisual(bool snap, float fadeValue)
    {
        this.DestroyTweens();

        if (snap)
        {
            // The frames are MeshRenderers, so their alpha is set through the material colour
            // instead of the Alpha property.
            Color newColor = this.m_LeftFaceFrame.material.color;
            newColor.a = fadeValue;
            this.m_LeftFaceFrame.material.color = newColor;

            newColor = this.m_RightFaceFrame.material.color;
            newColor.a = fadeValue;
            this.m_RightFaceFrame.material.color = newColor;

            this.m_MeterSprite.Alpha = fadeValue;
            this.m_LeftFaceSprite.Alpha = fadeValue;
            this.m_RightFaceSprite.Alpha = fadeValue;
            this.m_LeftTrainPositionTextSprite.Alpha = fadeValue;
            this.m_RightTrainPositionTextSprite.Alpha = fadeValue;
            for (int i = 0; i < m_LapNotches.Count; ++i)
            {
                this.m_LapNotches[i].Alpha = fadeValue;
            }
        }
        else
        {
            this.m_FadeSequence = DOTween.Sequence();
            // Join makes every tween in the sequence run in parallel instead of one after another.
            this.m_FadeSequence
                .Join(DOTween.To(() => { return this.m_MeterSprite.Alpha; }, x => { this.m_MeterSprite.Alpha = x; }, fadeValue, FADE_DURATION))
                .Join(DOTween.To(() => { return this.m_LeftFaceSprite.Alpha; }, x => { this.m_LeftFaceSprite.Alpha = x; }, fadeValue, FADE_DURATION))
                .Join(DOTween.To(() => { return this.m_RightFaceSprite.Alpha; }, x => { this.m_RightFaceSprite.Alpha = x; }, fadeValue, FADE_DURATION))
                .Join(DOTween.To(() => { return this.m_LeftTrainPositionTextSprite.Alpha; }, x => { this.m_LeftTrainPositionTextSprite.Alpha = x; }, fadeValue, FADE_DURATION))
                .Join(DOTween.To(() => { return this.m_RightTrainPositionTextSprite.Alpha; }, x => { this.m_RightTrainPositionTextSprite.Alpha = x; }, fadeValue, FADE_DURATION))
                .Join(this.m_LeftFaceFrame.material.DOFade(fadeValue, FADE_DURATION))
                .Join(this.m_RightFaceFrame.material.DOFade(fadeValue, FADE_DURATION));
            for (int i = 0; i < m_LapNotches.Count; ++i)
            {
                // A fresh local copy on each iteration means each closure tweens its own notch,
                // not whatever the loop variable holds last.
                AlriLix notch = this.m_LapNotches[i];
                this.m_FadeSequence.Join(DOTween.To(() => { return notch.Alpha; }, x => { notch.Alpha = x; }, fadeValue, FADE_DURATION));
            }
        }
    }

    /// <summary>
    /// Maps a progress ratio linearly onto the meter and moves only the icon's local y. The ratio
    /// is clamped, so values outside 0..1 pin the icon to an end.
    /// </summary>
    public void UpdateTrainPosition(RaceLane.eTrackSide trainTrack, float ratio)
    {
        float ratioClamp = Mathf.Clamp(ratio, 0, 1);
        // For example, with start y 0 and end y 10, a ratio of 0.25 gives 2.5, and a ratio of 1.4
        // is clamped to 1 and gives 10.
        float yPos = this.m_MeterStartAnchor.localPosition.y + ((this.m_MeterEndAnchor.localPosition.y - this.m_MeterStartAnchor.localPosition.y) * ratioClamp);

        Vector3 trainLocPos = this.m_SideToSpriteDictionary[trainTrack].transform.localPosition;
        trainLocPos.y = yPos;
        this.m_SideToSpriteDictionary[trainTrack].transform.localPosition = trainLocPos;
    }

    /// <summary>
    /// Shows the labels to be tracked, builds their tweens and schedules the first check after 0.35
    /// s.
    /// </summary>
    public void StartPositionCheck()
    {
        // Multiplayer shows both labels. Single player shows only the label on the meter's side:
        // left normally, right when the side switch is on.
        if (!this.m_IsSinglePlayer || !GGTUserPreferences.SwitchPlayerSideEnabled)
        {
            this.m_LeftTrainPositionTextLocalizedSprite.gameObject.SetActive(true);
            this.m_LeftPositionTextBaseScale = new Vector3(1, 1, 1);
            this.m_LeftTrainPositionTextLocalizedSprite.gameObject.gameObject.transform.localScale = this.m_LeftPositionTextBaseScale;
        }
        if (!this.m_IsSinglePlayer || GGTUserPreferences.SwitchPlayerSideEnabled)
        {
            this.m_RightTrainPositionTextLocalizedSprite.gameObject.SetActive(true);
            this.m_RightPositionTextBaseScale = new Vector3(1, 1, 1);
            this.m_RightTrainPositionTextLocalizedSprite.gameObject.gameObject.transform.localScale = this.m_RightPositionTextBaseScale;
        }

        // Only labels active in the hierarchy get tweens, so this must follow the SetActive calls
        // above.
        this.InitializeRacePositionTweens();
        this.StartTimer(CHECK_POSITION_INTERVAL * 3.5f);
    }

    protected void Update()
    {
        // The timer does not tick on its own. Without this call, PositionCheck would never fire.
        this.m_Timer.Update();
    }

    protected void DestroyTweens()
    {
        if (this.m_FadeSequence != null)
        {
            this.m_FadeSequence.Kill();
        }
    }

    protected void DestroyPositionIndicatorTweens()
    {
        // Each tween is nulled after being killed so that a later rebuild or null check does not
        // reuse a dead tween.
        if (this.m_LeftPositionTweenerFirstToSecond != null)
        {
            this.m_LeftPositionTweenerFirstToSecond.Kill();
            this.m_LeftPositionTweenerFirstToSecond = null;
        }
        if (this.m_LeftPositionTweenerSecondToFirst != null)
        {
            this.m_LeftPositionTweenerSecondToFirst.Kill();
            this.m_LeftPositionTweenerSecondToFirst = null;
        }
        if (this.m_RightPositionTweenerFirstToSecond != null)
        {
            this.m_RightPositionTweenerFirstToSecond.Kill();
            this.m_RightPositionTweenerFirstToSecond = null;
        }
        if (this.m_RightPositionTweenerSecondToFirst != null)
        {
            this.m_RightPositionTweenerSecondToFirst.Kill();
            this.m_RightPositionTweenerSecondToFirst = null;
        }
    }

    /// <summary>
    /// Places one notch at each lap boundary between the start and end anchors, with none at either
    /// end.
    /// </summary>
    private void AddLapNotches()
    {
        int lapCount = ApplicationServices.Instance.GameStatusService.LapCount;
        int numNotches = lapCount - 1;
        // For example, with 3 laps and a span of 0 to 9, the gap is 3, giving two notches at y 3
        // and y 6. With one lap, no notches are created.
        float notchGap = (this.m_MeterEndAnchor.localPosition.y - this.m_MeterStartAnchor.localPosition.y) / lapCount;
        
        for (int i = 0; i < numNotches; ++i)
        {
            AlriLix notch = GameObject.Instantiate(Resources.Load<AlriLix>(LAP_NOTCH_PREFAB_PATH), this.m_MeterSprite.transform);

            float yPos = this.m_MeterStartAnchor.localPosition.y + ((i + 1) * notchGap);
            // Only y follows the lap spacing. The small negative z separates the notch from the
            // meter sprite it is parented to.
            notch.transform.localPosition = new Vector3(0f, yPos, -0.1f);
            // Each notch starts invisible to match the meter, which Reset hides until SetVisual
            // reveals it.
            notch.Alpha = 0f;

            this.m_LapNotches.Add(notch);
        }
    }

    private void CleanLapNotches()
    {
        this.m_LapNotches.Clear();
        this.m_LapNotches = null;
    }

    private void StartTimer(float duration)
    {
        this.m_Timer.Start(duration);
    }

    /// <summary>
    /// Rebuilds both scale tweens for each visible label from the current base scale. Rewind(true)
    /// sends each tween straight back to its start without playing it, so nothing animates until a
    /// lead change.
    /// </summary>
    private void InitializeRacePositionTweens()
    {
        if (this.m_LeftTrainPositionTextSprite.gameObject.activeInHierarchy)
        {
            if (this.m_LeftPositionTweenerFirstToSecond != null)
            {
                this.m_LeftPositionTweenerFirstToSecond.Kill();
                this.m_LeftPositionTweenerFirstToSecond = null;
            }
            if (this.m_LeftPositionTweenerSecondToFirst != null)
            {
                this.m_LeftPositionTweenerSecondToFirst.Kill();
                this.m_LeftPositionTweenerSecondToFirst = null;
            }
            // The label of a train that drops to second settles at 1.25x its base scale.
            this.m_LeftPositionTweenerFirstToSecond = this.m_LeftTrainPositionTextSprite.transform.DOScale(this.m_LeftPositionTextBaseScale * POSITION_TEXT_SHRINK_SCALE, 0.5f).SetEase(Ease.OutElastic);
            this.m_LeftPositionTweenerFirstToSecond.SetAutoKill(false).Rewind(true);
            // The label of a train that takes first grows to 1.7x its base scale.
            this.m_LeftPositionTweenerSecondToFirst = this.m_LeftTrainPositionTextSprite.transform.DOScale(this.m_LeftPositionTextBaseScale * POSITION_TEXT_ENLARGE_SCALE, 0.5f).SetEase(Ease.OutElastic);
            this.m_LeftPositionTweenerSecondToFirst.SetAutoKill(false).Rewind(true);
        }

        if (this.m_RightTrainPositionTextSprite.gameObject.activeInHierarchy)
        {
            if (this.m_RightPositionTweenerFirstToSecond != null)
            {
                this.m_RightPositionTweenerFirstToSecond.Kill();
                this.m_RightPositionTweenerFirstToSecond = null;
            }
            if (this.m_RightPositionTweenerSecondToFirst != null)
            {
                this.m_RightPositionTweenerSecondToFirst.Kill();
                this.m_RightPositionTweenerSecondToFirst = null;
            }
            this.m_RightPositionTweenerFirstToSecond = this.m_RightTrainPositionTextSprite.transform.DOScale(this.m_RightPositionTextBaseScale * POSITION_TEXT_SHRINK_SCALE, 0.5f).SetEase(Ease.OutElastic);
            this.m_RightPositionTweenerFirstToSecond.SetAutoKill(false).Rewind(true);
            this.m_RightPositionTweenerSecondToFirst = this.m_RightTrainPositionTextSprite.transform.DOScale(this.m_RightPositionTextBaseScale * POSITION_TEXT_ENLARGE_SCALE, 0.5f).SetEase(Ease.OutElastic);
            this.m_RightPositionTweenerSecondToFirst.SetAutoKill(false).Rewind(true);
        }
    }

    /// <summary>
    /// A single tick of the check loop. Every path through it ends by restarting the timer, so it
    /// keeps running until Cleanup unhooks it.
    /// </summary>
    private void PositionCheck()
    {
        // Outside the racing state, both labels are hidden and the check is retried every 0.5 s.
        if (GameSceneServices.Instance.RaceController.RaceContext.CurrentRaceState.StateId != eRaceStateId.RACING)
        {
            this.m_LeftTrainPositionTextLocalizedSprite.gameObject.SetActive(false);
            this.m_RightTrainPositionTextLocalizedSprite.gameObject.SetActive(false);
            this.StartTimer(CHECK_POSITION_INTERVAL * 5);
            return;
        }

        bool leadChanged = false;

        // The icon with the greater world y is in front. This only works if the end anchor lies
        // above the start anchor.
        if (this.m_LeftFaceSprite.transform.position.y > this.m_RightFaceSprite.transform.position.y)
        {
            // The label sprites are refreshed on every tick. Tweens and particles play only when
            // the leader actually changes.
            this.SetLocalizedPositionTextSprite(FIRST_POSITION_TEXT_SPRITE_PREFIX, SECOND_POSITION_TEXT_SPRITE_PREFIX);
            if (this.m_CurrentRaceLeader != eCurrentRaceLeaders.LEFT_TRAIN)
            {
                leadChanged = true;
                this.PlayPositionCheckTweens(true);
            }
            this.m_CurrentRaceLeader = eCurrentRaceLeaders.LEFT_TRAIN;
        }
        else if (this.m_LeftFaceSprite.transform.position.y < this.m_RightFaceSprite.transform.position.y)
        {
            this.SetLocalizedPositionTextSprite(SECOND_POSITION_TEXT_SPRITE_PREFIX, FIRST_POSITION_TEXT_SPRITE_PREFIX);
            if (this.m_CurrentRaceLeader != eCurrentRaceLeaders.RIGHT_TRAIN)
            {
                leadChanged = true;
                this.PlayPositionCheckTweens(false);
            }
            this.m_CurrentRaceLeader = eCurrentRaceLeaders.RIGHT_TRAIN;
        }
        // Tie
        else
        {
            // On a tie, both labels are hidden. The leader is cleared without playing any tweens
            // or raising the callback.
            this.SetLocalizedPositionTextSprite(FIRST_POSITION_TEXT_SPRITE_PREFIX, FIRST_POSITION_TEXT_SPRITE_PREFIX, true);
            this.m_CurrentRaceLeader = eCurrentRaceLeaders.NONE;
        }

        if (leadChanged)
        {
            if (this.m_OnRaceLeaderChange != null && this.m_CurrentRaceLeader != eCurrentRaceLeaders.NONE)
            {
                RaceLane.eTrackSide trackSide = this.m_CurrentRaceLeader == RaceMeter.eCurrentRaceLeaders.LEFT_TRAIN ? RaceLane.eTrackSide.LEFT : RaceLane.eTrackSide.RIGHT;
                this.m_OnRaceLeaderChange(trackSide);
            }
            this.PlayLeadChangeVO();
            // After a lead change, the next check waits 0.6 s instead of 0.1 s, so the change
            // animation and voice-over get time to play.
            this.StartTimer(CHECK_POSITION_INTERVAL * 6);
        }
        else
        {
            this.StartTimer(CHECK_POSITION_INTERVAL);
        }
    }

    /// <summary>
    /// Grows the new leader's label, with a particle burst on that side, and shrinks the other
    /// label. Labels that are inactive in the hierarchy are skipped.
    /// </summary>
    private void PlayPositionCheckTweens(bool leftLead)
    {
        if (this.m_LeftTrainPositionTextSprite.gameObject.activeInHierarchy)
        {
            if (leftLead)
            {
                if (this.m_LeftParticleBurst != null)
                {
                    this.m_LeftParticleBurst.Play();
                }
                // Rewinding before Play restarts the tween from its start, even if the previous
                // change animation is still running.
                this.m_LeftPositionTweenerSecondToFirst.Rewind(true).Play();
            }
            else
            {
                this.m_LeftPositionTweenerFirstToSecond.Rewind(true).Play();
            }
        }

        if (this.m_RightTrainPositionTextSprite.gameObject.activeInHierarchy)
        {
            if (leftLead)
            {
                this.m_RightPositionTweenerFirstToSecond.Rewind(true).Play();
            }
            else
            {
                if (this.m_RightParticleBurst != null)
                {
                    this.m_RightParticleBurst.Play();
                }
                this.m_RightPositionTweenerSecondToFirst.Rewind(true).Play();
            }
        }
    }

    /// <summary>
    /// Multiplayer sets each label to its own lane's text. Single player puts the human train's
    /// text on the one visible label slot. isTied hides the labels while still setting their names.
    /// </summary>
    private void SetLocalizedPositionTextSprite(string leftBaseText, string rightBaseText, bool isTied = false)
    {
        if (!this.m_IsSinglePlayer)
        {
            this.m_LeftTrainPositionTextLocalizedSprite.gameObject.SetActive(!isTied);
            this.m_LeftTrainPositionTextLocalizedSprite.m_SpriteBaseName = leftBaseText;
            this.m_LeftTrainPositionTextLocalizedSprite.Localize();
            this.m_RightTrainPositionTextLocalizedSprite.gameObject.SetActive(!isTied);
            this.m_RightTrainPositionTextLocalizedSprite.m_SpriteBaseName = rightBaseText;
            this.m_RightTrainPositionTextLocalizedSprite.Localize();
        }
        else
        {
            // The left controller is taken if it is human, and the right controller otherwise.
            TrainController userTrainController = GameSceneServices.Instance.RaceController.TrainControllerLeft.IsHuman ? GameSceneServices.Instance.RaceController.TrainControllerLeft : GameSceneServices.Instance.RaceController.TrainControllerRight;
            // For example, if the human train is on the right lane and the left train leads, the
            // human sees rightBaseText, which is the second-position sprite.
            string spriteName = userTrainController.RaceLane.TrackSide == RaceLane.eTrackSide.LEFT ? leftBaseText : rightBaseText;
            // This matches the slot chosen in StartPositionCheck: the right label when the player
            // side is switched, and the left label otherwise.
            LocalizedSprite localizedSprite = GGTUserPreferences.SwitchPlayerSideEnabled ? this.m_RightTrainPositionTextLocalizedSprite : this.m_LeftTrainPositionTextLocalizedSprite;
            localizedSprite.gameObject.SetActive(!isTied);
            localizedSprite.m_SpriteBaseName = spriteName;
            localizedSprite.Localize();
        }
    }

    /// <summary>
    /// Single-player only: the human hears one of two "you lead" lines when their lane takes the
    /// lead, and the rival line otherwise. Multiplayer plays no voice-over.
    /// </summary>
    private void PlayLeadChangeVO()
    {
        if (ApplicationServices.Instance.GameStatusService.GameMode == GameEnums.eGameModes.SINGLE_PLAYER)
        {
            TrainController userTrainController = GameSceneServices.Instance.RaceController.TrainControllerLeft.IsHuman ? GameSceneServices.Instance.RaceController.TrainControllerLeft : GameSceneServices.Instance.RaceController.TrainControllerRight;
            if ((this.m_CurrentRaceLeader == eCurrentRaceLeaders.LEFT_TRAIN && userTrainController.RaceLane.TrackSide == RaceLane.eTrackSide.LEFT)
            || (this.m_CurrentRaceLeader == eCurrentRaceLeaders.RIGHT_TRAIN && userTrainController.RaceLane.TrackSide == RaceLane.eTrackSide.RIGHT))
            {
                VOController.PlayVoiceOver(VOUtilities.GetRandomVO("RACING_YOU_LEAD", "RACING_YOU_LEAD_B"),
                    duration: POSITION_CHANGE_VO_DELAY,
                    locSubID: string.Empty);
            }
            else
            {
                VOController.PlayVoiceOver("RACING_RIVAL_LEAD", duration: POSITION_CHANGE_VO_DELAY,
                    locSubID: string.Empty);
            }
        }
    }
}
