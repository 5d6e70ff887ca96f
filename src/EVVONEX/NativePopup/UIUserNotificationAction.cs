/// <summary>
/// Notification action behavior, default or text input, with explicit values 0 and 1.
/// </summary>
public enum UIUserNotificationActionBehavior : int
{
	UIUserNotificationActionBehaviorDefault = 0x00000000, 
	UIUserNotificationActionBehaviorTextInput = 0x00000001
}
