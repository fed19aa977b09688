using System;
using System.Windows.Input;

namespace CrossPlatform.Command
{
	/// <summary>
	/// A command whose sole purpose is to 
	/// relay its functionality to other
	/// objects by invoking delegates. The
	/// default return value for the CanExecute
	/// method is 'true'.
	/// </summary>
	public class TRelayCommand<T> : ICommand
	{
		#region Fields
		readonly Action<T> _execute;
		readonly Func<bool> _canExecute;
		#endregion

		public event EventHandler CanExecuteChanged;

		#region Constructors
		/// <summary>
		/// Creates a new command that can
		/// always execute.
		/// </summary>
		/// <param name="execute">The execution logic.</param>
		public TRelayCommand(Action<T> execute)
			: this(execute, null)
		{
		}

		/// <summary>
		/// Creates a new command.
		/// </summary>
		/// <param name="execute">The execution logic.</param>
		/// <param name="canExecute">The execution status logic.</param>
		public TRelayCommand(Action<T> execute, Func<bool> canExecute)
		{
			if (execute == null)
				throw new ArgumentNullException("execute");

			_execute = execute;
			_canExecute = canExecute;
		}

		#endregion

		#region Methods
		public bool CanExecute(object parameter)
		{
			// If there are the no canExecute delegate
			// this command can be executed all the times
			return (_canExecute == null) || _canExecute();
		}

		public void Execute(object parameter)
		{
			_execute((T)parameter);
		}

		public void RaiseCanExecuteChanged()
		{
			EventHandler handler = CanExecuteChanged;
			if (handler != null) handler(this, EventArgs.Empty);
		}
		#endregion
	}
}
