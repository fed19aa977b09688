/*
 * Presents a modal choice list: each caption becomes a borderless text button, and the cancel
 * caption is the dialog's primary button. Tapping a caption sets Result to Content, records that
 * button's position in ActionIndex and closes the dialog. While pressed, a caption's text turns
 * grey, and it returns to dark grey on release.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace CrossPlatform.UI.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChooseActionDialog : ContentDialog
    {
        /// <summary>
        /// This stays -1 unless a caption button is tapped, so cancelling leaves it at -1.
        /// </summary>
        public int ActionIndex { get; protected set; } = -1;

        public ChooseActionDialog(string title, string cancelText, params string[] buttonTexts)
            : base()
        {
            Size screenSize = Device.Info.ScaledScreenSize;
            // Uses the screen width in portrait and the height otherwise, less 40. For example, a
            // 360 by 640 portrait screen gives 320.
            MinimumWidthRequest = Device.Info.CurrentOrientation == DeviceOrientation.Portrait
                ? screenSize.Width - 40
                : screenSize.Height - 40;
            DialogTitleColor = Color.FromRgb(16, 16, 16);
            Title = title;
            PrimaryButtonText = cancelText;
            // This must run before the loop, which adds its buttons to ButtonsContainer.
            InitializeComponent();
            foreach (string bttnText in buttonTexts)
            {
                ContentButton bttn = new ContentButton()
                {
                    BorderColor = Color.Transparent,
                    BackgroundColor = Color.Transparent,
                    SelectedBackgroundColor = Color.Transparent,
                    BorderThickness = new Thickness(0),
                    Padding = new Thickness(0, 4, 0, 4)
                };
                // The font size is halfway between the Default and Medium label sizes. For
                // example, 14 and 17 give 15.5.
                double h6 = (Device.GetNamedSize(NamedSize.Default, typeof(Label)) +
                    Device.GetNamedSize(NamedSize.Medium, typeof(Label))) / 2;
                Label lbl = new Label()
                {
                    Text = bttnText,
                    TextColor = Color.FromRgb(48, 48, 48),
                    FontSize = h6
                };
                bttn.Content = lbl;
                bttn.Clicked += Bttn_Clicked;
                bttn.Pressed += Bttn_Pressed;
                bttn.Released += Bttn_Released;
                ButtonsContainer.Children.Add(bttn);
            }
        }

        private void Bttn_Pressed(object sender, System.EventArgs e)
        {
            ((sender as ContentButton).Content as Label).TextColor =
                Color.FromRgb(144, 144, 144);
        }

        private void Bttn_Released(object sender, System.EventArgs e)
        {
            ((sender as ContentButton).Content as Label).TextColor =
                Color.FromRgb(48, 48, 48);
        }

        private async void Bttn_Clicked(object sender, System.EventArgs e)
        {
            Result = ContentDialogResult.Content;
            ContentButton bttn = sender as ContentButton;
            // This is the button's position among the container's children, which matches its
            // caption's place in buttonTexts as long as the container holds only these buttons.
            ActionIndex = ButtonsContainer.Children.IndexOf(bttn);
            await CloseDialogAsync();
        }
    }
}
