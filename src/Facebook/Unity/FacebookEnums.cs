namespace Facebook.Unity
{
    /// <summary>
    /// Values are explicit, so their integer form stays stable: GET 0, POST 1, DELETE 2.
    /// </summary>
    public enum HttpMethod
    {
        /// <summary>
        /// Determines the GET HTTP method
        /// </summary>
        GET = 0,

        /// <summary>
        /// Determines the POST HTTP method
        /// </summary>
        POST = 1,

        /// <summary>
        /// Determines the DELETE HTTP method
        /// </summary>
        DELETE = 2
    }

    /// <summary>
    /// The known user options.
    /// All known https://developers.facebook.com/docs/reference/dialogs/#ogmessage eactions
    /// documented all custom actions are also supported but not defined here.
    /// </summary>
    public enum OGActionType
    {
        /// <summary>
        /// No explicit values; each member's integer is its position.
        /// </summary>
        SEND,
        ASKFOR,
        TURN
    }

    /// <summary>
    /// It specify how the dialog will function. If Automatic is used the SDK will choose
    /// the best option based on the device available, either Native iOS dialogs, Native
    /// Android dialogs or Web fallback.
    /// If Native is used, then the Native dialog will be used if it is avaialble, in case it
    /// is not it will go to the Web fallback. Same happens if Web is used.
    /// If Feed i used it shows the Web dialog but the user is not able to edit any content
    /// </summary>
    public enum ShareDialogMode
    {
        /// <summary>
        /// Members map to the four dialog behaviours in the comment above.
        /// </summary>
        AUTOMATIC,
        NATIVE,
        WEB,
        FEED
    }

    /// <summary>
    /// Internal; callers outside the assembly cannot name these values.
    /// </summary>
    internal enum FacebookUnityPlatform
    {
        Unknown, // Testing
        Android,
        IOS,
        WebGL,
        WebPlayer
    }
}
