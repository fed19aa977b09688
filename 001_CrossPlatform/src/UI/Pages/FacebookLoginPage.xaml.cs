using CrossPlatform.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CrossPlatform.UI.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FacebookLoginPage : ContentPage
    {
        public FacebookLoginPage(FacebookLoginViewModel viewModel)
        {
            this.BindingContext = viewModel;

            InitializeComponent();
        }

        private void OnWebViewNavigating(object sender, WebNavigatingEventArgs e)
        {
            // The redirect that carries the access token is not loaded.
            e.Cancel = (BindingContext as FacebookLoginViewModel).OnNavigating(e.Url);
        }
    }
}
