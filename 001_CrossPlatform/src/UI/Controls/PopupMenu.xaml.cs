/*
 * Defines LabeledCommand and a popup menu that shows an ObservableCollection of menu item view
 * models. The page binds to itself so the XAML can read MenuItems. Any tap on the item view closes
 * the menu, as do the back button and background taps. ShowAsync pushes the page and waits on a
 * TaskCompletionSource that CloseDialogAsync completes after popping.
 */
namespace CrossPlatform.UI.Controls
{
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;
    using CrossPlatform.ViewModel;
    using Rg.Plugins.Popup.Pages;
    using Rg.Plugins.Popup.Services;
    using Xamarin.Forms;

    /// <summary>
    /// A button label paired with an arbitrary Id. MessageDialog shows Label in upper case and
    /// hands the same instance back as its result.
    /// </summary>
    public class LabeledCommand
    {
        public string Label { get; set; }

        public object Id { get; set; }

        public LabeledCommand(string label)
        {
            this.Label = label;
        }
    }

    public partial class PopupMenu : PopupPage
    {
        public ObservableCollection<MenuItemViewModel> MenuItems { get; set; }

        public PopupMenu(ObservableCollection<MenuItemViewModel> menuItems, string title = default(string))
        {
            // Set before the binding context and the XAML load, so bindings see the collection at
            // once.
            this.MenuItems = menuItems;

            this.BindingContext = this;

            InitializeComponent();

            if (title != null)
            {
                this.TitleLabel.Text = title;
            }
            else
            {
                this.TitleLabel.IsVisible = false;
            }

            // Every Tapped event from the XAML item view closes the menu.
            this.MenuItemsView.Tapped += async delegate
            {
                await this.CloseDialogAsync();
            };
        }

        TaskCompletionSource<bool> _tcs;

        protected async Task OpenDialogAsync()
        {
            // Here the completion source is created only after the push returns.
            await PopupNavigation.PushAsync(this);
            _tcs = new TaskCompletionSource<bool>();
            await _tcs.Task;
        }

        protected async Task CloseDialogAsync()
        {
            await PopupNavigation.PopAsync(true);
            _tcs?.TrySetResult(true);
        }

        /// <summary>
        /// As an async void method it returns at its first await, so callers cannot await the menu
        /// closing.
        /// </summary>
        public async void ShowAsync()
        {
            await this.OpenDialogAsync();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        protected override Task OnAppearingAnimationEnd()
        {
            return base.OnAppearingAnimationEnd();
        }

        protected override Task OnDisappearingAnimationBegin()
        {
            return base.OnDisappearingAnimationBegin();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled while the close runs.
            CloseDialogAsync();
            return true;
        }

        protected override bool OnBackgroundClicked()
        {
            CloseDialogAsync();
            // The base result decides whether the plug-in also handles the background tap itself.
            return base.OnBackgroundClicked();
        }
    }
}
