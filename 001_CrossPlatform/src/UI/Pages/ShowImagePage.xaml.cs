/*
 * Page code-behind with two constructors: a parameterless one that only loads the XAML, and one
 * that first sets the given view model as binding context.
 */
using CrossPlatform.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CrossPlatform.UI.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShowImagePage : ContentPage
    {
        public ShowImagePage()
        {
            InitializeComponent();
        }

        public ShowImagePage(ShowImageViewModel viewModel)
        {
            this.BindingContext = viewModel;

            InitializeComponent();
        }
    }
}
