/*
 * Turns an asynchronous delegate into a command whose latest run can be watched through the
 * Execution property. ExecuteAsync calls the delegate, wraps its task in a NotifyTaskCompletion
 * and raises PropertyChanged for Execution, so bindings switch to the new run's status, result and
 * error. CanExecute is always true. The static AsyncCommand class builds instances and turns
 * delegates without a result into ones that return null.
 */
using System;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace CrossPlatform.Command
{
	public class AsyncCommand<TResult> : AsyncCommandBase, INotifyPropertyChanged
	{
		private readonly Func<Task<TResult>> _command;
		private NotifyTaskCompletion<TResult> _execution;

		public AsyncCommand(Func<Task<TResult>> command)
		{
			_command = command;
		}

		public override bool CanExecute(object parameter)
		{
			return true;
		}

		public override Task ExecuteAsync(object parameter)
		{
			// Each call replaces Execution, and an earlier run is not cancelled.
			Execution = new NotifyTaskCompletion<TResult>(_command());
			return Execution.TaskCompletion;
		}

		public NotifyTaskCompletion<TResult> Execution
		{
			get { return _execution; }
			private set
			{
				_execution = value;
				OnPropertyChanged();
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
		}		
	}

	public static class AsyncCommand
	{
		public static AsyncCommand<object> Create(Func<Task> command)
		{
			return new AsyncCommand<object>(async () =>
				{
					await command();
					return null;
				});
		}

		public static AsyncCommand<TResult> Create<TResult>(
			Func<Task<TResult>> command)
		{
			return new AsyncCommand<TResult>(command);
		}
	}
}
