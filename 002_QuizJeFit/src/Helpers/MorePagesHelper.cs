using CrossPlatform.Event;
using CrossPlatform.Services;
using CrossPlatform.UI.Pages;
using CrossPlatform.ViewModel;
using QuizJeFit.Service;
using QuizJeFit.View.Pages;
using QuizJeFit.ViewModel;

namespace QuizJeFit.Helpers
{
    public static class MorePagesHelper
    {
        // opens the list of the extra pages (the same as the "Meer" tabs of an activity)
        public static void OpenMorePagesView(object sender)
        {
            MorePageViewModel viewModel = new MorePageViewModel() { Title = "Meer" };
            viewModel.PageItems.Add(new MorePageItemViewModel() { Icon = "terms.png", Text = "Gebruiksvoorwaarden", PageType = typeof(WebViewPage), PageViewModel = new WebViewViewModel() { Title = "Gebruiksvoorwaarden", Source = "Home/TermsOfUseApp" } });
            viewModel.PageItems.Add(new MorePageItemViewModel() { Icon = "privacy_filled.png", Text = "Privacybeleid", PageType = typeof(WebViewPage), PageViewModel = new WebViewViewModel() { Title = "Privacybeleid", Source = "Home/PrivacyStatementApp" } });
            viewModel.PageItems.Add(new MorePageItemViewModel() { Icon = "settings_black.png", Text = "Instellingen", PageType = typeof(SettingsPage), PageViewModel = new SettingsViewModel() });
            viewModel.PageItems.Add(new MorePageItemViewModel() { Icon = "help_filled.png", Text = "Help en feedback", PageType = typeof(WebViewPage), PageViewModel = new WebViewViewModel() { Title = "FAQ", Source = "Home/FAQApp" } });
            if (AppRepository.Instance.IsUnderTest)
            {
                viewModel.PageItems.Add(new MorePageItemViewModel() { Icon = "log.png", Text = "Log", PageType = typeof(LogView), PageViewModel = AppLog.Instance.ViewModel });
            }

            OpenContentPageEvent ev = new OpenContentPageEvent();
            ev.ViewType = typeof(MorePage);
            ev.ViewModel = viewModel;
            ev.KeepPageHistory = true;

            ServicesBus.Instance.Events[OpenContentPageEvent.ID].Dispatch(sender, ev, null);
        }
    }
}
