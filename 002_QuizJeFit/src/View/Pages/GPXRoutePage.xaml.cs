/*
 * Hosts an ActivityRouteView built from the given view model, replacing any content that
 * InitializeComponent loaded from XAML.
 */
using QuizJeFit.View.Views;
using QuizJeFit.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace QuizJeFit.View.Pages
{
    public partial class GPXRoutePage : ContentPage
    {
        public GPXRoutePage(object viewModel)
        {
            BindingContext = viewModel;
            InitializeComponent();
			Content = new ActivityRouteView(viewModel);
		}
    }
}
