/*
 * Page code-behind that binds its layout to the NewActivityGroupViewModel passed in.
 */
using QuizJeFit.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuizJeFit.View.Pages
{
	public partial class NewActivityGroupPage : ContentPage
	{
		public NewActivityGroupPage(NewActivityGroupViewModel vm)
		{
			BindingContext = vm;
			InitializeComponent();
		}
	}
}
