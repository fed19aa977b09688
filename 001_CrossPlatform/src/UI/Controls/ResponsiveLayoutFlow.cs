/*
 * Describes a child's column span and four margins. The shorter constructors fill the margins they
 * are not given.
 */
using System;
using Xamarin.Forms;

namespace CrossPlatform.UI.Controls
{
	[TypeConverter(typeof(ResponsiveLayoutFlowTypeConverter))]
	public struct ResponsiveLayoutFlow
	{
		/// <summary>
		/// Leaves all margins at 0.
		/// </summary>
		public ResponsiveLayoutFlow(int span) : this(span, 0.0)
		{
		}

		/// <summary>
		/// Applies one margin to all sides: (6, 5) gives span 6 and margin 5 on each side.
		/// </summary>
		public ResponsiveLayoutFlow(int span, double uniformSize) : this(span, uniformSize, uniformSize, uniformSize, uniformSize)
		{
		}

		public ResponsiveLayoutFlow(int span, double left, double top, double right, double bottom)
		{
			Span = span;
			LeftMargin = left;
			TopMargin = top;
			RightMargin = right;
			BottomMargin = bottom;
		}

		public int Span { get; set; }

		public double LeftMargin { get; set; }
		public double TopMargin { get; set; }
		public double RightMargin { get; set; }
		public double BottomMargin { get; set; }
	}
}
