/*
 * Writes an exception to the shared Logger singleton as one formatted trace line. The obsolete
 * wrapper forwards to the same path at Error level, so both methods end in
 * Logger.Instance.TraceEvent.
 */
using CrossPlatform.Logging;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace CrossPlatform.Extensions
{
    public static class ExceptionExtensions
    {
        public static void LogError(
            this Exception exception,
            string message = null,
            string[] categories = null,
            IDictionary<string, string> metadata = null,
            LogLevel level = LogLevel.Error,
            [CallerMemberName] string caller = null)
        {
            // Error maps to Error, Information to Information and every other level to Verbose.
            // For example, caller "Load" and message "read" give "Load: read: " followed by the
            // exception's string form; a null message leaves only "Load: " before it.
            Logger.Instance.TraceEvent(level == LogLevel.Error ? TraceEventType.Error : level == LogLevel.Information ? TraceEventType.Information : TraceEventType.Verbose,
                0, string.Format("{0}: {1}{2}", caller, message == null ? "" : message + ": ", exception));
        }

        [Obsolete("Use LogError()")]
        public static void LogException(
            this Exception exception,
            string message = null,
            [CallerMemberName] string caller = null)
        {
            // Forwards at the default Error level and passes the original caller name through
            // instead of this method's own.
            exception.LogError(message: message, caller: caller);
        }
    }
}
