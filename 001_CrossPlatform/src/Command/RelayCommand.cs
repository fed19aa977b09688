/*
 * Command that forwards Execute to a parameterless Action and CanExecute to an optional predicate,
 * ignoring the command parameter in both. CanExecuteChanged fires only when RaiseCanExecuteChanged
 * is called.
 */
using System;
using System.Windows.Input;

namespace CrossPlatform.Command
{
	public class RelayCommand : ICommand
	{
		#region Fields
		readonly Action _execute;
		readonly Func<bool> _canExecute;
		#endregion

		public event EventHandler CanExecuteChanged;

		#region Constructors
		public RelayCommand(Action execute): this(execute, null)
		{
		}

		/// <summary>
		/// A null execute throws ArgumentNullException here, so Execute never has to check it.
		/// </summary>
		public RelayCommand(Action execute, Func<bool> canExecute)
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
			_execute();
		}

		public void RaiseCanExecuteChanged()
		{
			EventHandler handler = CanExecuteChanged;
			if (handler != null) handler(this, EventArgs.Empty);
		}
		#endregion
	}
}
