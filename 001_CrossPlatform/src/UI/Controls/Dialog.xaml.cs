/*
 * A popup page that hosts a caller-supplied view and lets code await it while it is open.
 * OpenDialogAsync pushes the page onto the popup stack and then waits on a TaskCompletionSource.
 * CloseDialogAsync pops the page and completes that source, so the awaiting caller resumes only
 * after the popup is gone. The back button and background taps both close through the same method.
 */
namespace CrossPlatform.UI.Controls
{
    using System.Threading.Tasks;
    using Rg.Plugins.Popup.Pages;
    using Rg.Plugins.Popup.Services;
    using Xamarin.Forms;

    public partial class Dialog : PopupPage
    {
        /// <summary>
        /// The propertyChanged callback runs only when View is assigned, so the default ContentView
        /// is never inserted into the layout.
        /// </summary>
        public static readonly BindableProperty ViewProperty = BindableProperty.Create(
            propertyName: "View",
            returnType: typeof(View),
            declaringType: typeof(Dialog),
            defaultValue: new ContentView { },
            defaultValueCreator: null,
            validateValue: null,
            propertyChanged: OnViewChanged,
            propertyChanging: null,
            coerceValue: null);

        public View View
        {
            get { return (View)GetValue(ViewProperty); }
            set { SetValue(ViewProperty, value); }
        }

        public static void OnViewChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is Dialog dialog)
            {
                dialog.ViewAssigned();
            }
        }

        TaskCompletionSource<bool> _tcs;

        protected async Task OpenDialogAsync()
        {
            // The completion source is created before the push, so a close that happens during the
            // push still finds it.
            _tcs = new TaskCompletionSource<bool>();
            await PopupNavigation.PushAsync(this);
            await _tcs.Task;
        }

        protected async Task CloseDialogAsync()
        {
            await PopupNavigation.PopAsync(true);
            // A null check covers a close without an open, and TrySetResult makes repeated closes
            // harmless.
            _tcs?.TrySetResult(true);
        }

        public Dialog()
        {
            InitializeComponent();
        }

        private void ViewAssigned()
        {
            // The view goes in at position 1, after the first child declared in XAML. The layout
            // therefore needs at least one child, and each assignment adds a view without removing
            // the previous one.
            ContentStackLayout.Children.Insert(1, this.View);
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
            // Close is started without awaiting it. Returning true marks the back press as
            // handled.
            CloseDialogAsync();
            return true;
        }

        protected override bool OnBackgroundClicked()
        {
            // The dialog closes itself, so the plug-in is told not to remove it again.
            CloseDialogAsync();
            return false;
        }
    }
}
