/*
 * Code-behind for a content page that only loads its layout defined in XAML.
 */
using Xamarin.Forms;
using QuizJeFit.Model;
using QuizJeFit.View;
using QuizJeFit.View.Pages;


namespace QuizJeFit
{
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();
        }
    }
}
