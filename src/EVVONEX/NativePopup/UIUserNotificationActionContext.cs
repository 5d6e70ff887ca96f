/// <summary>
/// Notification action context, default or minimal, with explicit values 0 and 1.
/// </summary>
public enum UIUserNotificationActionContext : int
{
	UIUserNotificationActionContextDefault = 0x00000000, 
	UIUserNotificationActionContextMinimal = 0x00000001
}
