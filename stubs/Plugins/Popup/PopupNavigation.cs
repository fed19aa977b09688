/*
 * Stand-in for Rg.Plugins.Popup (PopupNavigation), which no registry here serves. It keeps the
 * stack of open popups (top = last) for a host to show. A pushed page gets the application as its
 * parent, so bindings and resources work, and receives Appearing/Disappearing and the animation
 * hooks as the real plug-in sends them. There is no animation: the hooks run at once.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        static readonly List<PopupPage> _popupStack = new List<PopupPage>();

        public static IReadOnlyList<PopupPage> PopupStack
        {
            get { return _popupStack; }
        }

        public static async Task PushAsync(PopupPage page, bool animate = true)
        {
            page.Parent = Application.Current;
            _popupStack.Add(page);
            page.SendAppearing();
            await page.SendAppearingAnimationEnd();
        }

        public static Task PopAsync(bool animate = true)
        {
            if (_popupStack.Count == 0)
            {
                throw new InvalidOperationException("No page in PopupStack");
            }
            return RemoveAsync(_popupStack[_popupStack.Count - 1]);
        }

        internal static bool IsOpen(PopupPage page)
        {
            return _popupStack.Contains(page);
        }

        /// <summary>
        /// Takes the page off the stack before anything is awaited, so a second close path that
        /// runs right after sees it closed.
        /// </summary>
        internal static async Task RemoveAsync(PopupPage page)
        {
            _popupStack.Remove(page);
            await page.SendDisappearingAnimationBegin();
            page.SendDisappearing();
            page.Parent = null;
        }
    }
}
