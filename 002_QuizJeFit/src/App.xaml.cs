/*
 * Sets up the application when it is constructed. It loads the XAML resources, initializes the
 * media plugin, and builds a page manager with action-bar colors taken from those resources. It
 * then picks the first page: with no stored user, it dispatches an event that opens the
 * unknown-user page with navigation, and otherwise it opens the landing page. The lifecycle
 * overrides do nothing.
 */
using Xamarin.Forms;
using System.Xml.Serialization;
using CrossPlatform.Services;
using CrossPlatform.Event;
using QuizJeFit.Service;
using QuizJeFit.Model;
using QuizJeFit.View;
using QuizJeFit.ViewModel;
using QuizJeFit.View.Pages;
using QuizJeFit.Helpers;

namespace QuizJeFit
{
	public partial class App : Application
	{
        public static double ScreenHeight;

        public static double ScreenWidth;

        private PageManagement _pageManagement;

		public App (string userAccount)
		{
			InitializeComponent ();

            Plugin.Media.CrossMedia.Current.Initialize();

             // The resource lookups depend on InitializeComponent having loaded App.xaml, and the
             // casts throw if a key is missing or not a Color.
             _pageManagement = new PageManagement(this,
                (Color)Application.Current.Resources["ActionBarBackgroundColor"],
                (Color)Application.Current.Resources["ActionBarTextColor"]);

            // in case a user is not set, navigate to another page to fill in the user account
            if (AppRepository.Instance.Model.User == null)
            {
                OpenMainPageEvent command = new OpenMainPageEvent();
                command.ViewType = typeof(UnknownUserPage);
                command.ViewModel = new UnknownUserViewModel();
                command.MustSupportNavigation = true;

                // Goes through the bus's event keyed by the event ID, with the page type and view
                // model carried in the command.
                ServicesBus.Instance.Events[OpenMainPageEvent.ID].Dispatch(this, command, null);
            }
            else
            {
                // Navigate to user landing page
                LandingPageHelper.OpenLandingPage(this, true);
            }
        }
    
		protected override void OnStart ()
		{   
		}

		protected override void OnSleep ()
		{      
        }

		protected override void OnResume ()
		{
		}
	}
}
