/*
 * Shows a popup dialog with a title, an optional content view and up to two buttons, and lets the
 * caller await which button closed it. ShowAsync copies the styling properties onto the XAML
 * parts, then OpenDialogAsync pushes the page on the popup stack and waits on _tcs. The button
 * handlers set Result and call CloseDialogAsync, which pops the page and completes _tcs, so
 * ShowAsync can return Result. The back button and background taps close the dialog without
 * changing Result.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;

namespace CrossPlatform.UI.Controls
{
    public partial class ContentDialog : PopupPage
    {
        public enum ContentDialogResult
        {
            Primary, Secondary, Content
        }

        /// <summary>
        /// The style properties below are read only in ShowAsync, so a change made while the dialog
        /// is open has no effect until the next showing.
        /// </summary>
        public static readonly BindableProperty PrimaryButtonTextProperty = BindableProperty.Create(nameof(PrimaryButtonText), typeof(string), typeof(ContentDialog), null, BindingMode.TwoWay);
        public static readonly BindableProperty SecondaryButtonTextProperty = BindableProperty.Create(nameof(SecondaryButtonText), typeof(string), typeof(ContentDialog), null, BindingMode.TwoWay);
        public static readonly BindableProperty DialogBorderColorProperty = BindableProperty.Create(nameof(DialogBorderColor), typeof(Color), typeof(ContentDialog), Color.White, BindingMode.TwoWay);
        public static readonly BindableProperty DialogBorderRadiusProperty = BindableProperty.Create(nameof(DialogBorderRadius), typeof(float), typeof(ContentDialog), 0f, BindingMode.TwoWay);
        public static readonly BindableProperty DialogBackgroundColorProperty = BindableProperty.Create(nameof(DialogBackgroundColor), typeof(Color), typeof(ContentDialog), Color.White, BindingMode.TwoWay);
        public static readonly BindableProperty DialogTitleColorProperty = BindableProperty.Create(nameof(DialogTitleColor), typeof(Color), typeof(ContentDialog), Color.FromHex("#000000"), BindingMode.TwoWay);
        public static readonly BindableProperty DialogButtonBackgroundColorProperty = BindableProperty.Create(nameof(DialogButtonBackgroundColor), typeof(Color), typeof(ContentDialog), Color.Transparent, BindingMode.TwoWay);
        public static readonly BindableProperty DialogButtonTextColorProperty = BindableProperty.Create(nameof(DialogButtonTextColor), typeof(Color), typeof(ContentDialog), Color.FromHex("#009688"), BindingMode.TwoWay);
        /// <summary>
        /// OnViewChanged runs only when a different value is set, so the default ContentView is
        /// never inserted into the layout.
        /// </summary>
        public static readonly BindableProperty ViewProperty = BindableProperty.Create(nameof(View), typeof(View), typeof(ContentDialog), new ContentView(), BindingMode.TwoWay,
                                                                                       propertyChanged: OnViewChanged);

        /// <summary>
        /// OpenDialogAsync creates a new one for each showing and CloseDialogAsync completes it;
        /// ShowAsync stays suspended until that happens.
        /// </summary>
        TaskCompletionSource<bool> _tcs;

        public string PrimaryButtonText
        {
            get => (string)GetValue(PrimaryButtonTextProperty);
            set => SetValue(PrimaryButtonTextProperty, value);
        }
        public string SecondaryButtonText
        {
            get => (string)GetValue(SecondaryButtonTextProperty);
            set => SetValue(SecondaryButtonTextProperty, value);
        }
        public Color DialogBorderColor
        {
            get => (Color)GetValue(DialogBorderColorProperty);
            set => SetValue(DialogBorderColorProperty, value);
        }
        public float DialogBorderRadius
        {
            get => (float)GetValue(DialogBorderRadiusProperty);
            set => SetValue(DialogBorderRadiusProperty, value);
        }
        public Color DialogBackgroundColor
        {
            get => (Color)GetValue(DialogBackgroundColorProperty);
            set => SetValue(DialogBackgroundColorProperty, value);
        }
        public Color DialogTitleColor
        {
            get => (Color)GetValue(DialogTitleColorProperty);
            set => SetValue(DialogTitleColorProperty, value);
        }
        public Color DialogButtonBackgroundColor
        {
            get => (Color)GetValue(DialogButtonBackgroundColorProperty);
            set => SetValue(DialogButtonBackgroundColorProperty, value);
        }
        public Color DialogButtonTextColor
        {
            get => (Color)GetValue(DialogButtonTextColorProperty);
            set => SetValue(DialogButtonTextColorProperty, value);
        }
        public View View
        {
            get => (View)GetValue(ViewProperty);
            set => SetValue(ViewProperty, value);
        }
        /// <summary>
        /// Takes the previous view out and forwards to ViewAssigned; the cast with ?. ignores any
        /// bindable that is not a ContentDialog.
        /// </summary>
        public static new void OnViewChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var self = bindable as ContentDialog;
            self?.ContentStackLayout.Children.Remove(oldValue as View);
            self?.ViewAssigned();
        }

        /// <summary>
        /// The protected setter lets subclasses choose the outcome before calling CloseDialogAsync.
        /// </summary>
        public ContentDialogResult Result
        {
            get;
            protected set;
        }

        public ContentDialog()
        {
            InitializeComponent();
        }

        public async Task<ContentDialogResult> ShowAsync()
        {
            // This is the default outcome: closing by the back button or a background tap leaves
            // Result unchanged, so ShowAsync returns Secondary.
            Result = ContentDialogResult.Secondary;

            // The content width leaves 48 units of the scaled screen width unused; for example, a
            // 360-wide screen gives 312.
            var screenSize = Device.Info.ScaledScreenSize;
            ContentStackLayout.WidthRequest = screenSize.Width - 48;    // 48dp for Narrow screens (Material Design 2)
            DialogFrame.CornerRadius = DialogBorderRadius;
            DialogFrame.BackgroundColor = DialogBackgroundColor;
            // Copies the page's own WidthRequest, which stays at the Xamarin.Forms default of -1
            // (no request) unless the caller sets it.
            DialogFrame.WidthRequest = WidthRequest;

            TitleLabel.TextColor = DialogTitleColor;
            TitleLabel.FontSize = 18;
            // Title comes from Page; a null or empty title hides the label.
            TitleLabel.IsVisible = !string.IsNullOrEmpty(Title);

            PrimaryBttn.BackgroundColor = SecondaryBttn.BackgroundColor = DialogButtonBackgroundColor;
            PrimaryBttn.TextColor = SecondaryBttn.TextColor = DialogButtonTextColor;
            PrimaryBttn.FontFamily = SecondaryBttn.FontFamily = Device.RuntimePlatform == Device.iOS ? "HelveticaNeue-Medium" : "sans-serif-medium";
            // A button with null or empty text is hidden; if neither text is set, only the back
            // button and background taps can close the dialog.
            PrimaryBttn.IsVisible = !string.IsNullOrEmpty(PrimaryButtonText);
            SecondaryBttn.IsVisible = !string.IsNullOrEmpty(SecondaryButtonText);

            // Returns only after CloseDialogAsync has completed _tcs.
            await OpenDialogAsync();

            return Result;
        }

        protected async Task OpenDialogAsync()
        {
            // _tcs is created before the page is pushed, so a close during the push animation
            // completes it; it is awaited until one of the close paths completes it.
            _tcs = new TaskCompletionSource<bool>();
            await PopupNavigation.PushAsync(this, true);
            await _tcs.Task;
        }
        protected async Task CloseDialogAsync()
        {
            await PopupNavigation.PopAsync(true);
            // TrySetResult, unlike SetResult, does not throw when the task has already completed,
            // so a second close path does not fault here.
            _tcs?.TrySetResult(true);
        }

        private void ViewAssigned()
        {
            // Inserting at index 0 puts the view before the layout's existing children.
            ContentStackLayout.Children.Insert(0, View);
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
            // The call is not awaited; returning true stops the default back handling, so the
            // dialog closes through CloseDialogAsync and ShowAsync is released.
            CloseDialogAsync();
            return true;
        }
        protected override bool OnBackgroundClicked()
        {
            // Closes with the current Result, which is Secondary unless a button handler changed
            // it. The dialog closes itself, so the plug-in is told not to remove it again.
            CloseDialogAsync();
            return false;
        }

        protected async void OnPrimaryClicked(object sender, EventArgs args)
        {
            // Result must be set before closing, because completing _tcs lets ShowAsync read it at
            // once.
            Result = ContentDialogResult.Primary;
            await CloseDialogAsync();
        }
        protected async void OnSecondaryClicked(object sender, EventArgs args)
        {
            Result = ContentDialogResult.Secondary;
            await CloseDialogAsync();
        }
    }
}
