/*
 * Turns the items of a bindable list into child views laid out in responsive rows, and shows a
 * placeholder label when the list is null or empty. Assigning ItemsSource, or any change reported
 * by a notifying collection, rebuilds every child from ItemTemplate, with each item as that
 * child's BindingContext. A tap on a child can briefly flash a background color, then sets
 * SelectedItem and runs ItemTappedCommand. At layout time the base class asks for row information;
 * the width picks a size category, and that category picks one of the flow properties, which sets
 * each child's column span and margins.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace CrossPlatform.UI.Controls
{
    public class GridView : ResponsiveLayoutBase
    {
        /// <summary>
        /// Bound into the placeholder label that appears while ItemsSource is null or has no items.
        /// </summary>
        public static readonly BindableProperty PlaceholderTextProperty = BindableProperty.Create(nameof(PlaceholderText), typeof(string), typeof(GridView), default(string), BindingMode.OneWay);
        /// <summary>
        /// Typed as IList so SetupChildren can read Count; the change callback moves the
        /// CollectionChanged subscription from the old list to the new one.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(GridView), default(IList), BindingMode.OneWay, null, OnItemsSourcePropertyChanged);
        public static readonly BindableProperty ItemTappedCommandProperty = BindableProperty.Create(nameof(ItemTappedCommand), typeof(ICommand), typeof(GridView), null, BindingMode.OneWay);
        public static readonly BindableProperty ItemLongPressedCommandProperty = BindableProperty.Create(nameof(ItemLongPressedCommand), typeof(ICommand), typeof(GridView), null, BindingMode.OneWay);
        /// <summary>
        /// OneWayToSource: the tap handler writes the tapped item out to the bound source, and
        /// nothing flows back into the control.
        /// </summary>
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(GridView), null, BindingMode.OneWayToSource);
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(GridView), default(DataTemplate), BindingMode.OneWay);
        public static readonly BindableProperty ItemTappedBackgroundColorProperty = BindableProperty.Create(nameof(ItemTappedBackgroundColor), typeof(Color), typeof(GridView), Color.Transparent, BindingMode.OneWay);
        /// <summary>
        /// Milliseconds the tapped background color stays before the original color returns; 0
        /// turns the flash off.
        /// </summary>
        public static readonly BindableProperty ItemTappedBackgroundDelayProperty = BindableProperty.Create(nameof(ItemTappedBackgroundDelay), typeof(int), typeof(GridView), 0, BindingMode.OneWay);
        /// <summary>
        /// One flow per size category; FlowFor treats a flow equal to default(ResponsiveLayoutFlow)
        /// as unset and falls back to the next smaller category.
        /// </summary>
        public static readonly BindableProperty SFlowProperty = BindableProperty.Create(nameof(SFlow), typeof(ResponsiveLayoutFlow), typeof(GridView), new ResponsiveLayoutFlow(), BindingMode.OneWay);
        public static readonly BindableProperty MFlowProperty = BindableProperty.Create(nameof(MFlow), typeof(ResponsiveLayoutFlow), typeof(GridView), new ResponsiveLayoutFlow(), BindingMode.OneWay);
        public static readonly BindableProperty LFlowProperty = BindableProperty.Create(nameof(LFlow), typeof(ResponsiveLayoutFlow), typeof(GridView), new ResponsiveLayoutFlow(), BindingMode.OneWay);
        public static readonly BindableProperty XLFlowProperty = BindableProperty.Create(nameof(XLFlow), typeof(ResponsiveLayoutFlow), typeof(GridView), new ResponsiveLayoutFlow(), BindingMode.OneWay);
        public static readonly BindableProperty XXLFlowProperty = BindableProperty.Create(nameof(XXLFlow), typeof(ResponsiveLayoutFlow), typeof(GridView), new ResponsiveLayoutFlow(), BindingMode.OneWay);

        public string PlaceholderText
        {
            get { return (string)GetValue(PlaceholderTextProperty); }
            set { SetValue(PlaceholderTextProperty, value); }
        }

        public IList ItemsSource
        {
            get { return (IList)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public static void OnItemsSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as GridView)?.OnItemsSourceChanged(oldValue, newValue);
        }

        public ICommand ItemTappedCommand
        {
            get { return (ICommand)GetValue(ItemTappedCommandProperty); }
            set { SetValue(ItemTappedCommandProperty, value); }
        }

        public ICommand ItemLongPressedCommand
        {
            get { return (ICommand)GetValue(ItemLongPressedCommandProperty); }
            set { SetValue(ItemLongPressedCommandProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public Color ItemTappedBackgroundColor
        {
            get { return (Color)GetValue(ItemTappedBackgroundColorProperty); }
            set { SetValue(ItemTappedBackgroundColorProperty, value); }
        }

        public int ItemTappedBackgroundDelay
        {
            get { return (int)GetValue(ItemTappedBackgroundDelayProperty); }
            set { SetValue(ItemTappedBackgroundDelayProperty, value); }
        }

        public ResponsiveLayoutFlow SFlow
        {
            get { return (ResponsiveLayoutFlow)GetValue(SFlowProperty); }
            set { SetValue(SFlowProperty, value); }
        }

        public ResponsiveLayoutFlow MFlow
        {
            get { return (ResponsiveLayoutFlow)GetValue(MFlowProperty); }
            set { SetValue(MFlowProperty, value); }
        }

        public ResponsiveLayoutFlow LFlow
        {
            get { return (ResponsiveLayoutFlow)GetValue(LFlowProperty); }
            set { SetValue(LFlowProperty, value); }
        }

        public ResponsiveLayoutFlow XLFlow
        {
            get { return (ResponsiveLayoutFlow)GetValue(XLFlowProperty); }
            set { SetValue(XLFlowProperty, value); }
        }

        public ResponsiveLayoutFlow XXLFlow
        {
            get { return (ResponsiveLayoutFlow)GetValue(XXLFlowProperty); }
            set { SetValue(XXLFlowProperty, value); }
        }

        public GridView()
        {
            // Built once at construction so the placeholder is present before any ItemsSource is
            // bound.
            SetupChildren();
        }

        private void OnItemsSourceChanged(object oldCollection, object newCollection)
        {
            var oldNotifyCollection = oldCollection as INotifyCollectionChanged;

            // Detaching from the old collection keeps it from rebuilding this grid after it has
            // been replaced.
            if (oldNotifyCollection != null)
            {
                oldNotifyCollection.CollectionChanged -= OnItemsCollectionChanged;
            }

            if (newCollection != null)
            {
                // A plain IList with no change notification is drawn once; later edits to it show
                // only after ItemsSource is assigned again.
                var notifyCollection = newCollection as INotifyCollectionChanged;

                if (notifyCollection != null)
                {
                    notifyCollection.CollectionChanged += OnItemsCollectionChanged;
                }
            }

            SetupChildren();
        }

        private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Every kind of change (add, remove, move, reset) leads to the same full rebuild of
            // all children.
            SetupChildren();
        }

        private void SetupChildren()
        {
            // All earlier children are dropped first, so the grid never holds the placeholder and
            // item views at the same time.
            Children.Clear();

            if (ItemsSource == null || ItemsSource.Count == 0)
            {
                Label placeholderLabel = new Label()
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    Text = "Empty"
                };
                // The binding to PlaceholderText gives this label its text, so the shown text
                // follows that property.
                placeholderLabel.SetBinding(Label.TextProperty, new Binding("PlaceholderText", source: this));
                Children.Add(placeholderLabel);
                return;
            }

            foreach (var item in ItemsSource)
            {
                // The check sits inside the loop, so a missing template throws only when at least
                // one item exists; an empty list just shows the placeholder.
                if (ItemTemplate == null)
                {
                    throw new ArgumentNullException("ItemTemplate missing in GridView");
                }

                View cellView = InflateTemplate(ItemTemplate, item);

                // The gesture command closes over this cellView, so HandleTap gets the view that
                // was tapped and reads the item from its BindingContext.
                cellView.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new Xamarin.Forms.Command(async (obj) => await HandleTap(cellView))
                });

                Children.Add(cellView);
            }
        }

        private View InflateTemplate(DataTemplate template, object item)
        {
            // A DataTemplateSelector chooses a concrete template for each item; a plain
            // DataTemplate is used as given.
            DataTemplateSelector selector = template as DataTemplateSelector;

            if (selector != null)
            {
                template = selector.SelectTemplate(item, this);
            }

            View view = template.CreateContent() as View;

            // The item becomes the view's BindingContext, which is where HandleTap later reads the
            // tapped item from.
            if (view != null)
            {
                view.BindingContext = item;
            }

            return view;
        }

        /// <summary>
        /// Flashes the tapped view, then reports the item in this order: SelectedItem first, then
        /// ItemTappedCommand when CanExecute allows it for that item.
        /// </summary>
        private async Task HandleTap(View view)
        {
            // The color is saved before it changes so it can be put back after the delay.
            var viewBGColor = view.BackgroundColor;

            if (ItemTappedBackgroundDelay != 0)
            {
                view.BackgroundColor = ItemTappedBackgroundColor;
                // Awaiting the delay means SelectedItem and the command run only after the flash
                // has ended.
                await Task.Delay(ItemTappedBackgroundDelay);
                view.BackgroundColor = viewBGColor;
            }

            SelectedItem = view.BindingContext;

            if (ItemTappedCommand != null && ItemTappedCommand.CanExecute(view.BindingContext))
            {
                ItemTappedCommand.Execute(view.BindingContext);
            }
        }

        /// <summary>
        /// Groups the visible children into rows of at most NumberOfColumns span units and measures
        /// each row. Example: NumberOfColumns 12, flow span 4, width 320, column spacing 10 give 3
        /// children per row, colWidth = 320 - 2 * 10 = 300, and each child a width constraint of
        /// 300 / 12 * 4 = 100 minus its left and right margins.
        /// </summary>
        protected override ResponsiveLayoutInfo CreateLayoutInfoFor(double widthConstraint, double heightConstraint)
        {
            ResponsiveLayoutInfo info = new ResponsiveLayoutInfo
            {
                WidthConstraint = widthConstraint,
                HeightConstraint = heightConstraint
            };

            var sizeCategory = WidthToSizeCategory(widthConstraint);
            var minSize = new Size { Width = widthConstraint };
            var maxSize = new Size { Width = widthConstraint };
            var maxColumns = NumberOfColumns;
            var rowSpacing = RowSpacing;
            var colSpacing = ColSpacing;

            int i = 0;
            // The flow is chosen once per call, so every row uses the same span and margins.
            var flow = FlowFor(sizeCategory);
            double colWidth = 0;

            while (i < Children.Count)
            {
                //lay out children until the next wrap
                int j = 0;
                ResponsiveLayoutInfo.RowLayoutInfo rowInfo = new ResponsiveLayoutInfo.RowLayoutInfo();

                // Each child takes flow.Span units of the row, and the row ends once the units
                // reach maxColumns or the children run out.
                while (j < maxColumns && i < Children.Count)
                {
                    View child = Children[i++];

                    // A hidden child is skipped without using any span units, so the next visible
                    // child takes its place in the row.
                    if (!child.IsVisible)
                    {
                        //hidden children get ignored
                        continue;
                    }

                    j += flow.Span;

                    rowInfo.Columns.Add(new ResponsiveLayoutInfo.ChildLayoutInfo
                    {
                        Element = child,
                        Span = flow.Span,

                        Left = flow.LeftMargin,
                        Top = flow.TopMargin,
                        Right = flow.RightMargin,
                        Bottom = flow.BottomMargin
                    });
                }

                // Number of children of this span that fit in one row, e.g. 12 / 4 = 3.
                rowInfo.MaxColumnsCount = maxColumns / flow.Span;

                double maxHeight = 0;

                // colWidth is worked out from the first row only and then reused, which is valid
                // because span and spacing stay the same for every row.
                if (colWidth == 0)
                {
                    colWidth = widthConstraint - (rowInfo.MaxColumnsCount - 1) * colSpacing;
                }

                //measure everything in this row
                foreach (var column in rowInfo.Columns)
                {
                    double childWidthConstraint = (colWidth / maxColumns * column.Span) - column.Left - column.Right;
                    // The height is left unbounded so each child reports its natural height for
                    // the given width.
                    var request = column.Element.Measure(childWidthConstraint, double.PositiveInfinity);
                    column.Size = new Size(request.Request.Width, request.Request.Height);

                    maxHeight = Math.Max(maxHeight, request.Request.Height);
                }

                // Row height is the tallest child in the row plus the row spacing, so children of
                // uneven height share one row height.
                rowInfo.Height = maxHeight + rowSpacing;

                info.Rows.Add(rowInfo);

                minSize.Height += rowInfo.Height;
                maxSize.Height += rowInfo.Height;
            }

            // The minimum and maximum sizes hold the same values: the full width and the summed
            // row heights.
            info.SizeRequestResp = new SizeRequest(minSize, maxSize);

            return info;
        }

        /// <summary>
        /// Picks the flow for a size category and, while the chosen flow is unset, steps down
        /// through the smaller categories toward S, e.g. XL with XLFlow and LFlow unset but MFlow
        /// set gives MFlow.
        /// </summary>
        private ResponsiveLayoutFlow FlowFor(SizeCategory sizeCategory)
        {
            ResponsiveLayoutFlow result = default(ResponsiveLayoutFlow);

            switch (sizeCategory)
            {
                case SizeCategory.S:
                    result = SFlow;
                    break;
                case SizeCategory.M:
                    result = MFlow;
                    if (result.Equals(default(ResponsiveLayoutFlow)))
                    {
                        result = SFlow;
                    }
                    break;
                case SizeCategory.L:
                    result = LFlow;
                    if (result.Equals(default(ResponsiveLayoutFlow)))
                    {
                        result = MFlow;
                        if (result.Equals(default(ResponsiveLayoutFlow)))
                        {
                            result = SFlow;
                        }
                    }
                    break;
                case SizeCategory.XL:
                    result = XLFlow;
                    if (result.Equals(default(ResponsiveLayoutFlow)))
                    {
                        result = LFlow;
                        if (result.Equals(default(ResponsiveLayoutFlow)))
                        {
                            result = MFlow;
                            if (result.Equals(default(ResponsiveLayoutFlow)))
                            {
                                result = SFlow;
                            }
                        }
                    }
                    break;
                case SizeCategory.XXL:
                    result = XXLFlow;
                    if (result.Equals(default(ResponsiveLayoutFlow)))
                    {
                        result = XLFlow;
                        if (result.Equals(default(ResponsiveLayoutFlow)))
                        {
                            result = LFlow;
                            if (result.Equals(default(ResponsiveLayoutFlow)))
                            {
                                result = MFlow;
                                if (result.Equals(default(ResponsiveLayoutFlow)))
                                {
                                    result = SFlow;
                                }
                            }
                        }
                    }
                    break;
            }

            // When no flow up to S is set, a flow is built from NumberOfColumns.
            if (result.Equals(default(ResponsiveLayoutFlow)))
            {
                result = new ResponsiveLayoutFlow(NumberOfColumns);
            }

            return result;
        }
    }
}
