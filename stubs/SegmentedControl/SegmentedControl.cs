/*
 * Stand-in for the SegmentedControl.FormsPlugin package (namespace SegmentedControl.FormsPlugin.Abstractions):
 * a row of segments (Children, one SegmentedControlOption each) of which one is selected (SelectedSegment,
 * default the first). ValueChanged is raised when the selection changes, and once for the initial selection when
 * the control is first placed in a layout, posted to the main thread as the platform control does when it is
 * drawn, so that the page shows the selected segment's content when it opens.
 *
 * Host API: the segments are Children (their Text); a host selects one by setting SelectedSegment (its index).
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace SegmentedControl.FormsPlugin.Abstractions
{
	[ContentProperty(nameof(Children))]
	public class SegmentedControl : View
	{
		public static readonly BindableProperty TintColorProperty = BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(SegmentedControl), Color.Default);

		public static readonly BindableProperty SelectedSegmentProperty = BindableProperty.Create(nameof(SelectedSegment), typeof(int), typeof(SegmentedControl), 0,
			propertyChanged: (bindable, oldValue, newValue) => ((SegmentedControl)bindable).OnValueChanged());

		private bool _isPlaced;

		public event EventHandler ValueChanged;

		public Color TintColor
		{
			get { return (Color)GetValue(TintColorProperty); }
			set { SetValue(TintColorProperty, value); }
		}

		public IList<SegmentedControlOption> Children { get; } = new List<SegmentedControlOption>();

		public int SelectedSegment
		{
			get { return (int)GetValue(SelectedSegmentProperty); }
			set { SetValue(SelectedSegmentProperty, value); }
		}

		protected override void OnParentSet()
		{
			base.OnParentSet();
			if (Parent != null && !_isPlaced)
			{
				_isPlaced = true;
				Device.BeginInvokeOnMainThread(OnValueChanged);
			}
		}

		private void OnValueChanged()
		{
			ValueChanged?.Invoke(this, EventArgs.Empty);
		}
	}

	public class SegmentedControlOption : View
	{
		public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(SegmentedControlOption), null);

		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}
	}
}
