/*
 * Lets UI bindings watch a task: every property reads the wrapped task directly. If the task is
 * still running at construction, a watcher awaits it and then raises PropertyChanged for the
 * properties whose values changed. Callers await TaskCompletion to know both that the task ended
 * and that notifications were sent. For a task that has already finished, TaskCompletion is the
 * task itself and no notifications are raised.
 */
using System;
using System.Threading.Tasks;
using System.ComponentModel;

namespace CrossPlatform.Command
{
	public sealed class NotifyTaskCompletion<TResult> : INotifyPropertyChanged
	{
		public NotifyTaskCompletion(Task<TResult> task)
		{
			Task = task;
			if (!task.IsCompleted)TaskCompletion = WatchTaskAsync(task);
			else TaskCompletion = task;
		}

		private async Task WatchTaskAsync(Task task)
		{
			// Exceptions are swallowed so the watcher always completes normally; the failure stays
			// readable through IsFaulted, Exception and ErrorMessage.
			try { await task; }
			catch { }

			PropertyChangedEventHandler handler = PropertyChanged;

			if (handler == null)
				return;
			
			handler(this, new PropertyChangedEventArgs("Status"));
			handler(this, new PropertyChangedEventArgs("IsCompleted"));
			handler(this, new PropertyChangedEventArgs("IsNotCompleted"));
			
			// Only the group for the final state is raised: cancelled, faulted or ran to
			// completion.
			if (task.IsCanceled)
				handler(this, new PropertyChangedEventArgs("IsCanceled"));
			else if (task.IsFaulted)
			{
				handler(this, new PropertyChangedEventArgs("IsFaulted"));
				handler(this, new PropertyChangedEventArgs("Exception"));
				handler(this, new PropertyChangedEventArgs("InnerException"));
				handler(this, new PropertyChangedEventArgs("ErrorMessage"));
			}
			else
			{
				handler(this, new PropertyChangedEventArgs("IsSuccessfullyCompleted"));
				handler(this, new PropertyChangedEventArgs("Result"));
			}
		}

		public Task<TResult> Task { get; private set; }
		public Task TaskCompletion { get; private set; }
		public TResult Result
		{ 
			get
			{
				// Task.Result throws for a faulted or cancelled task and blocks for a running one,
				// so it is read only on RanToCompletion. Otherwise the result is default(TResult),
				// e.g. 0 for int.
				return (Task.Status == TaskStatus.RanToCompletion)?
					Task.Result : default(TResult);
			}
		}
		public TaskStatus Status { get { return Task.Status; } }
		public bool IsCompleted { get { return Task.IsCompleted; } }
		public bool IsNotCompleted { get { return !Task.IsCompleted; } }
		public bool IsSuccessfullyCompleted
		{ 
			get { return Task.Status == TaskStatus.RanToCompletion; }}

		public bool IsCanceled { get { return Task.IsCanceled; } }
		public bool IsFaulted { get { return Task.IsFaulted; } }
		public AggregateException Exception { get { return Task.Exception; } }
		public Exception InnerException
		{ 
			get { return (Exception == null) ? null : Exception.InnerException; }
		}
		public string ErrorMessage
		{ 
			get { return (InnerException == null) ? null : InnerException.Message; }
		}
		public event PropertyChangedEventHandler PropertyChanged;
	}
}
