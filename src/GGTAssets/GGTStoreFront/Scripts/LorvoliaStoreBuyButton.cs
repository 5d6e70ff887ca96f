/*
 * Store buy button that adds a purchased marker, shadow copies of the price texts and a sale look.
 * After the base class writes the price texts, UpdateBuyText copies each visible text into its
 * shadow. When the original-price text is active in the hierarchy, it also switches the button to
 * the discount sprites and tints the price shadow with the sale colour.
 */
using TelraTia.StoreFront;
using UnityEngine;

public class LorvoliaStoreBuyButton : StoreBuyButton
{
    protected const string ON_SALE_BUTTON_UP_SPRITE_NAME = "Discount_UP";
    protected const string ON_SALE_BUTTON_PRESS_SPRITE_NAME = "Discount_Press";

    #region Unity Fields
    [SerializeField]
    protected Transform m_PurchasedAnchor = null;

	[SerializeField]
	protected BoundedText m_PriceTagTextShadow = null;

	[SerializeField]
	protected BoundedText m_SaleTagTextShadow = null;

	[SerializeField]
	protected BoundedText m_OriginalPriceTextShadow = null;

	[SerializeField]
	protected BoundedText m_DiscountTagTextShadow = null;

	[SerializeField]
	protected Color m_SaleTextShadowColor;
    #endregion

    /// <summary>
    /// Calls the virtual IsPackPurchasable with the pack name, so subclasses that override that
    /// check also change this answer.
    /// </summary>
    public bool IsPurchasable { get { return IsPackPurchasable(m_PackController.PackName); } }


    public void RefreshVisuals()
    {
        UpdateVisuals(m_PackController.ProductID);
    }

    protected override void ToggleButtonVisibility(bool isLocked)
    {
        base.ToggleButtonVisibility(isLocked);

        if (m_PurchasedAnchor != null)
        {
            // The marker is shown exactly when the button is not locked, the inverse of isLocked.
            m_PurchasedAnchor.gameObject.SetActive(!isLocked);
        }
    }

	protected override void UpdateBuyText(string text, string originalPrice, int discount)
	{
		// Runs first so the visible texts already hold their new strings when the shadows copy
		// CurrentText below.
		base.UpdateBuyText(text, originalPrice, discount);


		// adjusting shadow text to the visible text
		if (m_PriceTagTextShadow != null && m_PriceTagText != null)
		{
			m_PriceTagTextShadow.UpdateText(m_PriceTagText.CurrentText);
		}

		if (m_SaleTagTextShadow != null && m_SaleTagText != null)
		{
			m_SaleTagTextShadow.UpdateText(m_SaleTagText.CurrentText);
		}

		if (m_OriginalPriceTextShadow != null && m_OriginalPriceText != null)
		{
			m_OriginalPriceTextShadow.UpdateText(m_OriginalPriceText.CurrentText);
		}

		if (m_DiscountTagTextShadow != null && m_DiscountTagText != null)
		{
			m_DiscountTagTextShadow.UpdateText(m_DiscountTagText.CurrentText);
		}


		// changing visuals if on sale
		if (m_OriginalPriceText != null && m_OriginalPriceText.gameObject.activeInHierarchy)
		{
			m_Button.m_ButtonUpSpriteName = ON_SALE_BUTTON_UP_SPRITE_NAME;
			m_Button.m_ButtonDownSpriteName = ON_SALE_BUTTON_PRESS_SPRITE_NAME;
			m_Button.RefreshVisualStartState();

			if (m_PriceTagTextShadow != null)
			{
				m_PriceTagTextShadow.SetTextColor(m_SaleTextShadowColor, true);
			}
		}
	}
}
