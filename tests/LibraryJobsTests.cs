/*
 * The library's other jobs: menus, tree list, layouts, touch controls, MessageDialog,
 * messages for the wire, files, network, logging, service location, commands and helpers.
 * Where the library expects the platform to hand in an implementation, a small class below does.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CrossPlatform.Collection;
using CrossPlatform.Command;
using CrossPlatform.Event;
using CrossPlatform.Extensions;
using CrossPlatform.Files;
using CrossPlatform.Helpers;
using CrossPlatform.Logging;
using CrossPlatform.Network;
using CrossPlatform.ServiceLocation;
using CrossPlatform.Services;
using CrossPlatform.UI.Controls;
using CrossPlatform.UI.Converters;
using CrossPlatform.UI.Effects;
using CrossPlatform.UI.Helpers;
using CrossPlatform.UI.Pages;
using CrossPlatform.ViewModel;
using Device;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;
using ImageButton = CrossPlatform.UI.Controls.ImageButton;
using KV = System.Collections.Generic.KeyValuePair<string, string>;

namespace Tests
{
    /// <summary>
    /// Tests in the Device collection run one after another, never alongside AppStartTests. They
    /// share the one UI thread, the ServicesBus, DependencyService registrations and the popup
    /// stack.
    /// </summary>
    [Collection("Device")]
    public class LibraryJobsTests
    {
        /// <summary>
        /// The tests share one UI thread. Run executes a task-returning function on it and gives
        /// back the task's result, and every step calls WaitIdle before anything is asserted.
        /// </summary>
        static readonly UiThread Ui = UiThread.Instance;

        /// <summary>
        /// xUnit makes a new instance for each test, so before each test the Forms platform is set
        /// up again and the bus is reset, before any view exists.
        /// </summary>
        public LibraryJobsTests()
        {
            FormsPlatform.Init();
            // A new slot array drops the subscriptions of earlier tests.
            ServicesBus.Instance.MaxEvents = ServicesBus.Instance.MaxEvents;
        }

        /// <summary>
        /// An empty page that a menu item names by type; the popup menu test expects it as the
        /// navigation page's current page.
        /// </summary>
        public class MenuPage : ContentPage
        {
        }

        /// <summary>
        /// A page that receives its view model through the constructor; the tests open it by type
        /// with a ViewModel and then find that same object as its BindingContext.
        /// </summary>
        public class VmPage : ContentPage
        {
            public VmPage(object viewModel)
            {
                BindingContext = viewModel;
            }
        }

        /// <summary>
        /// Counts ViewModelUnboundEvent dispatches on the bus. It counts every such event, not only
        /// ones about itself; the constructor reset means only events of the running test are
        /// counted.
        /// </summary>
        public class UnbindViewModel
        {
            /// <summary>
            /// Read by the assertions and raised only from OnUnbound.
            /// </summary>
            public int UnboundCount;

            public UnbindViewModel()
            {
                // Subscribes when it is constructed, so an instance made before a page closes
                // hears that page's unbind.
                ServicesBus.Instance.Events[ViewModelUnboundEvent.ID].OnEvent += OnUnbound;
            }

            void OnUnbound(object sender, ServiceEvent sEvent)
            {
                UnboundCount++;
            }
        }

        /// <summary>
        /// Runs a synchronous action on the UI thread and then waits for that thread, so whatever
        /// the action started, such as navigation or binding updates, has run before the caller
        /// asserts.
        /// </summary>
        static void OnUi(Action action)
        {
            Ui.Run(() =>
            {
                action();
                return Task.CompletedTask;
            });
            Ui.WaitIdle();
        }

        /// <summary>
        /// Polls at most 250 times, 20 ms apart, which is about five seconds, and lets the UI
        /// thread settle each round. On time-out it returns quietly, so the assertion that follows
        /// is what fails.
        /// </summary>
        static void WaitFor(Func<bool> done)
        {
            for (var i = 0; i < 250 && !done(); i++)
            {
                Thread.Sleep(20);
                Ui.WaitIdle();
            }
        }

        /// <summary>
        /// Creates the Application on the UI thread and then a PageManagement over it. The
        /// PageManagement object is not kept; later steps read the navigation result from
        /// app.MainPage.
        /// </summary>
        static Application StartApp()
        {
            var app = Ui.Run(() => Task.FromResult(new Application()));
            OnUi(() => new PageManagement(app, Color.Blue, Color.White));
            return app;
        }

        /// <summary>
        /// Yields the element itself if it matches, then searches its logical children depth first,
        /// so matches come back in tree order. The menu tests rely on that order when they index
        /// buttons.
        /// </summary>
        static IEnumerable<T> Find<T>(Element element) where T : Element
        {
            if (element is T found)
                yield return found;
            foreach (var child in ((IElementController)element).LogicalChildren)
                foreach (var descendant in Find<T>(child))
                    yield return descendant;
        }

        /// <summary>
        /// Forms does not measure or lay out views that have no platform renderer. Setting
        /// IsPlatformEnabled on the whole subtree lets Measure and Layout run here.
        /// </summary>
        static void Enable(Element element)
        {
            foreach (var visual in Find<VisualElement>(element))
                visual.IsPlatformEnabled = true;
        }

        /// <summary>
        /// Measures at the given width with unbounded height, then lays the layout out at exactly
        /// the requested height, so child Bounds can be compared with expected points.
        /// </summary>
        static void Arrange(Layout<View> layout, double width)
        {
            Enable(layout);
            var height = layout.Measure(width, double.PositiveInfinity).Request.Height;
            layout.Layout(new Rectangle(0, 0, width, height));
        }

        /// <summary>
        /// Sends one touch event straight to the element's touch effect, with touch id 1 at (x, 1).
        /// The last flag is true for every type except Released. The tests pass x = 30 for a finger
        /// that has moved away from where it pressed.
        /// </summary>
        static void Touch(Element element, TouchActionType type, double x = 1)
        {
            Device.Touch.EffectOf(element).OnTouchAction(element, new TouchActionEventArgs(1, type, new Point(x, 1), type != TouchActionType.Released));
        }

        // 1. Menus

        [Fact]
        public void Menu_PopupMenuItemOpensPage()
        {
            var app = StartApp();
            var items = new ObservableCollection<MenuItemViewModel> { new MenuItemViewModel { Name = "Instellingen", OnTappedShowPage = typeof(MenuPage) } };
            PopupMenu menu = null;
            // The popup is shown from the UI thread, and its task is not awaited.
            OnUi(() => (menu = new PopupMenu(items, "Menu")).ShowAsync());

            // The popup holds exactly one ContentButton, the one made for the Instellingen item.
            // Tapping it opens the type named in OnTappedShowPage.
            OnUi(() => Device.Touch.Tap(Find<ContentButton>(menu).Single()));

            // The item's page becomes the current page of a NavigationPage set as MainPage, and
            // the popup is gone from the popup stack.
            Assert.IsType<MenuPage>(Assert.IsType<NavigationPage>(app.MainPage).CurrentPage);
            Assert.Empty(PopupNavigation.PopupStack);

            // A page pushed on the menu's new stack and closed again unbinds its view model.
            var vm = new UnbindViewModel();
            // KeepPageHistory pushes VmPage on top of MenuPage instead of replacing it, so the
            // close that follows must return to MenuPage.
            OnUi(() => ServicesBus.Instance.DispatchEvent(null, new OpenContentPageEvent { ViewType = typeof(VmPage), ViewModel = vm, KeepPageHistory = true }));
            OnUi(() => ServicesBus.Instance.DispatchEvent(null, new CloseContentPageEvent()));
            Assert.IsType<MenuPage>(((NavigationPage)app.MainPage).CurrentPage);
            // Closing the pushed page raises exactly one unbind event for its view model.
            Assert.Equal(1, vm.UnboundCount);
        }

        [Fact]
        public void Menu_NavigationMenuFollowsItemChanges()
        {
            object ran = null;
            var tapped = 0;
            // State is the value the item's command receives when it is tapped: 1 for this item
            // and 2 for the item inserted below.
            var items = new ObservableCollection<MenuItemViewModel> { new MenuItemViewModel { Name = "Eerste", OnTappedCommand = new TRelayCommand<object>(o => ran = o), State = 1 } };
            NavigationMenu menu = null;
            OnUi(() =>
            {
                menu = new NavigationMenu { ItemsSource = items };
                menu.Tapped += (s, e) => tapped++;
                // The insert happens after ItemsSource is set, so the menu has to follow the
                // collection's change notifications.
                items.Insert(0, new MenuItemViewModel { Name = "Nieuw", OnTappedCommand = new TRelayCommand<object>(o => ran = o), State = 2 });
            });
            var buttons = Find<ContentButton>(menu).ToList();
            // Buttons follow the collection's order, so the newly inserted item comes first.
            Assert.Equal(new[] { "Nieuw", "Eerste" }, buttons.Select(b => Find<Label>(b).Single().Text));

            // buttons[1] is Eerste. Its command receives State 1, and the menu's own Tapped event
            // fires once.
            OnUi(() => Device.Touch.Tap(buttons[1]));

            Assert.Equal(1, ran);
            Assert.Equal(1, tapped);

            // A null ItemsSource removes every button.
            OnUi(() => menu.ItemsSource = null);
            Assert.Empty(Find<ContentButton>(menu));
        }

        [Fact]
        public void Menu_NavigationMenuItemRunsCommandWithState()
        {
            object ran = null;
            NavigationMenuItem view = null;
            // The item view is built from a MenuItemViewModel, and its only label carries the tap
            // recognizer.
            OnUi(() => view = new NavigationMenuItem { BindingContext = new MenuItemViewModel { Name = "Delen", OnTappedCommand = new TRelayCommand<object>(o => ran = o), State = "staat" } });
            var label = Find<Label>(view).Single();

            // The command runs some time after the tap, so WaitFor polls until it has received the
            // State.
            OnUi(() => label.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(label));
            WaitFor(() => ran != null);

            Assert.Equal("staat", ran);
        }

        [Fact]
        public void Menu_MorePageSelectionOpensItsPage()
        {
            var app = StartApp();
            var target = new object();
            var more = new MorePageViewModel { Title = "Meer" };
            more.PageItems.Add(new MorePageItemViewModel { Text = "Info", PageType = typeof(VmPage), PageViewModel = target });
            // MustSupportNavigation puts the MorePage inside a NavigationPage, which the cast
            // below depends on.
            OnUi(() => ServicesBus.Instance.DispatchEvent(null, new OpenMainPageEvent { ViewType = typeof(MorePage), ViewModel = more, MustSupportNavigation = true }));
            var nav = (NavigationPage)app.MainPage;
            var list = Find<ListView>(nav.CurrentPage).Single();
            // The list's first templated row is a ViewCell whose labels show the item's Text.
            var cell = Assert.IsType<ViewCell>(list.TemplatedItems[0]);
            Assert.Contains(Find<Label>(cell.View), l => l.Text == "Info");

            // Tapping the row pushes a page of PageType built with PageViewModel. The stack grows
            // to two, and the new page's BindingContext is that exact object.
            OnUi(() => list.NotifyRowTapped(0, cell));

            Assert.Equal(2, nav.Navigation.NavigationStack.Count);
            Assert.Same(target, nav.CurrentPage.BindingContext);
        }

        // 2. Tree list

        static readonly Dictionary<string, string[]> Tree = new Dictionary<string, string[]>
        {
            ["A"] = new[] { "B" }, ["B"] = new[] { "C" }, ["C"] = new string[0], ["D"] = new string[0], ["A2"] = new[] { "B" },
            ["Quiz"] = new[] { "Ronde1", "Ronde2" }, ["Ronde1"] = new[] { "V1a", "V1b" }, ["Ronde2"] = new[] { "V2a" },
            ["V1a"] = new string[0], ["V1b"] = new string[0], ["V2a"] = new string[0]
        };

        /// <summary>
        /// Builds a tree source whose GetItemHandler answers from the Tree table. It returns the
        /// child at the given index of the parent along with that child's own child count, and it
        /// always reports showChildrenState as 0. A name missing from Tree throws
        /// KeyNotFoundException.
        /// </summary>
        static TreeViewItemsSource TreeSource()
        {
            return new TreeViewItemsSource
            {
                GetItemHandler = (object parent, int index, out int nrofChildren, out int showChildrenState) =>
                {
                    // A2 has the same child B as A, so replacing A by A2 keeps the same branch
                    // below it.
                    var child = Tree[(string)parent][index];
                    nrofChildren = Tree[child].Length;
                    showChildrenState = 0;
                    return child;
                }
            };
        }

        /// <summary>
        /// Looks up the item's index among the shown rows and sends the inner ListView a row tap
        /// there. An item that is not shown gives index -1.
        /// </summary>
        static void TapEntry(TreeListView view, string item)
        {
            var index = view.ListViewItemsSource.Select(e => e.Item).ToList().IndexOf(item);
            OnUi(() => Find<ListView>(view).Single().NotifyRowTapped(index));
        }

        /// <summary>
        /// Lists the items of the rows the view shows now, not every entry the source has loaded.
        /// </summary>
        static IEnumerable<object> Shown(TreeListView view)
        {
            return view.ListViewItemsSource.Select(e => e.Item);
        }

        [Fact]
        public void Tree_ExpandCollapseAndSelect()
        {
            var source = TreeSource();
            // Add with a number loads that many levels of children through GetItemHandler. Loaded
            // children stay hidden until their parent is tapped, so only A and D show at first.
            source.Add("A", 1);
            source.Add("D");
            var selected = new List<object>();
            TreeListView view = null;
            OnUi(() => view = new TreeListView { Items = source.Items, ItemSelectedCommand = new TRelayCommand<object>(selected.Add) });
            Assert.Equal(new[] { "A", "D" }, Shown(view));

            // Tapping A shows B, and tapping B shows C. Tapping A again hides both. Tapping A once
            // more shows only B, so B's expanded state is not kept.
            TapEntry(view, "A");
            Assert.Equal(new[] { "A", "B", "D" }, Shown(view));
            TapEntry(view, "B");
            Assert.Equal(new[] { "A", "B", "C", "D" }, Shown(view));
            TapEntry(view, "A");
            Assert.Equal(new[] { "A", "D" }, Shown(view));
            TapEntry(view, "A");
            Assert.Equal(new[] { "A", "B", "D" }, Shown(view));

            // Tapping a leaf changes no rows but makes it the selected item.
            TapEntry(view, "D");
            Assert.Equal(new[] { "A", "B", "D" }, Shown(view));
            Assert.Equal("D", view.SelectedItem);
            // Every tap, expanding ones included, runs ItemSelectedCommand with the tapped item,
            // so five taps give five entries.
            Assert.Equal(new object[] { "A", "B", "A", "A", "D" }, selected);
            // Only the selected entry gets a highlight colour; the others stay Transparent.
            Assert.Equal(Color.Transparent, source.Items[0].BackgroundColor);
            var d = source.Items.Single(e => (string)e.Item == "D");
            Assert.NotEqual(Color.Transparent, d.BackgroundColor);
            // Clearing SelectedItem takes the highlight away again.
            OnUi(() => view.SelectedItem = null);
            Assert.Equal(Color.Transparent, d.BackgroundColor);
        }

        [Fact]
        public void Tree_ChildrenAddedRemovedAndReplaced()
        {
            var source = TreeSource();
            source.Add("P");
            TreeListView view = null;
            OnUi(() => view = new TreeListView { Items = source.Items });
            OnUi(() =>
            {
                // Children added under P while it is collapsed do not appear until P is tapped.
                source.Add("K1", ancestorItem: "P");
                source.Add("K2", ancestorItem: "P");
                // An ancestor that is not in the source is ignored, so X never shows.
                source.Add("X", ancestorItem: "onbekend");
            });
            Assert.Equal(new[] { "P" }, Shown(view));

            TapEntry(view, "P");
            Assert.Equal(new[] { "P", "K1", "K2" }, Shown(view));

            OnUi(() =>
            {
                // Removing the last children of P resets its ShowChildrenState to 0.
                source.Remove("K1");
                source.Remove("K2");
            });
            Assert.Equal(0, source.Items.Single().ShowChildrenState);

            OnUi(() =>
            {
                // Replace puts A2 in A's place and loads its branch. The full loaded list is
                // checked, not only the shown rows: P, A2, B and C at depths 0, 0, 1 and 2.
                source.Add("A", 1);
                source.Replace("A", "A2", 1);
            });
            Assert.Equal(new[] { "P", "A2", "B", "C" }, source.Items.Select(e => e.Item));
            Assert.Equal(new[] { 0, 0, 1, 2 }, source.Items.Select(e => e.Depth));

            var nested = TreeSource();
            // With two levels, each round is followed by its own questions before the next round
            // appears.
            nested.Add("Quiz", 2);
            Assert.Equal(new[] { "Quiz", "Ronde1", "V1a", "V1b", "Ronde2", "V2a" }, nested.Items.Select(e => e.Item));
            var menu = TreeSource();
            menu.Add("Menu");
            // An item added under an existing one goes after that parent's subtree. B is added
            // under Menu after A1 and A2 were added under A, so it ends up last.
            menu.Add("A", ancestorItem: "Menu");
            menu.Add("A1", ancestorItem: "A");
            menu.Add("A2", ancestorItem: "A");
            menu.Add("B", ancestorItem: "Menu");
            Assert.Equal(new[] { "Menu", "A", "A1", "A2", "B" }, menu.Items.Select(e => e.Item));

            // Setting Items to null empties the view.
            OnUi(() => view.Items = null);
            Assert.Empty(Shown(view));
        }

        // 3. Layouts

        [Fact]
        public void Layout_GridViewRowsColumnsAndCommand()
        {
            var items = new ObservableCollection<string> { "a", "b", "c", "d" };
            object tapped = null;
            GridView grid = null;
            OnUi(() =>
            {
                // With an SFlow of 4 and a width of 300, the expected points put items 100 apart,
                // three to a row, with the fourth on a new row at y 30, the height of one BoxView.
                grid = new GridView
                {
                    ItemTemplate = new DataTemplate(() => new BoxView { HeightRequest = 30 }),
                    SFlow = new ResponsiveLayoutFlow(4),
                    ItemTappedCommand = new TRelayCommand<object>(o => tapped = o),
                    PlaceholderText = "Leeg"
                };
                grid.ItemsSource = items;
                Arrange(grid, 300);
            });
            Assert.Equal(new[] { new Point(0, 0), new Point(100, 0), new Point(200, 0), new Point(0, 30) }, grid.Children.Select(c => c.Bounds.Location));

            // Each item view carries a tap recognizer. Tapping it runs ItemTappedCommand with the
            // item and also sets SelectedItem.
            var last = grid.Children[3];
            OnUi(() => last.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(last));
            Assert.Equal("d", tapped);
            Assert.Equal("d", grid.SelectedItem);

            // When the collection is emptied, the placeholder label becomes the only child.
            OnUi(() => items.Clear());
            Assert.Equal("Leeg", Assert.IsType<Label>(Assert.Single(grid.Children)).Text);

            // Switching to another list and then to null must also end with only the placeholder.
            OnUi(() => grid.ItemsSource = new List<string> { "e" });
            OnUi(() => grid.ItemsSource = null);
            Assert.Equal("Leeg", Assert.IsType<Label>(Assert.Single(grid.Children)).Text);
        }

        [Fact]
        public void Layout_ResponsiveLayoutFlowFollowsWidth()
        {
            ResponsiveLayout layout = null;
            OnUi(() =>
            {
                layout = new ResponsiveLayout();
                for (var i = 0; i < 3; i++)
                {
                    var box = new BoxView { HeightRequest = 20 };
                    // Each box takes the 12-part flow at small widths and the "4,5" flow, read by
                    // the type converter, at medium width.
                    ResponsiveLayout.SetSFlow(box, new ResponsiveLayoutFlow(12));
                    ResponsiveLayout.SetMFlow(box, (ResponsiveLayoutFlow)new ResponsiveLayoutFlowTypeConverter().ConvertFromInvariantString("4,5"));
                    layout.Children.Add(box);
                }
                Arrange(layout, 300);
            });
            // At 300 wide the small flow applies, and the boxes stack at y 0, 20 and 40, one
            // 20-high box per row.
            Assert.Equal(new[] { new Point(0, 0), new Point(0, 20), new Point(0, 40) }, layout.Children.Select(c => c.Bounds.Location));

            OnUi(() => Arrange(layout, 600));
            // At 600 wide the medium flow applies: the three boxes share one row 200 apart, each
            // offset by 5 in both directions.
            Assert.Equal(new[] { new Point(5, 5), new Point(205, 5), new Point(405, 5) }, layout.Children.Select(c => c.Bounds.Location));
            // A flow string with three numbers is rejected with InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => new ResponsiveLayoutFlowTypeConverter().ConvertFromInvariantString("4,5,6"));
        }

        [Fact]
        public void Layout_AspectRatioContainerHeightFollowsWidth()
        {
            // Height follows width times AspectRatio: 200 × 0.75 = 150, so a width of 200 requests
            // 200 by 150.
            var container = new AspectRatioContainer { AspectRatio = 0.75, Content = new BoxView() };
            Enable(container);

            Assert.Equal(new Size(200, 150), container.Measure(200, double.PositiveInfinity).Request);
        }

        // 4. Touch controls

        [Fact]
        public void Touch_ContentButtonRunsCommandOnRelease()
        {
            var parameters = new List<object>();
            var clicks = 0;
            ContentButton button = null;
            OnUi(() =>
            {
                // BackgroundColor is the resting colour that the button returns to when a touch
                // ends.
                button = new ContentButton { Command = new TRelayCommand<object>(parameters.Add), CommandParameter = "p", BackgroundColor = Color.Red };
                button.Clicked += (s, e) => clicks++;
            });

            // Pressing swaps in SelectedBackgroundColor but runs nothing yet.
            OnUi(() => Touch(button, TouchActionType.Pressed));
            Assert.Equal(button.SelectedBackgroundColor, button.BackgroundColor);
            Assert.Empty(parameters);
            // Release runs the command with CommandParameter, raises Clicked and restores red.
            OnUi(() => Touch(button, TouchActionType.Released));
            Assert.Equal(new object[] { "p" }, parameters);
            Assert.Equal(1, clicks);
            Assert.Equal(Color.Red, button.BackgroundColor);

            // A finger that moves away before release is no click.
            OnUi(() => Touch(button, TouchActionType.Pressed));
            OnUi(() => Touch(button, TouchActionType.Moved, 30));
            OnUi(() => Touch(button, TouchActionType.Released, 30));
            // The earlier parameter is still the only one, and the colour is back to red even
            // though there was no click.
            Assert.Single(parameters);
            Assert.Equal(Color.Red, button.BackgroundColor);
        }

        [Fact]
        public void Touch_ImageButtonAndClickableContentViewRunCommand()
        {
            var parameters = new List<object>();
            ImageButton image = null;
            ClickableContentView view = null;
            OnUi(() =>
            {
                image = new ImageButton { Command = new TRelayCommand<object>(parameters.Add), CommandParameter = "beeld" };
                view = new ClickableContentView { Command = new TRelayCommand<object>(parameters.Add), CommandParameter = "vlak", Content = new Label { Text = "Kies" } };
                // The StackLayout gives both views a parent; the layout itself is not kept.
                new StackLayout { Children = { image, view } };
            });

            // The image button's command runs some time after the tap. Waiting for it before
            // tapping the second view keeps the parameters in order.
            OnUi(() => Device.Touch.Tap(image));
            WaitFor(() => parameters.Count == 1);
            OnUi(() => Device.Touch.Tap(view));

            Assert.Equal(new object[] { "beeld", "vlak" }, parameters);
            // Once the tap is done, the image button's Scale is back at 1.
            Assert.Equal(1, image.Scale);

            // A finger that leaves the view before it lifts, or a cancelled touch, is no click; the colours come back
            OnUi(() =>
            {
                Touch(view, TouchActionType.Pressed);
                Touch(view, TouchActionType.Exited);
                Touch(view, TouchActionType.Released);
                Touch(view, TouchActionType.Pressed);
                Touch(view, TouchActionType.Cancelled);
            });
            // The count stays at the two earlier clicks, and the background returns to
            // Color.Default.
            Assert.Equal(2, parameters.Count);
            Assert.Equal(Color.Default, view.BackgroundColor);
        }

        [Fact]
        public void Touch_AnimatedImageButtonsSideBySide()
        {
            var ticker = new ManualTicker();
            ImageButton first = null, second = null;
            // The manual ticker replaces the Forms animation clock for this test, so animation
            // time moves only when Step is called.
            Xamarin.Forms.Internals.Ticker.SetDefault(ticker);
            try
            {
                OnUi(() =>
                {
                    first = new ImageButton();
                    second = new ImageButton();
                    new StackLayout { Children = { first, second } };
                    // AnimationType is set only after both buttons have a parent.
                    first.AnimationType = 1;
                    second.AnimationType = 1;
                });

                // Half a second in, both buttons read about 1.5, checked to one decimal, so two
                // side-by-side buttons animate at once.
                OnUi(() => ticker.Step(500));
                Assert.Equal(1.5, first.Scale, 1);
                Assert.Equal(1.5, second.Scale, 1);
            }
            finally
            {
                // Resetting the default ticker keeps later tests off this manual clock.
                Xamarin.Forms.Internals.Ticker.SetDefault(null);
            }
        }

        /// <summary>
        /// A Forms ticker with no timer behind it. It reports system animations as on, its timer
        /// hooks do nothing, and Step sends one signal carrying the given number of milliseconds.
        /// </summary>
        public class ManualTicker : Xamarin.Forms.Internals.Ticker
        {
            public override bool SystemEnabled => true;

            protected override void EnableTimer()
            {
            }

            protected override void DisableTimer()
            {
            }

            public void Step(int milliseconds)
            {
                SendSignals(milliseconds);
            }
        }

        [Fact]
        public void Touch_AnimatedImageRotatesAndReportsSubAnimations()
        {
            var ticker = new ManualTicker();
            var started = new List<object>();
            AnimatedImage image = null;
            Xamarin.Forms.Internals.Ticker.SetDefault(ticker);
            try
            {
                OnUi(() =>
                {
                    // Starting with AnimationType 2 reports sub-animation 0 at once through
                    // SubAnimationStartedCommand.
                    image = new AnimatedImage { AnimationType = 2, SubAnimationStartedCommand = new TRelayCommand<object>(started.Add) };
                    new StackLayout { Children = { image } };
                });
                Assert.Equal(new object[] { 0 }, started);

                OnUi(() => ticker.Step(500));
                // After 500 ms, RotationY is 90, checked to one decimal.
                Assert.Equal(90, image.RotationY, 1);
                // After another 1600 ms, sub-animations 1 and then 0 have been reported, so the
                // two take turns.
                OnUi(() => ticker.Step(1000));
                OnUi(() => ticker.Step(600));
                Assert.Equal(new object[] { 0, 1, 0 }, started);

                // AnimationType 0 stops the rotation: another 500 ms leaves RotationY unchanged.
                OnUi(() => image.AnimationType = 0);
                var rotation = image.RotationY;
                OnUi(() => ticker.Step(500));
                Assert.Equal(rotation, image.RotationY);
            }
            finally
            {
                Xamarin.Forms.Internals.Ticker.SetDefault(null);
            }
        }

        /// <summary>
        /// View model for the picker binding. Selected raises PropertyChanged on every set, even
        /// when the value is the same.
        /// </summary>
        public class PickerViewModel : INotifyPropertyChanged
        {
            object _selected;

            public event PropertyChangedEventHandler PropertyChanged;

            public object Selected
            {
                get { return _selected; }
                set
                {
                    _selected = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Selected)));
                }
            }
        }

        /// <summary>
        /// A plain item with a Name, used for DisplayMemberPath and for the JSON check in
        /// LibraryHelpersTests.
        /// </summary>
        public class Sport
        {
            public string Name { get; set; }
        }

        [Fact]
        public void Touch_BindablePickerKeepsSelectedItemBound()
        {
            var sports = new List<Sport> { new Sport { Name = "Lopen" }, new Sport { Name = "Fietsen" }, new Sport { Name = "Zwemmen" } };
            var vm = new PickerViewModel { Selected = sports[1] };
            BindablePicker picker = null;
            OnUi(() =>
            {
                picker = new BindablePicker { DisplayMemberPath = "Name", BindingContext = vm };
                // The binding is set before ItemsSource, so the picker still has to select the
                // bound item once the items arrive: Fietsen, at index 1.
                picker.SetBinding(BindablePicker.SelectedItemProperty, nameof(PickerViewModel.Selected));
                picker.ItemsSource = sports;
            });
            // DisplayMemberPath shows each Sport by its Name.
            Assert.Equal(new[] { "Lopen", "Fietsen", "Zwemmen" }, picker.Items);
            Assert.Equal(1, picker.SelectedIndex);

            // Changing the index writes the matching item back to the view model through the
            // binding.
            OnUi(() => picker.SelectedIndex = 2);
            Assert.Same(sports[2], vm.Selected);

            // Changing the view model's Selected moves the index.
            OnUi(() => vm.Selected = sports[0]);
            Assert.Equal(0, picker.SelectedIndex);

            // A sport without a name is listed blank
            OnUi(() => picker.ItemsSource = new List<Sport> { new Sport(), sports[1] });
            Assert.Equal(new[] { "", "Fietsen" }, picker.Items);
        }

        [Fact]
        public void Touch_BindableToolbarItemVisibility()
        {
            var page = new ContentPage();
            var item = new BindableToolbarItem { Text = "Opslaan" };
            OnUi(() => page.ToolbarItems.Add(item));

            // Hiding the item removes it from the page's ToolbarItems, and showing it adds it
            // back.
            OnUi(() => item.IsVisible = false);
            Assert.DoesNotContain(item, page.ToolbarItems);

            OnUi(() => item.IsVisible = true);
            Assert.Contains(item, page.ToolbarItems);
        }

        // 5. MessageDialog

        static MessageDialog ShowMessageDialog(out Task<LabeledCommand> result, int defaultIndex = 0, int cancelIndex = 0)
        {
            MessageDialog dialog = null;
            Task<LabeledCommand> shown = null;
            // An Application has to exist before the dialog is shown, so one is made on the UI
            // thread first.
            Ui.Run(() => Task.FromResult(new Application()));
            OnUi(() =>
            {
                // The constructor's "Ja" becomes the first command, and "Nee" with Id 1 is added
                // second. DefaultCommandIndex and CancelCommandIndex are indexes into that list.
                dialog = new MessageDialog("Wijzigingen opslaan?", "Opslaan", "Ja", style: null) { DefaultCommandIndex = defaultIndex, CancelCommandIndex = cancelIndex };
                dialog.Commands.Add(new LabeledCommand("Nee") { Id = 1 });
                // The ShowAsync task completes with the chosen LabeledCommand and is handed to the
                // caller through result.
                shown = dialog.ShowAsync();
            });
            result = shown;
            return dialog;
        }

        [Fact]
        public async Task MessageDialog_ChosenCommandComesBack()
        {
            var dialog = ShowMessageDialog(out var result);
            var buttons = Find<Button>(dialog).ToList();
            // Buttons show the command labels in upper case, in command order.
            Assert.Equal(new[] { "JA", "NEE" }, buttons.Select(b => b.Text));

            // Clicking the second button completes the task with the Nee command and closes the
            // popup.
            OnUi(() => ((IButtonController)buttons[1]).SendClicked());

            Assert.True(result.IsCompleted);
            Assert.Equal(1, (await result).Id);
            Assert.Empty(PopupNavigation.PopupStack);
        }

        [Fact]
        public async Task MessageDialog_BackKeyGivesCancelCommand()
        {
            // A cancel index of 1 makes Nee the cancel command, while the default stays Ja.
            var dialog = ShowMessageDialog(out var result, 0, 1);

            // The back key resolves the dialog with the cancel command.
            OnUi(() => dialog.SendBackButtonPressed());

            Assert.True(result.IsCompleted);
            Assert.Equal("Nee", (await result).Label);
            Assert.Empty(PopupNavigation.PopupStack);
        }

        // 7. Files: the platform's file service and picker, handed in as a caller would.

        public class MemoryFileService : IFileService
        {
            /// <summary>
            /// File contents kept by name, turned into UTF-8 when read as bytes or a stream.
            /// Reading a name that is not stored throws KeyNotFoundException from the dictionary.
            /// </summary>
            public readonly Dictionary<string, string> Files = new Dictionary<string, string>();

            public Task<Stream> OpenFileForReadAsync(FileAccessInfo fileInfo) => Task.FromResult<Stream>(new MemoryStream(Encoding.UTF8.GetBytes(Files[fileInfo.FileName])));
            public Task<byte[]> ReadBytesAsync(FileAccessInfo fileInfo) => Task.FromResult(Encoding.UTF8.GetBytes(Files[fileInfo.FileName]));
            /// <summary>
            /// The FileAccessInfo overloads go by FileName only; FilePath plays no part.
            /// </summary>
            public Task<string> ReadTextAsync(FileAccessInfo fileInfo) => ReadTextAsync(fileInfo.FileName);
            public Task WriteTextAsync(FileAccessInfo fileInfo, string text) => WriteTextAsync(fileInfo.FileName, text);
            public Task<bool> ExistsAsync(FileAccessInfo fileInfo) => ExistsAsync(fileInfo.FileName);
            public Task<bool> ExistsAsync(string filename) => Task.FromResult(Files.ContainsKey(filename));
            public Task<string> ReadTextAsync(string filename) => Task.FromResult(Files[filename]);
            /// <summary>
            /// The folder location is ignored, and every stored name is listed.
            /// </summary>
            public Task<IEnumerable<string>> GetFilesAsync(FileAccessInfo.FolderLocation folderLocation) => Task.FromResult<IEnumerable<string>>(Files.Keys.ToList());
            /// <summary>
            /// Both lists are StorageFilesRepository objects with fixed file names. The tests edit
            /// those entries in Files directly, so the lists are stored through this same service.
            /// </summary>
            public IStorageFilesRepository GetFutureAccessList() => new StorageFilesRepository("future.xml");
            public IStorageFilesRepository GetMostRecentlyUsedList() => new StorageFilesRepository("mru.xml");

            public Task WriteTextAsync(string filename, string text)
            {
                Files[filename] = text;
                return Task.CompletedTask;
            }

            public Task DeleteAsync(string filename)
            {
                Files.Remove(filename);
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// Reads the shared Files service, so it sees what the tests have written.
        /// </summary>
        public class MemoryFilePicker : IFilePicker
        {
            // Picks the first file of a wanted type, or names a new one.
            public Task<FileAccessInfo> PickFileAsync(int fileLocationIds, List<string> fileTypes)
            {
                // Matches by name ending, so ".gpx" picks route.gpx. With no match, the result is
                // null.
                var name = Files.Files.Keys.FirstOrDefault(f => fileTypes.Any(f.EndsWith));
                return Task.FromResult(name == null ? null : new FileAccessInfo { FileName = name, FilePath = name, IsValid = true });
            }

            public Task<FileAccessInfo> PickNewFileAsync(int fileLocationIds, string suggestedFileName, List<string> fileTypes)
            {
                // The new name is the suggestion plus the first file type, so "nieuw" with ".gpx"
                // gives nieuw.gpx. An empty type list throws.
                return Task.FromResult(new FileAccessInfo { FileName = suggestedFileName + fileTypes[0], FilePath = suggestedFileName + fileTypes[0], IsValid = true });
            }
        }

        /// <summary>
        /// Static, so the registration below happens once per test run.
        /// </summary>
        static MemoryFileService _files;

        /// <summary>
        /// Registers the memory service and picker with DependencyService on first use and keeps
        /// the service instance that Get returns. Get gives one shared instance per type, so
        /// FileService calls, the picker and the tests all use the same dictionary.
        /// </summary>
        static MemoryFileService Files
        {
            get
            {
                if (_files == null)
                {
                    DependencyService.Register<IFileService, MemoryFileService>();
                    DependencyService.Register<IFilePicker, MemoryFilePicker>();
                    _files = (MemoryFileService)DependencyService.Get<IFileService>();
                }
                return _files;
            }
        }

        [Fact]
        public async Task Files_FileServicePassesCallsToPlatform()
        {
            var files = Files;
            var info = new FileAccessInfo { FileName = "route.gpx" };

            // FileService passes each call to the registered IFileService, and the FileAccessInfo
            // overload stores under FileName.
            await FileService.WriteTextAsync(info, "<gpx/>");
            await FileService.WriteTextAsync("notities.txt", "hallo");

            Assert.Equal("<gpx/>", files.Files["route.gpx"]);
            Assert.True(await FileService.ExistsAsync(info));
            Assert.True(await FileService.ExistsAsync("notities.txt"));
            Assert.Equal("hallo", await FileService.ReadTextAsync("notities.txt"));
            Assert.Equal("<gpx/>", await FileService.ReadTextAsync(info));
            Assert.Equal(Encoding.UTF8.GetBytes("<gpx/>"), await FileService.ReadBytesAsync(info));
            Assert.Equal("<gpx/>", new StreamReader(await FileService.OpenFileForReadAsync(info)).ReadToEnd());
            Assert.Contains("notities.txt", await FileService.GetFilesAsync(FileAccessInfo.FolderLocation.LocalStorage));
            // The picker and the service share one dictionary, so the picker finds the file
            // written above.
            Assert.Equal("route.gpx", (await FilePicker.PickFileAsync(FileLocationId.Documents, new List<string> { ".gpx" })).FileName);
            Assert.Equal("nieuw.gpx", (await FilePicker.PickNewFileAsync(FileLocationId.Documents, "nieuw", new List<string> { ".gpx" })).FileName);
            await FileService.DeleteAsync("notities.txt");
            Assert.False(await FileService.ExistsAsync("notities.txt"));
        }

        [Fact]
        public async Task Files_StorageFilesRepositoryKeepsEntries()
        {
            var files = Files;
            // Removing the list file first makes the list start empty, whatever earlier tests left
            // behind.
            files.Files.Remove("mru.xml");
            var list = FileService.MostRecentlyUsedList;

            // AddOrReplaceAsync returns the entry it stored. Its Token is made from the FilePath,
            // with the backslash written in the form the assertion shows.
            var first = await list.AddOrReplaceAsync(new FileAccessInfo { FileName = "oud.gpx", FilePath = @"routes\route.gpx" });
            // This entry has the same FilePath as the first, so it replaces oud.gpx instead of
            // adding a third entry.
            await list.AddOrReplaceAsync(new FileAccessInfo { FileName = "route.gpx", FilePath = @"routes\route.gpx" });
            await list.AddOrReplaceAsync(new FileAccessInfo { FileName = "kaart.png", FilePath = "kaart.png" });
            Assert.Equal("routes%92route.gpx", first.Token);

            // A fresh list object, read back from the stored file, has both remaining entries with
            // their names and paths.
            var reloaded = FileService.MostRecentlyUsedList;
            var entries = (await reloaded.GetEntries()).ToList();
            Assert.Equal(new[] { "kaart.png", "route.gpx" }, entries.Select(e => e.Name).OrderBy(n => n));
            Assert.Equal(@"routes\route.gpx", entries.Single(e => e.Name == "route.gpx").FilePath);
            Assert.True(await reloaded.ContainsAsync("kaart.png"));

            // Removal is written back too: a newly read list holds only route.gpx.
            await reloaded.RemoveAsync(entries.Single(e => e.Name == "kaart.png"));
            Assert.Equal("route.gpx", Assert.Single(await FileService.MostRecentlyUsedList.GetEntries()).Name);

            // A damaged list file reads as empty and is written anew.
            files.Files["future.xml"] = "kapot";
            Assert.Empty(await FileService.FutureAccessList.GetEntries());
            Assert.Empty(await FileService.FutureAccessList.GetEntries());
        }

        // 8. Network

        public class MachineNetworkService : INetworkService
        {
            /// <summary>
            /// Lists each IPv4 address of every machine interface. The MD5 hash of the interface id
            /// is 16 bytes, exactly what a Guid takes, so the same interface always gets the same
            /// AdapterId. The numeric interface type is turned into a name, and only loopback is
            /// marked as not an internet interface.
            /// </summary>
            public IPInterface[] GetIPInterfaces()
            {
                return NetworkInterface.GetAllNetworkInterfaces()
                    .SelectMany(ni => ni.GetIPProperties().UnicastAddresses
                        .Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork)
                        .Select(a => new IPInterface
                        {
                            AdapterId = new Guid(MD5.HashData(Encoding.UTF8.GetBytes(ni.Id))),
                            IPAddress = a.Address.ToString(),
                            InterfaceType = IPInterface.IanaInterfaceTypeToString((uint)ni.NetworkInterfaceType),
                            IsInternetInterface = ni.NetworkInterfaceType != NetworkInterfaceType.Loopback
                        }))
                    .ToArray();
            }
        }

        [Fact]
        public void Network_NetworkServiceListsPlatformInterfaces()
        {
            // NetworkService reaches the platform through this registration.
            DependencyService.Register<INetworkService, MachineNetworkService>();

            var interfaces = NetworkService.GetIPInterfaces();

            // The machine must have exactly one interface at 127.0.0.1.
            var loopback = Assert.Single(interfaces, i => i.IPAddress == "127.0.0.1");
            // DisplayName joins the address and the type name with " - ".
            Assert.Equal("127.0.0.1 - Loopback", loopback.DisplayName);
            // An IPInterface with no address shows as All interfaces.
            Assert.Equal("All interfaces", new IPInterface().DisplayName);
            // The end point keeps the address, port and URL exactly as given.
            var endPoint = new NetworkHostEndPoint(loopback.IPAddress, 8080, "http://127.0.0.1:8080/");
            Assert.Equal(("127.0.0.1", 8080, "http://127.0.0.1:8080/"), (endPoint.Address, endPoint.Port, endPoint.Url));
        }

        // 9. Logging

        public class ListLogger : ILogger
        {
            /// <summary>
            /// Keeps each event as its type and message; the id is dropped.
            /// </summary>
            public readonly List<(TraceEventType Type, string Message)> Events = new List<(TraceEventType, string)>();

            public void TraceEvent(TraceEventType eventType, int id, string message)
            {
                // Locked so that log calls from other threads cannot add to the list at the same
                // time.
                lock (Events)
                    Events.Add((eventType, message));
            }
        }

        [Fact]
        public async Task Logging_ThroughTheHandedInLogger()
        {
            var logger = new ListLogger();
            // With no LoggerImpl, a trace is dropped without error, as the last assertion checks.
            Logger.Instance.LoggerImpl = null;
            Logger.Instance.TraceEvent(TraceEventType.Error, 1, "niemand luistert");
            Logger.Instance.LoggerImpl = logger;
            try
            {
                Logger.Instance.TraceEvent(TraceEventType.Warning, 7, "let op");
                // LogError writes one Error entry holding both the context text and the exception
                // message.
                new InvalidOperationException("kapot").LogError("bij opslaan");
                "gestart".LogInfo();
                // SafeAwait catches the failed task instead of throwing and logs an Error naming
                // SafeAwait and the exception message.
                await Task.FromException(new TimeoutException("te laat")).SafeAwait();
            }
            finally
            {
                // Cleared in finally so later tests log nowhere.
                Logger.Instance.LoggerImpl = null;
            }

            Assert.Contains((TraceEventType.Warning, "let op"), logger.Events);
            Assert.Contains((TraceEventType.Information, "gestart"), logger.Events);
            Assert.Contains(logger.Events, e => e.Type == TraceEventType.Error && e.Message.Contains("bij opslaan") && e.Message.Contains("kapot"));
            Assert.Contains(logger.Events, e => e.Type == TraceEventType.Error && e.Message.Contains("SafeAwait") && e.Message.Contains("te laat"));
            Assert.DoesNotContain(logger.Events, e => e.Message == "niemand luistert");
        }

        // 10. Service location

        public class DictionaryLocator : IServiceLocator
        {
            public readonly Dictionary<Type, object> Services = new Dictionary<Type, object>();

            /// <summary>
            /// The key is ignored. A type not in Services throws KeyNotFoundException.
            /// </summary>
            public object GetInstance(Type serviceType) => Services[serviceType];
            public object GetInstance(Type serviceType, string key) => Services[serviceType];
            /// <summary>
            /// Returns every stored service that can be assigned to the type.
            /// </summary>
            public IEnumerable<object> GetAllInstances(Type serviceType) => Services.Values.Where(serviceType.IsInstanceOfType);
            public TService GetInstance<TService>() => (TService)GetInstance(typeof(TService));
            public TService GetInstance<TService>(string key) => (TService)GetInstance(typeof(TService), key);
            public IEnumerable<TService> GetAllInstances<TService>() => GetAllInstances(typeof(TService)).Cast<TService>();
        }

        [Fact]
        public void ServiceLocation_CurrentComesFromProvider()
        {
            var locator = new DictionaryLocator();
            var logger = new ListLogger();
            locator.Services[typeof(ILogger)] = logger;
            var calls = 0;
            try
            {
                // With no provider set, reading Current throws InvalidOperationException.
                ServiceLocator.SetLocatorProvider(null);
                Assert.Throws<InvalidOperationException>(() => ServiceLocator.Current);

                // The provider counts how often it is called.
                ServiceLocator.SetLocatorProvider(() => { calls++; return locator; });

                Assert.True(ServiceLocator.IsLocationProviderSet);
                Assert.Same(logger, ServiceLocator.Current.GetInstance<ILogger>());
                Assert.Same(locator, ServiceLocator.Current);
                // Current calls the provider on every read, with no caching, so two reads give two
                // calls.
                Assert.Equal(2, calls);
            }
            finally
            {
                // Reset in finally so no other test sees this locator.
                ServiceLocator.SetLocatorProvider(null);
            }
        }

        // 12. Helpers that touch Forms

        [Fact]
        public void Helpers_ElementHelperAppliesToNestedAndAddedViews()
        {
            var seen = new List<string>();
            var inner = new StackLayout { Children = { new Label { Text = "b" } } };
            var root = new StackLayout { Children = { new Label { Text = "a" }, inner, new Button() } };

            // The last argument makes the action also apply to labels added later, so c, added
            // after the call, is seen. Nested labels such as b are reached too, and the Button is
            // skipped.
            ElementHelper.ApplyToAllNested<Label>(root, l => seen.Add(l.Text), true);
            inner.Children.Add(new Label { Text = "c" });

            Assert.Equal(new[] { "a", "b", "c" }, seen);
        }
    }

    /// <summary>
    /// Helper tests that need neither the UI thread nor Forms. They sit outside the Device
    /// collection and may run alongside it.
    /// </summary>
    public class LibraryHelpersTests
    {
        // 6. Messages for the wire

        [Fact]
        public void Wire_CommMessageRules()
        {
            // Media types map by type and subtype, with parameters after ';' ignored, so
            // "application/json; charset=utf-8" is still Json with subtype json. An unknown string
            // gives Binary.
            Assert.Equal(CommMessageContentType.Json, HTTPCommMessage.MediaTypeToCommMessageContentType("application/json", out var sub));
            Assert.Equal("json", sub);
            Assert.Equal(CommMessageContentType.Xml, HTTPCommMessage.MediaTypeToCommMessageContentType("application/xhtml+xml", out _));
            Assert.Equal(CommMessageContentType.Multipart, HTTPCommMessage.MediaTypeToCommMessageContentType("multipart/form-data; boundary=x", out sub));
            Assert.Equal("form-data", sub);
            Assert.Equal(CommMessageContentType.Json, HTTPCommMessage.MediaTypeToCommMessageContentType("application/json; charset=utf-8", out sub));
            Assert.Equal("json", sub);
            Assert.Equal(CommMessageContentType.Html, HTTPCommMessage.MediaTypeToCommMessageContentType("text/html;charset=UTF-8", out _));
            Assert.Equal(CommMessageContentType.Binary, HTTPCommMessage.MediaTypeToCommMessageContentType("onbekend", out _));

            // A name with no '=' gets an empty value, and %20 is decoded to a space. Null input
            // gives no pairs.
            Assert.Equal(new[] { new KV("a", "1"), new KV("b", ""), new KV("c", "x y") }, HTTPCommMessage.DecodeUrlEncodedAttributeValuePairsString("a=1&b&c=x%20y"));
            Assert.Empty(HTTPCommMessage.DecodeUrlEncodedAttributeValuePairsString(null));

            var request = new HTTPRequestCommMessage(HTTPRequestCommMessage.StringToHTTPRequestMethod("POST"), "127.0.0.1:8080/api", "id=3");
            Assert.Equal(HTTPRequestCommMessage.HTTPRequestMethod.POST, request.Method);
            Assert.Equal("http://127.0.0.1:8080/api?id=3", request.Url.ToString());
            // A query that already starts with '?' does not get a second one.
            request.SetUrl("https://127.0.0.1/a", "?b=1");
            Assert.Equal("https://127.0.0.1/a?b=1", request.Url.ToString());
            // Method names must match case exactly, so "get" is UNSUPPORTED.
            Assert.Equal(HTTPRequestCommMessage.HTTPRequestMethod.UNSUPPORTED, HTTPRequestCommMessage.StringToHTTPRequestMethod("get"));
        }

        [Fact]
        public void Wire_CommEndpointSchemesAndCopy()
        {
            var changed = new List<string>();
            var listener = new CommEndpoint(true) { ListeningPort = 8080 };
            listener.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            // Setting Scheme also raises PropertyChanged for IsHttpListener.
            listener.Scheme = "http";
            listener.Url = "api";
            // A listener's Name shows scheme, All interfaces, the listening port and the URL.
            Assert.Equal("http - [All interfaces]:8080/api", listener.Name);
            Assert.True(listener.IsHttpListener);
            // An HTTP listener needs no target address or port.
            Assert.False(listener.RequiresTargetAddressAndPort);
            Assert.Contains("IsHttpListener", changed);

            var client = new CommEndpoint(false) { Host = "server", Port = 5000, Scheme = "udp", AuthenticationMode = IHTTPClientBehaviors.AuthenticationMode.Basic, MsgFramingType = 2 };
            // A client's Name shows scheme, host and port. As udp, it also needs a listening port.
            Assert.Equal("udp - server:5000", client.Name);
            Assert.True(client.RequiresListeningPort);
            Assert.True(client.MsgFramingTypeAs2);

            // The copy takes its settings from client but becomes a listener through the second
            // argument.
            var copy = new CommEndpoint(client, true);
            Assert.True(copy.IsListener);
            Assert.Equal((client.Scheme, client.Host, client.Port, client.MsgFramingType, client.HeaderEndMarker, client.AuthenticationMode),
                (copy.Scheme, copy.Host, copy.Port, copy.MsgFramingType, copy.HeaderEndMarker, copy.AuthenticationMode));
        }

        /// <summary>
        /// Splits a serialised HTTP message at its first blank line. The head keeps the last
        /// header's CRLF, and the body starts after the four CRLFCRLF bytes.
        /// </summary>
        static (string Head, byte[] Body) Split(byte[] message)
        {
            var end = message.FindCRLFCRLF();
            return (Encoding.ASCII.GetString(message, 0, end + 2), message.Skip(end + 4).ToArray());
        }

        /// <summary>
        /// Reads a decompressing stream to its end and returns all its bytes.
        /// </summary>
        static byte[] Decode(Stream compressed)
        {
            var output = new MemoryStream();
            compressed.CopyTo(output);
            return output.ToArray();
        }

        [Fact]
        public async Task Wire_HTTPResponseSerialisesHeadersAndEncodedBody()
        {
            var text = Encoding.UTF8.GetBytes("hallo hallo hallo hallo");
            var gzip = new HTTPResponseCommMessage { StatusCode = 200, ReasonPhrase = "OK", Content = new CommMessageContent { Bytes = text, ContentHeaders = new List<KV> { new KV("Content-Type", "text/plain") } } };
            // This message sets gzip in the response headers, while the next sets deflate in its
            // content headers; both places are honoured.
            gzip.Headers.Add(new KV("Content-Encoding", "gzip"));
            var deflate = new HTTPResponseCommMessage { StatusCode = 404, ReasonPhrase = "Not Found", Content = new CommMessageContent { Bytes = text, ContentHeaders = new List<KV> { new KV("Content-Encoding", "deflate") } } };
            deflate.Headers.Add(new KV("Server", "Eigen"));

            var (head, body) = Split(await gzip.ToBytesAsync());
            // The head lists the status line, then response headers, then content headers, then a
            // Content-Length equal to the encoded body's length. A Server header is added when the
            // message has none. The body decodes back to the text through gzip.
            Assert.Equal("HTTP/1.1 200 OK\r\nContent-Encoding: gzip\r\nContent-Type: text/plain\r\nContent-Length: " + body.Length + "\r\nServer: TestExpert/1.0\r\n", head);
            Assert.Equal(text, Decode(new GZipStream(new MemoryStream(body), CompressionMode.Decompress)));

            (head, body) = Split(await deflate.ToBytesAsync());
            // This message brings its own Server header, so none is added. Its deflate body
            // decodes as a zlib stream.
            Assert.Equal("HTTP/1.1 404 Not Found\r\nServer: Eigen\r\nContent-Encoding: deflate\r\nContent-Length: " + body.Length + "\r\n", head);
            Assert.Equal(text, Decode(new ZLibStream(new MemoryStream(body), CompressionMode.Decompress)));

            // A multipart part is encoded by its own header; a part of form fields has no bytes
            var multipart = new HTTPResponseCommMessage { StatusCode = 200, ReasonPhrase = "OK", Content = new CommMessageContent { ContentHeaders = new List<KV>(), MultipartContent = new List<CommMessageContent>
            {
                new CommMessageContent { Bytes = text, ContentHeaders = new List<KV> { new KV("Content-Encoding", "gzip") } },
                new CommMessageContent { ContentType = CommMessageContentType.UrlEncodedFormData, ContentHeaders = new List<KV>() }
            } } };
            (head, body) = Split(Split(await multipart.ToBytesAsync()).Body);
            // The outer Split drops the response head, and the inner Split takes the first part.
            // That part is encoded by its own gzip header, so its body starts with the gzip magic
            // bytes.
            Assert.EndsWith("Content-Encoding: gzip\r\n", head);
            Assert.Equal(new byte[] { 0x1F, 0x8B }, body.Take(2));
        }

        [Fact]
        public void Wire_ByteArrayHttpHelpers()
        {
            // The request line ends at index 19, Host starts at 21, Content-Length at 30, the
            // blank line at 48 and the body at 52.
            var message = Encoding.ASCII.GetBytes("GET /route HTTP/1.1\r\nHost: a\r\nContent-Length: 12\r\n\r\nbody");

            // Each read returns the word up to the next separator and the bytes that follow it.
            var word = message.ReadNextHttpEncodedWord();
            Assert.Equal(("GET", true), (word.Word, word.WordFound));
            // Two more reads skip /route and return HTTP/1.1. The line end is consumed with that
            // word, so the remaining bytes start with Host.
            word = word.RemainingBytes.ReadNextHttpEncodedWord().RemainingBytes.ReadNextHttpEncodedWord();
            Assert.Equal("HTTP/1.1", word.Word);
            Assert.Equal((byte)'H', word.RemainingBytes[0]);
            // A word with nothing after it is not reported as found.
            Assert.False(Encoding.ASCII.GetBytes("geen").ReadNextHttpEncodedWord().WordFound);

            Assert.Equal(19, message.FindCRLF());
            // A lone \r or \n does not count; only the pair at index 5 does.
            Assert.Equal(5, Encoding.ASCII.GetBytes("a\rb\nc\r\n").FindCRLF());
            Assert.Equal(48, message.FindCRLFCRLF());
            // Header names match without regard to case, searching from the start index. The
            // returned value keeps its leading space.
            Assert.Equal(30, message.FindHttpHeader("content-length", 21, out var value));
            Assert.Equal(" 12", value);
            Assert.Equal(-1, message.FindHttpHeader("Accept", 21, out _));
            // FindHttpHeaderAt reads only the header at the given index.
            Assert.Equal(21, message.FindHttpHeaderAt(21, out var name, out value));
            Assert.Equal(("Host", " a"), (name, value));
            // Index 0 holds the request line, which is not a header.
            Assert.Equal(-1, message.FindHttpHeaderAt(0, out name, out _));
            // Locate returns the index where the byte pattern starts.
            Assert.Equal(52, message.Locate(Encoding.ASCII.GetBytes("body")));
            Assert.Equal(Encoding.ASCII.GetBytes("abcd"), Encoding.ASCII.GetBytes("ab").Concat(Encoding.ASCII.GetBytes("cd")));
        }

        [Fact]
        public void Wire_ByteArrayConvertRoundTrips()
        {
            // true writes big-endian and false writes little-endian, so 0x12345678 written
            // little-endian starts with 0x78.
            Assert.Equal(new byte[] { 0x12, 0x34 }, ByteArrayConvert.ToByteArray((ushort)0x1234, true));
            Assert.Equal(new byte[] { 0x78, 0x56, 0x34, 0x12 }, ByteArrayConvert.ToByteArray(0x12345678u, false));
            // Reading defaults to little-endian; passing true reads big-endian.
            Assert.Equal((ushort)0x1234, ByteArrayConvert.ToByteArray((ushort)0x1234, false).ToUInt16());
            Assert.Equal(0x12345678u, ByteArrayConvert.ToByteArray(0x12345678u, true).ToUInt32(true));
            Assert.Equal(0x0102030405060708ul, ByteArrayConvert.ToByteArray(0x0102030405060708ul, true).ToUInt64(true));
            Assert.Equal(0x0102030405060708ul, ByteArrayConvert.ToByteArray(0x0102030405060708ul, false).ToUInt64());
            Assert.Equal((byte)7, ByteArrayConvert.ToByteArray((byte)7).ToByte());
            // Nine bytes for a 64-bit value throw ArgumentException.
            Assert.Throws<ArgumentException>(() => new byte[9].ToUInt64());
        }

        // 11. Commands

        [Fact]
        public void Commands_RelayCommands()
        {
            var allowed = false;
            var runs = 0;
            var changed = 0;
            var relay = new RelayCommand(() => runs++, () => allowed);
            relay.CanExecuteChanged += (s, e) => changed++;
            Assert.False(relay.CanExecute(null));
            allowed = true;
            // RaiseCanExecuteChanged fires the event once, and CanExecute checks the predicate
            // again on every call.
            relay.RaiseCanExecuteChanged();
            Assert.True(relay.CanExecute(null));
            relay.Execute(null);
            Assert.Equal((1, 1), (runs, changed));

            string got = null;
            var typed = new TRelayCommand<string>(s => got = s);
            // With no predicate, a TRelayCommand can always execute.
            Assert.True(typed.CanExecute(null));
            typed.Execute("parameter");
            Assert.Equal("parameter", got);
            // A null action is rejected at construction.
            Assert.Throws<ArgumentNullException>(() => new TRelayCommand<string>(null));
        }

        [Fact]
        public async Task Commands_AsyncCommandReportsResultAndError()
        {
            // RunContinuationsAsynchronously keeps SetResult from running the command's
            // continuation inline on this thread.
            var tcs = new TaskCompletionSource<int>(TaskCreationOptions.RunContinuationsAsynchronously);
            var command = AsyncCommand.Create(() => tcs.Task);
            var changes = new List<string>();
            var run = command.ExecuteAsync(null);
            // The handler is attached after ExecuteAsync has created Execution but before the task
            // completes, so it sees the completion changes.
            command.Execution.PropertyChanged += (s, e) => changes.Add(e.PropertyName);
            Assert.True(command.Execution.IsNotCompleted);
            // Result reads the default 0 while the task is running.
            Assert.Equal(0, command.Execution.Result);

            tcs.SetResult(42);
            await run;
            Assert.Equal(42, command.Execution.Result);
            Assert.True(command.Execution.IsSuccessfullyCompleted);
            Assert.Contains("Result", changes);

            var fault = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            var failing = AsyncCommand.Create(() => fault.Task);
            run = failing.ExecuteAsync(null);
            failing.Execution.PropertyChanged += (s, e) => changes.Add(e.PropertyName);
            fault.SetException(new InvalidOperationException("mislukt"));
            await run;
            // A failed task raises a change for ErrorMessage, reports the exception's message and
            // leaves Result null.
            Assert.Contains("ErrorMessage", changes);
            Assert.True(failing.Execution.IsFaulted);
            Assert.Equal("mislukt", failing.Execution.ErrorMessage);
            Assert.Null(failing.Execution.Result);
        }

        // 12. Helpers

        [Fact]
        public void Helpers_Converters()
        {
            var converter = new BoolToStringConverter { TrueValue = "aan", FalseValue = "uit" };
            Assert.Equal("aan", converter.Convert(true, typeof(string), null, CultureInfo.InvariantCulture));
            // Null converts like false.
            Assert.Equal("uit", converter.Convert(null, typeof(string), null, CultureInfo.InvariantCulture));
            Assert.Equal(true, converter.ConvertBack("aan", typeof(bool), null, CultureInfo.InvariantCulture));
            // Anything other than TrueValue converts back to false.
            Assert.Equal(false, converter.ConvertBack("iets", typeof(bool), null, CultureInfo.InvariantCulture));

            var item = new object();
            // The converter takes SelectedItem out of the event args.
            Assert.Same(item, new SelectedItemEventArgsToSelectedItemConverter().Convert(new SelectedItemChangedEventArgs(item, 0), typeof(object), null, CultureInfo.InvariantCulture));
        }

        [Fact]
        public void Helpers_RandomStringGenerator()
        {
            var made = Enumerable.Range(0, 20).Select(i => RandomStringGenerator.Create()).ToList();

            // Every string is 5 to 15 digits long.
            Assert.All(made, s => Assert.Matches("^[0-9]{5,15}$", s));
            // At least two of the twenty strings differ.
            Assert.True(made.Distinct().Count() > 1);
        }

        [Fact]
        public void Helpers_TimerFiresUntilCancelled()
        {
            var count = 0;
            // The first call comes after 10 ms and then every 10 ms. The loop waits about two
            // seconds at most for three calls.
            var timer = new CrossPlatform.Timer.Timer(s => Interlocked.Increment(ref count), null, 10, 10);
            for (var i = 0; i < 200 && Volatile.Read(ref count) < 3; i++)
                Thread.Sleep(10);
            Assert.True(count >= 3);

            // After Cancel, 200 ms allow any call already running to finish; the count must then
            // stay put for another 100 ms.
            timer.Cancel();
            Thread.Sleep(200);
            var stopped = Volatile.Read(ref count);
            Thread.Sleep(100);
            Assert.Equal(stopped, Volatile.Read(ref count));

            var early = 0;
            // Disposed before its 50 ms due time, the timer never calls back.
            new CrossPlatform.Timer.Timer(s => early++, null, 50, 10).Dispose();
            Thread.Sleep(100);
            Assert.Equal(0, early);
        }

        [Fact]
        public void Helpers_CollectionExtensions()
        {
            IDictionary<string, object> dictionary = new Dictionary<string, object> { ["a"] = 1, ["b"] = "twee" };
            // SafeValue returns null for a missing or null key instead of throwing.
            Assert.Equal(1, dictionary.SafeValue("a"));
            Assert.Null(dictionary.SafeValue("c"));
            Assert.Null(dictionary.SafeValue(null));
            Assert.Equal("twee", dictionary.SafeValue<string, object, string>("b"));
            // The typed form gives null when the value is not of the asked type, since 1 is not a
            // string.
            Assert.Null(dictionary.SafeValue<string, object, string>("a"));

            var words = new[] { "een", "twee", "drie", "vier" };
            Assert.Equal(2, words.IndexOf("drie"));
            Assert.Equal(-1, words.IndexOf("vijf"));
            // Grouped by length, the lengths are 3, 4, 4 and 4, so the three words of length 4 are
            // the duplicates.
            Assert.Equal(new[] { "twee", "drie", "vier" }, words.Duplicates(w => w.Length));
            // One element does not count as multiple.
            Assert.False("x".ToIEnumerable().IsMultiple());
            // Formatting uses the invariant culture, so the decimal separator is a dot.
            Assert.Equal("1.5", "{0}".FormatInvariant(1.5));
            Assert.Equal(new[] { 3 }, new[] { new TreeNode<int> { Value = 3 } }.Values());

            EventHandler handler = null;
            // SafeRaise on a null handler does nothing. Otherwise it passes EventArgs.Empty.
            handler.SafeRaise(this);
            EventArgs received = null;
            handler = (s, e) => received = e;
            handler.SafeRaise(this);
            Assert.Same(EventArgs.Empty, received);
        }

        [Fact]
        public void Helpers_StringStreamObjectExtensions()
        {
            // Space-separated hex tokens become bytes.
            Assert.Equal(new byte[] { 0x0D, 0x0A, 0xFF }, "0D 0A FF".HexByteTokensToByteArray());
            // A single bad token makes the whole result null.
            Assert.Null("0D zz".HexByteTokensToByteArray());
            // Hex pairs without spaces are read too.
            Assert.Equal(new byte[] { 0x7F, 0x01 }, "7F01".HexBytesToByteArray());
            // Truncate keeps the first 3 characters and appends "...".
            Assert.Equal("abc...", "abcdef".Truncate(3));
            // The outermost pair is taken, nested pairs included, once without and once with its
            // own parentheses.
            Assert.Equal("a(b)", "f(a(b))".ExtractBetweenParenthesis());
            Assert.Equal("(a(b))", "f(a(b))".ExtractParenthesis());
            // Text with no parenthesis gives null.
            Assert.Null("geen".ExtractParenthesis());
            // Enum names match without regard to case, and an unknown name gives the enum's
            // default.
            Assert.Equal(DayOfWeek.Friday, "friday".EnumParse<DayOfWeek>());
            Assert.Equal(default(DayOfWeek), "vrijdag".EnumParse<DayOfWeek>());
            Assert.Equal(Encoding.UTF8.GetBytes("tekst"), "tekst".ToStream().ToByteArray());
            // EncodeJson writes the public properties as JSON.
            Assert.Equal("{\"Name\":\"Lopen\"}", new LibraryJobsTests.Sport { Name = "Lopen" }.EncodeJson());
        }
    }
}
