/*
 * Takes its view model from the caller and binds to it before the compiled XAML builds the page's
 * views.
 */
using QuizJeFit.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuizJeFit.View.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SendMessagePage : ContentPage
    {
        public SendMessagePage(SendMessageViewModel viewModel)
        {
            BindingContext = viewModel;

            InitializeComponent();
        }
    }
}
