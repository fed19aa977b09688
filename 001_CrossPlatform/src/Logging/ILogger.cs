/*
 * Contract for writing trace events with a type, id and message.
 */
namespace CrossPlatform.Logging
{
    public interface ILogger
    {
        void TraceEvent(TraceEventType eventType, int id, string message);
    }
}
