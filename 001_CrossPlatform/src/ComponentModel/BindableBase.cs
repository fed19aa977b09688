/*
 * Base for bindable objects: SetProperty stores a value and raises PropertyChanged only when the
 * value actually differs, with the property name filled in by the compiler.
 */
using System;
using System.Runtime.CompilerServices;

namespace CrossPlatform.ComponentModel
{
	public abstract class BindableBase : System.ComponentModel.INotifyPropertyChanged
	{
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] String propertyName = null)
		{
			// Object.Equals handles nulls and boxed value types; an equal value returns false and
			// raises nothing.
			if (Object.Equals(storage, value))
				return false;

			storage = value;
			OnPropertyChanged(propertyName);

			return true;
		}

		protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			// Copying the handler first keeps it from becoming null between the check and the
			// call.
			var eventHandler = this.PropertyChanged;

            if (eventHandler != null)
            {
                eventHandler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }

		}
	}
}
