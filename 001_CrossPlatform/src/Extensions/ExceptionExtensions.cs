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
        }

        [Obsolete("Use LogError()")]
        public static void LogException(
            this Exception exception,
            string message = null,
            [CallerMemberName] string caller = null)
        {
            exception.LogError(message: message, caller: caller);
        }
    }
}
