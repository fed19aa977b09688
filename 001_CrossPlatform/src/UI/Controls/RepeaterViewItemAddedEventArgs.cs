/*
 * Event data pairing a view with the model object it was created for. Both are fixed at
 * construction and read-only.
 */
using System;

namespace CrossPlatform.UI.Controls
{
	public class RepeaterViewItemAddedEventArgs : EventArgs
	{
		private readonly Xamarin.Forms.View view;
		private readonly object model;

		public RepeaterViewItemAddedEventArgs(Xamarin.Forms.View view, object model)
		{
			this.view = view;
			this.model = model;
		}

		public Xamarin.Forms.View View
		{
			get
			{
				return view;
			}
		}

		public object Model
		{
			get
			{
				return model;
			}
		}
	}
}
