/*
 * Creates one character card per train visual, places each under the matching anchor transform,
 * then scales those anchors with DOTween to focus one card or return all to normal size. Init has
 * to run first, because it builds the card list that FocusOnCard reads and hooks the panel
 * completion callback that switches the panel object off after a hide. Every focus change kills
 * the running scale tweens before starting new ones, so two tweens never fight over one anchor.
 * OnDestroy destroys the cards Init created and kills any leftover tweens.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class StorePackCardsController : MonoBehaviour
{
    #region Protected Constants

    /// <summary>
    /// Length of both the focus and the unfocus scale tweens.
    /// </summary>
    protected const float EASE_DURATION = 0.7f;

    #endregion // Protected Constants

    #region Inspector Variables
    
    [SerializeField] protected EliteUIPanel m_Panel = null;
    /// <summary>
    /// Must hold exactly one anchor per train visual, because card i is parented to anchor i in
    /// dictionary enumeration order.
    /// </summary>
    [SerializeField] protected List<Transform> m_CardAnchors = new List<Transform>();

    #endregion // Inspector Variables

    #region Protected Variables

    protected bool m_IsInit = false;
    protected CharacterCard m_CharacterCardResource = null;
    protected List<CharacterCard> m_Cards = null;
    /// <summary>
    /// The focused anchor grows to 1.15 in x and y, while z stays at 1.
    /// </summary>
    protected readonly Vector3 FOCUS_SCALE = new Vector3(1.15f, 1.15f, 1f);

    protected int m_CurrentCardIndex = -1;
    /// <summary>
    /// Holds the current scale tweens so the next focus change or OnDestroy can kill them.
    /// </summary>
    protected List<Tweener> m_FocusTweeners = new List<Tweener>(2);

    #endregion // Protected Variables

    #region Properties

    public List<CharacterCard> Cards
    {
        get { return m_Cards; }
    }

    #endregion // Properties

    #region Unity Methods

    protected void OnDestroy()
    {
        m_CharacterCardResource = null;
        // The cards are instances created by Init, so their game objects are destroyed here, not
        // just dropped from the list.
        if (m_Cards != null)
        {
            for (int i = m_Cards.Count - 1; i >= 0; --i)
            {
                Destroy(m_Cards[i].gameObject);
            }
            m_Cards.Clear();
            m_Cards = null;
        }

        if (m_FocusTweeners != null)
        {
            for (int i = 0; i < m_FocusTweeners.Count; ++i)
            {
                m_FocusTweeners[i].Kill();
            }
            m_FocusTweeners.Clear();
            m_FocusTweeners = null;
        }
    }

    #endregion // Unity Methods
    #region Public Methods

    /// <summary>
    /// Initialize this instance with a dictionary of <see cref="TrainVisual"/>
    /// </summary>
    /// <param name="trainVisuals">The dictionary to grab the <see cref="TrainVisual"/> from</param>
    public void Init(Dictionary<GameEnums.eTrainIDs, TrainVisual> trainVisuals)
    {
        if (!m_IsInit)
        {
            // If the counts differ or either source is null, no cards are built, but m_IsInit is
            // still set below, so later calls will not retry.
            if (trainVisuals != null && m_CardAnchors != null
                && m_CardAnchors.Count == trainVisuals.Count)
            {
                m_Cards = new List<CharacterCard>(trainVisuals.Count);
                m_CharacterCardResource = Resources.Load<CharacterCard>("Prefabs/CharacterCard/CharacterCard");
                
                // Index into m_CardAnchors that advances with each dictionary entry; three visuals
                // fill anchors 0, 1 and 2.
                int cardAnchorAppender = 0;
                foreach (KeyValuePair<GameEnums.eTrainIDs, TrainVisual> trainVisual in trainVisuals)
                {
                    CharacterCard card = Instantiate(m_CharacterCardResource) as CharacterCard;
                    GenericFunctions.SetLayerRecursively(card.gameObject, LayerMask.NameToLayer("Train"));
                    card.Initalize(trainVisual.Key, false);
                    // Resetting the local transform after parenting puts the card exactly on its
                    // anchor at unit scale.
                    card.transform.parent = m_CardAnchors[cardAnchorAppender];
                    card.transform.localPosition = Vector3.zero;
                    card.transform.localEulerAngles = Vector3.zero;
                    card.transform.localScale = Vector3.one;
                    m_Cards.Add(card);
                    ++cardAnchorAppender;
                }
                m_Panel.Initialize();
                m_Panel.OnCompleteCallback = OnPanelMovementDone;
            }

            m_IsInit = true;
        }
    }

    /// <summary>
    /// Focuses the card at the given index (based off of the <see cref="TrainVisual"/> index)
    /// </summary>
    /// <param name="index"></param>
    public void FocusOnCard(int index)
    {
        if (m_FocusTweeners != null)
        {
            for (int i = 0; i < m_FocusTweeners.Count; ++i)
            {
                if (m_FocusTweeners[i] != null)
                { m_FocusTweeners[i].Kill(); }
            }
            m_FocusTweeners.Clear();
        }

        // Scales the anchors, not the cards. With three cards and index 1, anchor 1 tweens to 1.15
        // and anchors 0 and 2 tween back to 1. An index outside the range returns every anchor to
        // normal size.
        for (int i = 0; i < m_Cards.Count; ++i)
        {
            if (m_CardAnchors[i] != null)
            {
                Tweener tweener = m_CardAnchors[i].transform.DOScale((i == index) ? FOCUS_SCALE : Vector3.one, EASE_DURATION).SetEase(Ease.InOutBack);
                m_FocusTweeners.Add(tweener);
            }
        }
    }

    /// <summary>
    /// Removes the focus off of the cards
    /// </summary>
    public void RemoveFocus()
    {
        if (m_FocusTweeners != null)
        {
            for (int i = 0; i < m_FocusTweeners.Count; ++i)
            {
                if (m_FocusTweeners[i] != null)
                { m_FocusTweeners[i].Kill(); }
            }
            m_FocusTweeners.Clear();
        }

        if (m_Cards != null)
        {
            for (int i = 0; i < m_Cards.Count; ++i)
            {
                if (m_CardAnchors[i] != null)
                {
                    Tweener tweener = m_CardAnchors[i].transform.DOScale(Vector3.one, EASE_DURATION).SetEase(Ease.InOutBack);
                    m_FocusTweeners.Add(tweener);
                }
            }
        }
    }

    /// <summary>
    /// Shows the cards with an optional snap or not
    /// </summary>
    /// <param name="snap">If <see cref="true"/>, it'll snap to the position</param>
    public void Show(bool snap)
    {
        // The panel object is switched off when a hide completes, so it has to be reactivated
        // before showing.
        m_Panel.gameObject.SetActive(true);
        if (snap)
        { m_Panel.Show(0, false, true); }
        else
        { m_Panel.Show(false, true); }
    }

    /// <summary>
    /// Hides the cards with an optional snap or not
    /// </summary>
    /// <param name="snap">If <see cref="true"/>, it'll snap to the position</param>
    public void Hide(bool snap)
    {
        if (snap)
        { m_Panel.Hide(0, false, true); }
        else
        { m_Panel.Hide(false, true); }

        // Hiding also returns every anchor to normal size, so a focused card does not stay
        // enlarged the next time the panel is shown.
        RemoveFocus();
    }

    #endregion // Public Methods

    #region Protected Methods

    /// <summary>
    /// Called using <see cref="EliteUIPanel.OnCompleteCallback"/>
    /// </summary>
    /// <param name="isHidden">if Hidden</param>
    /// <param name="panel">The panel that completed, which this is isn't null</param>
    protected virtual void OnPanelMovementDone(bool isHidden, EliteUIPanel panel)
    {
        // Switches the panel off only after a hide movement has finished, so the hide animation
        // can play through.
        if (isHidden)
        {
            m_Panel.gameObject.SetActive(false);
        }
    }

    #endregion // Protected Methods
}
