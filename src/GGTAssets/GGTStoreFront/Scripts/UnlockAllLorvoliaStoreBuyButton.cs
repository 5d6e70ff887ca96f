/// <summary>
/// Unlock-all variant that adds one rule before the base purchasable check.
/// </summary>
public class UnlockAllLorvoliaStoreBuyButton : LorvoliaStoreBuyButton
{
    // Protected Methods =======================================================================
    protected override bool IsPackPurchasable(string productID)
    {
        // unlock all button is never purchasable if all the other packs are already purchased.
        if (LorvoliaStoreUtility.AreAllProductPurchasedExceptUnlockAll())
        {
			return false;
		}

		// Otherwise the base rule decides.
		return base.IsPackPurchasable(productID);
    } 
}
