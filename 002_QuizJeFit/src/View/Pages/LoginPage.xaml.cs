/*
 * Binds the login page to its view model and moves keyboard focus to the email entry, both at
 * construction and whenever the page appears while that entry is still empty.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuizJeFit.ViewModel;

namespace QuizJeFit.View.Pages
{
    public partial class LoginPage : ContentPage
    {
        public LoginPage(LoginViewModel viewModel)
        {
            BindingContext = viewModel;

            InitializeComponent();

            EmailAddressEntry.Focus();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (String.IsNullOrEmpty(EmailAddressEntry.Text))
            {
                EmailAddressEntry.Focus();
            }
        }

    }
}
