/// <summary>
/// Notification activation mode, foreground or background, with implicit values 0 and 1.
/// </summary>
public enum UIUserNotificationActivationMode : int
{
	UIUserNotificationActivationModeForeground, 
	UIUserNotificationActivationModeBackground
}
