using System;

namespace TouchTracking
{
    /// <summary>
    /// Event handler for touch actions
    /// </summary>
    /// <param name="sender">Object, that sends event</param>
    /// <param name="args">Arguments of touch events</param>
    public delegate void TouchActionEventHandler(object sender, TouchActionEventArgs args);
}
