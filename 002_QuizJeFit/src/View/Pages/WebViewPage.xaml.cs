/*
 * Shows a web page titled from the view model, loading the view model's source path joined with a
 * slash onto the API client's base URL.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using QuizJeFit.Model;
using QuizJeFit.ViewModel;

namespace QuizJeFit.View.Pages
{
    public partial class WebViewPage : ContentPage
    {
        public WebViewPage(WebViewViewModel viewModel)
        {
            InitializeComponent();

            Title = viewModel.Title;
            WebViewCtrl.Source = string.Format("{0}/{1}", QuizJeFit.Service.ApiClient.ApiUrl, viewModel.Source);
        }
    }
}
