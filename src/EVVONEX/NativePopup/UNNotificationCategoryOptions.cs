/// <summary>
/// Bit flags for category options; each option is its own bit, combinable.
/// </summary>
[System.Flags]
public enum UNNotificationCategoryOptions
{
	UNNotificationCategoryOptionNone = 0, 
	UNNotificationCategoryOptionCustomDismissAction = 1 << 0, 
	UNNotificationCategoryOptionAllowInCarPlay = 1 << 1
}
