/*
 * Marks objects that expose an execution context for the UI thread.
 */
namespace CrossPlatform.UI
{
    public interface IRequiresUIAccess
    {
        IUIExecutionContext UIContext { get; }
    }
}
