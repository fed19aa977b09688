/*
 * Immutable record of one touch event, carrying its id, the action type, its location and whether
 * contact continues; the private setters leave the values fixed at construction.
 */
using System;
using Xamarin.Forms;

namespace CrossPlatform.UI.Effects
{
    public class TouchActionEventArgs : EventArgs
    {
        public TouchActionEventArgs(long id, TouchActionType type, Point location, bool isInContact)
        {
            Id = id;
            Type = type;
            Location = location;
            IsInContact = isInContact;
        }

        public long Id { private set; get; }

        public TouchActionType Type { private set; get; }

        public Point Location { private set; get; }

        public bool IsInContact { private set; get; }
    }
}
