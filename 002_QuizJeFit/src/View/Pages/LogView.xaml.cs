/*
 * Compiled XAML page whose binding context is the view model passed to its constructor.
 */
using Xamarin.Forms.Xaml;

namespace QuizJeFit.View.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LogView
    {
        public LogView(object viewModel)
        {
            BindingContext = viewModel;
            InitializeComponent();
        }
    }
}
