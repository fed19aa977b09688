/*
 * Xamarin.Forms page whose compiled XAML binds to a caller-supplied view model.
 */
using CrossPlatform.Helpers;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuizJeFit.View.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectOrganiserPage : ContentPage
    {
        public SelectOrganiserPage(object viewModel)
        {
            // Any object is accepted, and the XAML bindings resolve against it.
            this.BindingContext = viewModel;

            this.InitializeComponent();
        }
    }
}
