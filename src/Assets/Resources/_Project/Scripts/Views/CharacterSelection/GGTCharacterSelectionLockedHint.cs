/*
 * Shows a repeating hint to users who have not paid: a timer advanced from Update fires
 * StartHintCardWiggle, which shows the visual anchor, slides and tilts it, and holds it there.
 * OnHintWiggleDone then restarts the timer and tweens the anchor back before hiding it. The loop
 * runs until StopLockedCharacterHintTimer stops the timer. Init must run first, because it decides
 * whether the hint is enabled and wires up the button and the timer callback.
 */
using TelraTia.PackDefinitionModule;
using DG.Tweening;
using UnityEngine;

public class GGTCharacterSelectionLockedHint : MonoBehaviour
{
    [SerializeField]
    protected UIButton m_UIButton;
    [SerializeField]
    protected Transform m_VisualAnchor;
    public Transform VisualAnchor { get { return m_VisualAnchor; } }

    private const int NUM_LOOPS = 4;
    /// <summary>
    /// Key looked up in GameConstants.TRAIN_IDS_TO_CHARACTER_NAME when the button is tapped.
    /// </summary>
    public GameEnums.eTrainIDs ScrollTarget { get { return m_ScrollTarget; } set { m_ScrollTarget = value; } }
    private GameEnums.eTrainIDs m_ScrollTarget = GameEnums.eTrainIDs.LORVOLIA;

    private const float HINT_DURATION = 8f;
    private const float HIDE_DURATION = 0.25f;
    private const float MOVEMENT_X = -164f;
    private const float MOVEMENT_X_RIGHTSIDE = 180f;

    /// <summary>
    /// Added to the current local rotation through RotateMode.LocalAxisAdd, so the tilt is
    /// relative; the right-side value mirrors the sign.
    /// </summary>
    private static readonly Vector3 WIGGLE_ROTATION = new Vector3(0f, 0f, 15f);
    private static readonly Vector3 WIGGLE_ROTATION_RIGHTSIDE = new Vector3(0f, 0f, -15f);
    private const float WIGGLE_DURATION = 1f;
    private const float WAIT_DURATION = 2.75f;

    [SerializeField]
    protected Transform m_CharacterCardAnchor;

    private Timer m_LockedCardHintTimer = new Timer(HINT_DURATION, false);

    private Sequence m_LockedCardHintSequence;

    private GGTScrollItemController m_ScrollItemController;
    private bool m_RightSidedHint;

    private CharacterCard m_CharacterCard;

    private bool m_IsEnabled;

    protected void Update()
    {
        m_LockedCardHintTimer.Update();
    }

    protected void OnDestroy()
    {
        m_LockedCardHintTimer.Stop();
        // Clearing the callback keeps a late timer completion from calling StartHintCardWiggle on
        // a destroyed object.
        m_LockedCardHintTimer.m_OnDone = null;
        // Runs even when Init left the hint disabled; removing a handler that was never added does
        // nothing.
        m_UIButton.ButtonFiredResponse -= OnButtonTapped;
    }

    public void Init(GGTScrollItemController scrollItemController, bool rightSidedHint)
    {
        m_ScrollItemController = scrollItemController;
        m_RightSidedHint = rightSidedHint;

        m_VisualAnchor.gameObject.SetActive(false);

        // Paid users get no card, no tap handler and no timer callback, so
        // StartLockedCharacterHintTimer does nothing for them.
        m_IsEnabled = !PackStoreUtility.IsPaidUser();

        if (m_IsEnabled)
        {
            CharacterCard characterCardPrefab = Resources.Load<CharacterCard>("Prefabs/CharacterCard/CharacterCard");
            m_CharacterCard = Instantiate(characterCardPrefab, m_CharacterCardAnchor);
            m_CharacterCard.transform.localPosition = Vector3.zero;
            m_CharacterCard.transform.localScale = Vector3.one;
            m_CharacterCard.Initalize(GameEnums.eTrainIDs.LORVOLIA, false);

            m_UIButton.ButtonFiredResponse += OnButtonTapped;

            m_LockedCardHintTimer.IsHandlingPauseManager = true;
            m_LockedCardHintTimer.m_OnDone = StartHintCardWiggle;
        }
    }

    public void StartLockedCharacterHintTimer()
    {
        if (m_IsEnabled)
        {
            m_LockedCardHintTimer.Start();
        }
    }

    public void StopLockedCharacterHintTimer()
    {
        m_LockedCardHintTimer.Stop();
        // Only a playing sequence is retracted; a finished hide sequence is not playing, so an
        // already hidden hint is not hidden again.
        if (m_LockedCardHintSequence != null && m_LockedCardHintSequence.IsPlaying())
        {
            m_LockedCardHintSequence.Kill();
            m_LockedCardHintSequence = null;
            HideLockedCardHint();
        }
    }

    protected void OnButtonTapped()
    {
        m_ScrollItemController.ScrollTo(1000f, GameConstants.TRAIN_IDS_TO_CHARACTER_NAME[m_ScrollTarget], true, false);
        HideLockedCardHint();
    }

    private void StartHintCardWiggle()
    {
        m_VisualAnchor.gameObject.SetActive(true);

        if (m_LockedCardHintSequence != null)
        {
            m_LockedCardHintSequence.Kill();
            m_LockedCardHintSequence = null;
        }

        m_LockedCardHintSequence = DOTween.Sequence();

        float hintXMovement = m_RightSidedHint ? MOVEMENT_X_RIGHTSIDE : MOVEMENT_X;
        Vector3 hintRotation = m_RightSidedHint ? WIGGLE_ROTATION_RIGHTSIDE : WIGGLE_ROTATION;

        // Join on the empty sequence starts the move and the tilt together at time zero, and the
        // interval then holds the pose, so OnHintWiggleDone runs 1 + 2.75 = 3.75 s after the
        // start.
        m_LockedCardHintSequence.Join(m_VisualAnchor.transform.DOLocalMoveX(hintXMovement, WIGGLE_DURATION).SetEase(Ease.OutQuad))
                                .Join(m_VisualAnchor.transform.DOLocalRotate(hintRotation, WIGGLE_DURATION, RotateMode.LocalAxisAdd).SetEase(Ease.OutQuad))
                                .AppendInterval(WAIT_DURATION)
                                .OnComplete(OnHintWiggleDone);
    }

    private void OnHintWiggleDone()
    {
        // Restarting the timer before hiding schedules the next wiggle 8 s later, and this is what
        // makes the hint loop.
        StartLockedCharacterHintTimer();
        HideLockedCardHint();
    }

    private void HideLockedCardHint()
    {
        if (m_LockedCardHintSequence != null)
        {
            m_LockedCardHintSequence.Kill();
            m_LockedCardHintSequence = null;
        }

        m_LockedCardHintSequence = DOTween.Sequence();

        // Tweens back to the local origin and zero rotation rather than to the pose before the
        // wiggle, so the anchor's rest pose must be the origin.
        m_LockedCardHintSequence.Join(m_VisualAnchor.transform.DOLocalMove(Vector3.zero, HIDE_DURATION))
                                .Join(m_VisualAnchor.transform.DOLocalRotate(Vector3.zero, HIDE_DURATION))
                                .OnComplete(OnHideLockedCardHintDone);
    }

    private void OnHideLockedCardHintDone()
    {
        // Deactivated only after the 0.25 s return finishes, so the retraction stays visible.
        m_VisualAnchor.gameObject.SetActive(false);
    }
}
