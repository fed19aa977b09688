/*
 * Binds the page to the view model it is given, ahead of building the views from its compiled
 * XAML.
 */
using QuizJeFit.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuizJeFit.View.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
        public SettingsPage(SettingsViewModel viewModel)
        {
            BindingContext = viewModel;

            InitializeComponent();
        }
    }
}
