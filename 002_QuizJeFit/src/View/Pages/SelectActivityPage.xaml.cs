/*
 * Xamarin.Forms page whose XAML bindings resolve against any view model object the caller passes
 * in.
 */
using QuizJeFit.Converter;
using Xamarin.Forms;

namespace QuizJeFit.View.Pages
{
    public partial class SelectActivityPage : ContentPage
    {
        public SelectActivityPage(object viewModel)
        {
            // Set before InitializeComponent, so elements created from XAML inherit this context.
            BindingContext = viewModel;

            InitializeComponent();
        }
    }
}
