/*
 * Makes a menu entry that reacts to taps on its label, its image or the surrounding layout with a
 * short press effect, then acts on the MenuItemViewModel in its binding context. If the entry has
 * a page type, an OpenContentPageEvent is sent through the ServicesBus; otherwise the entry's
 * command runs with its State. Tapped is raised first in either case.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CrossPlatform.ViewModel;
using CrossPlatform.Event;
using CrossPlatform.Services;
using System.Threading.Tasks;

namespace CrossPlatform.UI.Controls
{
    public partial class NavigationMenuItem : ContentView
    {
        public event EventHandler Tapped;

        public NavigationMenuItem()
        {
            InitializeComponent();

            // One recognizer is shared by all three views, so a tap anywhere on the entry runs the
            // same handler.
            var tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += TapGestureRecognizer_Tapped;
            ButtonLabel.GestureRecognizers.Add(tapGesture);
            ButtonImage.GestureRecognizers.Add(tapGesture);
            ButtonStackLayout.GestureRecognizers.Add(tapGesture);
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            ButtonStackLayout.BackgroundColor = Color.FromHex("#D3D3D3");

            // Press animation on the MenuIcon
            await ButtonImage.ScaleTo(0.9, 50, Easing.Linear);
            // The animation and pause take about 300 ms (50 + 200 + 50), and the entry's action
            // runs only after them.
            await Task.Delay(200);
            await ButtonImage.ScaleTo(1, 50, Easing.Linear);

            ButtonStackLayout.BackgroundColor = Color.FromHex("#E6E6E6");

            var view = sender as BindableObject;
            if (view != null)
            {
                // The sender is the tapped view; if its BindingContext is not a MenuItemViewModel,
                // the tap does nothing beyond the press effect.
                var menuItem = view.BindingContext as MenuItemViewModel;
                if (menuItem != null)
                {
                    Tapped?.Invoke(this, new EventArgs());

                    // A page type takes precedence over a command when both are set.
                    if (menuItem.OnTappedShowPage != null)
                    {
                        var openEvent = new OpenContentPageEvent { ViewType = menuItem.OnTappedShowPage };
                        ServicesBus.Instance.Events[OpenContentPageEvent.ID].Dispatch(this, openEvent, null);
                    }
                    else if (menuItem.OnTappedCommand != null)
                    {
                        menuItem.OnTappedCommand.Execute(menuItem.State);
                    }
                }
            }
        }
    }
}
