/*
 * Bus event carrying the data for opening a page: title, view Type, view model, KeepPageHistory,
 * PagesToPopCount and HideNavigationBar. As in the other events, ID is fetched from ServicesBus
 * once, on first read, and cached in sID, where 0 means not yet fetched.
 */
using System;
using CrossPlatform.Services;

namespace CrossPlatform.Event
{
	public sealed class OpenContentPageEvent : ServiceEvent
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
				return OpenContentPageEvent.ID;
			}
		}

		public bool KeepPageHistory {
			get;
			set;
		}

		public int PagesToPopCount {
			get;
			set;
		}

		public string Title {
			get;
			set;
		}

		public Type ViewType {
			get;
			set;
		}

		public object ViewModel {
			get;
			set;
		}

		public bool HideNavigationBar {
			get;
			set;
		}
	}
}
