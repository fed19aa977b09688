/*
 * The library's jobs that the app rests on: the event bus, page navigation through PageManagement,
 * and a dialog's result through the popup stand-in. Forms runs on the device stand-in's UI thread.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CrossPlatform.Command;
using CrossPlatform.Event;
using CrossPlatform.Services;
using CrossPlatform.UI.Controls;
using CrossPlatform.ViewModel;
using Device;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Exercises the shared event bus, PageManagement's handling of navigation events and the
    /// results of popup dialogs, all through process-wide singletons (ServicesBus.Instance,
    /// UiThread.Instance, PopupNavigation). Navigation and dialog steps run inside Ui.Run, and the
    /// steps that act are followed by Ui.WaitIdle, so queued UI work has settled before the asserts
    /// read state. Small helper types subscribe to bus events and count what reaches them, while
    /// OpenMainPage, Push and Dispatch turn each test step into a bus event. The Device collection
    /// makes xUnit run its tests one at a time, which this shared global state needs.
    /// </summary>
    [Collection("Device")]
    public class LibraryTests
    {
        /// <summary>
        /// One UI thread is shared by every test, so a page or dialog left behind by one test stays
        /// on it for the next.
        /// </summary>
        static readonly UiThread Ui = UiThread.Instance;

        /// <summary>
        /// xUnit builds a new instance before each test, so this setup runs once per test.
        /// </summary>
        public LibraryTests()
        {
            FormsPlatform.Init();
            // A new slot array drops the subscriptions of earlier tests.
            ServicesBus.Instance.MaxEvents = ServicesBus.Instance.MaxEvents;
        }

        public sealed class TestEvent : ServiceEvent
        {
            /// <summary>
            /// Zero means the event type has no slot on the bus yet.
            /// </summary>
            public static volatile int sID;

            /// <summary>
            /// The first read registers the event with the bus and caches the slot number, and
            /// later reads return the cached number.
            /// </summary>
            public static int ID
            {
                get
                {
                    if (sID == 0)
                        sID = ServicesBus.Instance.RegisterEvent();
                    return sID;
                }
            }

            public override int EventID => ID;
        }

        /// <summary>
        /// Keeps every event it receives in arrival order, so a test can check both how many
        /// arrived and which instances they were.
        /// </summary>
        class Receiver
        {
            public List<ServiceEvent> Received = new List<ServiceEvent>();

            public void OnEvent(object sender, ServiceEvent sEvent)
            {
                Received.Add(sEvent);
            }
        }

        /// <summary>
        /// Counts unbind notifications and keeps the page from the latest one. The navigation tests
        /// expect the count to rise only for the view model whose page left the stack.
        /// </summary>
        class TestViewModel
        {
            public int UnboundCount;
            public Page BoundedToPage;

            /// <summary>
            /// Subscribes as soon as it is constructed, so it must exist before the navigation step
            /// whose unbinding it should see.
            /// </summary>
            public TestViewModel()
            {
                ServicesBus.Instance.Events[ViewModelUnboundEvent.ID].OnEvent += OnViewModelUnbound;
            }

            void OnViewModelUnbound(object sender, ServiceEvent sEvent)
            {
                UnboundCount++;
                BoundedToPage = (sEvent as ViewModelUnboundEvent).BoundedToPage;
            }
        }

        public class TestPage : ContentPage
        {
            public int RemovedCount;

            /// <summary>
            /// The binding context is set first, so the page carries its view model when
            /// PageManagement receives it.
            /// </summary>
            public TestPage(object viewModel)
            {
                BindingContext = viewModel;
                ServicesBus.Instance.Events[PageRemovedEvent.ID].OnEvent += OnPageRemoved;
            }

            void OnPageRemoved(object sender, ServiceEvent sEvent)
            {
                RemovedCount++;
            }
        }

        /// <summary>
        /// Detail is a NavigationPage, which gives later pushes a stack inside the master-detail
        /// page.
        /// </summary>
        public class TestMasterDetailPage : MasterDetailPage
        {
            public TestMasterDetailPage(object viewModel)
            {
                Master = new ContentPage { Title = "Menu" };
                Detail = new NavigationPage(new TestPage(viewModel));
            }
        }

        /// <summary>
        /// Ui.Run hands back the value of the task it ran, here the new Application.
        /// </summary>
        static Application StartApp()
        {
            return Ui.Run(() => Task.FromResult(new Application()));
        }

        /// <summary>
        /// Unlike the bus tests, this runs the dispatch on the UI thread and waits for idle, so any
        /// navigation it sets off has finished when it returns.
        /// </summary>
        static void Dispatch(ServiceEvent ev)
        {
            Ui.Run(() =>
            {
                ServicesBus.Instance.DispatchEvent(null, ev);
                return Task.CompletedTask;
            });
            Ui.WaitIdle();
        }

        /// <summary>
        /// The PageManagement instance is not kept anywhere, and it has to be built before the
        /// dispatch below, which is what makes it act.
        /// </summary>
        static void OpenMainPage(Application app, object viewModel, bool withNavigation)
        {
            Ui.Run(() =>
            {
                new PageManagement(app, Color.Blue, Color.White);
                return Task.CompletedTask;
            });
            Dispatch(new OpenMainPageEvent { ViewType = typeof(TestPage), ViewModel = viewModel, MustSupportNavigation = withNavigation });
        }

        /// <summary>
        /// With KeepPageHistory set the page is pushed onto the current stack. PagesToPopCount
        /// removes that many pages below the new one; for example, [root, b, c] pushed with n and 2
        /// becomes [root, n].
        /// </summary>
        static void Push(object viewModel, int pagesToPopCount = 0)
        {
            Dispatch(new OpenContentPageEvent { ViewType = typeof(TestPage), ViewModel = viewModel, KeepPageHistory = true, PagesToPopCount = pagesToPopCount });
        }

        /// <summary>
        /// Throws InvalidCastException when MainPage is not a NavigationPage, so call it only after
        /// a step that leaves one there.
        /// </summary>
        static IReadOnlyList<Page> Stack(Application app)
        {
            return ((NavigationPage)app.MainPage).Navigation.NavigationStack;
        }

        /// <summary>
        /// Walks the logical tree depth-first, testing each element before its children, and yields
        /// matches lazily in that order, which is what ElementAt(1) and buttons[1] further down
        /// depend on.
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
        /// The action runs on the UI thread, and the call returns only once that thread is idle.
        /// </summary>
        static void OnUi(System.Action action)
        {
            Ui.Run(() =>
            {
                action();
                return Task.CompletedTask;
            });
            Ui.WaitIdle();
        }

        /// <summary>
        /// Both handlers on the same slot receive the same event instance, each exactly once.
        /// </summary>
        [Fact]
        public void Bus_DispatchesToAllReceivers()
        {
            var first = new Receiver();
            var second = new Receiver();
            ServicesBus.Instance.Events[TestEvent.ID].OnEvent += first.OnEvent;
            ServicesBus.Instance.Events[TestEvent.ID].OnEvent += second.OnEvent;

            var ev = new TestEvent();
            ServicesBus.Instance.DispatchEvent(this, ev);

            Assert.Same(ev, Assert.Single(first.Received));
            Assert.Same(ev, Assert.Single(second.Received));
        }

        [Fact]
        public void Bus_DispatchesToOneReceiver()
        {
            var first = new Receiver();
            var second = new Receiver();
            ServicesBus.Instance.Events[TestEvent.ID].OnEvent += first.OnEvent;
            ServicesBus.Instance.Events[TestEvent.ID].OnEvent += second.OnEvent;

            // The third argument limits delivery to that one receiver, so the other handler on the
            // slot gets nothing.
            ServicesBus.Instance.Events[TestEvent.ID].Dispatch(this, new TestEvent(), second);

            Assert.Empty(first.Received);
            Assert.Single(second.Received);
        }

        [Fact]
        public void Navigation_MainPageWithoutNavigation()
        {
            var app = StartApp();
            var vm = new TestViewModel();

            // Without navigation support the view itself becomes MainPage, not a NavigationPage
            // around it.
            OpenMainPage(app, vm, false);

            var page = Assert.IsType<TestPage>(app.MainPage);
            Assert.Same(vm, page.BindingContext);
        }

        [Fact]
        public void Navigation_MainPageWithNavigation()
        {
            var app = StartApp();
            var vm = new TestViewModel();

            OpenMainPage(app, vm, true);

            var root = Assert.IsType<NavigationPage>(app.MainPage);
            Assert.Same(vm, root.CurrentPage.BindingContext);
        }

        [Fact]
        public void Navigation_Push()
        {
            var app = StartApp();
            OpenMainPage(app, new TestViewModel(), true);
            var vm = new TestViewModel();

            Push(vm);

            Assert.Equal(2, Stack(app).Count);
            Assert.Same(vm, Stack(app).Last().BindingContext);
        }

        [Fact]
        public void Navigation_PushGoesOnTheStackShown()
        {
            // a main page without navigation: the page opens in a new stack
            var app = StartApp();
            // The main page stays bare here, so Stack only works after the push has put a
            // NavigationPage in place. The single page left on it shows the push starts a new
            // stack instead of keeping the old main page under it.
            OpenMainPage(app, new TestViewModel(), false);
            var vm = new TestViewModel();
            Push(vm);
            Assert.Same(vm, Assert.Single(Stack(app)).BindingContext);

            // a master-detail main page whose Detail a page without history replaced
            app = StartApp();
            OnUi(() => new PageManagement(app, Color.Blue, Color.White));
            // MustSupportNavigation is left unset, so the NavigationPage comes from
            // TestMasterDetailPage's own Detail.
            Dispatch(new OpenMainPageEvent { ViewType = typeof(TestMasterDetailPage), ViewModel = new TestViewModel() });
            var root = new TestViewModel();
            // KeepPageHistory is not set, so this page replaces what the Detail showed and becomes
            // the root that the next push lands on.
            Dispatch(new OpenContentPageEvent { ViewType = typeof(TestPage), ViewModel = root });
            Push(vm);
            var detail = (NavigationPage)((MasterDetailPage)app.MainPage).Detail;
            Assert.Equal(new object[] { root, vm }, detail.Navigation.NavigationStack.Select(p => p.BindingContext));
        }

        [Fact]
        public void Navigation_InsertAndPop()
        {
            var app = StartApp();
            var rootVm = new TestViewModel();
            OpenMainPage(app, rootVm, true);
            var b = new TestViewModel();
            var c = new TestViewModel();
            Push(b);
            Push(c);
            var n = new TestViewModel();

            // b and c are the two pages removed below n, so each receives one unbind, while n and
            // the root receive none.
            Push(n, 2);

            Assert.Equal(new object[] { rootVm, n }, Stack(app).Select(p => p.BindingContext));
            Assert.Equal(1, b.UnboundCount);
            Assert.Equal(1, c.UnboundCount);
            Assert.Equal(0, n.UnboundCount);
        }

        [Fact]
        public void Navigation_Close()
        {
            var app = StartApp();
            var rootVm = new TestViewModel();
            OpenMainPage(app, rootVm, true);
            Push(new TestViewModel());

            // Pops the top page, leaving only the root from OpenMainPage.
            Dispatch(new CloseContentPageEvent());

            Assert.Same(rootVm, Assert.Single(Stack(app)).BindingContext);
        }

        [Fact]
        public void Navigation_PoppedPageViewModelIsUnbound()
        {
            var app = StartApp();
            var rootVm = new TestViewModel();
            OpenMainPage(app, rootVm, true);
            var vm = new TestViewModel();
            Push(vm);
            var page = (TestPage)Stack(app).Last();
            var rootPage = (TestPage)Stack(app).First();

            // Only the popped page and its view model are notified. The root's counts stay at zero
            // even though it subscribed to the same events.
            Dispatch(new CloseContentPageEvent());

            Assert.Equal(1, vm.UnboundCount);
            Assert.Same(page, vm.BoundedToPage);
            Assert.Equal(1, page.RemovedCount);
            Assert.Equal(0, rootVm.UnboundCount);
            Assert.Equal(0, rootPage.RemovedCount);
        }

        [Fact]
        public async Task Dialog_ExtMessageDialogPrimaryButton()
        {
            StartApp();
            Task<ContentDialog.ContentDialogResult> result = null;
            // ShowAsync is started on the UI thread, and the task is kept so it can be checked
            // after the button click.
            OnUi(() => result = new ExtMessageDialog("Weet je het zeker?", "Vraag", "Ja", "Nee").ShowAsync());
            var dialog = Assert.Single(PopupNavigation.PopupStack);
            Assert.Contains(Find<Label>(dialog), l => l.Text == "Vraag");

            // SendClicked raises the button's Clicked on the UI thread. The asserts below expect
            // the task to be done and the popup removed by the time OnUi returns.
            OnUi(() => Find<Button>(dialog).Single(b => b.Text == "Ja").SendClicked());

            Assert.True(result.IsCompleted);
            Assert.Equal(ContentDialog.ContentDialogResult.Primary, await result);
            Assert.Empty(PopupNavigation.PopupStack);
        }

        [Fact]
        public async Task Dialog_ExtMessageDialogBackgroundClosesOnce()
        {
            StartApp();
            Task<ContentDialog.ContentDialogResult> result = null;
            OnUi(() => result = new ExtMessageDialog("Er ging iets mis", "Fout", "Sluiten").ShowAsync());
            var dialog = Assert.Single(PopupNavigation.PopupStack);
            // A tap beside a second dialog on top closes that one only, not the one below it too.
            OnUi(() => new ExtMessageDialog("Bovenop", "Tweede", "Sluiten").ShowAsync());
            // The tap goes to the dialog on top of the stack, the second one shown.
            OnUi(() => PopupNavigation.PopupStack.Last().SendBackgroundClick());
            Assert.Same(dialog, Assert.Single(PopupNavigation.PopupStack));

            // Closing by a background tap ends the dialog with Secondary, the same result as its
            // one button gives in this test.
            OnUi(() => dialog.SendBackgroundClick());

            Assert.True(result.IsCompleted);
            Assert.Equal(ContentDialog.ContentDialogResult.Secondary, await result);
            Assert.Empty(PopupNavigation.PopupStack);
        }

        [Fact]
        public async Task Dialog_ChooseActionDialogAction()
        {
            StartApp();
            ChooseActionDialog dialog = null;
            Task<ContentDialog.ContentDialogResult> result = null;
            OnUi(() =>
            {
                dialog = new ChooseActionDialog("Kies", "Annuleren", "Starten", "Verwijderen");
                result = dialog.ShowAsync();
            });

            // Taps the second ContentButton found in the dialog, which the asserts below expect to
            // end with Content and ActionIndex 1.
            OnUi(() => Touch.Tap(Find<ContentButton>(dialog).ElementAt(1)));

            Assert.True(result.IsCompleted);
            Assert.Equal(ContentDialog.ContentDialogResult.Content, await result);
            Assert.Equal(1, dialog.ActionIndex);
            // as wide as the screen less a margin, in device-independent units
            Assert.InRange(dialog.MinimumWidthRequest, 0, 640);
            Assert.Empty(PopupNavigation.PopupStack);
        }

        [Fact]
        public void Dialog_PopupMenuRunsItemCommand()
        {
            StartApp();
            object tapped = null;
            var items = new ObservableCollection<MenuItemViewModel>
            {
                new MenuItemViewModel { Name = "Start activiteit", Icon = "start_activity.png", OnTappedCommand = new TRelayCommand<object>(o => tapped = o), State = "eerste" },
                new MenuItemViewModel { Name = "Verwijderen", Icon = "ic_delete_black.png", OnTappedCommand = new TRelayCommand<object>(o => tapped = o), State = "tweede" }
            };
            // The menu's own task is not awaited; the test looks at the popup stack and at what
            // the item command received.
            OnUi(() => new PopupMenu(items, "Activiteit").ShowAsync());
            var menu = Assert.Single(PopupNavigation.PopupStack);
            var buttons = Find<ContentButton>(menu).ToList();
            Assert.Equal(2, buttons.Count);

            // Tapping the second item runs its command with that item's State as the parameter,
            // and the menu closes.
            OnUi(() => Touch.Tap(buttons[1]));

            Assert.Equal("tweede", tapped);
            Assert.Empty(PopupNavigation.PopupStack);
        }
    }
}
