/*
 * Holds the result of one measure pass for the responsive layout. Constraints and the size request
 * act as cache keys, and rows of children carry the size, span and offsets that LayoutChildren
 * reads.
 */
using Xamarin.Forms;
using System.Collections.Generic;

namespace CrossPlatform.UI.Controls
{
	public class ResponsiveLayoutInfo
	{
		// caching specific
		public double WidthConstraint { get; set; }
		public double HeightConstraint { get; set; }
		public SizeRequest SizeRequestResp { get; set; }
		// not core algorithm
		public class ChildLayoutInfo
		{
			public Xamarin.Forms.View Element { get; set; }
			public Size Size { get; set; }
			public int Span { get; set; }

			/// <summary>
			/// LayoutChildren adds Left and Top to the child's position.
			/// </summary>
			public double Left { get; set; }
			public double Top { get; set; }
			public double Right { get; set; }
			public double Bottom { get; set;}
		}

		public class RowLayoutInfo
		{
			public List<ChildLayoutInfo> Columns { get { return _columns; } }
			public double Height { get; set; }
			/// <summary>
			/// LayoutChildren subtracts this many gaps, minus one, from the row width.
			/// </summary>
			public int MaxColumnsCount { get; set; }

			private List<ChildLayoutInfo> _columns = new List<ChildLayoutInfo>();
		}

		private List<RowLayoutInfo> _rows = new List<RowLayoutInfo>();

		public List<RowLayoutInfo> Rows { get { return _rows; } }
	}
}
