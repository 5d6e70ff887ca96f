/*
 * One row of the card scroller. InitRow fills the row's anchors from a flat item list by row
 * number, builds a character card or a track card depending on which prefab is assigned, and hides
 * anchors that have no item. An optional tap button scrolls the controller to this row. The first
 * anchor's item name stands for the row when scrolling and when the scale behaviours measure
 * position.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class GGTScrollRow : MonoBehaviour
{
    [SerializeField]
    public GGTScrollDataItem m_scrollDataItem;

    [HideInInspector]
    protected int m_ItemsPerRow;

    [SerializeField]
    [Header("Row Item")]
    protected TrackCard m_TrackCard;

    [SerializeField]
    protected CharacterCard m_ChrCardPrefab;

    [SerializeField]
    protected float m_ItemOffSetX;

    [SerializeField]
    protected float m_ItemOffSetY;

    [SerializeField]
    [Header("Scroll Behavior")]
    private bool m_TapToScroll;

    [SerializeField]
    private UIButton m_TapButton;

    [SerializeField]
    protected List<GGTScrollRowItemAnchor> m_Anchors = new List<GGTScrollRowItemAnchor>();
    [SerializeField]
    public float m_ItemScaleValue = 1.0f;

    private GGTScrollItemController m_ScrollItemController;

    private ScrollData m_ScrollData;

    public GGTScrollRowItemAnchor FirstAnchor
    {
        // Requires at least one anchor; an empty list throws.
        get { return m_Anchors[0]; }
    }

    public float ItemOffSetX
    {
        get { return m_ItemOffSetX; }
    }

    /// <summary>
    /// m_Anchors needs at least itemPerRow entries, because the anchors are indexed by position in
    /// the row.
    /// </summary>
    public void InitRow(GGTBaseScrollController scrollController, GGTScrollItemController itemController, ScrollData scrollData, int itemPerRow, int currentRow, int totalRow, List<GGTDataItem> items, bool loadLocked, bool isTrialActive = false)
    {
        m_ScrollItemController = itemController;
        m_ScrollData = scrollData;
        m_ItemsPerRow = itemPerRow;

        if (m_TapButton != null && m_TapToScroll)
        {
            // Unsubscribed in OnDestroy.
            m_TapButton.ButtonFiredResponse += OnTapButtonFired;
        }

        for (int index = 1; index <= m_ItemsPerRow; ++index)
        {
            // This is a 1-based card number. For example, with 3 per row, row 2 and index 1 give
            // 7, which reads items[6].
            int cardIndex = currentRow * m_ItemsPerRow + index;

            // Past the end of the list the item is null, so the trailing anchors of the last row
            // are hidden.
            GGTDataItem item = (cardIndex <= items.Count)  ? items[cardIndex - 1] : null;

            if (item != null)
            {
                m_Anchors[index - 1].gameObject.SetActive(true);

                if (m_ChrCardPrefab != null)
                {
                    m_Anchors[index - 1].InitTrainCard(cardIndex, item, m_ChrCardPrefab, new Vector3(m_ItemOffSetX, m_ItemOffSetY, 0.0f), m_ItemScaleValue, loadLocked, scrollController, this, isTrialActive);
                    // A row is in the top half when currentRow*2 < totalRow. With 5 rows, rows 0
                    // to 2 count as top and rows 3 and 4 as bottom.
                    m_Anchors[index - 1].SetZoomPosition(currentRow * 2 < totalRow, index);
                }
                else if (m_TrackCard != null)
                {
                    m_Anchors[index - 1].InitTrackCard(item, m_TrackCard, new Vector3(m_ItemOffSetX, m_ItemOffSetY, 0.0f), m_ItemScaleValue, loadLocked);
                }
                // Highlighting is on unless the controller disables scroll elements on init.
                m_Anchors[index - 1].ActivateCardSelectionVFX(scrollController.DisableScrollElementsOnInit == false);
            }
            else
            {
                m_Anchors[index - 1].gameObject.SetActive(false);
            }
        }
    }

    public void OnDestroy()
    {
        if (m_TapButton != null)
        {
            m_TapButton.ButtonFiredResponse -= OnTapButtonFired;
        }
    }

    public GGTScrollRowItemAnchor GetScrollRowItemAnchor(GameEnums.eTrainIDs trainID)
    {
        // Linear search. Anchors holding track cards have no Card, so they never match. Returns
        // null if nothing matches.
        for (int index = 0; index < m_Anchors.Count; index++)
        {
            GGTScrollRowItemAnchor anchor = m_Anchors[index];
            if (anchor != null && anchor.Card != null && trainID == anchor.Card.ID)
            {
                return anchor;
            }
        }
        return null;
    }

    public void ScrollToCurrentRow()
    {
        // Scrolls at twice the controller's velocity to this row's first item.
        m_ScrollItemController.ScrollTo(m_ScrollItemController.ScrollVelocity * 2f, FirstAnchor.ItemName, true, false);
    }

    private void OnTapButtonFired()
    {
        // The selected index is mapped through ScrollItemReferenceIndex into the component list.
        // The scroll only starts when another row is selected.
        int mappedIndex = m_ScrollItemController.ScrollItemReferenceIndex[m_ScrollItemController.SelectedIndex];
        if (m_ScrollData.m_ComponentList[mappedIndex].ItemId != FirstAnchor.ItemName)
            m_ScrollItemController.ScrollTo(m_ScrollItemController.ScrollVelocity, FirstAnchor.ItemName, true, false);
    }
}
