/*
 * Drives the app's account flows the way a user would, by tapping and typing on labelled screen
 * elements through an AppSession, then checks both the screen text and the user held in
 * AppRepository's model. Each test starts its own session, mostly with a fresh user so no saved
 * login carries over. Starting again with freshUser false checks what survives a restart. Register
 * only fills the credential fields, so the caller must already be on the registration page with
 * the names typed.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using CrossPlatform.UI.Pages;
using QuizJeFit.Model;
using QuizJeFit.Service;
using QuizJeFit.View.Pages;
using Xamarin.Forms;
using Xunit;

namespace Tests
{
    /// <summary>
    /// xUnit runs tests of one collection one after another, so tests sharing the in-process
    /// device, the static repository and ApiClient.ApiUrl never overlap.
    /// </summary>
    [Collection("Device")]
    public class AccountTests
    {
        /// <summary>
        /// The name fields keep their text between attempts, so each retry only retypes the e-mail
        /// and both password fields before tapping the button.
        /// </summary>
        static void Register(AppSession s, string email, string password, string repeated)
        {
            s.Type("Je e-mailadres", email);
            s.Type("Je wachtwoord", password);
            s.Type("Herhaal je wachtwoord", repeated);
            s.Tap("Registreren");
        }

        [Fact]
        public void RegisterWithEmailShowsEachRefusalThenOpensLandingPage()
        {
            var s = AppSession.Start(freshUser: true);
            // A new address on each run, so the last registration is not refused as already in use
            // by an earlier run against the same server.
            var email = "anna." + Guid.NewGuid().ToString("N") + "@mail.example";
            s.Tap("Nieuw account maken");
            s.Type("Je voornaam", "Anna");
            s.Type("Je familienaam", "Smit");

            // Refusals are tried in turn: passwords that differ, an address the server already
            // has, then a password under six characters; each dialog is closed with Sluiten before
            // the next try.
            Register(s, email, "geheim12", "geheim13");
            Assert.Contains("De 2 ingevoerde wachtwoorden zijn verschillend!", s.Screen);
            s.Tap("Sluiten");
            Register(s, "tester.two@mail.example", "geheim12", "geheim12");
            Assert.Contains("Het opgegeven e-mailadres is al in gebruik.", s.Screen);
            s.Tap("Sluiten");
            Register(s, email, "ab", "ab");
            Assert.Contains("minstens 6 karakters", s.Screen);
            // Three refusals must not have stored any user in the model.
            Assert.Null(AppRepository.Instance.Model.User);
            s.Tap("Sluiten");

            // Only now do all fields pass, and the app moves on to the landing page.
            Register(s, email, "geheim12", "geheim12");
            Assert.IsType<ActivitiesPage>(s.Current);
            var user = AppRepository.Instance.Model.User;
            Assert.Equal(new[] { "Anna", "Smit", email }, new[] { user.FirstName, user.LastName, user.EmailAddress });
            // The user id comes from the server, so an empty one would mean the registration reply
            // was not read.
            Assert.False(string.IsNullOrEmpty(user.UserId));
        }

        [Fact]
        public void LogInWithEmailRefusesWrongPasswordThenKeepsUserOverRestart()
        {
            var s = AppSession.Start(freshUser: true);
            // A wrong password must leave the model without a user.
            s.LogInWithEmail("tester.one@mail.example", "welkom2");
            Assert.Contains("Het opgegeven e-mailadres of wachtwoord is niet juist.", s.Screen);
            Assert.Null(AppRepository.Instance.Model.User);
            s.Tap("Sluiten");

            // The e-mail field still holds its text after the dialog, so only the password is
            // retyped.
            s.Type("Je wachtwoord", "welkom1");
            s.Tap("knop: Aanmelden");
            Assert.IsType<ActivitiesPage>(s.Current);
            Assert.Equal("Tester", AppRepository.Instance.Model.User.FirstName);

            // A restart that keeps the settings folder must load the saved user and open straight
            // on the landing page.
            s = AppSession.Start(freshUser: false);
            Assert.IsType<ActivitiesPage>(s.Current);
            Assert.Equal("tester.one@mail.example", AppRepository.Instance.Model.User.EmailAddress);
        }

        [Fact]
        public void LogInWithFacebookGoesThroughSignInAndClosesLoginPage()
        {
            var s = AppSession.Start(freshUser: true);
            s.Tap("Aanmelden via Facebook");

            // The whole navigation stack is checked, not just the top page, so the Facebook login
            // page is shown to be removed rather than covered.
            var navigation = (NavigationPage)s.App.MainPage;
            Assert.IsType<ActivitiesPage>(navigation.CurrentPage);
            Assert.DoesNotContain(navigation.Navigation.NavigationStack, p => p is FacebookLoginPage);
            var user = AppRepository.Instance.Model.User;
            Assert.Equal(User.UserAccountType.FacebookAccount, user.AccountType);
            Assert.Equal(new[] { "Fenna", "Bakker", "fenna.bakker@mail.example" }, new[] { user.FirstName, user.LastName, user.EmailAddress });
        }

        [Fact]
        public void TermsPrivacyAndFaqShowTheServersPages()
        {
            var s = AppSession.Start(freshUser: true);
            s.Tap("Gebruiksvoorwaarden");
            // The screen shows the page's server path as well as its text, so both the request and
            // the loaded content are checked.
            Assert.Contains("/Home/TermsOfUseApp", s.Screen);
            Assert.Contains("Je gebruikt de app op eigen risico.", s.Screen);
            s.Do("back");
            s.Tap("Privacybeleid");
            Assert.Contains("/Home/PrivacyStatementApp", s.Screen);
            Assert.Contains("Privacyverklaring", s.Screen);
            s.Do("back");

            // Help and feedback is only reached after logging in, through the Meer menu.
            s.LogInWithEmail("tester.one@mail.example", "welkom1");
            s.Tap("Meer");
            s.TapItem("Help en feedback");
            Assert.Contains("/Home/FAQApp", s.Screen);
            Assert.Contains("Veelgestelde vragen", s.Screen);
        }

        [Fact]
        public void MyAccountLogsOutAndDeletesAccountOnlyWithRightPassword()
        {
            var s = AppSession.Start(freshUser: true);
            var email = "bert." + Guid.NewGuid().ToString("N") + "@mail.example";
            s.Tap("Nieuw account maken");
            s.Type("Je voornaam", "Bert");
            s.Type("Je familienaam", "Jansen");
            Register(s, email, "geheim12", "geheim12");
            s.Tap("Meer");
            s.TapItem("Instellingen");
            s.Tap("Mijn account");

            // Logging out returns to UnknownUserPage and clears the model's user; the restart
            // below shows the logout was saved too.
            s.Tap("Afmelden");
            Assert.IsType<UnknownUserPage>(s.Current);
            Assert.Null(AppRepository.Instance.Model.User);
            s = AppSession.Start(freshUser: false);
            Assert.IsType<UnknownUserPage>(s.Current);
            s.LogInWithEmail(email, "geheim12");
            s.Tap("Meer");
            s.TapItem("Instellingen");
            s.Tap("Mijn account");
            // Deleting asks first for a confirmation, then for the password; an empty password is
            // refused and Opnieuw reopens the prompt.
            s.Tap("Account verwijderen");
            s.Tap("knop: Verwijderen");
            s.Tap("Ga verder");
            Assert.Contains("Je moet een wachtwoord ingeven", s.Screen);
            s.Tap("Opnieuw");
            s.Type("Je wachtwoord", "fout123");
            s.Tap("Ga verder");
            Assert.Contains("Het opgegeven wachtwoord is niet juist.", s.Screen);
            s.Tap("Sluiten");
            // After a wrong password the account and the logged-in user are both kept.
            Assert.NotNull(AppRepository.Instance.Model.User);

            s.Tap("Account verwijderen");
            s.Tap("knop: Verwijderen");
            s.Type("Je wachtwoord", "geheim12");
            s.Tap("Ga verder");
            Assert.IsType<UnknownUserPage>(s.Current);
            Assert.Null(AppRepository.Instance.Model.User);
            // Once deleted, the account can no longer log in, so the model stays without a user.
            s.LogInWithEmail(email, "geheim12");
            Assert.Null(AppRepository.Instance.Model.User);
        }
    }
}
