/*
 * Shows a message popup with an optional title and a row of buttons built from LabeledCommand
 * objects, and returns the chosen command. A caller picks a constructor, fills Commands,
 * optionally sets DefaultCommandIndex and CancelCommandIndex, then awaits ShowAsync. ShowAsync
 * builds one button per command, presets Result to the default command, pushes the page and waits
 * until CloseDialogAsync completes the TaskCompletionSource. A button click, the back button or a
 * background tap stores its command in Result before closing, so the awaited value is the last one
 * stored.
 */
namespace CrossPlatform.UI.Controls
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Rg.Plugins.Popup.Pages;
    using Rg.Plugins.Popup.Services;
    using Xamarin.Forms;

    /// <summary>
    /// A bag of settings read only by the style-taking constructor. Each value is copied onto
    /// controls or fields there, so later edits to the object have no effect on a built dialog.
    /// </summary>
    public class MessageDialogStyle
    {
        public Color BackgroundColor { get; set; }

        public Color TextColor { get; set; }

        public Color ButtonBackgroundColor { get; set; }

        public Color ButtonTextColor { get; set; }

        public float BorderRadius { get; set; }

        public Color BorderColor { get; set; }

        public int WidthRequest { get; set; }
    }

    public partial class MessageDialog : PopupPage
    {
        public LabeledCommand Result { get; private set; }

        public string Message { get; private set; }

        /// <summary>
        /// The index into Commands used as Result until something else is chosen. It defaults to 0,
        /// so ShowAsync with an empty Commands list throws ArgumentOutOfRangeException.
        /// </summary>
        public int DefaultCommandIndex { get; set; }

        /// <summary>
        /// The index into Commands returned on a back press or background tap. It must be valid
        /// when either of those happens.
        /// </summary>
        public int CancelCommandIndex { get; set; }

        /// <summary>
        /// Callers add to this list through Commands. It is read only when ShowAsync builds the
        /// buttons, so commands added afterwards get no button.
        /// </summary>
        IList<LabeledCommand> _commands = new List<LabeledCommand>();

        public IList<LabeledCommand> Commands
        {
            get
            {
                return _commands;
            }
        }

        Color _buttonBackgroundColor;
        Color _buttonTextColor;

        public MessageDialog(string message, string title = default(string), string defaultAcceptCommandText = default(string), MessageDialogStyle style = default(MessageDialogStyle))
        {
            // The page binds to itself before the XAML loads, so bindings such as Message resolve
            // against this instance.
            this.BindingContext = this;

            this.Message = message;

            // InitializeComponent must run before any named control such as TitleLabel is touched.
            InitializeComponent();

            if (title != null)
            {
                this.TitleLabel.Text = title;
            }
            else
            {
                this.TitleLabel.IsVisible = false;
            }

            // Without a style: corner radius 0, a white frame 300 wide, black text, transparent
            // buttons and dark blue button text (0,66,117).
            this.DialogFrame.CornerRadius = style == null ? 0 : style.BorderRadius;

            this.DialogFrame.BackgroundColor = style == null ? Color.White : style.BackgroundColor;
            this.DialogFrame.WidthRequest = style == null ? 300 : style.WidthRequest;
            this.TitleLabel.TextColor = style == null ? Color.Black : style.TextColor;
            this.MessageLabel.TextColor = style == null ? Color.Black : style.TextColor;
            // Button colors are kept in fields because the buttons do not exist until ShowAsync.
            _buttonBackgroundColor = style == null ? Color.Transparent : style.ButtonBackgroundColor;
            _buttonTextColor = style == null ? Color.FromRgb(0, 66, 117) : style.ButtonTextColor;

            if (defaultAcceptCommandText != null)
            {
                // The accept command is added first, so it sits at index 0 and matches the default
                // DefaultCommandIndex.
                Commands.Add(new LabeledCommand(defaultAcceptCommandText) { Id = 0 });
            }
        }

        /// <summary>
        /// Here a default(Color) argument means "not given". This constructor colors
        /// ContentStackLayout rather than DialogFrame and leaves the radius and width as the XAML
        /// sets them.
        /// </summary>
        public MessageDialog(string message, string title = default(string), string defaultAcceptCommandText = default(string), Color backgroundColor = default(Color), Color textColor = default(Color), Color buttonBackgroundColor = default(Color), Color buttonTextColor = default(Color))
        {
            this.BindingContext = this;

            this.Message = message;

            InitializeComponent();

            if (title != null)
            {
                this.TitleLabel.Text = title;
            }
            else
            {
                this.TitleLabel.IsVisible = false;
            }

            this.ContentStackLayout.BackgroundColor = backgroundColor == default(Color) ? Color.White : backgroundColor;
            this.TitleLabel.TextColor = textColor == default(Color) ? Color.Black : textColor;
            this.MessageLabel.TextColor = textColor == default(Color) ? Color.Black : textColor;
            this._buttonBackgroundColor = buttonBackgroundColor;
            // Stored unchanged. ShowAsync substitutes a fallback when either is still
            // default(Color).
            this._buttonTextColor = buttonTextColor;

            if (defaultAcceptCommandText != null)
            {
                Commands.Add(new LabeledCommand(defaultAcceptCommandText) { Id = 0 });
            }
        }

        TaskCompletionSource<bool> _tcs;

        protected async Task OpenDialogAsync()
        {
            _tcs = new TaskCompletionSource<bool>();
            await PopupNavigation.PushAsync(this);
            await _tcs.Task;
        }

        protected async Task CloseDialogAsync()
        {
            await PopupNavigation.PopAsync(true);
            _tcs?.TrySetResult(true);
        }

        public async Task<LabeledCommand> ShowAsync()
        {
            // Add buttons
            foreach (var command in Commands)
            {
                var button = new Button();
                button.BindingContext = command;
                button.Text = command.Label.ToUpper();
                // The cast applies to CornerRadius before integer division, so a radius of 10
                // gives 10 / 4 = 2.
                button.BorderRadius = (int)this.DialogFrame.CornerRadius / 4;
                button.BorderWidth = 1;
                // The border takes the button fill color, so it blends into the button, and both
                // fall back to transparent.
                button.BorderColor = _buttonBackgroundColor != default(Color) ? _buttonBackgroundColor : Color.Transparent;
                button.TextColor = _buttonTextColor != default(Color) ? _buttonTextColor : Color.FromRgb(0, 66, 117);
                button.BackgroundColor = _buttonBackgroundColor != default(Color) ? _buttonBackgroundColor : Color.Transparent;
                // Each button carries its command as BindingContext so the shared handler can tell
                // which one was pressed.
                button.Clicked += Bttn_Clicked;
                this.ButtonsPanel.Children.Add(button);
            }

            // Preset so the awaited value is the default command unless a click, back press or
            // background tap replaces it.
            Result = Commands[DefaultCommandIndex];
            await this.OpenDialogAsync();
            return Result;
        }

        private async void Bttn_Clicked(object sender, System.EventArgs e)
        {
            // The command is recovered from the BindingContext that ShowAsync set on the button.
            Result = ((Button)sender).BindingContext as LabeledCommand;
            await this.CloseDialogAsync();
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
            // Result is set before closing so the awaiting ShowAsync returns the cancel command.
            Result = Commands[CancelCommandIndex];
            CloseDialogAsync();
            return true;
        }

        protected override bool OnBackgroundClicked()
        {
            // The dialog closes itself, so the plug-in is told not to remove it again.
            Result = Commands[CancelCommandIndex];
            CloseDialogAsync();
            return false;
        }
    }
}
