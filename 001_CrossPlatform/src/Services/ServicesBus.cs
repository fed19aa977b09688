/*
 * Provides an in-process publish/subscribe bus. ServicesBus is a lazily created singleton holding
 * a fixed array of ServiceBusEvent slots indexed by event ID. Each slot keeps a multicast delegate
 * and can deliver either to every subscriber or only to those whose target object is a given
 * receiver. Events derive from ServiceEvent and report their own slot through EventID.
 */
using System;
using System.Collections.Concurrent;
using CrossPlatform.Logging;

namespace CrossPlatform.Services
{
	public abstract class ServiceEvent : EventArgs
	{
		/// <summary>
		/// Free-form payload carried alongside the event.
		/// </summary>
		private object mComponentState;
		public abstract int EventID { get; }

		public object ComponentState
		{
			get
			{
				return mComponentState;
			}
			set
			{
				mComponentState = value;
			}
		}

		protected ServiceEvent()
		{
		}
	}

	public class ServicesBus_ServiceNotRegisteredException : Exception
	{
		public ServicesBus_ServiceNotRegisteredException(ServiceEvent sEvent)
			: base(sEvent.GetType().Name)
		{
		}
	}

	public class ServicesBus_MaxEventsRegistered : Exception
	{
	}

	public class ServiceBusEvent
	{
		// Event handler
		public event EventDelegate OnEvent;

		/// <summary>
		/// With a receiver, only delegates whose Target is that object run, so static handlers
		/// (null Target) are skipped; with no subscribers the call only logs.
		/// </summary>
		public void Dispatch(object sender, ServiceEvent sEvent, object receiver=null)
		{
			if (OnEvent == null)
			{
				Logger.Instance.TraceEvent(TraceEventType.Information, 0, string.Format("No service available for {0}", sEvent.ToString()));
				return;
			}
			var handlers = OnEvent.GetInvocationList();		
            
			foreach (EventDelegate handler in handlers)
			{
                if(receiver == null || handler.Target == receiver)
				    handler(sender, sEvent);
			}
		}

		/// <summary>
		/// Mutates and returns the same slot, so `Events[id] += d` writes the same object back.
		/// </summary>
		public static ServiceBusEvent operator +(ServiceBusEvent sbEvent, EventDelegate evDelegate)
		{
			sbEvent.OnEvent += evDelegate;
			return sbEvent;
		}

		public static ServiceBusEvent operator -(ServiceBusEvent sbEvent, EventDelegate evDelegate)
		{
			sbEvent.OnEvent -= evDelegate;
			return sbEvent;
		}
	}

	public sealed class ServicesBus
	{
		/// <summary>
		/// volatile plus the double-checked lock below ensure at most one instance is created
		/// across threads.
		/// </summary>
		private static volatile ServicesBus sInstance;
		private static object syncRoot = new Object();

		private int mMaxEvents;
		private int mNextEventId;

		public ServiceBusEvent[] Events;

		public static ServicesBus Instance
		{
			get
			{
				if(sInstance == null)
				{
					lock(syncRoot)
					{
						if(sInstance == null)
							sInstance = new ServicesBus();
					}
				}

				return sInstance;
			}
		}

		public bool DebugEnabled { get; set; }

		ServicesBus()
		{
			MaxEvents = 100;
			mNextEventId = 0;
		}

		public int MaxEvents
		{
			get
			{
				return mMaxEvents;
			}
			// Replaces every slot with a new, empty ServiceBusEvent, so all existing subscriptions
			// are dropped. IDs run from 1 to MaxEvents, so slot 0 stays unused.
			set
			{
				mMaxEvents = value;
				Events = new ServiceBusEvent[mMaxEvents + 1]; 
				for(int i = 0; i <= mMaxEvents; i++)
				Events[i] = new ServiceBusEvent();
			}
		}

		/// <summary>
		/// IDs start at 1 and increase by one per call; the limit is checked against MaxEvents.
		/// </summary>
		public int RegisterEvent()
		{
			if (mNextEventId == mMaxEvents)
				throw new ServicesBus_MaxEventsRegistered();

			return ++mNextEventId;
		}

		/// <summary>
		/// Routes by the event's own EventID, so the caller need not know the slot.
		/// </summary>
		public void DispatchEvent(object sender, ServiceEvent sEvent, object receiver=null)
		{
			Events[sEvent.EventID].Dispatch(sender, sEvent, receiver);
		}
	}
}
