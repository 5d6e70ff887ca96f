using System.Collections.Generic;

public interface ISwrveAssetController
{
	/// <summary>
	/// The result is a set, so each asset name appears at most once.
	/// </summary>
	HashSet<string> GetAssetsOnDisk();
	
	/** 
	 * Checks if the given asset is in the cache.
	 * @return True if asset is there, False otherwise. 
	 */
	bool IsAssetInCache(string asset);
}
