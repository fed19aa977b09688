/*
 * Page code-behind taking its view model through the constructor; the binding context is set
 * before InitializeComponent so XAML bindings resolve against it at once.
 */
using CrossPlatform.UI.Behaviors;
using CrossPlatform.UI.Converters;
using CrossPlatform.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CrossPlatform.UI.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MorePage : ContentPage
    {
        public MorePage(MorePageViewModel viewModel)
        {
            this.BindingContext = viewModel;

            this.InitializeComponent();
        }
    }
}
