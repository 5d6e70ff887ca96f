/// <summary>
/// Action options as plain sequential values 0 to 2, not bit flags.
/// </summary>
public enum UNUserNotificationAction
{
	UNNotificationActionOptionAuthenticationRequired = 0, 
	UNNotificationActionOptionDestructive = 1, 
	UNNotificationActionOptionForeground = 2
}
