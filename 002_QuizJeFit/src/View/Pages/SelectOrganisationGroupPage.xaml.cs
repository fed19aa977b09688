/*
 * Shows a Xamarin.Forms page whose XAML bindings resolve against whatever view model object the
 * caller passes in.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace QuizJeFit.View.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectOrganisationGroupPage : ContentPage
    {
        public SelectOrganisationGroupPage (object viewModel)
        {
            // Set before InitializeComponent so the XAML elements inherit this context as soon as
            // they are created.
            BindingContext = viewModel;
            InitializeComponent ();
        }

        void OnSearchEntryCompleted(object sender, EventArgs e)
        {
        }
    }
}
