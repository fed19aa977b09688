using QuizJeFit.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuizJeFit.View.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivitiesPage : ContentPage
    {
        public ActivitiesPage(ActivitiesViewModel viewModel)
        {
            BindingContext = viewModel;

            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The scores of the activities are not notified: bind again to show them as they are now
            object viewModel = BindingContext;
            BindingContext = null;
            BindingContext = viewModel;
        }
    }
}
