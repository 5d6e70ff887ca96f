/// <summary>
/// Prop groups are loaded by tier: required ones always, the others by the device's tier.
/// </summary>
public static class PropGroupController
{
	public enum ePropTier
	{
		Required,
		Tier1,
		Tier2,
		Tier3
	}
}
