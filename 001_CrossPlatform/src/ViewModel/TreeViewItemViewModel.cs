/*
 * One entry of a tree shown as a flat list (TreeViewItemsSource, TreeListView): the wrapped item,
 * its depth, its ancestor and direct children, whether its children are shown, and the row's
 * background colour.
 */
using System.Collections.Generic;
using CrossPlatform.ComponentModel;
using Xamarin.Forms;

namespace CrossPlatform.ViewModel
{
    public class TreeViewItemViewModel : BindableBase
    {
        /// <summary>
        /// The values of ShowChildrenState.
        /// </summary>
        public static class TreeViewItemState
        {
            public const int NoChildren = 0;
            public const int ShowChildren = 1;
            public const int HideChildren = 2;
        }

        private int _showChildrenState;
        private Color _backgroundColor = Color.Transparent;

        public TreeViewItemViewModel(object item, int depth)
        {
            Item = item;
            Depth = depth;
            Children = new List<TreeViewItemViewModel>();
        }

        public object Item { get; }

        public int Depth { get; }

        public TreeViewItemViewModel Ancestor { get; set; }

        public IList<TreeViewItemViewModel> Children { get; }

        public int ShowChildrenState
        {
            get { return _showChildrenState; }
            set { SetProperty(ref _showChildrenState, value); }
        }

        public bool IsHiddenByParent { get; set; }

        public Color BackgroundColor
        {
            get { return _backgroundColor; }
            set { SetProperty(ref _backgroundColor, value); }
        }
    }
}
