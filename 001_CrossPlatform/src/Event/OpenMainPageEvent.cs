/*
 * Bus event carrying a view Type, a view model and a MustSupportNavigation flag. Its ID comes from
 * ServicesBus the first time ID is read and is cached in sID.
 */
using System;
using CrossPlatform.Services;

namespace CrossPlatform.Event
{
	public sealed class OpenMainPageEvent : ServiceEvent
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
				return OpenMainPageEvent.ID;
			}
		}

		public Type ViewType {
			get;
			set;
		}

		public object ViewModel {
			get;
			set;
		}

		public bool MustSupportNavigation {
			get;
			set;
		}
	}
}
