/*
 * Layout that places children in rows of NumberOfColumns columns, taking each child's span and
 * margins from attached flow properties chosen by the size category of the available width.
 * CreateLayoutInfoFor fills rows child by child, measures each child at its share of the width,
 * and sums the row heights into the size request. FlowOf picks the flow for the current category,
 * falling back to smaller categories and finally to a flow built from NumberOfColumns.
 */
using System;
using System.Linq;
using Xamarin.Forms;

namespace CrossPlatform.UI.Controls
{
	public partial class ResponsiveLayout : ResponsiveLayoutBase
	{
		/// <summary>
		/// Each of the five attached flows defaults to a new ResponsiveLayoutFlow, which FlowOf
		/// treats as unset.
		/// </summary>
		public static readonly BindableProperty SFlowProperty = BindableProperty.CreateAttached(
			"SFlow",
			typeof(ResponsiveLayoutFlow),
			typeof(ResponsiveLayout),
			new ResponsiveLayoutFlow());

		public static ResponsiveLayoutFlow GetSFlow(BindableObject bindable) => (ResponsiveLayoutFlow)bindable.GetValue(SFlowProperty);
		public static void SetSFlow(BindableObject bindable, ResponsiveLayoutFlow value) => bindable.SetValue(SFlowProperty, value);

		public static readonly BindableProperty MFlowProperty = BindableProperty.CreateAttached(
			"MFlow",
			typeof(ResponsiveLayoutFlow),
			typeof(ResponsiveLayout),
			new ResponsiveLayoutFlow());

		public static ResponsiveLayoutFlow GetMFlow(BindableObject bindable) => (ResponsiveLayoutFlow)bindable.GetValue(MFlowProperty);
		public static void SetMFlow(BindableObject bindable, ResponsiveLayoutFlow value) => bindable.SetValue(MFlowProperty, value);

		public static readonly BindableProperty LFlowProperty = BindableProperty.CreateAttached(
			"LFlow",
			typeof(ResponsiveLayoutFlow),
			typeof(ResponsiveLayout),
			new ResponsiveLayoutFlow());

		public static ResponsiveLayoutFlow GetLFlow(BindableObject bindable) => (ResponsiveLayoutFlow)bindable.GetValue(LFlowProperty);
		public static void SetLFlow(BindableObject bindable, ResponsiveLayoutFlow value) => bindable.SetValue(LFlowProperty, value);

		public static readonly BindableProperty XLFlowProperty = BindableProperty.CreateAttached(
			"XLFlow",
			typeof(ResponsiveLayoutFlow),
			typeof(ResponsiveLayout),
			new ResponsiveLayoutFlow());

		public static ResponsiveLayoutFlow GetXLFlow(BindableObject bindable) => (ResponsiveLayoutFlow)bindable.GetValue(XLFlowProperty);
		public static void SetXLFlow(BindableObject bindable, ResponsiveLayoutFlow value) => bindable.SetValue(XLFlowProperty, value);

		public static readonly BindableProperty XXLFlowProperty = BindableProperty.CreateAttached(
			"XXLFlow",
			typeof(ResponsiveLayoutFlow),
			typeof(ResponsiveLayout),
			new ResponsiveLayoutFlow());

		public static ResponsiveLayoutFlow GetXXLFlow(BindableObject bindable) => (ResponsiveLayoutFlow)bindable.GetValue(XXLFlowProperty);
		public static void SetXXLFlow(BindableObject bindable, ResponsiveLayoutFlow value) => bindable.SetValue(XXLFlowProperty, value);

		public ResponsiveLayout()
		{
		}

		protected override ResponsiveLayoutInfo CreateLayoutInfoFor(double widthConstraint, double heightConstraint)
		{
			var info = new ResponsiveLayoutInfo()
			{
				WidthConstraint = widthConstraint,
				HeightConstraint = heightConstraint
			};

			// Width is fixed to the constraint in both sizes; only the heights accumulate, row by
			// row, below.
			var sizeCategory = WidthToSizeCategory(widthConstraint);
			var minimum = new Size { Width = widthConstraint };
			var request = new Size { Width = widthConstraint };

			var numberOfColumns = NumberOfColumns;
			var rowSpacing = RowSpacing;
			var colSpacing = ColSpacing;

			// index advances inside the inner loop, so each child is visited once; with no
			// children no rows are made and both heights stay 0.
			for (int index = 0; index < Children.Count;)
			{
				var colIndex = 0;
				var rowInfo = new ResponsiveLayoutInfo.RowLayoutInfo();
				// A row closes once colIndex reaches numberOfColumns, checked before each child,
				// so the last child's span can carry the sum past it: with 12 columns, spans 6, 4
				// and 4 give 6, 10 and 14 in one row. Hidden children are skipped without taking a
				// column.
				while (colIndex < numberOfColumns && index < Children.Count)
				{
					var child = Children[index++];
					if (!child.IsVisible)
						continue;

					var flow = FlowOf(child, sizeCategory);
					colIndex += flow.Span;
					rowInfo.Columns.Add(
						new ResponsiveLayoutInfo.ChildLayoutInfo()
						{
							Element = child,
							Span = flow.Span,
							Left = flow.LeftMargin,
							Top = flow.TopMargin,
							Right = flow.RightMargin,
							Bottom = flow.BottomMargin
						});
				}
				// MaxColumnsCount counts the children in the row, not their spans, and sets how
				// many spacing gaps are subtracted below.
				rowInfo.MaxColumnsCount = rowInfo.Columns.Count;

				double rowMaxSize = 0.0;
				foreach (var columnInfo in rowInfo.Columns)
				{
					// Example: width 400, two children, colSpacing 10, 12 columns, span 6 and no
					// margins give (400 - 10) / 12 * 6 = 195.
					var adjWidth = (widthConstraint - (rowInfo.MaxColumnsCount - 1) * colSpacing) / numberOfColumns * columnInfo.Span - columnInfo.Left - columnInfo.Right;
					var childRequest = columnInfo.Element.Measure(adjWidth, double.PositiveInfinity);
					columnInfo.Size = new Size(childRequest.Request.Width, childRequest.Request.Height);
					rowMaxSize = Math.Max(rowMaxSize, childRequest.Request.Height);
				}
				// rowSpacing is added after every row, including the last; a row holding only
				// hidden children still adds rowSpacing.
				rowInfo.Height = rowMaxSize + rowSpacing;
				info.Rows.Add(rowInfo);

				minimum.Height += rowInfo.Height;
				request.Height += rowInfo.Height;
			}
			info.SizeRequestResp = new SizeRequest(minimum, request);
			return info;
		}

		ResponsiveLayoutFlow FlowOf(View element, SizeCategory sizeCategory)
		{
			var flow = new ResponsiveLayoutFlow();
			switch (sizeCategory)
			{
				case SizeCategory.S:
					flow = GetSFlow(element);
					break;
				case SizeCategory.M:
					flow = GetMFlow(element);
					// Each category falls back to the next smaller one, down to S, when its own
					// flow equals a freshly constructed ResponsiveLayoutFlow.
					if (flow.Equals(new ResponsiveLayoutFlow()))
						flow = GetSFlow(element);
					break;
				case SizeCategory.L:
					flow = GetLFlow(element);
					if (flow.Equals(new ResponsiveLayoutFlow()))
					{
						flow = GetMFlow(element);
						if (flow.Equals(new ResponsiveLayoutFlow()))
							flow = GetSFlow(element);
					}
					break;
				case SizeCategory.XL:
					flow = GetXLFlow(element);
					if (flow.Equals(new ResponsiveLayoutFlow()))
					{
						flow = GetLFlow(element);
						if (flow.Equals(new ResponsiveLayoutFlow()))
						{
							flow = GetMFlow(element);
							if (flow.Equals(new ResponsiveLayoutFlow()))
								flow = GetSFlow(element);
						}
					}
					break;
				case SizeCategory.XXL:
					flow = GetXXLFlow(element);
					if (flow.Equals(new ResponsiveLayoutFlow()))
					{
						flow = GetXLFlow(element);
						if (flow.Equals(new ResponsiveLayoutFlow()))
						{
							flow = GetLFlow(element);
							if (flow.Equals(new ResponsiveLayoutFlow()))
							{
								flow = GetMFlow(element);
								if (flow.Equals(new ResponsiveLayoutFlow()))
									flow = GetSFlow(element);
							}
						}
					}
					break;
			}

			// No category set a flow, so the child gets one built from NumberOfColumns.
			if (flow.Equals(new ResponsiveLayoutFlow()))
				flow = new ResponsiveLayoutFlow(NumberOfColumns);
			return flow;
		}

	}
}
