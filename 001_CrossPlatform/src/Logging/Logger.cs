/*
 * Process-wide logging entry point: a lazily created singleton that forwards trace events to
 * whatever ILogger is assigned to LoggerImpl, and drops them while none is set.
 */
using System;
using Xamarin.Forms;

namespace CrossPlatform.Logging
{
    public sealed class Logger
    {
        private static volatile Logger sInstance;
        private static object syncRoot = new Object();
        public static Logger Instance
        {
            get
            {
                // Double-checked locking: the outer check skips the lock once the instance exists,
                // and the inner check stops two threads that both saw null from creating two
                // instances. volatile keeps the published reference visible across threads.
                if (sInstance == null)
                {
                    lock (syncRoot)
                    {
                        if (sInstance == null)
                        {
                            sInstance = new Logger();
                        }
                    }
                }
                return sInstance;
            }
        }
        private Logger()
        {
        }

        /// <summary>
        /// Set the event logger implementation
        /// </summary>
        public ILogger LoggerImpl { get; set; }

        public void TraceEvent(TraceEventType eventType, int id, string message)
        {
            if (LoggerImpl != null)
            {
                LoggerImpl.TraceEvent(eventType, id, message);
            }
        }

    }
}
