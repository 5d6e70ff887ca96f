namespace TelraTia.PackDefinitionModule
{
	/// <summary>
	/// Tells whether the packs that lock items are unlocked.
	/// </summary>
	public static class LockableItem
	{
		#region Methods **************************************************************************

		/// <summary>
		/// Determines whether a pack is unlocked: it is free, or its product is purchased, or (when checking children)
		/// all of its product's child products are.
		/// </summary>
		/// <returns><c>true</c> if the pack is unlocked; otherwise, <c>false</c>.</returns>
		/// <param name="packName">Pack name.</param>
		/// <param name="checkChildren">Whether owning every child product unlocks the pack.</param>
		public static bool IsPackUnlocked(string packName, bool checkChildren)
		{
			bool isUnlocked = PackStoreUtility.IsPackFree(packName) || PackStoreUtility.IsProductPurchased(packName);

			if (!isUnlocked && checkChildren)
			{
				isUnlocked = PackStoreUtility.AreAllChildProductsPurchased(packName);
			}

			return isUnlocked;
		}
		#endregion // Methods
	}
}
