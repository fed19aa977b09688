/*
 * Bus event with no data. ID asks ServicesBus for a number the first time it is read and keeps it
 * in sID, where 0 means not yet assigned.
 */
using CrossPlatform.Services;

namespace CrossPlatform.Event
{
	public sealed class CloseMenuEvent : ServiceEvent
	{
		public static volatile int sID;

		public static int ID { 
			get {
				if (sID == 0)
					sID = ServicesBus.Instance.RegisterEvent ();
				return sID;
			}
		}

		public override int EventID {
			get {
				return CloseMenuEvent.ID;
			}
		}
	}
}
