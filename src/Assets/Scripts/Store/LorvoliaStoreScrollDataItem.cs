/*
 * Represents one store pack in the scroll list and forwards centering, uncentering and hiding to
 * its presentation controller. Each call is skipped when that controller is unassigned.
 */
using TelraTia.UnityIAP.Products;
using TelraTia.UnityIAP;
using TelraTia.StoreFront;
using UnityEngine;

public class LorvoliaStoreScrollDataItem : ScrollDataItem
{
	[SerializeField] protected StorePackController m_StorePackController = null;
    [SerializeField] protected StorePackPresentationController m_StorePackPresentationController = null;

    [SerializeField]
    private LorvoliaStoreBuyButton m_BuyButton = null;
    public LorvoliaStoreBuyButton BuyButton { get { return m_BuyButton; } set { m_BuyButton = value; } }

	public StorePackController StorePackController { get { return m_StorePackController; } }
    public StorePackPresentationController StorePackPresentationController { get { return m_StorePackPresentationController; } }

    public void Init()
    {
        if(m_StorePackPresentationController != null)
        {
            // This uses the ItemId already assigned by the scroll data, so ItemId must be set
            // before Init is called.
            m_StorePackPresentationController.Init (m_ItemId);
        }
    }

    public void OnPackCenteredOnScreen(bool snap)
    {
        if (m_StorePackPresentationController != null)
        {
            m_StorePackPresentationController.PlayPresentation(snap);
        }
    }

    public void OnPackUncentered()
    {
        if (m_StorePackPresentationController != null)
        {
            m_StorePackPresentationController.StopPresentation();
        }
    }

    public void HideAll()
    {
        // The buy button is used without a null check, so it must be assigned before HideAll runs.
        m_BuyButton.RefreshVisuals();

        if (m_StorePackPresentationController != null)
        {
            m_StorePackPresentationController.HideAll();
        }
    }
}
