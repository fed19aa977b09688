/*
 * Device stand-in for the phone/platform project: counts the HTTP requests under way in this
 * process, so that the device shows the screen only once the app has its answers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Device
{
    public class HttpActivity : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        private static int _inFlight;

        public static int InFlight => _inFlight;

        public static void Listen()
        {
            DiagnosticListener.AllListeners.Subscribe(new HttpActivity());
        }

        public void OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
                listener.Subscribe(this);
        }

        public void OnNext(KeyValuePair<string, object> value)
        {
            if (value.Key == "System.Net.Http.HttpRequestOut.Start")
                Interlocked.Increment(ref _inFlight);
            else if (value.Key == "System.Net.Http.HttpRequestOut.Stop")
                Interlocked.Decrement(ref _inFlight);
        }

        public void OnCompleted()
        {
        }

        public void OnError(Exception error)
        {
        }
    }
}
