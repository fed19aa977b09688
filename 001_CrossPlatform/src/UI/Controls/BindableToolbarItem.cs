/*
 * ToolbarItem whose IsVisible value adds it to, or removes it from, its parent Page's
 * ToolbarItems, with the list change queued onto the main thread.
 */
using System;
using Xamarin.Forms;

namespace CrossPlatform.UI.Controls
{
	public class BindableToolbarItem : ToolbarItem
	{
		public BindableToolbarItem()
		{
			InitVisibility();
		}

		public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(
				nameof(IsVisible),
				typeof(bool),
				typeof(ToolbarItem),
				defaultValue: true,
				defaultBindingMode: BindingMode.TwoWay,
				propertyChanged: OnIsVisibleChanged);

		public bool IsVisible
		{
			set { SetValue(IsVisibleProperty, value); }
			get { return (bool)GetValue(IsVisibleProperty); }
		}

		void InitVisibility()
		{
			OnIsVisibleChanged(this, false, IsVisible);
		}

		static void OnIsVisibleChanged(BindableObject bindable, object oldvalue, object newvalue)
		{
			var obj = bindable as BindableToolbarItem;
			// Without a parent there is no list to change, so the constructor's InitVisibility
			// call returns here while Parent is still null.
			if (obj != null && obj.Parent == null)
				return;

			var toolbarItem = bindable as BindableToolbarItem;
			if (toolbarItem != null)
			{
				// Parent must be a Page; the Contains checks keep the item from being added twice
				// or removed when it is absent.
				var toolbarItems = ((Page)toolbarItem.Parent).ToolbarItems;
				if (((bool)newvalue) && !toolbarItems.Contains(toolbarItem))
				{
					Device.BeginInvokeOnMainThread(() => toolbarItems.Add(toolbarItem));
				}
				else if (!((bool)newvalue) && toolbarItems.Contains(toolbarItem))
				{
					Device.BeginInvokeOnMainThread(() => toolbarItems.Remove(toolbarItem));
				}
			}
		}
	}
}
