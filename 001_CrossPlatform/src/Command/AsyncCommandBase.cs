/*
 * Base for asynchronous commands: subclasses supply CanExecute and ExecuteAsync. Execute is async
 * void, so it starts ExecuteAsync without handing its task or exceptions back to the caller.
 */
using System;
using System.Threading.Tasks;

namespace CrossPlatform.Command
{
	public abstract class AsyncCommandBase : IAsyncCommand
	{
		public abstract bool CanExecute(object parameter);

		public abstract Task ExecuteAsync(object parameter);

		public async void Execute(object parameter)
		{
			await ExecuteAsync(parameter);
		}

		public event EventHandler CanExecuteChanged;

		public void RaiseCanExecuteChanged()
		{
			EventHandler handler = CanExecuteChanged;
			if (handler != null) handler(this, EventArgs.Empty);
		}
	}
}
