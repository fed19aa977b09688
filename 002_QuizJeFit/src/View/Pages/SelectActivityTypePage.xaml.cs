/*
 * Xamarin.Forms page compiled from XAML that binds its controls to whatever view model object the
 * caller passes in.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuizJeFit.View.Pages
{
    [XamlCompilation( XamlCompilationOptions.Compile )]
    public partial class SelectActivityTypePage : ContentPage
    {
        public SelectActivityTypePage( object viewModel )
        {
            // Assigned before InitializeComponent, so XAML bindings resolve against this object as
            // soon as they are created.
            BindingContext = viewModel;

            InitializeComponent();
        }
    }
}
