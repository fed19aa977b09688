/*
 * Shows a tree as a flat list. ListViewItemsSource holds the visible subset of Items, and tapping
 * an entry toggles its children in or out of that subset. A tap also highlights the entry, sets
 * SelectedItem to the entry's Item and runs ItemSelectedCommand with it. Assigning Items
 * subscribes to its CollectionChanged, and every later change rebuilds the visible list. Setting
 * SelectedItem to null clears the highlight.
 */
using CrossPlatform.Command;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace CrossPlatform.UI.Controls
{
	public partial class TreeListView : ContentView
	{
		/// <summary>
		/// The changed callback fires only when a different collection is assigned, not when items
		/// are added to it. That is why ItemsListAssigned also subscribes to CollectionChanged.
		/// </summary>
		public static readonly BindableProperty ItemsProperty =
			BindableProperty.Create(nameof(Items), typeof(ObservableCollection<ViewModel.TreeViewItemViewModel>), typeof(TreeListView), new ObservableCollection<ViewModel.TreeViewItemViewModel>(), BindingMode.OneWay, propertyChanged: OnItemsChanged);

		public ObservableCollection<ViewModel.TreeViewItemViewModel> Items
		{
			get { return (ObservableCollection<ViewModel.TreeViewItemViewModel>)GetValue(ItemsProperty); }
			set { SetValue(ItemsProperty, value); }
		}

		public static void OnItemsChanged(BindableObject bindable, object oldValue, object newValue)
		{
			TreeListView view = bindable as TreeListView;
			if(view != null)
			{
				if (oldValue is ObservableCollection<ViewModel.TreeViewItemViewModel> oldItems)
					oldItems.CollectionChanged -= view.Items_CollectionChanged;
				view.ItemsListAssigned();
			}
		}

		public static readonly BindableProperty ItemSelectedCommandProperty =
			BindableProperty.Create(nameof(ItemSelectedCommand), typeof(TRelayCommand<object>), typeof(TreeListView), null, BindingMode.OneWay);

		public TRelayCommand<object> ItemSelectedCommand
		{
			get { return (TRelayCommand<object>)GetValue(ItemSelectedCommandProperty); }
			set { SetValue(ItemSelectedCommandProperty, value); }
		}

		/// <summary>
		/// Defaults to null. Only a null value causes SetSelectedItem to act.
		/// </summary>
		public static readonly BindableProperty SelectedItemProperty =
			BindableProperty.Create(propertyName: nameof(SelectedItem),
									returnType: typeof(object),
									declaringType: typeof(TreeListView),
									defaultBindingMode: BindingMode.OneWay,
									propertyChanged: OnSelectedItemChanged);

		public object SelectedItem
		{
			get { return GetValue(SelectedItemProperty); }
			set { SetValue(SelectedItemProperty, value); }
		}

		public static void OnSelectedItemChanged(BindableObject bindable, object oldValue, object newValue)
		{
			TreeListView view = bindable as TreeListView;
			if (view != null)
			{
				view.SetSelectedItem();
			}
		}

		public static readonly BindableProperty ItemTemplateProperty =
			BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(TreeListView));
		
		public DataTemplate ItemTemplate
		{
			get { return (DataTemplate)GetValue(ItemTemplateProperty); }
			set { SetValue(ItemTemplateProperty, value); }
		}

		/// <summary>
		/// Remembers the highlighted entry so its background can be reset on the next tap or on
		/// deselection.
		/// </summary>
		private ViewModel.TreeViewItemViewModel _selectedEntryVM = null;

		/// <summary>
		/// Holds the visible rows only; Items holds every entry.
		/// </summary>
		private ObservableCollection<ViewModel.TreeViewItemViewModel> _listViewItemsSource = new ObservableCollection<ViewModel.TreeViewItemViewModel>();
		public ObservableCollection<ViewModel.TreeViewItemViewModel> ListViewItemsSource
		{
			get
			{
				return _listViewItemsSource;
			}
			set
			{
				_listViewItemsSource = value;
			}
		}
		public TreeListView()
		{
			InitializeComponent();
		}

		private void ItemsListAssigned()
		{
			if (Items != null)
				Items.CollectionChanged += Items_CollectionChanged;
			PopulateListViewItemsSource();
		}

		/// <summary>
		/// A non-null value leaves the current highlight untouched.
		/// </summary>
		private void SetSelectedItem()
		{
			if(SelectedItem == null)
			{
				// treat the case when the item becomes unselected
				if (_selectedEntryVM != null)
				{
					_selectedEntryVM.BackgroundColor = Color.Transparent;
				}
				_selectedEntryVM = null;
			}
		}

		private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			PopulateListViewItemsSource();
		}

		/// <summary>
		/// On rebuild, visibility comes from each item's IsHiddenByParent, not from the expand
		/// state set by taps, and the order of Items is kept.
		/// </summary>
		private void PopulateListViewItemsSource()
		{
			ListViewItemsSource.Clear();
			if (Items == null)
				return;
			foreach (var item in Items)
			{
				if (!item.IsHiddenByParent)
				{
					ListViewItemsSource.Add(item);
				}
			}
		}

		/// <summary>
		/// Removes descendants recursively and marks every collapsed parent HideChildren. If A
		/// shows B and B shows C, tapping A removes B and C. Tapping A again inserts only B, still
		/// collapsed.
		/// </summary>
		private void HideTreeViewItems(ViewModel.TreeViewItemViewModel parent)
		{
			parent.ShowChildrenState = ViewModel.TreeViewItemViewModel.TreeViewItemState.HideChildren;
			foreach (var child in parent.Children)
			{
				ListViewItemsSource.Remove(child);
				if (child.Children.Count != 0)
				{
					HideTreeViewItems(child);
				}
			}
		}

		private void ShowTreeViewItems(ViewModel.TreeViewItemViewModel parent)
		{
			parent.ShowChildrenState = ViewModel.TreeViewItemViewModel.TreeViewItemState.ShowChildren;

			// Children go directly after the parent in Children order. A parent at index 2 with
			// two children puts them at 3 and 4.
			int insertIndx = ListViewItemsSource.IndexOf(parent) + 1;
			foreach (var child in parent.Children)
			{
				ListViewItemsSource.Insert(insertIndx++, child);
			}
		}

		/// <summary>
		/// Handles a tapped list item. It resets the previous highlight first, then toggles the
		/// tapped entry's children, so tapping the same entry again reverses the toggle. States
		/// other than the two handled ones leave the children as they are.
		/// </summary>
		private void OnEntrySelected(object o, ItemTappedEventArgs e)
		{
			if(_selectedEntryVM != null)
			{
				_selectedEntryVM.BackgroundColor = Color.Transparent;
			}

			_selectedEntryVM = e.Item as ViewModel.TreeViewItemViewModel;
			if (_selectedEntryVM != null)
			{
				switch(_selectedEntryVM.ShowChildrenState)
				{
					case ViewModel.TreeViewItemViewModel.TreeViewItemState.ShowChildren: HideTreeViewItems(_selectedEntryVM); break;
					case ViewModel.TreeViewItemViewModel.TreeViewItemState.HideChildren: ShowTreeViewItems(_selectedEntryVM); break;
				}

				_selectedEntryVM.BackgroundColor = Color.FromHex("#96BEDD");
			}
			
			// Setting a non-null value runs OnSelectedItemChanged, but SetSelectedItem ignores
			// non-null values, so the new highlight stays.
			SelectedItem = _selectedEntryVM.Item;


			// The command receives the same Item and runs after SelectedItem is updated.
			if (ItemSelectedCommand != null)
			{
				ItemSelectedCommand.Execute(_selectedEntryVM.Item);
			}
		}
	}
}
