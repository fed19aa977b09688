/*
 * Builds the registration page from its markup, with the given view model as its binding source.
 */
using QuizJeFit.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuizJeFit.View.Pages
{
    public partial class RegistrationPage : ContentPage
    {
        public RegistrationPage(RegistrationViewModel viewModel)
        {
            BindingContext = viewModel;

            InitializeComponent();
        }
    }
}
