/*
 * Starts the app through AppSession with no user and checks for UnknownUserPage and its e-mail
 * sign-in text, then stores and saves a user in AppRepository and checks that a second start opens
 * ActivitiesPage.
 */
using QuizJeFit.Service;
using QuizJeFit.View.Pages;
using Xamarin.Forms;
using Xunit;

namespace Tests
{
    [Collection("Device")]
    public class AppStartTests
    {
        [Fact]
        public void StartShowsWelcomePageWithoutUserAndLandingPageWithSavedUser()
        {
            var session = AppSession.Start(freshUser: true);
            Assert.IsType<UnknownUserPage>(((NavigationPage)session.App.MainPage).CurrentPage);
            Assert.Contains("Aanmelden met e-mailadres", session.Screen);

            // The user is saved before the restart, so the second start must find it and go
            // straight to ActivitiesPage.
            AppRepository.Instance.Model.User = new QuizJeFit.Model.User { UserId = "1", FirstName = "Tessa", EmailAddress = "tester.one@mail.example" };
            AppRepository.Instance.SaveModel();

            session = AppSession.Start(freshUser: false);
            Assert.IsType<ActivitiesPage>(((NavigationPage)session.App.MainPage).CurrentPage);
        }
    }
}
