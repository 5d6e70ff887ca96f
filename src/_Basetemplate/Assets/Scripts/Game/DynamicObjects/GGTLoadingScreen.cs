/*
 * Plays a versus-style loading animation for the two selected trains and then reports to the
 * loading screen service that it is done. Show hides the logo and indicators, starts the cog
 * coroutine and laser, and calls AnimateTrains. The right train's arrival starts
 * AnimateTrainSecondStage, whose right-hand sequence then runs SecondStageAnimations. That method
 * flies the indicators or stars and the reward cogs to their anchors, shakes the VS logo and
 * starts the light rays. Finished runs only after the logo sequence plus a two second interval.
 * CleanUp kills the laser, the looping tweens collected in fields and the explosion effect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class GGTLoadingScreen : MonoBehaviour
{
    /// <summary>
    /// Seconds for the first slide-in of both trains; AnimateTrains picks the iPad value or, for
    /// any other device type, the iPhone value.
    /// </summary>
    private const float TRAIN_ANIMATION_DURATION1_IPAD = 0.5f;

    private const float TRAIN_ANIMATION_DURATION1_IPHONE = 0.7f;

    /// <summary>
    /// Seconds for the joined move and rotate to the final poses in AnimateTrainSecondStage.
    /// </summary>
    private const float TRAIN_ANIMATION_DURATION2 = 0.35f;

    private const float TRAIN_ANIMATION_DURATION3 = 0.2f;

    /// <summary>
    /// Seconds for a piece to fly to its overshoot point in BigBangPiecesAnimations, which then
    /// settles onto its anchor in the 0.1 second third stage.
    /// </summary>
    private const float SECOND_STAGE_ANIMATION_DURATION = 0.5f;

    private const float THIRD_STAGE_ANIMATION_DURATION = 0.1f;

    /// <summary>
    /// Seconds the logo sequence waits after its 0.6 second shake before calling Finished.
    /// </summary>
    private const float DELAY_LOADING_GAMESCENE_AFTER_DURATION = 2f;

    /// <summary>
    /// Seconds per full ray turn: 360 / 10 gives 36 degrees per second.
    /// </summary>
    private const float RAY_ROTATION_DURATION = 10f;

    /// <summary>
    /// Degrees per second in SpinningCogs; at 60 frames per second each frame turns a cog about
    /// 1.17 degrees.
    /// </summary>
    private const float GEAR_ROTATION_SPEED = 70f;

    /// <summary>
    /// Added to the current local rotation with LocalAxisAdd, so one loop of a tween is exactly one
    /// full turn about z.
    /// </summary>
    private static readonly Vector3 FULL_Z_ROTATION = new Vector3(0, 0, 360);

    /// <summary>
    /// Overshoot before a piece settles: indicators and stars get it negated, dipping 35 units
    /// below their anchor, while cog pieces rise 35 above theirs.
    /// </summary>
    private static readonly Vector3 EXPLOSION_PIECE_BOUNCE = new Vector3(0f, 35f, 0);

    [Serializable]
    public class TrainAnchor
    {
        public GameEnums.eTrainIDs m_TrainId;
        public Vector3 m_TrainAnchor;
    }

    /// <summary>
    /// Searched by train id with Find; a train without an entry gets a zero adjustment.
    /// </summary>
    [SerializeField]
    [Header("Train Preview Adjustment")]
    protected List<TrainAnchor> m_TrainAnchors;

    [SerializeField]
    private Transform m_SpinningCog1;

    [SerializeField]
    private Transform m_SpinningCog2;

    [SerializeField]
    private Transform m_SpinningCog3;

    [SerializeField]
    private Transform m_VSLogo;

    [SerializeField]
    private AlriLix m_LeftIndicator;

    [SerializeField]
    private AlriLix m_RightIndicator;

    [SerializeField]
    [Header("Transform Headers")]
    private Transform m_LeftIndicatorAnchor;

    [SerializeField]
    private Transform m_RightIndicatorAnchor;

    [SerializeField]
    private Transform m_CogPieceAnchor;

    [SerializeField]
    private Transform m_LeftTrainInViewPosition;

    [SerializeField]
    private Transform m_LeftTrainOutViewPosition;

    [SerializeField]
    private Transform m_LeftTrainFinalViewPosition;

    [SerializeField]
    private Transform m_LeftTrainFinalAdjustmentPosition;

    [SerializeField]
    private Transform m_RightTrainInViewPosition;

    [SerializeField]
    private Transform m_RightTrainOutViewPosition;

    [SerializeField]
    private Transform m_RightTrainFinalViewPosition;

    [SerializeField]
    private Transform m_RightTrainFinalAdjustmentPosition;

    [SerializeField]
    [Header("VFX")]
    private Renderer m_RayOfLightWhite;

    [SerializeField]
    private GGTLoadingScreenLaser m_Laser;

    [SerializeField]
    private GGTLoadingExplosionParticlesVFX m_ExplosionParticle;

    [SerializeField]
    [Header("Single Player Only")]
    private GGTLoadingScreenRivalStars m_LeftStars;

    [SerializeField]
    private GGTLoadingScreenRivalStars m_RightStars;

    [SerializeField]
    private GameObject m_CogPiece1;

    [SerializeField]
    private GameObject m_CogPiece2;

    [SerializeField]
    private GameObject m_CogPiece3;

    [SerializeField]
    [Header("Audio")]
    private AudioClip m_LightningSFX;

    [SerializeField]
    private AudioClip m_ShowCharactersSFX;

    /// <summary>
    /// Slide-in duration for the current device, set in AnimateTrains and used for both trains'
    /// first move.
    /// </summary>
    private float m_trainSpeedBeforeCrash;

    private Tweener m_WhiteRayRotationTweener;

    private Tweener m_CogHover1;

    private Tweener m_CogHover2;

    private Tweener m_CogHover3;

    /// <summary>
    /// Endless spin tweens started by AfterBounce, kept so CleanUp can kill them.
    /// </summary>
    private List<Tweener> m_AfterBounceTweens = new List<Tweener>();

    /// <summary>
    /// After AnimateTrains these hold the instantiated clones, not the loaded prefabs.
    /// </summary>
    private TrainVisual m_TrainLeftVisual;

    private TrainVisual m_TrainRightVisual;

    /// <summary>
    /// Root-minus-front vector, so root = marker + offset puts the train's front on a given marker.
    /// </summary>
    private Vector3 m_TrainLeftOffset;

    private Vector3 m_TrainRightOffset;

    /// <summary>
    /// Call once to start the whole sequence; every optional reference is null-checked except the
    /// trains, which AnimateTrains checks.
    /// </summary>
    public void Show()
    {
        if (m_VSLogo != null)
        {
            m_VSLogo.gameObject.SetActive(false);
        }
        if (m_LeftIndicator != null)
        {
            m_LeftIndicator.gameObject.SetActive(false);
        }

        if (m_LeftStars != null)
        {
            m_LeftStars.gameObject.SetActive(false);
        }

        if (m_RightStars != null)
        {
            m_RightStars.gameObject.SetActive(false);
        }

        // The coroutine loops forever and stops only when the component is disabled or destroyed,
        // or when it is stopped by name.
        if (m_SpinningCog1 != null && m_SpinningCog2 != null && m_SpinningCog3)
        {
            StartCoroutine("SpinningCogs");
        }
        if (m_Laser != null)
        {
            // Init precedes StartLaser so the laser is set up before it runs.
            m_Laser.Init();
            m_Laser.StartLaser(0f);
        }
        AnimateTrains();
    }

    /// <summary>
    /// Kill(false) stops tweens without completing them, so their completion callbacks do not fire.
    /// </summary>
    public void CleanUp()
    {
        if (m_Laser != null)
        {
            m_Laser.CleanUp();
        }
        // Only cog pieces add entries, so this loop is empty unless cog rewards were shown.
        foreach (Tweener t in m_AfterBounceTweens)
        {
            t.Kill(false);
        }
        if (m_CogHover1 != null)
        {
            m_CogHover1.Kill(false);
        }

        if (m_CogHover2 != null)
        {
            m_CogHover2.Kill(false);
        }

        if (m_CogHover3 != null)
        {
            m_CogHover3.Kill(false);
        }


        if (m_WhiteRayRotationTweener != null)
        {
            m_WhiteRayRotationTweener.Kill(false);
        }

        if (m_ExplosionParticle != null)
        {
            m_ExplosionParticle.CleanUp();
        }
    }

    private void AnimateTrains()
    {
        // Both trains must be present; otherwise no trains appear and the later stages, including
        // Finished, never run.
        GGTTrainDataItem player1Train = ApplicationServices.Instance.GameStatusService.TrainData1;
        GGTTrainDataItem player2Train = ApplicationServices.Instance.GameStatusService.TrainData2;

        if (player1Train != null && player2Train != null)
        {
            // The dictionary indexer throws if a train id has no prefab path.
            m_TrainLeftVisual = Resources.Load<TrainVisual>(GameConstants.TRAIN_IDS_TO_TRAIN_VISUALS_PREFAB_PATH[player1Train.TrainID]);
            m_TrainRightVisual = Resources.Load<TrainVisual>(GameConstants.TRAIN_IDS_TO_TRAIN_VISUALS_PREFAB_PATH[player2Train.TrainID]);

            // don't use the exported constant here, in order to have individual control of the train preview speed
            m_trainSpeedBeforeCrash = GenericFunctions.DeviceType == GameEnums.eDeviceType.IPAD ? TRAIN_ANIMATION_DURATION1_IPAD : TRAIN_ANIMATION_DURATION1_IPHONE;

            if (m_TrainLeftVisual != null && m_TrainRightVisual != null)
            {
                // Spawning at the origin with the off-screen rotation means the offset below is
                // measured in the orientation the train will keep while sliding in.
                m_TrainLeftVisual = Instantiate(m_TrainLeftVisual, Vector3.zero, m_LeftTrainOutViewPosition.rotation);
                m_TrainRightVisual = Instantiate(m_TrainRightVisual, Vector3.zero, m_RightTrainOutViewPosition.rotation);

                m_TrainLeftVisual.Init(null);
                m_TrainRightVisual.Init(null);

                // SetParent keeps world position by default, so the measurement is not disturbed.
                m_TrainLeftVisual.transform.SetParent(transform);
                m_TrainRightVisual.transform.SetParent(transform);

                Vector3 characterAdjustment = Vector3.zero;

                TrainAnchor leftTrainAnchor = m_TrainAnchors.Find(x => x.m_TrainId == m_TrainLeftVisual.TrainID);
                
                // Example: root at (0,0,0), front anchor at (3,0,0) and adjustment (0.5,1,0) give
                // offset (-2.5,1,0); a marker at (10,0,0) then puts the root at (7.5,1,0).
                if (leftTrainAnchor != null)
                {
                    characterAdjustment = leftTrainAnchor.m_TrainAnchor;
                }

                // calculate the left train transform offset
                m_TrainLeftOffset = m_TrainLeftVisual.transform.position - m_TrainLeftVisual.TrainVisualAnchorsDictionary[TrainVisual.eTrainVisualAnchors.FRONT].position + characterAdjustment;

                characterAdjustment = Vector3.zero;
                
                // Same lookup for the right train; its offset mirrors x, so an adjustment of
                // (0.5,1,0) becomes (-0.5,1,0).
                leftTrainAnchor = m_TrainAnchors.Find(x => x.m_TrainId == m_TrainRightVisual.TrainID);

                if (leftTrainAnchor != null)
                {
                    characterAdjustment = leftTrainAnchor.m_TrainAnchor;
                }
                // calculate the right train transform offset, opposite x direction of the left train
                m_TrainRightOffset = m_TrainRightVisual.transform.position - m_TrainRightVisual.TrainVisualAnchorsDictionary[TrainVisual.eTrainVisualAnchors.FRONT].position + new Vector3(-characterAdjustment.x, characterAdjustment.y, characterAdjustment.z);

                // set the out of screen position to the train only after a measurement has been taken
                m_TrainLeftVisual.transform.position = m_LeftTrainOutViewPosition.position + m_TrainLeftOffset;
                m_TrainRightVisual.transform.position = m_RightTrainOutViewPosition.position + m_TrainRightOffset;

                // Only the right train's tween carries this callback; both tweens share duration
                // and ease, so they arrive together and the second stage starts once.
                TweenCallback callback = () =>
                {
                    AnimateTrainSecondStage();
                };

                // The character sound is attached to the left tween's start only, so it plays once
                // for both trains.
                m_TrainLeftVisual.transform
                .DOMove(m_LeftTrainInViewPosition.position + m_TrainLeftOffset, m_trainSpeedBeforeCrash)
                .SetEase(Ease.InOutQuad)
                .OnStart(() =>
                {
                    if (m_ShowCharactersSFX != null)
                    {
                        AudioManager.Instance.PlaySFX(m_ShowCharactersSFX);
                    }
                });

                m_TrainRightVisual.transform
                .DOMove(m_RightTrainInViewPosition.position + m_TrainRightOffset, m_trainSpeedBeforeCrash)
                .SetEase(Ease.InOutQuad)
                .OnComplete(callback);
            }
        }
    }

    private void AnimateTrainSecondStage()
    {
        // Two independent sequences; only the right one's completion advances to
        // SecondStageAnimations.
        Sequence leftMovement = DOTween.Sequence();
        Sequence rightMovement = DOTween.Sequence();

        TweenCallback callback = SecondStageAnimations;

        if (m_ExplosionParticle != null)
        {
            // The explosion fires as the trains meet in view.
            m_ExplosionParticle.Play();
        }

        PlayVO(m_TrainLeftVisual.TrainID, m_TrainRightVisual.TrainID);

        // Join runs the rotation alongside the move over the same 0.35 seconds; RotateMode.Fast
        // takes the shortest path to the target angles.
        leftMovement.Append(m_TrainLeftVisual.transform.DOMove(m_LeftTrainFinalViewPosition.position + m_TrainLeftOffset, TRAIN_ANIMATION_DURATION2, false))
        .Join(m_TrainLeftVisual.transform.DORotate(m_LeftTrainFinalViewPosition.rotation.eulerAngles, TRAIN_ANIMATION_DURATION2, RotateMode.Fast));

        rightMovement.Append(m_TrainRightVisual.transform.DOMove(m_RightTrainFinalViewPosition.position + m_TrainRightOffset, TRAIN_ANIMATION_DURATION2, false))
        .Join(m_TrainRightVisual.transform.DORotate(m_RightTrainFinalViewPosition.rotation.eulerAngles, TRAIN_ANIMATION_DURATION2, RotateMode.Fast))
        .OnComplete(callback);
    }

    private void StartExplosionParticles()
    {
        if (m_ExplosionParticle != null)
        {
            m_ExplosionParticle.Play();
        }
    }

    /// <summary>
    /// Nothing here runs unless both indicators are assigned, including the logo, the rays and the
    /// path to Finished.
    /// </summary>
    private void SecondStageAnimations()
    {
        if (m_LeftIndicator != null && m_RightIndicator != null)
        {
            // left indicator animation
            BigBangPiecesAnimations(m_LeftIndicator.gameObject.transform, m_LeftIndicatorAnchor, new Vector3(150f, 0f, 0f), -EXPLOSION_PIECE_BOUNCE);

            // right indicator animation
            if(ApplicationServices.Instance.GameStatusService.GameMode == GameEnums.eGameModes.TWO_PLAYERS) 
            {
                // Two-player mode mirrors the left indicator's offset with -150 on x.
                BigBangPiecesAnimations(m_RightIndicator.gameObject.transform, m_RightIndicatorAnchor, new Vector3(-150f, 0f, 0f), -EXPLOSION_PIECE_BOUNCE);
            }
            else if(m_RightStars != null)
            {
                // Outside two-player mode the rival stars take the right indicator's place, set up
                // with the rival level before they fly in.
                m_RightStars.InitRivalStars(ApplicationServices.Instance.GameStatusService.RivalLevel);

                BigBangPiecesAnimations(m_RightStars.gameObject.transform, m_RightIndicatorAnchor, Vector3.zero, -EXPLOSION_PIECE_BOUNCE);
            }

            if (ApplicationServices.Instance.GameStatusService.GameMode == GameEnums.eGameModes.SINGLE_PLAYER)
            {
                // The reward count picks how many cog pieces appear: 1 is centred, 2 sit at ±100
                // on x, 3 are centred and at ±150; any other value shows none.
                switch (ApplicationServices.Instance.GameStatusService.CurrentMissionReward)
                {
                    case 1:
                        {
                            if (m_CogPiece1 != null && m_CogPieceAnchor != null)
                            {
                                BigBangPiecesAnimations(m_CogPiece1.gameObject.transform, m_CogPieceAnchor, Vector3.zero, EXPLOSION_PIECE_BOUNCE, true);
                            }

                            break;
                        }
                    case 2:
                        {
                            if (m_CogPiece1 != null && m_CogPiece2 != null && m_CogPieceAnchor != null)
                            {
                                BigBangPiecesAnimations(m_CogPiece1.gameObject.transform, m_CogPieceAnchor, new Vector3(100f, 0f, 0f), EXPLOSION_PIECE_BOUNCE, true);
                                BigBangPiecesAnimations(m_CogPiece2.gameObject.transform, m_CogPieceAnchor, new Vector3(-100f, 0f, 0f), EXPLOSION_PIECE_BOUNCE, true);
                            }

                            break;
                        }
                    case 3:
                        {
                            if (m_CogPiece1 != null && m_CogPiece2 != null && m_CogPiece3 != null && m_CogPieceAnchor != null)
                            {
                                BigBangPiecesAnimations(m_CogPiece1.gameObject.transform, m_CogPieceAnchor, Vector3.zero, EXPLOSION_PIECE_BOUNCE, true);
                                BigBangPiecesAnimations(m_CogPiece2.gameObject.transform, m_CogPieceAnchor, new Vector3(150f, 0f, 0f), EXPLOSION_PIECE_BOUNCE, true);
                                BigBangPiecesAnimations(m_CogPiece3.gameObject.transform, m_CogPieceAnchor, new Vector3(-150f, 0f, 0f), EXPLOSION_PIECE_BOUNCE, true);
                            }

                            break;
                        }
                }
            }

            TweenCallback callback = Finished;

            if (m_VSLogo != null)
            {   
                // The logo shakes for 0.6 seconds, then waits 2, so Finished runs about 2.6
                // seconds after this stage starts.
                Sequence logoSequence = DOTween.Sequence();

                m_VSLogo.gameObject.SetActive(true);

                logoSequence.Append(m_VSLogo.DOShakeScale(0.6f, 2, 10, 100, true))
                .AppendInterval(DELAY_LOADING_GAMESCENE_AFTER_DURATION)
                .OnComplete(callback);
            }

            // The rays start whether or not the logo exists.
            RotateLightRays();
        }
    }

    /// <summary>
    /// Stops the music before telling the loading screen service the animation is complete.
    /// </summary>
    private void Finished()
    {
        ApplicationServices.Instance.AudioService.StopMusic();

        ApplicationServices.Instance.LoadingScreenService.ShowFinished();
    }

    private void RotateLightRays()
    {
        if (m_RayOfLightWhite != null)
        {
            m_RayOfLightWhite.gameObject.SetActive(true);

            // SetLoops(-1) repeats forever, and the linear ease keeps the speed even across loop
            // boundaries.
            m_WhiteRayRotationTweener = m_RayOfLightWhite.transform
                .DORotate(FULL_Z_ROTATION, RAY_ROTATION_DURATION, RotateMode.LocalAxisAdd)
                .SetLoops(-1)
                .SetEase(Ease.Linear);
        }
    }

    private void PlayVO(GameEnums.eTrainIDs player1, GameEnums.eTrainIDs player2)
    {
        // Clears any playing voice over, then queues the left train's line, the race-start line
        // and the right train's line in that order.
        VOController.StopAllVoiceOvers();
        string leftVO = VOUtilities.TRAIN_IDS_TO_VO_NAME[player1];
        string rightVO = VOUtilities.TRAIN_IDS_TO_VO_NAME[player2];

        VOController.PlayVoiceOverQueuedOnce(leftVO);
        VOController.PlayVoiceOverQueuedOnce("RACESTART_LOADING_SCREEN_ACCESSED");
        VOController.PlayVoiceOverQueuedOnce(rightVO);
    }

    /// <summary>
    /// Example: anchor at (0,0,0), adjustment (150,0,0), bounce -(0,35,0): the piece flies to
    /// (150,-35,0) while scaling to the anchor's localScale over 0.5 seconds, then moves to
    /// (150,0,0) in 0.1 seconds.
    /// </summary>
    private void BigBangPiecesAnimations(Transform piece, Transform anchor, Vector3 adjustment, Vector3 bounce, bool afterBounce = false)
    {
        Sequence animation = DOTween.Sequence();

        piece.gameObject.SetActive(true);

        // SetEase is called on the Sequence that Join returns, so OutExpo shapes the whole
        // sequence timeline.
        animation
            .Join(piece.DOMove(anchor.position + adjustment + bounce, SECOND_STAGE_ANIMATION_DURATION)).SetEase(Ease.OutExpo)
            .Join(piece.transform.DOScale(anchor.localScale, SECOND_STAGE_ANIMATION_DURATION))
            .Append(piece.transform.DOMove(anchor.position + adjustment, THIRD_STAGE_ANIMATION_DURATION)).
            OnComplete(() =>
            {
                AfterBounce(piece, afterBounce);
            });
    }

    /// <summary>
    /// Only when the flag is set, the piece spins endlessly at one turn per 5 seconds, and the
    /// tween is kept for CleanUp.
    /// </summary>
    private void AfterBounce(Transform target, bool afterBounce)
    {
        if (afterBounce)
        {
            Tweener rotation = target
                .DORotate(FULL_Z_ROTATION, 5f, RotateMode.LocalAxisAdd)
                .SetLoops(-1)
                .SetEase(Ease.Linear);

            m_AfterBounceTweens.Add(rotation);
        }
    }

    /// <summary>
    /// Rotation is scaled by deltaTime so the speed does not depend on frame rate; the second cog
    /// turns the opposite way, and yield return null waits one frame.
    /// </summary>
    private IEnumerator SpinningCogs()
    {
        while (true)
        {
            m_SpinningCog1.Rotate(Vector3.forward * Time.deltaTime * GEAR_ROTATION_SPEED);
            m_SpinningCog2.Rotate(Vector3.back * Time.deltaTime * GEAR_ROTATION_SPEED);
            m_SpinningCog3.Rotate(Vector3.forward * Time.deltaTime * GEAR_ROTATION_SPEED);

            yield return null;
        }
    }
}
