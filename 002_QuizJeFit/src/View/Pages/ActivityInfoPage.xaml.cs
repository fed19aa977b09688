/*
 * Code-behind for a content page that shows whichever view model it is handed as binding context.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuizJeFit.View.Pages
{
	public partial class ActivityInfoPage : ContentPage
	{
		public ActivityInfoPage ()
		{
			InitializeComponent ();
		}

		public ActivityInfoPage (object viewModel)
		{
			// The binding context is set before InitializeComponent, so the XAML bindings resolve
			// against the supplied view model when the page loads.
			BindingContext = viewModel;
			InitializeComponent ();
		}
	}
}
