namespace Swrve
{
    /// <summary>
    /// Notification channel is required on API 26 and above for the push notifications to work.
    /// This is a relatively new terminology for the notifications we (the industry) are used to. Users will be able to
    /// change these priorities later on.
    ///
    /// Analytics users can create multiple channels and the plugin will use them in the order listed here.
    /// </summary>
    public class AndroidChannel
    {
        public readonly string Id;

        public readonly string Name;

        public readonly ImportanceLevel Importance;

        /// <summary>
        /// Values are stored as given; nothing here checks for a null or empty id or name.
        /// </summary>
        public AndroidChannel(string id, string name, ImportanceLevel importance)
        {
            this.Id = id;
            this.Name = name;
            this.Importance = importance;
        }

        /// <summary>
        /// Importance level indicates the interruption level for notifications posted to this channel.
        /// This value is for a channel is a vital decision.
        /// </summary>
        public enum ImportanceLevel
        {
            /// <summary>
            /// The numbers do not follow interruption order: Default is 0, High 1, Low 2, Max 3.
            /// Never compare levels numerically to rank them.
            /// </summary>
            Default = 0, //Low interruption. Makes a sound and appears in the status bar.
            High = 1, //High interruption. Makes a sound and appears as a pop-up on the screen.
            Low = 2, //Low interruption. No sound but appears in the status bar and in the notification shade.
            Max = 3,
            Min = 4, //Low interruption. No sound nor visual interruption. Appears in the notification shade.
            None = 5 //No interruption. Notifications are blocked
        }
    }
}
