/*
 * One slot in a scroll row. It instantiates a character or track card prefab, parents it here, and
 * applies the row's scale and offset. For train cards it applies lock and flip state. A flippable
 * card shows its back, and after a timer ticked from Update it plays a star particle. Clicks
 * branch on the controller type: in the card scroller a click flips the card, opens the preview,
 * or goes to the store; in the character scroller it is forwarded. A static counter shared by all
 * anchors blocks new flips and previews, and keeps touch disabled, until every running flip has
 * finished.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class GGTScrollRowItemAnchor : MonoBehaviour
{
    [SerializeField]
    private bool m_UpdateHighlights = true;

    [SerializeField]
    private UIButton m_ItemClickButton;

    [SerializeField]
    private GameObject m_WhiteGlow;

    [SerializeField]
    private GameObject m_BlueTint;

    [SerializeField]
    [Header("Card Flipping")]
    private MeshRenderer m_CardShadowMesh;

    [SerializeField]
    private ParticleSystem m_CardFlipStarsParticle;
    
    [SerializeField]
    private CardCollectionView.eCardZoomPositions m_FirstChoiceZoomLocation;

    [SerializeField]
    private CardCollectionView.eCardZoomPositions m_BackUpZoomLocation;

    /// <summary>
    /// Gets its callback and starts only in InitTrainCard for flippable cards. It advances only
    /// through Update.
    /// </summary>
    private Timer m_CardStarParticleStartTimer = new Timer(0.1f, false);

    /// <summary>
    /// Set when this card's flip starts and never cleared, so each anchor flips at most once.
    /// </summary>
    private bool m_InFlippingProcess;

    private Tweener m_CardClickedTweener = null;

    private int m_Id;
    private GGTDataItem m_DataItem;
    private GGTTrainDataItem m_TrainDataItem;
    private GameObject m_AnchoredItem;
    private CardCollectionView m_CardCollectionView;
    private GGTTrainPreviewOverlay m_trainPreview;
    private GGTScrollRow m_ScrollRow;
    private GGTBaseScrollController m_BaseScrollController;
    private CharacterCard m_CharacterCard;
    private TrackCard m_TrackCard;
    private GGTScrollerElement m_ScrollerElement;

    private bool m_IsTrainAvailableForTrial;

    /// <summary>
    /// Static, so it is shared by every anchor. It goes up at flip start and down in
    /// OnCardFlipDone, and it must be zero before any new flip or preview opens.
    /// </summary>
    public static int m_NumbersOfFlippingCards = 0;

    public GameObject AnchoredItem
    {
        get { return m_AnchoredItem; }
    }

    public GameObject WhiteGlow
    {
        get { return m_WhiteGlow; }
    }

    public GameObject BlueTint
    {
        get { return m_BlueTint; }
    }

    public string ItemName
    {
        // Valid only after InitTrainCard or InitTrackCard has set the data item.
        get { return m_DataItem.Name; }
    }

    public GGTDataItem DataItem
    {
        get { return m_DataItem; }
    }

    public CharacterCard Card
    {
        get { return m_CharacterCard; }
    }

    public CardCollectionView CollectionView
    {
        get { return m_CardCollectionView; }
    }

    public void InitTrainCard(int id, GGTDataItem item, CharacterCard chrCard, Vector3 offset, float scale, bool loadUnlocked, GGTBaseScrollController scrollController, GGTScrollRow row = null, bool isTrialActive = false)
    {
        m_Id = id;
        // Spawned at z -5 at the anchor's x and y. Parenting below keeps the world position, and
        // the offset is then added locally.
        m_CharacterCard = Instantiate(chrCard, new Vector3(transform.position.x, transform.position.y, -5.0f), Quaternion.identity) as CharacterCard;
        m_ScrollerElement = m_CharacterCard;
        m_BaseScrollController = scrollController;
        m_ScrollRow = row;
        m_DataItem = item;
        m_TrainDataItem = m_DataItem as GGTTrainDataItem;

        if (FlowManager.IsInstanceNull == false && FlowManager.Instance.CurrentView != null)
        {
            // Stays null unless the current view is a CardCollectionView. The preview and touch
            // handling depend on it.
            m_CardCollectionView = FlowManager.Instance.CurrentView as CardCollectionView;
        }
        if (m_CardCollectionView != null)
        {
            m_trainPreview = m_CardCollectionView.TrainPreviewOverlay;
        }
        
        if (m_CharacterCard != null)
        {
            // Assumes the item is a GGTTrainDataItem.
            GameEnums.eTrainIDs trainID = (item as GGTTrainDataItem).TrainID;
            
            // Trial access needs both an active trial and the A/B configuration to allow this
            // train.
            m_IsTrainAvailableForTrial = isTrialActive && ABTestConfiguration.IsTrainAvailableForTrial(trainID);

            m_CharacterCard.Initalize(trainID, m_IsTrainAvailableForTrial);
            m_AnchoredItem = m_CharacterCard.gameObject;
            m_AnchoredItem.transform.localScale = new Vector3(scale, scale, 1.0f);
            m_AnchoredItem.transform.SetParent(gameObject.transform);
            m_AnchoredItem.transform.localPosition += new Vector3(offset.x, offset.y, 0.0f);

            if (m_trainPreview != null)
            {
                // Moved to layer 0 only when a preview overlay exists.
                GenericFunctions.SetLayerRecursively(m_CharacterCard.gameObject, 0);
            }
        }
      
        // With loadUnlocked true, the cards are left as they are. Otherwise both locked cards and
        // pending-flip cards are turned face-down, and only pending-flip cards get the star
        // particle.
        if (loadUnlocked == false)
        {  
            if (m_TrainDataItem.Unlocked == false)
            {
                m_CharacterCard.AdjustFlippedCard(offset.x, false);
            }
            else if (m_TrainDataItem.CanFlip == true)
            {
                m_CharacterCard.AdjustFlippedCard(offset.x, false);

                if (m_CardFlipStarsParticle != null)
                {
                    // After the timer's 0.1 s, PlayStarParticle runs and registers the particle
                    // with the preview.
                    m_CardStarParticleStartTimer.m_OnDone = PlayStarParticle;
                    m_CardStarParticleStartTimer.IsHandlingPauseManager = true;
                    m_CardStarParticleStartTimer.Start();
                }
            }
        }

        if (m_ItemClickButton != null)
        {
            // Removed in OnDestroy.
            m_ItemClickButton.ButtonFiredResponse += OnItemButtonPressed;
        }
    }

    public void InitTrackCard(GGTDataItem item, TrackCard itemPrefab, Vector3 offset, float scale, bool loadUnlocked)
    {
        // Unlike train cards, the offset is applied in world space at spawn, at z -2, before
        // parenting.
        m_TrackCard = Instantiate(itemPrefab, new Vector3(transform.position.x + offset.x, transform.position.y + offset.y, -2.0f), Quaternion.identity) as TrackCard;
        m_TrackCard.Initialize(item as GGTTrackDataItem);
        m_ScrollerElement = m_TrackCard;
        m_DataItem = item;

        m_AnchoredItem = m_TrackCard.gameObject;
        m_AnchoredItem.transform.localScale = new Vector3(scale, scale, 1.0f);
        m_AnchoredItem.transform.SetParent(gameObject.transform);

        // Locked tracks are hidden unless the caller asks for everything unlocked.
        if (loadUnlocked == false && (m_DataItem as GGTTrackDataItem).Unlocked == false)
        {
            m_AnchoredItem.SetActive(false);
        }
    }

    /// <summary>
    /// Unsubscribes the click, clears the particles, stops the timer and kills any pending punch
    /// tween, so no callback reaches a destroyed object.
    /// </summary>
    protected void OnDestroy()
    {
        if (m_ItemClickButton != null)
        {
            m_ItemClickButton.ButtonFiredResponse -= OnItemButtonPressed;
        }

        if (m_CardFlipStarsParticle != null)
        {
            m_CardFlipStarsParticle.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        }

        m_CardStarParticleStartTimer.Stop();

        if (m_CardClickedTweener != null)
        {
            m_CardClickedTweener.Kill();
            m_CardClickedTweener = null;
        }
    }
    
    protected void Update()
    {
        m_CardStarParticleStartTimer.Update();
    }


    /// <summary>
    /// Does nothing for track cards, because m_TrainDataItem is null for them.
    /// </summary>
    private void OnItemButtonPressed()
    {
        if (m_TrainDataItem != null)
        {
            if (m_BaseScrollController is GGTCardScrollController)
            {
                AudioManager.Instance.PlaySFX("GGT2_UI_GenericButton");
                
                // Trial trains act as unlocked here. Anything else goes to the store branch.
                if (m_TrainDataItem.Unlocked || m_IsTrainAvailableForTrial)
                {
                    if (m_TrainDataItem.CanFlip)
                    {
                        // Only one flip can run at a time across all anchors, and this card cannot
                        // flip twice.
                        if (m_InFlippingProcess == false && m_CharacterCard != null
                            && m_NumbersOfFlippingCards == 0)
                        {
                            m_InFlippingProcess = true;
                            if (m_CardFlipStarsParticle != null)
                            {
                                m_CardFlipStarsParticle.Stop();
                            }

                            if (m_ScrollRow != null)
                            {
                                m_ScrollRow.ScrollToCurrentRow();
                            }

                            if (m_trainPreview != null)
                            {
                                // Unregisters the star particle that PlayStarParticle added, then
                                // counts this flip.
                                m_trainPreview.m_CardFlipParticleSystems.Remove(m_CardFlipStarsParticle);
                            }
                            m_NumbersOfFlippingCards++;
                            // Touch stays disabled until OnCardFlipDone brings the shared counter
                            // back to zero.
                            m_CardCollectionView.TouchStatusDuringCardFlip(false);
                            m_CharacterCard.FlipStart(Vector3.zero, OnCardFlipDone, m_CardCollectionView);
                        }
                    }
                    else if (m_NumbersOfFlippingCards == 0)
                    {
                        if (m_trainPreview != null)
                        {
                            m_trainPreview.SetActive(m_DataItem as GGTTrainDataItem);
                        }
                    }
                }
                else
                {
                    var parameters = new Dictionary<string, object>();
                    // Opens the store on this train's single-train pack. A train with no entry in
                    // that map throws a KeyNotFoundException.
                    parameters["SnapToPack"] = GameConstants.TRAIN_ID_TO_SINGLE_TRAIN_PACK[m_TrainDataItem.TrainID];
                    FlowManager.Instance.TriggerAction("GO_TO_STORE", parameters, null, LoadSceneMode.Additive);
                }
            }
            else if (m_BaseScrollController is GGTCharacterScrollController)
            {
                (m_BaseScrollController as GGTCharacterScrollController).SelectedItemClicked(this);
            }
        }
    }

    public void PlayPressedTweener()
    {
        // Kills any running punch first, so repeated presses restart the tween instead of
        // stacking.
        if (m_CardClickedTweener != null)
        {
            m_CardClickedTweener.Kill();
            m_CardClickedTweener = null;
        }

        // Punches x and y by -0.2 over 0.5 s, with 5 vibrations and an elasticity of 1.5.
        m_CardClickedTweener = transform.DOPunchScale(new Vector3(-0.2f, -0.2f, 0.0f), 0.5f, 5, 1.5f);

    }
    public void ActivateCardSelectionVFX(bool isActive)
    {
        if (m_WhiteGlow != null)
        {
            m_WhiteGlow.SetActive(isActive);
        }

        if (m_ScrollerElement != null)
        {
            // The highlight flag is skipped when m_UpdateHighlights is off. Colouring always
            // follows isActive.
            if (m_UpdateHighlights)
            {
                m_ScrollerElement.IsCardHighlighted = isActive;    
            }
            ColorizeCard(isActive);
        }
    }

    /// <summary>
    /// rowIndex is the 1-based slot in the row. The first choice is on the card's own half and the
    /// backup on the other half. Values other than 1 to 3 keep the serialized locations.
    /// </summary>
    public void SetZoomPosition(bool isTopHalf, int rowIndex)
    {
        switch (rowIndex)
        {
            case 1:
                m_FirstChoiceZoomLocation = isTopHalf ? CardCollectionView.eCardZoomPositions.TOP_LEFT : CardCollectionView.eCardZoomPositions.BOTTOM_LEFT;
                m_BackUpZoomLocation = isTopHalf ? CardCollectionView.eCardZoomPositions.BOTTOM_LEFT : CardCollectionView.eCardZoomPositions.TOP_LEFT;
                break;
            case 2:
                m_FirstChoiceZoomLocation = isTopHalf ? CardCollectionView.eCardZoomPositions.TOP_MIDDLE : CardCollectionView.eCardZoomPositions.BOTTOM_MIDDLE;
                m_BackUpZoomLocation = isTopHalf ? CardCollectionView.eCardZoomPositions.BOTTOM_MIDDLE : CardCollectionView.eCardZoomPositions.TOP_MIDDLE;
                break;
            case 3:
                m_FirstChoiceZoomLocation = isTopHalf ? CardCollectionView.eCardZoomPositions.TOP_RIGHT : CardCollectionView.eCardZoomPositions.BOTTOM_RIGHT;
                m_BackUpZoomLocation = isTopHalf ? CardCollectionView.eCardZoomPositions.BOTTOM_RIGHT : CardCollectionView.eCardZoomPositions.TOP_RIGHT;
                break;
        }
    }

    private void OnCardFlipDone()
    {
        // Touch comes back only when the last running flip finishes.
        m_NumbersOfFlippingCards--;
        if (m_NumbersOfFlippingCards == 0 && m_CardCollectionView != null)
        {
            m_CardCollectionView.TouchStatusDuringCardFlip(true);
        }
    }

    /// <summary>
    /// Active cards get white with 0; inactive ones get the disabled scroller colour with 0.65.
    /// </summary>
    private void ColorizeCard(bool isActive)
    {
        if (isActive)
        {
            m_ScrollerElement.SetOverrideColor(Color.white, 0f);
        }
        else
        {
            m_ScrollerElement.SetOverrideColor(GameConstants.ColorRelated.SCROLLER_ITEM_DISABLED_COLOR, 0.65f);
        }
    }
    
    /// <summary>
    /// Registers the particle with the preview before playing it, so a later flip can remove it
    /// from that list.
    /// </summary>
    private void PlayStarParticle()
    {
        if (m_trainPreview != null)
        {
            m_trainPreview.m_CardFlipParticleSystems.Add(m_CardFlipStarsParticle);
        }
        m_CardFlipStarsParticle.Play();
    }
}
