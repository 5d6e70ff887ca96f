/*
 * Answers store questions by asking PackStoreUtility whether named packs are purchased. Track
 * queries map each eTrackTypes value to a scene name through GameConstants.TRACK_IDS_TO_SCENE_NAME
 * and ask PackDefinition for the packs containing that item. Purchase checks need one purchased
 * pack, while unlock checks also accept a free one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelraTia;
using TelraTia.PackDefinitionModule;
using TelraTia.UnityIAP;
using TelraTia.UnityIAP.Products;

public static class LorvoliaStoreUtility
{
	/// <summary>
	/// True as soon as any pack ID in GameConstants.STORE_PRIORITY_PACK_ORDER is purchased; an
	/// empty order list gives false.
	/// </summary>
	public static bool HasUserPurchasedTrain
	{
		get
		{
			for (int i = 0; i < GameConstants.STORE_PRIORITY_PACK_ORDER.Count; i++)
			{
				if (PackStoreUtility.IsProductPurchased(GameConstants.STORE_PRIORITY_PACK_ORDER[i]))
				{
					return true;
				}
			}
			return false;
		}
	}

	public static bool HasUserPurchasedTrack
	{
		get
		{
			// NO_TRACK_SELECTED is skipped, so it never counts as a purchased track.
			foreach (GameEnums.eTrackTypes value in Enum.GetValues(typeof(GameEnums.eTrackTypes)))
			{
				if (value == GameEnums.eTrackTypes.NO_TRACK_SELECTED)
				{
					continue;
				}
				IList<Pack> packsForItem = Singleton<PackDefinition>.Instance.GetPacksForItem(GameConstants.TRACK_IDS_TO_SCENE_NAME[value], false);
				for (int i = 0; i < packsForItem.Count; i++)
				{
					if (PackStoreUtility.IsProductPurchased(packsForItem[i].Name))
					{
						return true;
					}
				}
			}
			return false;
		}
	}

	/// <summary>
	/// Counts the track values, excluding NO_TRACK_SELECTED, for which IsTrackUnlocked holds, so
	/// free tracks are included.
	/// </summary>
	public static int NumberOfAvailableTracks
	{
		get
		{
			int num = 0;
			foreach (GameEnums.eTrackTypes value in Enum.GetValues(typeof(GameEnums.eTrackTypes)))
			{
				if (value != GameEnums.eTrackTypes.NO_TRACK_SELECTED && IsTrackUnlocked(value))
				{
					num++;
				}
			}
			return num;
		}
	}

	public static bool IsTrackUnlocked(GameEnums.eTrackTypes id)
	{
		IList<Pack> packsForItem = Singleton<PackDefinition>.Instance.GetPacksForItem(GameConstants.TRACK_IDS_TO_SCENE_NAME[id], false);
		for (int i = 0; i < packsForItem.Count; i++)
		{
			if (PackStoreUtility.IsProductPurchased(packsForItem[i].Name) || packsForItem[i].IsFree)
			{
				return true;
			}
		}
		return false;
	}

	public static bool IsTrackPurchased(GameEnums.eTrackTypes id)
	{
		IList<Pack> packsForItem = Singleton<PackDefinition>.Instance.GetPacksForItem(GameConstants.TRACK_IDS_TO_SCENE_NAME[id], false);
		for (int i = 0; i < packsForItem.Count; i++)
		{
			if (PackStoreUtility.IsProductPurchased(packsForItem[i].Name))
			{
				return true;
			}
		}
		return false;
	}

	public static bool AreUnlockAllSimulatedAsUnlocked()
	{
		return AreAllProductPurchasedExceptUnlockAll();
	}

	/// <summary>
	/// Starts true and ANDs LockableItem.IsPackUnlocked over the products whose ID is in the
	/// priority pack order, excluding UltimateBundle. A null product list or no matching product
	/// returns true. AreUnlockAllSimulatedAsUnlocked returns this same result.
	/// </summary>
	public static bool AreAllProductPurchasedExceptUnlockAll()
	{
		bool flag = true;
		IList<StoreProduct> products = SingletonComponent<Store>.Instance.Products;
		if (products != null)
		{
			for (int i = 0; i < products.Count; i++)
			{
				StoreProduct storeProduct = products[i];
				if (storeProduct != null && storeProduct.ID != "UltimateBundle" && GameConstants.STORE_PRIORITY_PACK_ORDER.Contains(storeProduct.ID))
				{
					flag &= LockableItem.IsPackUnlocked(storeProduct.ID, true);
				}
			}
		}
		return flag;
	}
}
