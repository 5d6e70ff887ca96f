/*
 * Plays the cog-wheel reward animation after a race. Init reads the character's saved cog
 * progression and the mission reward, spawns the reward pieces and a hidden fused cog that use
 * private material copies, and queues the voiceovers. StartPayoffSequence then builds one DOTween
 * sequence: the train shrinks into its card, the card's cog wheel flies out, each awarded piece
 * flies into its slot, the cogs flash white and the wheel returns. A wheel that reaches six pieces
 * ends by sending the fused cog to an upgrade spot and passing true to the callback. Otherwise the
 * card moves to centre and false is passed once the voiceovers end.
 */
using System;
using TelraTia.Voiceovers.VoiceoverResources;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class CogPayoff : MonoBehaviour
{
    // Reference and constants
    private const string COG_PIECE_PREFAB_PATH = "Prefabs/CharacterCard/1-4Cog";
    private const string FULL_COG_PIECE_PREFAB_PATH = "Prefabs/CharacterCard/StatCog";
    /// <summary>
    /// Slightly wider on X and Z than the card's own pieces, so the fused cog covers them when it
    /// takes their place.
    /// </summary>
    private static readonly Vector3 FUSED_COG_LOCALSCALE = new Vector3(1.1f, 1f, 1.1f);
    private static readonly Vector3 ROTATION_Z_360 = new Vector3(0f, 0f, 360f);
    /// <summary>
    /// Keyed by progression plus reward. Only totals 1 to 6 have an entry, and any other total
    /// makes the lookup in InstantiateCogPieces throw. Every total currently maps to the same
    /// full-cog prefab.
    /// </summary>
    private static readonly Dictionary<int, string> COG_COUNT_TO_COG_WHEEL_PREFAB_DICTIONARY = new Dictionary<int, string>()
    {
        {1, FULL_COG_PIECE_PREFAB_PATH },
        {2, FULL_COG_PIECE_PREFAB_PATH },
        {3, FULL_COG_PIECE_PREFAB_PATH },
        {4, FULL_COG_PIECE_PREFAB_PATH },
        {5, FULL_COG_PIECE_PREFAB_PATH },
        {6, FULL_COG_PIECE_PREFAB_PATH },
    };
    /// <summary>
    /// Durations below are in seconds. The Insert calls place their tweens at these values as
    /// absolute times in the sequence, so changing one moves those steps against the appended ones.
    /// </summary>
    private const float MOVE_COG_WHEEL_OUT_OF_CARD_DURATION = 1f;
    private const float MOVE_CARD_SHOW_ANCHOR_DURATION = 1f;
    private const float SFX_DELAY_TIME = 0.5f;
    private const float VFX_FULL_COG_DELAY_TIME = 1f;
    private const float START_SEQUENCE_DELAY = 0.5f;
    private const float TRAIN_SCALE_DOWN_DURATION = 0.5f;
    private const float SMOKE_DURATION_BEFORE_MOVE_CARD = 0.75f;
    private const float START_SMOKE_EXPLOSION_TIME = 0.0f;

    // Animation objects
    // Particles

    [SerializeField]
    protected ParticleSystem m_TrainToCardTransitionParticleSystem;

    // Spawn Anchors
    [SerializeField, Header("Anchors")]
    protected Transform m_CardStartAnchor;
    [SerializeField]
    protected Transform m_CardAboveScreenAnchor;
    [SerializeField]
    protected Transform m_CardShowDestinationAnchor;
    [SerializeField]
    protected Transform m_CardCenterAnchor;
    [SerializeField]
    protected Transform m_CogWheelOutOfCardAnchor;
    [SerializeField]
    protected Transform m_FullCogEndAnchor;
    [SerializeField]
    protected Transform m_CogPieceInFrontOfCogWheelAnchor;

    // Audio
    [SerializeField, Header("Audio")]
    protected AudioClip m_CogCompletedSFX;


    /// <summary>
    /// Card that is already on screen and passed in by the caller. Its GearProgression supplies the
    /// wheel container, the slot pieces and the background renderer.
    /// </summary>
    private CharacterCard m_CharacterCard;
    private Sequence m_PayoffSequence;
    /// <summary>
    /// True when progression plus reward reaches 6. This chooses the ending of the sequence and
    /// which voiceovers play.
    /// </summary>
    private bool m_IsCogFull;
    private MeshRenderer m_FusedCog;
    private Tweener m_CameraShakeTweener;
    /// <summary>
    /// Flying reward pieces, one for each awarded cog. Index i lands in card slot m_CogProgression
    /// + i.
    /// </summary>
    private List<MeshRenderer> m_CogPieces = new List<MeshRenderer>();
    
    private PayoffTrainCamera m_PayoffTrainCamera;

    private int m_RewardedCogs;
    private int m_CogProgression;

    /// <summary>
    /// Static flag that other code can set. Init reads it and clears it, so it affects only the
    /// next payoff.
    /// </summary>
    public static bool m_WasCogProgressionSavedOnRaceWon = false;

    // Materials
    private Material m_CogPiecesSharedMaterialCopy;
    private Material m_CogWheelBackgroundMaterialOriginal;
    private Material m_CogWheelBackgroundMaterialCopy;

    /// <summary>
    /// Called with true when the card should upgrade (full wheel) and with false when the scene
    /// simply closes.
    /// </summary>
    private Action<bool> m_OnCogPayoffDone;

    // The cog must not go missing before the awarded cog VO is done,
    // so we count down before closing.
    private Timer m_WaitForVOFinishTimer = new Timer(1f, false);
    /// <summary>
    /// Created only for a full wheel. It delays the completion voiceovers until the pieces have had
    /// time to land.
    /// </summary>
    private Timer m_FullCogDelayTimer = null;
    private bool m_VOsFinished = false;

    /// <summary>
    /// Called once upon load of the cog payoff screen.
    /// </summary>
    /// <param name="cardId">train ID of the card to load.</param>
    public void Init(CharacterCard card, GameEnums.eTrainIDs cardId, Action<bool> onPayoffDone, PayoffTrainCamera payoffTrainCamera, bool forceUpgrade = false)
    {
        m_OnCogPayoffDone = onPayoffDone;
        m_CharacterCard = card;
        m_PayoffTrainCamera = payoffTrainCamera;
        // Notifies the train camera before its train is animated and destroyed by the sequence.
        m_PayoffTrainCamera.OnSceneSwitch();

        CharacterDatas.CharacterData data = ApplicationServices.Instance.CharactersService.CharacterDatas.GetData(cardId);

        if (forceUpgrade)
        {
            // Forces the reward to exactly fill the wheel. For example, progression 2 gives a
            // reward of 4, the total is 6, and m_IsCogFull becomes true.
            ApplicationServices.Instance.GameStatusService.CurrentMissionReward = 6 - data.CogWheelProgression;
        }

        m_CogProgression = data.CogWheelProgression;
        m_RewardedCogs = ApplicationServices.Instance.GameStatusService.CurrentMissionReward;

        // Cleanup Pieces unlocked for this race, will be reenabled in the sequence
        if (m_WasCogProgressionSavedOnRaceWon)
        {
            // Saved progression already includes this race's reward, so the reward is taken back
            // out so the animation can add it again. For example, saved 5 with reward 2 becomes 3,
            // and the loop then hides slots 3 and 4 until the pieces fly in.
            m_CogProgression -= m_RewardedCogs;
            m_WasCogProgressionSavedOnRaceWon = false;

            for (int i = m_CogProgression; i < m_CogProgression + m_RewardedCogs; i++)
            {
                m_CharacterCard.GearProgression.GetCogPiece(i).gameObject.SetActive(false);
            }
        }

        m_IsCogFull = m_CogProgression + m_RewardedCogs >= 6;
        Telemetry.Race_Completed_CogEarned(GameEnums.eGameModes.SINGLE_PLAYER.ToString(), cardId.ToString());
        if (m_IsCogFull)
            Telemetry.CogWheel_Completed(cardId.ToString());
        // Must run before StartPayoffSequence, which tweens the pieces, the fused cog and the
        // material copies made here.
        InstantiateCogPieces();
        PlayAwardedCogVO();
    }

    /// <summary>
    /// Stops every running tween and timer and detaches the timer callbacks, so no tween or timer
    /// callback touches the card or calls back after this point. It also destroys only the material
    /// copies this component created.
    /// </summary>
    public void Cleanup()
    {
        if (m_PayoffSequence != null)
        {
            m_PayoffSequence.Kill();
        }

        if (m_CameraShakeTweener != null)
        {
            m_CameraShakeTweener.Kill();
        }

        if (m_CogPiecesSharedMaterialCopy != null)
        {
            Destroy(m_CogPiecesSharedMaterialCopy);
        }

        if (m_CogWheelBackgroundMaterialCopy != null)
        {
            Destroy(m_CogWheelBackgroundMaterialCopy);
        }

        if (m_CogPieces != null)
        {
            m_CogPieces.Clear();
            m_CogPieces = null;
        }

        if (m_FullCogDelayTimer != null)
        {
            m_FullCogDelayTimer.Stop();
            // Callbacks are detached as well as stopped, so a later Update cannot run them.
            m_FullCogDelayTimer.m_OnDone = null;
        }

        if (m_WaitForVOFinishTimer != null)
        {
            m_WaitForVOFinishTimer.Stop();
            m_WaitForVOFinishTimer.m_OnDone = null;
        }

        if (m_TrainToCardTransitionParticleSystem != null)
        {
            m_TrainToCardTransitionParticleSystem.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        }

        m_CharacterCard = null;
        m_OnCogPayoffDone = null;
        m_FusedCog = null;
        m_CogWheelBackgroundMaterialOriginal = null;
    }

    /// <summary>
    /// Start payoff scene sequence
    /// </summary>
    public void StartPayoffSequence()
    {
        // Step order matters because most steps Append at the current end of the sequence. For
        // example, the train shrink ends at 1 s, the card turn takes 1 to 2 s, the wheel flies out
        // from 2 to 3 s, and the pieces start at 3 s.
        m_PayoffSequence = DOTween.Sequence();

        TransformTrainIntoCard();
        MoveCardToShowAnchor();
        MoveCogWheelOutOfCard();
        MoveCogPiecesToCogWheel();
        TriggerWhiteFlashOnCogs();
        MoveCogContainerBackToCard();

        // Both branches append their closing moves after the wheel is back in the card. OnComplete
        // then runs only when the whole sequence has finished.
        if (!m_IsCogFull)
        {
            MoveCardToCenterOfScreen();
            m_PayoffSequence.OnComplete(CloseScene);
        }
        else
        {
            MoveCardAboveScreen();
            MoveFullCogToUpgradePosition();
            m_PayoffSequence.OnComplete(TriggerCardUpgrade);
        }
    }

    /// <summary>
    /// Both timers advance only through these calls, so CloseScene and the delayed full-cog
    /// voiceovers depend on this component staying enabled.
    /// </summary>
    protected void Update()
    {
        if (m_FullCogDelayTimer != null)
        {
            m_FullCogDelayTimer.Update();
        }

        if (m_WaitForVOFinishTimer != null)
        {
            m_WaitForVOFinishTimer.Update();
        }
    }

    /// <summary>
    /// Instantiate the CharacterCard prefab and parent to base.
    /// </summary>
    /// <param name="id">the TrainID of the card to load.</param>
    protected CharacterCard LoadCard(GameEnums.eTrainIDs id)
    {
        // Loads the card prefab from Resources, creates an instance, initialises it for the given
        // train, and puts it under this transform.
        CharacterCard go = Resources.Load<CharacterCard>("Prefabs/CharacterCard/CharacterCard");
        CharacterCard cardInstance = Instantiate(go);
        cardInstance.Initalize(id, false);
        cardInstance.transform.SetParent(this.transform);

        return cardInstance;
    }

    /// <summary>
    /// Creates a new cog wheel and queues the amount of cog pieces awarded
    /// </summary>
    protected void InstantiateCogPieces()
    {
        // Picks the fused-cog prefab for the final total. It is placed at the pieces container's
        // origin and stays hidden until SwapCogsWithFusedPiece shows it.
        MeshRenderer fusedCogWheelPrefab = Resources.Load<MeshRenderer>(COG_COUNT_TO_COG_WHEEL_PREFAB_DICTIONARY[m_CogProgression + m_RewardedCogs]);
        m_FusedCog = Instantiate(fusedCogWheelPrefab, m_CharacterCard.GearProgression.CogPiecesContainer);
        m_FusedCog.transform.localPosition = Vector3.zero;
        m_FusedCog.transform.localScale = FUSED_COG_LOCALSCALE;
        m_FusedCog.gameObject.SetActive(false);
        // A copied material lets the white flash change _ColorOverrideAlpha on these cogs only,
        // not on the shared asset. Cleanup destroys the copy.
        m_CogPiecesSharedMaterialCopy = new Material(m_FusedCog.sharedMaterial);
        m_FusedCog.sharedMaterial = m_CogPiecesSharedMaterialCopy;

        // Get background cog and instantiate new material copy from the original
        Renderer cogWheelBackground = m_CharacterCard.GearProgression.CogWheelBackground;
        // The original is kept so that ResetBackgroundMaterial can put it back after the flash.
        m_CogWheelBackgroundMaterialOriginal = cogWheelBackground.sharedMaterial;
        m_CogWheelBackgroundMaterialCopy = new Material(cogWheelBackground.sharedMaterial);
        cogWheelBackground.material = m_CogWheelBackgroundMaterialCopy;

        // Instantiate 1-4 Cog pieces
        MeshRenderer cogPiecePrefab = Resources.Load<MeshRenderer>(COG_PIECE_PREFAB_PATH);
        for (int i = 0; i < m_RewardedCogs; i++)
        {
            MeshRenderer temp = Instantiate<MeshRenderer>(cogPiecePrefab, this.transform);
            // Pieces wait at the card's start anchor until their tweens in MoveCogPiecesToCogWheel
            // begin.
            temp.transform.position = m_CardStartAnchor.position;
            temp.sharedMaterial = m_CogPiecesSharedMaterialCopy;
            m_CogPieces.Add(temp);
        }

        // Existing slots and newly awarded slots both take the shared copy, so one DOFloat flashes
        // the whole wheel and the flying pieces together.
        for (int i = 0; i < m_CogProgression + m_RewardedCogs; i++)
        {
            Renderer cogPiece = m_CharacterCard.GearProgression.GetCogPiece(i);                
            cogPiece.sharedMaterial = m_CogPiecesSharedMaterialCopy;
        }
    }

    protected void TransformTrainIntoCard()
    {
        // Inserted at fixed times: particles start at 0.5 s, the train body shrinks from 0.5 s to
        // 1.0 s, and the card jumps at 0.75 s while the smoke hides it.
        m_PayoffSequence.InsertCallback(TRAIN_SCALE_DOWN_DURATION, () =>
        {
            m_TrainToCardTransitionParticleSystem.Play();
        });

        Transform _trainTransform = m_PayoffTrainCamera.TrainVisual.TrainVisualAnchorsDictionary[TrainVisual.eTrainVisualAnchors.BODY_ANIMATION_ANCHOR];

        m_PayoffSequence.Insert(TRAIN_SCALE_DOWN_DURATION, _trainTransform.DOScale(Vector3.zero, TRAIN_SCALE_DOWN_DURATION).SetEase(Ease.OutQuart)
        .OnComplete(() =>
        {
            m_PayoffTrainCamera.gameObject.SetActive(false);
            Destroy(m_PayoffTrainCamera.gameObject); // Hide & destroy the train camera after it's used
        }));

        m_PayoffSequence.InsertCallback(SMOKE_DURATION_BEFORE_MOVE_CARD, () =>
        {
             // Quick card to next anchor during improbable smoke obstruction moment
            m_CharacterCard.transform.position = m_CardShowDestinationAnchor.position;
        });
    }

    /// <summary>
    /// Only rotation and scale are tweened here. The position was already snapped to this anchor by
    /// the callback at 0.75 s.
    /// </summary>
    protected void MoveCardToShowAnchor()
    {
        m_PayoffSequence.Append(m_CharacterCard.transform.DORotate(m_CardShowDestinationAnchor.eulerAngles, MOVE_CARD_SHOW_ANCHOR_DURATION, RotateMode.Fast).SetEase(Ease.InExpo));
        m_PayoffSequence.Join(m_CharacterCard.transform.DOScale(m_CardShowDestinationAnchor.localScale, MOVE_CARD_SHOW_ANCHOR_DURATION).SetEase(Ease.OutBack));
    }
    
    protected void MoveCogWheelOutOfCard()
    {
        Transform cogWheelContainer = m_CharacterCard.GearProgression.CogWheelContainer;
        Vector3 moveCogWheelOutOfCardDestination = m_CogWheelOutOfCardAnchor.position;

        m_PayoffSequence.Append(cogWheelContainer.DOMove(moveCogWheelOutOfCardDestination, MOVE_COG_WHEEL_OUT_OF_CARD_DURATION)
        .SetEase(Ease.InCirc)
        .OnStart(() =>
        {
            AudioManager.Instance.PlaySFX("GGT2_CogGet_Update_Spin_in", false, SFX_DELAY_TIME); // 0.5 seconds after payoff progression select
        }));
        // WorldAxisAdd adds a full turn about world Z, so the wheel spins once whatever angle it
        // starts at.
        m_PayoffSequence.Join(cogWheelContainer.DORotate(ROTATION_Z_360, MOVE_COG_WHEEL_OUT_OF_CARD_DURATION, RotateMode.WorldAxisAdd).SetEase(Ease.InCirc));
        m_PayoffSequence.Join(cogWheelContainer.DOScale(m_CogWheelOutOfCardAnchor.localScale, MOVE_COG_WHEEL_OUT_OF_CARD_DURATION).SetEase(Ease.InCirc));
    }

    protected void MoveCogPiecesToCogWheel()
    {
        Transform cogPiecesContainer = m_CharacterCard.GearProgression.CogPiecesContainer;

        // 1 + 2 gives 3 s. That is when the appended wheel flight, which runs from 2 to 3 s,
        // finishes, so the first piece starts once the wheel is in place.
        float moveCogPieceToCogWheelStartTime = MOVE_COG_WHEEL_OUT_OF_CARD_DURATION + 2;
        for (int i = 0; i < m_CogPieces.Count; i++)
        {
            int cogPieceProgressionIndex = m_CogProgression + i;
            Transform cogPieceNextProgressionTransform = m_CharacterCard.GearProgression.GetCogPiece(cogPieceProgressionIndex).transform;
            MeshRenderer cogPiece = m_CogPieces[i];

            // Move cog piece to give out
            cogPiece.transform.parent = m_CogPieceInFrontOfCogWheelAnchor;
            m_PayoffSequence.Insert(moveCogPieceToCogWheelStartTime, cogPiece.transform.DOLocalMove(Vector3.zero, SMOKE_DURATION_BEFORE_MOVE_CARD)
            .SetEase(Ease.OutBack)
            .OnStart(() =>
            {
                AudioManager.Instance.PlaySFX("GGT2_CogGet_Update_Whosh", false, 0f); // At same time as payoff progression select
            }));
            // Join places this tween at the same time as the Insert just above, not at the end of
            // the sequence.
            m_PayoffSequence.Join(cogPiece.transform.DOLocalRotate(Vector3.zero, SMOKE_DURATION_BEFORE_MOVE_CARD, RotateMode.Fast).SetEase(Ease.OutBack));
            m_PayoffSequence.Join(cogPiece.transform.DOScale(1f, SMOKE_DURATION_BEFORE_MOVE_CARD).SetEase(Ease.OutBack));

            // Grow cog piece to rotation
            m_PayoffSequence.Insert(moveCogPieceToCogWheelStartTime + SMOKE_DURATION_BEFORE_MOVE_CARD, cogPiece.transform.DOScale(1.1f, 0.3f).SetEase(Ease.InOutBack)
            .OnComplete(() =>
            {
                cogPiece.transform.parent = cogPiecesContainer;
            }));
            // From 1.05 s after its start, the piece moves to the container origin and takes the
            // target slot's rotation and scale. It shakes the camera and plays the lock-in sound
            // as it lands.
            m_PayoffSequence.Insert(moveCogPieceToCogWheelStartTime + SMOKE_DURATION_BEFORE_MOVE_CARD + 0.3f, cogPiece.transform.DOLocalMove(Vector3.zero, 0.5f).SetEase(Ease.InExpo)
            .OnComplete(TriggerCameraShake));
            m_PayoffSequence.Join(cogPiece.transform.DOLocalRotate(cogPieceNextProgressionTransform.localEulerAngles, 0.5f, RotateMode.Fast).SetEase(Ease.InExpo)
            .OnComplete(() =>
            {
                AudioManager.Instance.PlaySFX("GGT2_CogGet_Update_CogLockIn", false, 0f); // At same time as payoff progression select
            }));
            m_PayoffSequence.Join(cogPiece.transform.DOScale(cogPieceNextProgressionTransform.transform.localScale, 0.5f).SetEase(Ease.InExpo));
            // Pieces are spaced 1 s apart. With 2 pieces, the first runs from 3.0 to 4.55 s and
            // the second from 4.0 to 5.55 s.
            moveCogPieceToCogWheelStartTime += 1f;
        }
    }

    /// <summary>
    /// Runs after the flash in StartPayoffSequence. For a full wheel, the fused cog is first moved
    /// under this component, so it stays in place while the container flies back into the card.
    /// </summary>
    protected void MoveCogContainerBackToCard()
    {
        if (m_IsCogFull)
        {
            m_PayoffSequence.AppendCallback(() =>
            {
                m_FusedCog.transform.parent = this.transform;
            });
        }

        Transform cogWheelContainer = m_CharacterCard.GearProgression.CogWheelContainer;
        Vector3 moveCogWheelBackToCardDestination = Vector3.zero;

        m_PayoffSequence.Append(cogWheelContainer.DOLocalMove(moveCogWheelBackToCardDestination, MOVE_COG_WHEEL_OUT_OF_CARD_DURATION)
        .SetEase(Ease.InExpo)
        .OnComplete(TriggerCameraShake));
        m_PayoffSequence.Join(cogWheelContainer.DORotate(ROTATION_Z_360, MOVE_COG_WHEEL_OUT_OF_CARD_DURATION, RotateMode.WorldAxisAdd).SetEase(Ease.InExpo));
        // Scale 1 with local position zero returns the container to its resting place in the card.
        m_PayoffSequence.Join(cogWheelContainer.DOScale(1f, MOVE_COG_WHEEL_OUT_OF_CARD_DURATION).SetEase(Ease.InExpo)
        .OnStart(() =>
        {
            AudioManager.Instance.PlaySFX("GGT2_CogGet_Update_Spin_Out", false, SFX_DELAY_TIME); // 0.5 seconds after the cog piece is locked in
        }));
    }

    protected void MoveCardToCenterOfScreen()
    {
        m_PayoffSequence.Append(m_CharacterCard.transform.DOMove(m_CardCenterAnchor.position, MOVE_CARD_SHOW_ANCHOR_DURATION).SetEase(Ease.OutBack));
        m_PayoffSequence.Join(m_CharacterCard.transform.DORotate(m_CardCenterAnchor.eulerAngles, MOVE_CARD_SHOW_ANCHOR_DURATION, RotateMode.Fast).SetEase(Ease.OutBack));
        m_PayoffSequence.Join(m_CharacterCard.transform.DOScale(m_CardCenterAnchor.localScale, MOVE_CARD_SHOW_ANCHOR_DURATION).SetEase(Ease.OutBack));
    }

    protected void MoveCardAboveScreen()
    {
        // SetDelay holds only the move back by 0.5 s. The joined rotation and scale start straight
        // away.
        m_PayoffSequence.Append(m_CharacterCard.transform.DOMove(m_CardAboveScreenAnchor.position, MOVE_CARD_SHOW_ANCHOR_DURATION).SetEase(Ease.Linear).SetDelay(SFX_DELAY_TIME));
        m_PayoffSequence.Join(m_CharacterCard.transform.DORotate(m_CardAboveScreenAnchor.eulerAngles, MOVE_CARD_SHOW_ANCHOR_DURATION, RotateMode.Fast).SetEase(Ease.OutExpo));
        m_PayoffSequence.Join(m_CharacterCard.transform.DOScale(m_CardAboveScreenAnchor.localScale, MOVE_CARD_SHOW_ANCHOR_DURATION).SetEase(Ease.Linear));
    }

    protected void MoveFullCogToUpgradePosition()
    {
        // Appended after the card move. It uses the fused cog that MoveCogContainerBackToCard
        // moved under this transform.
        m_PayoffSequence.Append(m_FusedCog.transform.DOMove(m_FullCogEndAnchor.position, 1f).SetEase(Ease.OutBack));
        m_PayoffSequence.Join(m_FusedCog.transform.DORotate(ROTATION_Z_360, 1f, RotateMode.WorldAxisAdd).SetEase(Ease.OutBack));
        m_PayoffSequence.Join(m_FusedCog.transform.DOScale( m_FullCogEndAnchor.localScale, 1f).SetEase(Ease.OutBack));
    }

    protected void TriggerCameraShake()
    {
        // Completing the previous shake first returns the camera to its resting rotation before a
        // new shake starts, so overlapping landings do not stack offsets.
        if (m_CameraShakeTweener != null)
            m_CameraShakeTweener.Kill(true);

        // Unique camera shake (not CameraManager.Instance.AddCameraShake) so we have more control over isolated shakes
        Transform guiCamera = CameraManager.Instance.GUICamera.transform;
        m_CameraShakeTweener = guiCamera.DOShakeRotation(0.5f, 1f, 10);
    }

    protected void TriggerWhiteFlashOnCogs()
    {
        // m_CogPiecesSharedMaterialCopy is the same as the full cog material copy
        m_PayoffSequence.Append(m_CogPiecesSharedMaterialCopy.DOFloat(1, "_ColorOverrideAlpha", 1)
            .SetLoops(2, LoopType.Yoyo)
            .SetEase(Ease.InExpo)
            .OnStepComplete(SwapCogsWithFusedPiece));
        // Joined, so the background flashes in time with the cogs. OnComplete restores the
        // original material once the flash fades.
        m_PayoffSequence.Join(m_CogWheelBackgroundMaterialCopy.DOFloat(1, "_ColorOverrideAlpha", 1)
            .SetLoops(2, LoopType.Yoyo)
            .SetEase(Ease.InExpo)
            .OnComplete(ResetBackgroundMaterial)
            .OnStart(() =>
            {
                if (m_IsCogFull)
                {
                    AudioManager.Instance.PauseMusic();
                    AudioManager.Instance.PlaySFX(m_CogCompletedSFX);
                    // Music resumes after the completion sound has played for its full length.
                    DelayCall.BySeconds(m_CogCompletedSFX.length, AudioManager.Instance.PlayMusic);
                }

                AudioManager.Instance.PlaySFX("GGT2_PO_CogShine", false, SFX_DELAY_TIME);
            }));
    }

    /// <summary>
    /// Runs at full white so the swap is hidden. The flying pieces and the card's slot pieces are
    /// hidden, and the single fused cog is shown in their place. Nothing happens for a wheel that
    /// is not full.
    /// </summary>
    protected void SwapCogsWithFusedPiece()
    {
        if (m_IsCogFull)
        {
            for (int i = 0; i < m_CogPieces.Count; i++)
            {
                m_CogPieces[i].gameObject.SetActive(false);
            }

            m_CharacterCard.GearProgression.SetCogPiecesEnabled(false);
            m_FusedCog.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Only the renderer is pointed back at the original material. The copy is still destroyed in
    /// Cleanup.
    /// </summary>
    protected void ResetBackgroundMaterial()
    {
        m_CharacterCard.GearProgression.CogWheelBackground.sharedMaterial = m_CogWheelBackgroundMaterialOriginal;
        m_CogWheelBackgroundMaterialOriginal = null;
    }

    /// <summary>
    /// Used only for a wheel that is not full. After 1 s it checks the voiceovers, and while they
    /// are still running it restarts the same 1 s timer and checks again.
    /// </summary>
    protected void CloseScene()
    {
        // Wait a second to clean up the scene
        m_WaitForVOFinishTimer.Start();
        m_WaitForVOFinishTimer.m_OnDone = () =>
        {
            // If the VOs are finished, close the scene, otherwise wait for the VO to end
            if (m_VOsFinished || !AudioManager.Instance.IsVOEnabled)
            {
                if (m_OnCogPayoffDone != null)
                {
                    m_OnCogPayoffDone(false);
                }
            }
            else
            {
                m_WaitForVOFinishTimer.Start();
            }
        };
    }

    /// <summary>
    /// End of the full-wheel path. Its callback does not wait for m_VOsFinished.
    /// </summary>
    protected void TriggerCardUpgrade()
    {
        m_FusedCog.gameObject.SetActive(false);

        if (m_OnCogPayoffDone != null)
        {
            m_OnCogPayoffDone(true);
        }
    }

    protected void PlayAwardedCogVO()
    {
        VOController.StopAllVoiceOvers();
        VOController.PlayVoiceOverQueuedOnce("FTUX_PAYOFF_COG_1");

        // Any reward other than 1 or 2, including 3, more than 3 and 0, uses the _2_3 line.
        switch (m_RewardedCogs)
        {
            case 1:
                VOController.PlayVoiceOverQueuedOnce("FTUX_PAYOFF_COG_2_1");

                break;
            case 2:
                VOController.PlayVoiceOverQueuedOnce("FTUX_PAYOFF_COG_2_2");
                break;
            case 3:
                VOController.PlayVoiceOverQueuedOnce("FTUX_PAYOFF_COG_2_3");
                break;
            default:
                VOController.PlayVoiceOverQueuedOnce("FTUX_PAYOFF_COG_2_3");
                break;
        }

        // The 5/6 and 6/6 VO is played when the cog wheel is actually full
        if (!m_IsCogFull)
        {
            // Only the last queued line carries the completion callback, so m_VOsFinished is set
            // after the whole queue has played.
            VOController.PlayVoiceOverQueuedOnce("FTUX_PAYOFF_COG_3", (VoiceoverResource obj) => { OnVOsFinished(); });
        }
        else
        {
            if (m_FullCogDelayTimer != null)
            {
                m_FullCogDelayTimer.m_OnDone = null;
                m_FullCogDelayTimer.Stop();
            }

            // Delay grows with the reward. For example, 2 cogs give 1 × (2 + 1) = 3 s before the
            // completion lines are queued.
            m_FullCogDelayTimer = new Timer(VFX_FULL_COG_DELAY_TIME * (m_RewardedCogs + 1), false);
            m_FullCogDelayTimer.m_OnDone = PlayFullCogVOAfterDelay;
            // Lets the timer follow the game's pause handling while it counts down.
            m_FullCogDelayTimer.IsHandlingPauseManager = true;
            m_FullCogDelayTimer.Start();
        }
    }

    // Sets a boolean when the cog VOs are done
    protected void OnVOsFinished()
    {
        // Read by CloseScene's timer to decide whether the scene may close.
        m_VOsFinished = true;
    }

    // Delays the ending VOs for 1 second even if the cogs all pop in quickly
    private void PlayFullCogVOAfterDelay()
    {
        VOController.PlayVoiceOverQueuedOnce("PAYOFF_COGWHEEL_1");
        VOController.PlayVoiceOverQueuedOnce("PAYOFF_COGWHEEL_2");
        // As on the other path, the callback is on the last line only.
        VOController.PlayVoiceOverQueuedOnce("PAYOFF_COGWHEEL_3", (VoiceoverResource obj) => { OnVOsFinished(); });
    }
}
