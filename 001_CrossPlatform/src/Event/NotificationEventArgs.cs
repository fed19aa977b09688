/*
 * Event data holding a message string that is fixed at construction.
 */
using System;

namespace CrossPlatform.Event
{
	public class NotificationEventArgs : EventArgs
	{
		public string Message { get; private set; }

		public NotificationEventArgs(string message)
		{
			Message = message;
		}
	}
}
