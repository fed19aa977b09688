/*
 * Contract for running async work on the UI thread and checking the current thread.
 */
using System.Threading.Tasks;
using System;

namespace CrossPlatform.UI
{
    public interface IUIExecutionContext
    {
        Task RunOnUIThreadAsync(Func<Task> action);

        bool IsRunningOnUIThread { get; }
    }
}
