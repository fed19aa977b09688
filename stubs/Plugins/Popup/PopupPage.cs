/*
 * Stand-in for Rg.Plugins.Popup (PopupPage), which no registry here serves. A popup is a
 * ContentPage shown above the current page by PopupNavigation; a host shows the top one of
 * PopupNavigation.PopupStack, hands it the back key through SendBackButtonPressed and a tap on
 * the background through SendBackgroundClick.
 */
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public PopupPage()
        {
            // The dimmed backdrop around the dialog.
            BackgroundColor = Color.FromHex("#80000000");
        }

        protected virtual Task OnAppearingAnimationEnd()
        {
            return Task.FromResult(0);
        }

        protected virtual Task OnDisappearingAnimationBegin()
        {
            return Task.FromResult(0);
        }

        /// <summary>
        /// Returning true closes the popup.
        /// </summary>
        protected virtual bool OnBackgroundClicked()
        {
            return true;
        }

        /// <summary>
        /// For the host: the user tapped outside the popup. The popup is closed once: an override
        /// that closes it itself and also returns true does not close it a second time.
        /// </summary>
        public void SendBackgroundClick()
        {
            if (OnBackgroundClicked() && PopupNavigation.IsOpen(this))
            {
                _ = PopupNavigation.RemoveAsync(this);
            }
        }

        internal Task SendAppearingAnimationEnd()
        {
            return OnAppearingAnimationEnd();
        }

        internal Task SendDisappearingAnimationBegin()
        {
            return OnDisappearingAnimationBegin();
        }
    }
}
