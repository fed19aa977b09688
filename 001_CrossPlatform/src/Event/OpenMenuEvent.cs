/*
 * Bus event without payload. ID registers with ServicesBus when first read and returns the cached
 * sID after that.
 */
using CrossPlatform.Services;

namespace CrossPlatform.Event
{
	public sealed class OpenMenuEvent : ServiceEvent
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
				return OpenMenuEvent.ID;
			}
		}

	}
}
