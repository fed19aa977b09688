/*
 * Page code-behind that binds its layout to the MeViewModel it is given.
 */
using QuizJeFit.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuizJeFit.View.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]

	public partial class MePage : ContentPage
	{
		public MePage(MeViewModel ViewModel)
		{
			// Set before InitializeComponent, so the bindings in the markup resolve at once.
			BindingContext = ViewModel;

			InitializeComponent();
		}
	}
}
