/*
 * Sets the given view model as binding context before InitializeComponent builds the views from
 * the compiled XAML.
 */
using QuizJeFit.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuizJeFit.View.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivityGroupSelectionPage : ContentPage
    {
        public ActivityGroupSelectionPage(ActivityGroupSelectionViewModel viewModel)
        {
            BindingContext = viewModel;

            InitializeComponent();
        }
    }
}
