/*
 * Builds the tab set for one activity: a Route tab that is kept alive, an Opgaven tab only for
 * activities with exercises, a Berichten tab, an Info tab when an activity log exists, then fixed
 * web, settings and help tabs, plus a Log tab under test. Tabs built from callbacks capture their
 * view model in a local variable, and on unselect they dispatch unbound events for it on the
 * services bus. The page subscribes to the bus's page-removed event at construction. When that
 * event arrives, it unselects the current tab, publishes an unbound event for every tab's view
 * model and detaches all of its handlers.
 */
using CrossPlatform.Services;
using CrossPlatform.UI.Pages;
using Plugin.Geolocator;
using QuizJeFit.ViewModel;
using quizjefit.braromex.Models.Api;
using System;
using System.Diagnostics;
using TabbedPageExt;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace QuizJeFit.View.Pages
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class HomeActivityTabbedPage : TabbedPageExt.TabbedPageExt
	{
		#region Private Fields

		/// <summary>
		/// Created once in Initialize and held here so the selection handlers can forward appear
		/// and disappear calls to the same instance.
		/// </summary>
		private ActivityRoutePage			_routePage;
		private TabPage						_routeTabPage;

		#endregion Private Fields

		#region Constructors

		/// <summary>
		/// The argument is cast with as, so any object other than a HomeActivityViewModel reaches
		/// Initialize as null, and reading Activity there throws.
		/// </summary>
		public HomeActivityTabbedPage (object viewModel)
			: base (TabbedPageExt.TabbedPageExt.IconColor.Gray)
		{
            MorePageTitle = "Meer";
            InitializeComponent ();

			Initialize (viewModel as HomeActivityViewModel);
		}

		#endregion Constructors

		#region Private Methods

		private void Initialize (HomeActivityViewModel viewModel)
		{
			// Paired with the unsubscribe at the end of OnPageRemovedEvent; until that runs, this
			// page stays reachable from the bus.
			ServicesBus.Instance.Events [CrossPlatform.Event.PageRemovedEvent.ID].OnEvent += OnPageRemovedEvent;

			Title = viewModel.Activity.Name;
			// Exercise activities add the Opgaven tab, so the limit rises from 3 to 4 to leave
			// room for Route, Opgaven, Berichten and Info.
			MaxTabs = viewModel.Activity.ActivityType == (int)ApiActivityType.ActivityWithExercises ? 4 : 3;

			// Shared by the route page, the messages view model and the Info tab, which reads its
			// Activity.
			ActivityRouteViewModel actRouteVM = new ActivityRouteViewModel (viewModel.Activity, viewModel.ActivityLog);
			_routePage = (ActivityRoutePage)Activator.CreateInstance (typeof (ActivityRoutePage), new object [] { actRouteVM });
			_routeTabPage = new TabPage (
				"Route",
				Device.RuntimePlatform == Device.iOS ? "start_activity.png" : "",
				"", () => {
				return _routePage;
			});
			_routeTabPage.KeepContentPage = true;
			_routeTabPage.TabPageSelected += RouteTabPage_TabPageSelected;
			_routeTabPage.TabPageUnselected += RouteTabPage_TabPageUnselected;
			TabPages.Add (_routeTabPage);

			if (viewModel.Activity.ActivityType == (int)ApiActivityType.ActivityWithExercises) {
				// Captured by the callback and the unselect handler; it stays null until the
				// callback runs, and each later run replaces it.
				ActivityScoreViewModel scoreViewModel = null;
				TabPage scoreTabPage = new TabPage (
					"Opgaven",
					Device.RuntimePlatform == Device.iOS ? "quiz.png" : "",
					"", () => {
						scoreViewModel = new ActivityScoreViewModel (viewModel.ActivityLog);
						return (ActivityScorePage)Activator.CreateInstance (typeof (ActivityScorePage), new object [] { scoreViewModel });
					});
				TabPages.Add (scoreTabPage);
				// Leaving Opgaven first dispatches a page-removed event carrying the page, then an
				// unbound event carrying whichever score view model the callback last built.
				scoreTabPage.TabPageUnselected += (object s, TabPage.TabPageUnselectedEventArgs e) => {
					ServicesBus.Instance.Events [CrossPlatform.Event.PageRemovedEvent.ID].Dispatch (this, new CrossPlatform.Event.PageRemovedEvent (), e.ViewContentPage);
					ServicesBus.Instance.Events [CrossPlatform.Event.ViewModelUnboundEvent.ID].Dispatch (this, new CrossPlatform.Event.ViewModelUnboundEvent () { BoundedToPage = e.ViewContentPage }, scoreViewModel);
				};
			}
			UserMessagesViewModel userMessageVM = null;
			TabPage messagesTabPage = new TabPage (
				"Berichten",
				Device.RuntimePlatform == Device.iOS ? "share_messages.png" : "",
				"", () => {
					userMessageVM = new UserMessagesViewModel (actRouteVM);
					return (UserMessagesPage)Activator.CreateInstance (typeof (UserMessagesPage), new object [] { userMessageVM });
				});
			TabPages.Add (messagesTabPage);
			// Only an unbound event is sent here; the messages page is not announced as removed.
			messagesTabPage.TabPageUnselected += (object s, TabPage.TabPageUnselectedEventArgs e) => {
				ServicesBus.Instance.Events [CrossPlatform.Event.ViewModelUnboundEvent.ID].Dispatch (this, new CrossPlatform.Event.ViewModelUnboundEvent () { BoundedToPage = e.ViewContentPage }, userMessageVM);
			};

			// Without an activity log there is no Info tab.
			if (viewModel.ActivityLog != null) {
				ActivityInfoViewModel infoViewModel = new ActivityInfoViewModel (actRouteVM.Activity, viewModel.ActivityLog, false);
				TabPages.Add (new TabPage (
					"Info",
					Device.RuntimePlatform == Device.iOS ? "info.png" : "",
					"", typeof (ActivityInfoPage), infoViewModel));
			}
			TabPages.Add (new TabPage (
				"Gebruiksvoorwaarden", "terms.png", "terms.png", typeof (WebViewPage), new WebViewViewModel () { Title = "Gebruiksvoorwaarden", Source = "Home/TermsOfUseApp" }));
			TabPages.Add (new TabPage (
				"Privacybeleid", "privacy_filled.png", "privacy_filled.png", typeof (WebViewPage), new WebViewViewModel () { Title = "Privacybeleid", Source = "Home/PrivacyStatementApp" }));
			TabPages.Add (new TabPage (
				"Instellingen", "settings_black.png", "settings_black.png", typeof (SettingsPage), new SettingsViewModel ()));
			TabPages.Add (new TabPage (
				"Help en feedback", "help_filled.png", "help_filled.png", typeof (WebViewPage), new WebViewViewModel () { Title = "FAQ", Source = "Home/FAQApp" }));
			// The Log tab reuses the app log's shared view model instead of creating one.
			if (Service.AppRepository.Instance.IsUnderTest) {
				TabPages.Add (new TabPage (
					"Log", "log.png", "log.png", typeof (LogView), Service.AppLog.Instance.ViewModel));
			}
		}

		private void RouteTabPage_TabPageSelected (object sender, TabPage.TabPageSelectedEventArgs e)
		{
			_routePage.PageHasAppeared ();
		}

		private void RouteTabPage_TabPageUnselected (object sender, TabPage.TabPageUnselectedEventArgs e)
		{
			_routePage.PageHasDisappeared ();
		}

		/// <summary>
		/// For each tab, the view model comes from the first constructor argument when one was
		/// given. Otherwise it falls back to the content page's binding context, and tabs whose
		/// page was never created are skipped. For example, the Info tab yields infoViewModel from
		/// its arguments, while the Route tab falls back to its page's context.
		/// </summary>
		private void OnPageRemovedEvent (object sender, ServiceEvent sEvent)
		{
			foreach (TabPage tabPage in TabPages) {
				if (tabPage == SelectedTabPage) {
					tabPage.Unselect ();
				}
				object viewModel = tabPage.ViewContentPageArgs != null ? tabPage.ViewContentPageArgs [0] : tabPage.ViewContentPage?.BindingContext;
				if (viewModel != null) {
					ServicesBus.Instance.Events [CrossPlatform.Event.ViewModelUnboundEvent.ID].Dispatch (this, new CrossPlatform.Event.ViewModelUnboundEvent () { BoundedToPage = tabPage.ViewContentPage }, viewModel);
				}
			}
			// Detaching here means later page-removed events and route selection changes no longer
			// reach this page.
			_routeTabPage.TabPageSelected -= RouteTabPage_TabPageSelected;
			_routeTabPage.TabPageUnselected -= RouteTabPage_TabPageUnselected;
			ServicesBus.Instance.Events [CrossPlatform.Event.PageRemovedEvent.ID].OnEvent -= OnPageRemovedEvent;
		}

		#endregion Private Methods
	}
}
