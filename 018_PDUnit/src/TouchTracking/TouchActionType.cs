namespace TouchTracking
{
    /// <summary>
    /// Defines the types of touch user actions
    /// </summary>
    public enum TouchActionType
    {
        /// <summary>
        /// Cursor or finget entered the view from outside
        /// </summary>
        Entered,

        /// <summary>
        /// Cursor pressed down or finger touch the screen
        /// </summary>
        Pressed,

        /// <summary>
        /// Mouse or finger moved
        /// </summary>
        Moved,

        /// <summary>
        /// Mouse released or fingers left the screen
        /// </summary>
        Released,

        /// <summary>
        /// Cursor or finger exited the view
        /// </summary>
        Exited,

        /// <summary>
        /// System cancels finger or mouse user action
        /// </summary>
        Cancelled
    };
}
