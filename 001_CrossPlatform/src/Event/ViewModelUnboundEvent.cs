/*
 * Bus event carrying a Xamarin.Forms Page in BoundedToPage. Its ID is requested from ServicesBus
 * on the first read of ID and then served from sID.
 */
using CrossPlatform.Services;
using Xamarin.Forms;

namespace CrossPlatform.Event
{
	public sealed class ViewModelUnboundEvent : ServiceEvent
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
				return ViewModelUnboundEvent.ID;
			}
		}

		public Page BoundedToPage {
			get;
			set;
		}
	}
}
