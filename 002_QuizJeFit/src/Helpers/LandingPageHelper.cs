using CrossPlatform.Event;
using CrossPlatform.Services;
using QuizJeFit.View.Pages;
using QuizJeFit.ViewModel;

namespace QuizJeFit.Helpers
{
    public static class LandingPageHelper
    {
        // opens the page with the user's activities as the main page
        public static void OpenLandingPage(object sender, bool mustSupportNavigation)
        {
            OpenMainPageEvent command = new OpenMainPageEvent();
            command.ViewType = typeof(ActivitiesPage);
            command.ViewModel = new ActivitiesViewModel();
            command.MustSupportNavigation = mustSupportNavigation;

            ServicesBus.Instance.Events[OpenMainPageEvent.ID].Dispatch(sender, command, null);
        }
    }
}
