/*
 * Logging levels, numbered upward from None = 0.
 */
namespace CrossPlatform.Logging
{
    public enum LogLevel
    {
        None = 0,
        Verbose,
        Information,
        Error
    }
}
