/*
 * Drives the sign-in screens: a chooser for users who are not signed in, email login, registration
 * and a Facebook login flow. The chooser's commands only navigate, each dispatching an
 * OpenContentPageEvent with a new view model and page history kept. The login and registration
 * view models call UserManagement and open the landing page on success; otherwise they show the
 * description of the result in an error dialog. Facebook sign-in has two steps: the chooser
 * listens for the token event of the Facebook view model it created, then fetches the profile,
 * closes that page and signs in with the profile's name, email and id.
 */
using CrossPlatform.ComponentModel;
using CrossPlatform.Command;
using CrossPlatform.Event;
using CrossPlatform.Helpers;
using QuizJeFit.Helpers;
using QuizJeFit.Service;
using CrossPlatform.Services;
using CrossPlatform.UI.Controls;
using CrossPlatform.UI.Pages;
using CrossPlatform.ViewModel;
using QuizJeFit.View.Pages;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using quizjefit.braromex.Models.Api;
using QuizJeFit.Model;

namespace QuizJeFit.ViewModel
{
    /// <summary>
    /// Form for a new email account; the five fields are plain bindable strings and do no
    /// validation of their own.
    /// </summary>
    public class RegistrationViewModel : BindableBase
    {
        private bool _isLoading;
        private TRelayCommand<object> _registerCmd;

        private string _emailAddress;
        private string _password;
        private string _repeatedPassword;
        private string _firstName;
        private string _lastName;


        #region Properties

        public bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value); }
        }

        public string EmailAddress
        {
            get { return _emailAddress; }
            set
            {
                SetProperty(ref _emailAddress, value);
            }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                SetProperty(ref _password, value);
            }
        }

        public string RepeatedPassword
        {
            get { return _repeatedPassword; }
            set
            {
                SetProperty(ref _repeatedPassword, value);
            }
        }

        public string FirstName
        {
            get { return _firstName; }
            set
            {
                SetProperty(ref _firstName, value);
            }
        }

        public string LastName
        {
            get { return _lastName; }
            set
            {
                SetProperty(ref _lastName, value);
            }
        }

        public ICommand RegisterCmd
        {
            get
            {
                if (_registerCmd == null)
                {
                    // The password and its repetition are compared with string equality, which is
                    // ordinal and case-sensitive; two nulls count as equal. For example, "Abc1"
                    // against "abc1" gives the mismatch dialog and sends no request. The server is
                    // only contacted on a match.
                    _registerCmd = new TRelayCommand<object>(async (o) =>
                    {
                        if (Password == RepeatedPassword)
                        {
                            IsLoading = true;
                            var registerResult = await UserManagement.RegisterUserAsync(EmailAddress, Password, FirstName, LastName);
                            IsLoading = false;

                            // Every result other than IsRegistered is turned into text by
                            // RegistrationResultToDescription and shown; the user stays on the
                            // form.
                            if (registerResult.RegistrationResult == ApiUserRegistrationResult.IsRegistered)
                            {
                                // Open main page
                                LandingPageHelper.OpenLandingPage(this, true);
                            }
                            else
                            {
                                // Registration failed, show message
                                await (new ExtMessageDialog(registerResult.RegistrationResultToDescription(), "Fout", "Sluiten")).ShowAsync();
                            }
                        }
                        else
                        {
                            // Registration failed, show message
                            await(new ExtMessageDialog("De 2 ingevoerde wachtwoorden zijn verschillend!", "Fout", "Sluiten")).ShowAsync();
                        }
                    });
                }

                return _registerCmd;
            }
        }

        #endregion
    }

    /// <summary>
    /// Email and password login form.
    /// </summary>
    public class LoginViewModel : BindableBase
    {
        private bool _isLoading;
        private TRelayCommand<object> _loginCmd;

        private string _emailAddress;
        private string _password;


        #region Properties

        public bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value); }
        }

        public string EmailAddress
        {
            get { return _emailAddress; }
            set
            {
                SetProperty(ref _emailAddress, value);
            }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                SetProperty(ref _password, value);
            }
        }

        public ICommand LoginCmd
        {
            get
            {
                if (_loginCmd == null)
                {
                    _loginCmd = new TRelayCommand<object>(async (o) =>
                    {
                        IsLoading = true;
                        // The account type is EmailAccount, and the three trailing arguments are
                        // passed as null.
                        var loginResult = await UserManagement.LoginUserAsync(User.UserAccountType.EmailAccount, EmailAddress, Password, null, null, null);
                        IsLoading = false;

                        // Only IsLoggedIn opens the landing page; every other result is shown
                        // through LoginResultToDescription.
                        if (loginResult.LoginResult == ApiUserLoginResult.IsLoggedIn)
                        {
                            // Open main page
                            LandingPageHelper.OpenLandingPage(this, true);
                        }
                        else
                        {
                            await (new ExtMessageDialog(loginResult.LoginResultToDescription(), "Fout", "Sluiten")).ShowAsync();
                        }
                    });
                }

                return _loginCmd;
            }
        }

        #endregion
    }

    /// <summary>
    /// Entry screen for users who are not signed in. It opens login, registration, Facebook login
    /// and the two legal web pages, and it finishes the Facebook flow itself.
    /// </summary>
    public class UnknownUserViewModel : BindableBase
    {
        /// <summary>
        /// App id handed to every FacebookLoginViewModel created below.
        /// </summary>
        private const string cFacebookAppId = "YOUR_FACEBOOK_APP_ID";

        private bool _isLoading;

        private TRelayCommand<object> _loginWithEmailAddressCmd;
        private TRelayCommand<object> _loginWithFacebookCmd;
        private TRelayCommand<object> _registerUserCmd;
        private TRelayCommand<object> _showTermsOfServiceCmd;
        private TRelayCommand<object> _showPrivacyPolicyCmd;

        #region Properties

        public bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value); }
        }

        public ICommand LoginWithEmailAddressCmd
        {
            get
            {
                if (_loginWithEmailAddressCmd == null)
                {
                    // Each tap creates a new LoginViewModel, so no form state carries over between
                    // visits.
                    _loginWithEmailAddressCmd = new TRelayCommand<object>((o) =>
                    {
                        LoginViewModel loginViewModel = new LoginViewModel();

                        OpenContentPageEvent openContentPageEvent = new OpenContentPageEvent();
                        openContentPageEvent.ViewType = typeof(LoginPage);
                        openContentPageEvent.ViewModel = loginViewModel;
                        openContentPageEvent.KeepPageHistory = true;

                        ServicesBus.Instance.Events[OpenContentPageEvent.ID].Dispatch(this, openContentPageEvent);
                    });
                }

                return _loginWithEmailAddressCmd;
            }
        }

        public ICommand LoginWithFacebookCmd
        {
            get
            {
                if (_loginWithFacebookCmd == null)
                {
                    // Each tap creates a new Facebook login view model and subscribes this chooser
                    // to its token event; that event is how control returns here after the user
                    // signs in on that page.
                    _loginWithFacebookCmd = new TRelayCommand<object>((o) =>
                    {
                        FacebookLoginViewModel facebookLoginViewModel = new FacebookLoginViewModel(cFacebookAppId, "Login via Facebook");
                        facebookLoginViewModel.AccessTokenGranted += OnFacebookAccessTokenGranted;

                        OpenContentPageEvent openContentPageEvent = new OpenContentPageEvent();
                        openContentPageEvent.ViewType = typeof(FacebookLoginPage);
                        openContentPageEvent.ViewModel = facebookLoginViewModel;
                        openContentPageEvent.KeepPageHistory = true;

                        ServicesBus.Instance.Events[OpenContentPageEvent.ID].Dispatch(this, openContentPageEvent);
                    });
                }

                return _loginWithFacebookCmd;
            }
        }
                
        public ICommand RegisterUserCmd
        {
            get
            {
                if (_registerUserCmd == null)
                {
                    _registerUserCmd = new TRelayCommand<object>((o) =>
                    {
                        RegistrationViewModel registrationViewModel = new RegistrationViewModel();

                        OpenContentPageEvent openContentPageEvent = new OpenContentPageEvent();
                        openContentPageEvent.ViewType = typeof(RegistrationPage);
                        openContentPageEvent.ViewModel = registrationViewModel;
                        openContentPageEvent.KeepPageHistory = true;

                        ServicesBus.Instance.Events[OpenContentPageEvent.ID].Dispatch(this, openContentPageEvent);
                    });
                }

                return _registerUserCmd;
            }
        }

        public ICommand ShowTermsOfServiceCmd
        {
            get
            {
                if (_showTermsOfServiceCmd == null)
                {
                    // Shows the terms of use in WebViewPage; Source is a relative path and Title
                    // is the page heading.
                    _showTermsOfServiceCmd = new TRelayCommand<object>((o) =>
                    {
                        WebViewViewModel webViewViewModel = new WebViewViewModel
                        {
                            Title = "Gebruiksvoorwaarden",
                            Source = "Home/TermsOfUseApp"
                        };

                        OpenContentPageEvent openContentPageEvent = new OpenContentPageEvent();
                        openContentPageEvent.ViewType = typeof(WebViewPage);
                        openContentPageEvent.ViewModel = webViewViewModel;
                        openContentPageEvent.KeepPageHistory = true;

                        ServicesBus.Instance.Events[OpenContentPageEvent.ID].Dispatch(this, openContentPageEvent);
                    });
                }

                return _showTermsOfServiceCmd;
            }
        }

        public ICommand ShowPrivacyPolicyCmd
        {
            get
            {
                if (_showPrivacyPolicyCmd == null)
                {
                    // Same flow as the terms of use, pointing at the privacy statement path.
                    _showPrivacyPolicyCmd = new TRelayCommand<object>((o) =>
                    {
                        WebViewViewModel webViewViewModel = new WebViewViewModel
                        {
                            Title = "Privacybeleid",
                            Source = "Home/PrivacyStatementApp"
                        };

                        OpenContentPageEvent openContentPageEvent = new OpenContentPageEvent();
                        openContentPageEvent.ViewType = typeof(WebViewPage);
                        openContentPageEvent.ViewModel = webViewViewModel;
                        openContentPageEvent.KeepPageHistory = true;

                        ServicesBus.Instance.Events[OpenContentPageEvent.ID].Dispatch(this, openContentPageEvent);
                    });
                }

                return _showPrivacyPolicyCmd;
            }
        }

        #endregion


        #region OnFacebookAccessTokenGranted

        /// <summary>
        /// Runs when the Facebook page grants a token. The steps are: fetch the public profile with
        /// that token, close the Facebook login page, then sign in to the app with the profile's
        /// name, email and id while IsLoading is set. As an async void event handler, it is not
        /// awaited by whoever raises the event.
        /// </summary>
        private async void OnFacebookAccessTokenGranted(object sender, AccessTokenGrantedEventArgs e)
        {
            // Get user's public profile
            FacebookClient.FacebookUserProfile facebookUserProfile = await FacebookClient.GetFacebookProfileAsync(e.AccessToken);

            // Close login page
            CloseContentPageEvent closeContentPageEvent = new CloseContentPageEvent();
            // The close is dispatched after the profile fetch and before the app login, so the
            // login result is shown over this chooser page.
            ServicesBus.Instance.Events[CloseContentPageEvent.ID].Dispatch(this, closeContentPageEvent);

            // Login user
            IsLoading = true;
            var loginResult = await UserManagement.LoginFacebookUserAsync(facebookUserProfile.name, facebookUserProfile.email, facebookUserProfile.id);
            IsLoading = false;

            // Handled the same way as email login: IsLoggedIn opens the landing page, and anything
            // else is shown as an error dialog.
            if (loginResult.LoginResult == ApiUserLoginResult.IsLoggedIn)
            {
                // Open main page
                LandingPageHelper.OpenLandingPage(this, true);
            }
            else
            {
                await (new ExtMessageDialog(loginResult.LoginResultToDescription(), "Fout", "Sluiten")).ShowAsync();
            }
        }

        #endregion
    }
}
