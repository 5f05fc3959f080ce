using System;
using Xamarin.Forms;

namespace TouchTracking
{
    /// <summary>
    /// One touch event: the finger's id, what happened, where (in the element's coordinates) and
    /// whether the finger still touches the screen.
    /// </summary>
    public class TouchActionEventArgs : EventArgs
    {
        public TouchActionEventArgs(long id, TouchActionType type, Point location, bool isInContact)
        {
            Id = id;
            Type = type;
            Location = location;
            IsInContact = isInContact;
        }

        public long Id { get; }

        public TouchActionType Type { get; }

        public Point Location { get; }

        public bool IsInContact { get; }
    }
}
