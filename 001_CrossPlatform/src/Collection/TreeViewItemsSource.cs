/*
 * Keeps a tree of items as one flat list of TreeViewItemViewModel entries in display order, where
 * each entry records its Ancestor, its direct Children and its Depth. Add and Replace find entries
 * by reference equality on the wrapped item and then call the private Insert. Insert places the
 * entry and pulls each child from GetItemHandler, recursing depth-first. Remove takes out children
 * before the entry itself. ShowChildrenState is kept in step: 0 when an entry has no children, 2
 * once it gets a child.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace CrossPlatform.Collection
{
    public class TreeViewItemsSource : CrossPlatform.ComponentModel.BindableBase
    {
        private ObservableCollection<CrossPlatform.ViewModel.TreeViewItemViewModel>  _items = new ObservableCollection<CrossPlatform.ViewModel.TreeViewItemViewModel>();
        /// <summary>
        /// Returns the child at position index of parentItem, and reports that child's own child
        /// count and starting ShowChildrenState through the out parameters.
        /// </summary>
        public delegate object GetItem(object parentItem, int index, out int nrofChildren, out int showChildrenState);

        /// <summary>
        /// Insert calls this without a null check, so it must be set before any insert with a
        /// nonzero child count.
        /// </summary>
        public GetItem GetItemHandler { get; set; }

        public ObservableCollection<CrossPlatform.ViewModel.TreeViewItemViewModel> Items
        {
            get { return _items; }
            set
            {
                SetProperty(ref _items, value);
            }
        }

        public void Add(object item, int nrofChildren = 0, int showChildrenState = 0, object ancestorItem = null)
        {
            var index = _items.Count;
            CrossPlatform.ViewModel.TreeViewItemViewModel ancestorVM = null;
            if (ancestorItem != null)
            {
                ancestorVM = _items.FirstOrDefault(i => i.Item == ancestorItem);
                if (ancestorVM == null)
                {
                    // If the ancestor is not in the list, nothing is added.
                    return;
                }

                // The new entry goes after the last row of the ancestor's subtree.
                index = EndOfSubtree(ancestorVM);
            }

            Insert(index, item, nrofChildren, showChildrenState, ancestorVM);
        }

        public void Remove(object item)
        {
            var itemVM = _items.FirstOrDefault(i => i.Item == item);
            if (itemVM != null)
            {
                // Goes backwards because each recursive Remove drops the child from
                // itemVM.Children.
                for (var i = itemVM.Children.Count - 1; i >= 0; i--)
                {
                    Remove(itemVM.Children[i].Item);
                }

                _items.Remove(itemVM);

                if (itemVM.Ancestor != null)
                {
                    itemVM.Ancestor.Children.Remove(itemVM);
                    if (itemVM.Ancestor.Children.Count == 0)
                    {
                        itemVM.Ancestor.ShowChildrenState = 0;
                    }
                }
            }
        }

        public void Replace(object oldItem, object newItem, int nrofChildren)
        {
            var itemVM = _items.FirstOrDefault(i => i.Item == oldItem);
            if (itemVM != null)
            {
                var index = _items.IndexOf(itemVM);
                // Read before Remove, which drops the entry and shifts the list.
                var showChildrenState = itemVM.ShowChildrenState;

                // Remove it and all children
                Remove(oldItem);

                // Insert it (instead of the current and all children)
                Insert(index, newItem, nrofChildren, showChildrenState, itemVM.Ancestor);
            }
        }

        private CrossPlatform.ViewModel.TreeViewItemViewModel Insert(int index, object item, int nrofChildren = 0, int showChildrenState = 0, CrossPlatform.ViewModel.TreeViewItemViewModel ancestorVM = null)
        {
            var depth = ancestorVM == null ? 0 : ancestorVM.Depth + 1;
            var vm = new CrossPlatform.ViewModel.TreeViewItemViewModel(item, depth)
            {
                Ancestor = ancestorVM,
                ShowChildrenState = showChildrenState,
                // An ancestor still at 0 goes to 2 below, so its first child is hidden as well.
                IsHiddenByParent = ancestorVM != null && (ancestorVM.ShowChildrenState == 2 || ancestorVM.ShowChildrenState == 0)
            };

            _items.Insert(index, vm);

            if (ancestorVM != null)
            {
                ancestorVM.Children.Add(vm);

                if (ancestorVM.ShowChildrenState == 0)
                {
                    ancestorVM.ShowChildrenState = 2;
                }
            }

            // Insert children
            for (var i = 0; i < nrofChildren; i++)
            {
                int childNrofChildren;
                int childShowChildrenState;
                var childItem = GetItemHandler(item, i, out childNrofChildren, out childShowChildrenState);

                // Each child goes after the rows of the children before it and their own children.
                index = EndOfSubtree(vm);

                Insert(index, childItem, childNrofChildren, childShowChildrenState, vm);
            }

            return vm;
        }

        private int EndOfSubtree(CrossPlatform.ViewModel.TreeViewItemViewModel vm)
        {
            var index = _items.IndexOf(vm) + 1;
            while (index < _items.Count && _items[index].Depth > vm.Depth)
            {
                index++;
            }
            return index;
        }
    }
}
