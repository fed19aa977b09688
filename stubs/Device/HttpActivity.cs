/*
 * Device stand-in for the phone/platform project: counts the HTTP requests under way in this
 * process, from their start until their answer is read, so that the device shows the screen only
 * once the app has its answers.
 */
using System.Diagnostics.Tracing;
using System.Threading;

namespace Device
{
    public class HttpActivity : EventListener
    {
        private static int _inFlight;
        private static HttpActivity _listener;

        public static int InFlight => _inFlight;

        public static void Listen()
        {
            if (_listener == null)
                _listener = new HttpActivity();
        }

        protected override void OnEventSourceCreated(EventSource source)
        {
            if (source.Name == "System.Net.Http")
                EnableEvents(source, EventLevel.Informational);
        }

        protected override void OnEventWritten(EventWrittenEventArgs e)
        {
            if (e.EventName == "RequestStart")
                Interlocked.Increment(ref _inFlight);
            else if (e.EventName == "RequestStop")
                Interlocked.Decrement(ref _inFlight);
        }
    }
}
