/*
 * Places child views in rows on a column grid, spreading each row's width over NumberOfColumns
 * columns with ColSpacing between them. OnMeasure builds a ResponsiveLayoutInfo through the
 * CreateLayoutInfoFor hook and caches it under its constraints. LayoutChildren then reuses the
 * cached entry that matches the final bounds and positions every child from it. The shared cache
 * is emptied whenever the layout or a child's measure is invalidated, so the next measure builds
 * it again.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace CrossPlatform.UI.Controls
{
	public class ResponsiveLayoutBase : Layout<View>
	{
		// Initialised before NumberOfColumnsProperty, which takes it as its default.
		public static int NrOfColumns = 12;
		public static readonly BindableProperty NumberOfColumnsProperty = BindableProperty.Create("NumberOfColumns", typeof(int), typeof(ResponsiveLayout), NrOfColumns);

		public static readonly BindableProperty ColSpacingProperty = BindableProperty.Create("ColSpacing", typeof(double), typeof(ResponsiveLayout), 0.0);
		public static readonly BindableProperty RowSpacingProperty = BindableProperty.Create("RowSpacing", typeof(double), typeof(ResponsiveLayout), 0.0);
		/// <summary>
		/// These are exclusive upper bounds used by WidthToSizeCategory. They are static, so
		/// changing one affects every instance.
		/// </summary>
		public static int SMax = 390;
		public static int MMax = 610;
		public static int LMax = 970;
		public static int XLMax = 1025;
		public static int XXMax = int.MaxValue;

		public int NumberOfColumns
		{
			get { return (int)GetValue(NumberOfColumnsProperty); }
			set { SetValue(NumberOfColumnsProperty, value); }
		}
		public double ColSpacing
		{
			get { return (double)GetValue(ColSpacingProperty); }
			set { SetValue(ColSpacingProperty, value); }
		}
		public double RowSpacing
		{
			get { return (double)GetValue(RowSpacingProperty); }
			set { SetValue(RowSpacingProperty, value); }
		}

		/// <summary>
		/// A cache hit needs both constraints to be exactly equal. On a miss, a new entry is
		/// appended, so the cache keeps one entry per distinct constraint pair until it is
		/// invalidated.
		/// </summary>
		protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
		{
			for (int i = 0; i < _layoutInfosCache.Count; i++)
			{
				if (_layoutInfosCache[i].WidthConstraint == widthConstraint && _layoutInfosCache[i].HeightConstraint == heightConstraint)
				{
					return _layoutInfosCache[i].SizeRequestResp;
				}
			}

			var layoutInfo = CreateLayoutInfoFor(widthConstraint, heightConstraint);
			_layoutInfosCache.Add(layoutInfo);

			return layoutInfo.SizeRequestResp;
		}

		/// <summary>
		/// Returns null in this class. LayoutChildren skips positioning when it finds no info.
		/// </summary>
		protected virtual ResponsiveLayoutInfo CreateLayoutInfoFor(double widthConstraint, double heightConstraint)
		{
			return null;
		}

		/// <summary>
		/// If nothing has been measured, the arranged width and height are used as constraints.
		/// Otherwise the first cached entry is taken whose measured size, truncated to int, equals
		/// the bounds in each dimension, or whose constraint was unbounded in that dimension. For
		/// example, a measured width of 320.7 matches an arranged width of 320.2.
		/// </summary>
		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			ResponsiveLayoutInfo layoutInfo = null;
			if (_layoutInfosCache.Count == 0)
			{
				layoutInfo = CreateLayoutInfoFor(width, height);
				_layoutInfosCache.Add(layoutInfo);
			}
			else
			{
				for (int i = 0; i < _layoutInfosCache.Count; i++)
				{
					if ((_layoutInfosCache[i].WidthConstraint == double.PositiveInfinity || (int)_layoutInfosCache[i].SizeRequestResp.Request.Width == (int)width)
						&& (_layoutInfosCache[i].HeightConstraint == double.PositiveInfinity || (int)_layoutInfosCache[i].SizeRequestResp.Request.Height == (int)height))
					{
						layoutInfo = _layoutInfosCache[i];
						break;
					}
				}
			}

			if (layoutInfo == null)
			{
				return;
			}

			// do the real layouting    
			int numberOfColumns = NumberOfColumns;
			double colSpacing = ColSpacing;

			foreach (var rowInfo in layoutInfo.Rows)
			{
				double currentColX = x;
				// This is the width left for spans after the gaps between columns. For example,
				// width 400, three columns and spacing 10 give 380.
				double maxColW = width - (rowInfo.MaxColumnsCount - 1) * colSpacing;
				double offsetFromColSpacing = 0;

				foreach (var colInfo in rowInfo.Columns)
				{
					var childW = colInfo.Size.Width;
					var childH = colInfo.Size.Height;

					// The child is placed at its column start plus its Left/Top offsets, using its
					// cached size rather than the column width.
					Xamarin.Forms.Layout.LayoutChildIntoBoundingRegion(colInfo.Element, new Rectangle(currentColX + offsetFromColSpacing + colInfo.Left, y + colInfo.Top, childW, childH));
					// Each advance is the column's share of the usable width plus the gap taken
					// before it. With 12 columns, usable width 380 and spans 4,4,4, the columns
					// start at 0, 136.67 and 273.33, and the last one ends at 400.
					double currentColW = maxColW / numberOfColumns * colInfo.Span + offsetFromColSpacing;
					currentColX = currentColX + currentColW;
					offsetFromColSpacing = colSpacing;
				}

				// Rows stack by each row's stored Height.
				y = y + rowInfo.Height;
			}
		}

		/// <summary>
		/// Clearing the cache here forces the next OnMeasure to rebuild row and column data.
		/// </summary>
		protected override void InvalidateLayout()
		{
			base.InvalidateLayout();
			ClearLayoutInfosCache();
		}

		protected override void OnChildMeasureInvalidated()
		{
			base.OnChildMeasureInvalidated();
			ClearLayoutInfosCache();
		}

		/// <summary>
		/// Empties the nested row and column lists as well as the cache itself.
		/// </summary>
		void ClearLayoutInfosCache()
		{
			foreach (var layoutInfo in _layoutInfosCache)
			{
				foreach (var rowInfo in layoutInfo.Rows)
				{
					rowInfo.Columns.Clear();
				}
				layoutInfo.Rows.Clear();
			}
			_layoutInfosCache.Clear();
		}

		/// <summary>
		/// Entries are appended in measure order, and LayoutChildren uses the first one that
		/// matches.
		/// </summary>
		protected List<ResponsiveLayoutInfo> _layoutInfosCache = new List<ResponsiveLayoutInfo>();

		public enum SizeCategory { S, M, L, XL, XXL };

		/// <summary>
		/// The comparisons are strict, so 389.9 gives S and 390 gives M.
		/// </summary>
		protected SizeCategory WidthToSizeCategory(double width)
		{
			if (width < SMax)
			{
				return SizeCategory.S;
			}
			else if (width < MMax)
			{
				return SizeCategory.M;
			}
			else if (width < LMax)
			{
				return SizeCategory.L;
			}
			else if (width < XLMax)
			{
				return SizeCategory.XL;
			}
			else
			{
				return SizeCategory.XXL;
			}
		}
	}
}
