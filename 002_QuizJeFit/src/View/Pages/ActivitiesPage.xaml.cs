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
    }
}
