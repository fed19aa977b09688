/*
 * Builds the unknown-user page from its markup, with the given view model as its binding source.
 */
using QuizJeFit.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuizJeFit.View.Pages
{
    public partial class UnknownUserPage : ContentPage
    {
        public UnknownUserPage(UnknownUserViewModel viewModel)
        {
            BindingContext = viewModel;

            InitializeComponent();
        }
    }
}
