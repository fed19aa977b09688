/*
 * Event data with a settable Cancel flag, false by default, that handlers may set.
 */
using System;
namespace CrossPlatform.Event
{
	public class CancelEventArgs : EventArgs
	{
		public bool Cancel {
			get;
			set;
		}
	}
}
