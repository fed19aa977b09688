/*
 * Bus event carrying a ready-made Xamarin.Forms ContentView instance and its view model, rather
 * than a view type. ID is registered with ServicesBus on first read and cached.
 */
using Xamarin.Forms;
using CrossPlatform.Services;

namespace CrossPlatform.Event
{
	public sealed class OpenContentViewEvent : ServiceEvent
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
				return OpenContentViewEvent.ID;
			}
		}

		public ContentView View {
			get;
			set;
		}

		public object ViewModel {
			get;
			set;
		}
	}
}
