/*
 * Builds a vertical list of tappable buttons, one per MenuItemViewModel in ItemsSource, and
 * rebuilds it whenever the collection is replaced or changes. Each button shows the entry's icon
 * and name. A click raises Tapped, finds the entry by the button's position in MenuItemsPanel, and
 * then either dispatches an OpenContentPageEvent on the ServicesBus or runs the entry's command.
 * That lookup depends on the panel holding exactly one button per item, in collection order.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using CrossPlatform.ViewModel;
using CrossPlatform.Event;
using CrossPlatform.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CrossPlatform.UI.Controls
{
    public partial class NavigationMenu : ContentView
    {
        /// <summary>
        /// The default collection never reaches OnItemsSourceChanged, so the panel stays empty
        /// until ItemsSource is assigned.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(ObservableCollection<MenuItemViewModel>),
                                                                                              typeof(NavigationMenu), new ObservableCollection<MenuItemViewModel>(), BindingMode.TwoWay,
                                                                                              propertyChanged: OnItemsSourceChanged);

        public ObservableCollection<MenuItemViewModel> ItemsSource
        {
            get { return (ObservableCollection<MenuItemViewModel>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Forwards each newly assigned collection to ItemsListAssigned.
        /// </summary>
        public static new void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var self = bindable as NavigationMenu;
            if (self != null && oldValue is ObservableCollection<MenuItemViewModel> oldItems)
                oldItems.CollectionChanged -= self.Items_CollectionChanged;
            self?.ItemsListAssigned();
        }

        public event EventHandler Tapped;

        public NavigationMenu()
        {
            InitializeComponent();
        }

        private void ItemsListAssigned()
        {
            // Subscribing means later adds, removals or moves rebuild the panel.
            if (ItemsSource != null)
                ItemsSource.CollectionChanged += Items_CollectionChanged;
            PopulateMenuItemsPanel();
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any change, even to a single item, clears and recreates every button.
            PopulateMenuItemsPanel();
        }

        private void PopulateMenuItemsPanel()
        {
            // Clearing first keeps the rule of one button per item in the same order, which
            // MenuItemBttn_Clicked relies on to find the entry.
            MenuItemsPanel.Children.Clear();
            if (ItemsSource == null)
                return;

            foreach (MenuItemViewModel item in ItemsSource)
            {
                // Set the properties for each button
                ContentButton bttn = new ContentButton
                {
                    BorderColor = Color.Transparent,                    // Default value to use in iOS (because it hasn´t exclusive effects like Android)
                    BorderThickness = new Thickness(0),                 // En Android nos crea un Shadow con el borde por defecto
                    BackgroundColor = Color.Transparent,
                    SelectedBackgroundColor = Color.FromRgb(230, 230, 230),
                    Padding = new Thickness(0, 4, 0, 4)
                };

                // Create and set a label with the text corresponding to the item
                double fontSize = (Device.GetNamedSize(NamedSize.Default, typeof(Label)) + Device.GetNamedSize(NamedSize.Medium, typeof(Label))) / 2;
                // The font size is the mean of the platform's Default and Medium label sizes; for
                // sizes of 14 and 18 it would be 16.
                Label label = new Label
                {
                    Margin = new Thickness(12, 0, 0, 0),
                    Text = item.Name,
                    TextColor = Color.FromRgb(48, 48, 48),
                    FontSize = fontSize,
                    VerticalOptions = LayoutOptions.Center
                };

                // The fixed height of 24 keeps every icon the same size inside the 48-high row.
                Image icon = new Image
                {
                    Margin = new Thickness(12, 0, 0, 0),
                    HeightRequest = 24,
                    Source = item.Icon,
                    VerticalOptions = LayoutOptions.Center
                };

                // Create and set the content of each button as a stacklayout
                StackLayout sl = new StackLayout
                {
                    HeightRequest = 48,
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 12
                };
                sl.Children.Add(icon);
                sl.Children.Add(label);
                bttn.Content = sl;

                // Add events to the buttons
                bttn.Clicked += MenuItemBttn_Clicked;

                // Add the created buttons as children of the main panel
                MenuItemsPanel.Children.Add(bttn);
            }
        }

        /// <summary>
        /// Tapped is raised before the entry's action runs.
        /// </summary>
        private void MenuItemBttn_Clicked(object sender, EventArgs e)
        {
            Tapped?.Invoke(this, new EventArgs());

            // Get the item which was tapped by seeking the same index of children item in the Panel
            ContentButton bttn = sender as ContentButton;
            // The button's index in the panel equals its entry's index in ItemsSource, because
            // PopulateMenuItemsPanel adds them in the same order.
            int index = MenuItemsPanel.Children.IndexOf(bttn);
            MenuItemViewModel menuItem = ItemsSource[index];
            // A page type takes precedence over a command; an entry with neither only raises
            // Tapped.
            if (menuItem.OnTappedShowPage != null)
            {
                var evnt = new OpenContentPageEvent { ViewType = menuItem.OnTappedShowPage };
                ServicesBus.Instance.Events[OpenContentPageEvent.ID].Dispatch(this, evnt, null);
            }
            else if (menuItem.OnTappedCommand != null)
            {
                menuItem.OnTappedCommand.Execute(menuItem.State);
            }
        }
    }
}
