using CrossPlatform.Event;
using CrossPlatform.Services;
using QuizJeFit.Service;
using QuizJeFit.View.Pages;
using QuizJeFit.ViewModel;

namespace QuizJeFit.Helpers
{
    public static class LogoutHelper
    {
        // forgets the user on the device and returns to the welcome page
        public static void Logout(object sender)
        {
            AppRepository.Instance.Model.Reset();
            AppRepository.Instance.SaveModel();

            OpenMainPageEvent command = new OpenMainPageEvent();
            command.ViewType = typeof(UnknownUserPage);
            command.ViewModel = new UnknownUserViewModel();
            command.MustSupportNavigation = true;

            ServicesBus.Instance.Events[OpenMainPageEvent.ID].Dispatch(sender, command, null);
        }
    }
}
