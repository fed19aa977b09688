/*
 * Shows an ActivityRouteView over the page's view model and relays the page's appear and disappear
 * calls to that view.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using QuizJeFit.View.Views;

namespace QuizJeFit.View.Pages
{
    public partial class ActivityRoutePage : ContentPage
    {
        public ActivityRoutePage(object viewModel)
		{
            BindingContext = viewModel;

			InitializeComponent();

			// This is set after InitializeComponent, so it replaces any content loaded from XAML.
			Content = new ActivityRouteView(viewModel);
		}

		public void PageHasAppeared()
		{
			(Content as ActivityRouteView).OnAppearing();
		}

		public void PageHasDisappeared()
		{
			(Content as ActivityRouteView).OnDisappearing();
		}
	}
}
