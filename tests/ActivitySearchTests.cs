/*
 * Covers how activities are found by type, organiser group, organiser and place, how one is
 * picked, and what the landing page's item menu does with it. Tests move through the search pages
 * with AppSession's helpers and check the navigation stack by page type names, the model's
 * activity logs and the screen text. Requests listens to the platform's HTTP diagnostic events to
 * gather the paths the app calls, so a server call can be checked without anything on screen. One
 * test also posts to the server itself to add a group as another user.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Device;
using QuizJeFit.Model;
using QuizJeFit.Service;
using QuizJeFit.View.Pages;
using QuizJeFit.ViewModel;
using Xamarin.Forms;
using Xunit;

namespace Tests
{
    [Collection("Device")]
    public class ActivitySearchTests
    {
        /// <summary>
        /// Type names of the navigation stack from the root page to the top page.
        /// </summary>
        static string[] Stack(AppSession s)
        {
            return s.App.MainPage.Navigation.NavigationStack.Select(p => p.GetType().Name).ToArray();
        }

        [Fact]
        public void LandingMenuStartsUpdatesAndDeletesAfterConfirming()
        {
            var s = AppSession.NewUser();
            s.PickNear("Utrecht", "Stadsquiz Utrecht");
            // Back from the info page to the landing page, which now lists the picked activity.
            s.Do("back");
            Assert.Contains("Stadsquiz Utrecht", s.Screen);
            var log = AppRepository.Instance.Model.ActivityLogs.Single();

            // not yet started: its info page, then individually into the tabbed page
            s.TapItem("Stadsquiz Utrecht");
            // Not yet activated, so starting opens the info page on top of the landing page.
            s.TapItem("Start activiteit");
            Assert.Equal(new[] { "ActivitiesPage", "ActivityInfoPage" }, Stack(s));
            s.Tap("Start de activiteit");
            s.TapItem("Individueel");
            // Starting individually replaces the info page, so the stack holds two pages, not
            // three.
            Assert.Equal(new[] { "ActivitiesPage", "HomeActivityTabbedPage" }, Stack(s));
            Assert.True(log.IsActivated);
            s.Do("back");
            s.TapItem("Stadsquiz Utrecht");
            // Once activated, the same menu item goes straight to the tabbed page.
            s.TapItem("Start activiteit");
            Assert.Equal(new[] { "ActivitiesPage", "HomeActivityTabbedPage" }, Stack(s));
            s.Do("back");

            // The name is changed only locally, so the update must bring back the server's name.
            log.Activity.Name = "Oude naam";
            s.TapItem("Stadsquiz Utrecht");
            s.TapItem("Update activiteit");
            Assert.Equal("Stadsquiz Utrecht", log.Activity.Name);

            s.TapItem("Stadsquiz Utrecht");
            s.TapItem("Verwijderen");
            // Cancelling the delete keeps the log.
            s.Tap("Annuleren");
            Assert.Single(AppRepository.Instance.Model.ActivityLogs);
            // Requests only listens inside this block, so the gathered paths belong to the delete.
            using (var requests = new Requests())
            {
                s.TapItem("Stadsquiz Utrecht");
                s.TapItem("Verwijderen");
                s.Tap("knop: OK");
                Assert.Empty(AppRepository.Instance.Model.ActivityLogs);
                Assert.Contains("Je hebt nog geen activiteiten", s.Screen);
                // Deleting also tells the server the user quits the activity.
                Assert.Contains(requests.Paths, p => p.EndsWith("/ApiActivity/UserQuitsActivity"));
            }
        }

        [Fact]
        public void FindByTypeGroupOrganiserSkipsOrganisersOfGroupOne()
        {
            var s = AppSession.NewUser();
            s.TapItem("Zoek een activiteit");
            s.TapItem("Activiteit met quizvragen");
            // Only some organiser groups are offered for this activity type.
            Assert.Contains("Openbare overheid", s.Screen);
            Assert.Contains("Onderwijs", s.Screen);
            Assert.DoesNotContain("Verenigingen", s.Screen);

            // For this group the organiser page is skipped and the activities open at once; for
            // the next group the organiser page is shown.
            s.TapItem("Openbare overheid");
            Assert.IsType<SelectActivityPage>(((NavigationPage)s.App.MainPage).CurrentPage);
            Assert.Contains("Gepubliceerd door: Gemeente Utrecht.", s.Screen);
            Assert.Contains("Stadsquiz Utrecht", s.Screen);
            s.Do("back");

            s.TapItem("Onderwijs");
            Assert.IsType<SelectOrganiserPage>(((NavigationPage)s.App.MainPage).CurrentPage);
            s.TapItem("Basisschool De Vonder");
            Assert.Contains("Schoolquiz Zwolle", s.Screen);
            Assert.DoesNotContain("Stadsquiz Utrecht", s.Screen);

            // a type the server has no activities for
            s.Do("back");
            s.Do("back");
            s.Do("back");
            var typeVM = (SelectActivityTypeViewModel)((NavigationPage)s.App.MainPage).CurrentPage.BindingContext;
            // The command runs outside the session's Do, so its message is read with a fresh
            // screenshot.
            UiThread.Instance.Run(() => { typeVM.SelectActivityTypeCmd.Execute("100"); return Task.CompletedTask; });
            Assert.Contains("Er zijn geen activiteiten gevonden voor het type", Program.Screenshot());
        }

        [Fact]
        public void FindWithinRegionOfPlaceOnTypeAndGroupPage()
        {
            var s = AppSession.NewUser();
            s.TapItem("Zoek een activiteit");
            s.Type("Stad, gemeente", "Utrecht");
            var found = new[] { "Wandeling langs de Oudegracht", "Stadsquiz Utrecht", "Fietstocht naar Amelisweerd", "GPX-route Utrechtse Heuvelrug" };
            // The found activities must appear in this order on the screen.
            Assert.Equal(found, found.OrderBy(name => s.Screen.IndexOf(name)));
            Assert.DoesNotContain("Schoolquiz Zwolle", s.Screen);
            s.Do("back");
            s.Type("Stad, gemeente", "Atlantis");
            // An unknown place gives the message with the 25 km radius.
            Assert.Contains("Er zijn geen activiteiten gevonden in de omgeving (+/- 25 km) van Atlantis!", s.Screen);
            s.Tap("Sluiten");

            // After picking a type, only activities of that type are searched near the place.
            s.TapItem("Wandelroute met beschrijvingen");
            s.Type("Stad, gemeente", "Zwolle");
            Assert.Contains("Er zijn geen activiteiten gevonden in de omgeving (+/- 25 km) van Zwolle!", s.Screen);
            s.Tap("Sluiten");
            s.Type("Stad, gemeente", "Amersfoort");
            Assert.Contains("Je koos: Wandelroute met beschrijvingen.", s.Screen);
            Assert.Contains("Wandeling langs de Oudegracht", s.Screen);
            Assert.DoesNotContain("Stadsquiz Utrecht", s.Screen);
        }

        [Fact]
        public void PickWarnsWhenDoneBeforeAndReplacesSearchPages()
        {
            // This account has done the city quiz before, so picking it brings a warning.
            var s = AppSession.LogIn("tester.two@mail.example", "welkom2");
            s.TapItem("Zoek een activiteit");
            s.TapItem("Activiteit met quizvragen");
            s.TapItem("Openbare overheid");
            s.TapItem("Stadsquiz Utrecht");
            Assert.Contains("Je hebt deze activiteit vroeger al eens gedaan", s.Screen);
            // Cancelling adds no log and stays on the activity list.
            s.Tap("Annuleer");
            Assert.Empty(AppRepository.Instance.Model.ActivityLogs);
            Assert.IsType<SelectActivityPage>(((NavigationPage)s.App.MainPage).CurrentPage);

            s.TapItem("Stadsquiz Utrecht");
            // Going on replaces the search pages, leaving the landing page under the info page.
            s.Tap("Ga toch verder");
            Assert.Equal(new[] { "ActivitiesPage", "ActivityInfoPage" }, Stack(s));
            // The new log carries the earlier score.
            Assert.True(AppRepository.Instance.Model.ActivityLogs.Single().TotalScore > 0);

            s.Do("back");
            s.PickNear("Doorn", "GPX-route Utrechtse Heuvelrug");
            Assert.Equal(new[] { "ActivitiesPage", "GPXRoutePage" }, Stack(s));
            // Picking a GPX route opens its own page and adds a second log.
            Assert.Equal(2, AppRepository.Instance.Model.ActivityLogs.Count);
        }

        [Fact]
        public async Task InfoPageJoinsGroupAfterRefusingEmptyAndExistingNames()
        {
            var s = AppSession.NewUser();
            s.PickNear("Utrecht", "Stadsquiz Utrecht");
            Assert.Contains("Loop van de Domtoren naar de Neude", s.Screen);
            Assert.Contains("/img/stadsquiz.png", s.Screen);
            Assert.Contains("puzzle.png", s.Screen);
            s.Tap("Start de activiteit");
            s.TapItem("Als lid van een groep");
            Assert.Contains("Klas 6B", s.Screen);
            Assert.Contains("Team Oranje", s.Screen);

            s.Tap("Nieuwe groep");
            s.Tap("Gereed");
            Assert.Contains("Je moet een naam opgeven.", s.Screen);
            s.Tap("Opnieuw");
            // The existing group is Klas 6B, so a name differing only in case is refused too.
            s.Type("Een naam", "klas 6b");
            s.Tap("Gereed");
            Assert.Contains("De voorgestelde naam bestaat al.", s.Screen);
            s.Tap("Opnieuw");
            // A new name on each run, so it never clashes with groups from earlier runs.
            var mine = "Groep " + Guid.NewGuid().ToString("N").Substring(0, 8);
            s.Type("Een naam", mine);
            s.Tap("Gereed");
            Assert.Contains("Doorgaan als lid van " + mine, s.Screen);

            // a group someone else makes shows after a refresh
            var other = "Groep " + Guid.NewGuid().ToString("N").Substring(0, 8);
            // The server is called straight, with the form fields the app's group request uses, as
            // another user.
            using (var http = new HttpClient())
                (await http.PostAsync(AppSession.Server + "/ApiActivity/NewActivityGroup?token=1", new FormUrlEncodedContent(new Dictionary<string, string>
                    { ["userId"] = "u2", ["activityId"] = "1", ["name"] = other }))).EnsureSuccessStatusCode();
            // The list is not updated by itself; only the refresh shows the other group.
            Assert.DoesNotContain(other, s.Screen);
            s.Tap("Vernieuwen");
            Assert.Contains(other, s.Screen);

            s.TapItem("Klas 6B");
            // Joining an existing group replaces the info page with the tabbed page and stores the
            // group's name on the log.
            s.Tap("Doorgaan als lid van Klas 6B");
            Assert.Equal(new[] { "ActivitiesPage", "HomeActivityTabbedPage" }, Stack(s));
            ActivityLog log = AppRepository.Instance.Model.ActivityLogs.Single();
            Assert.Equal("Klas 6B", log.ActivityGroupName);
            Assert.True(log.IsActivated);
        }

        // the paths of the HTTP requests the app sends while it lives
        sealed class Requests : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>, IDisposable
        {
            /// <summary>
            /// Holds the subscription to all listeners and one per HTTP listener, so Dispose ends
            /// every one of them.
            /// </summary>
            readonly List<IDisposable> _subscriptions = new List<IDisposable>();
            public readonly List<string> Paths = new List<string>();

            public Requests()
            {
                // AllListeners hands over listeners that exist already as well as later ones, each
                // through OnNext.
                _subscriptions.Add(DiagnosticListener.AllListeners.Subscribe(this));
            }

            public void OnNext(DiagnosticListener listener)
            {
                // Only the listener that reports outgoing HTTP requests is followed.
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    _subscriptions.Add(listener.Subscribe(this));
            }

            public void OnNext(KeyValuePair<string, object> value)
            {
                // The start event's payload exposes the request through a Request property, read
                // by reflection; the lock guards the list since requests may start on different
                // threads.
                if (value.Key == "System.Net.Http.HttpRequestOut.Start")
                    lock (Paths)
                        Paths.Add(((HttpRequestMessage)value.Value.GetType().GetProperty("Request").GetValue(value.Value)).RequestUri.AbsolutePath);
            }

            /// <summary>
            /// End and error events of the sources are not needed.
            /// </summary>
            public void OnCompleted() { }

            public void OnError(Exception error) { }

            public void Dispose()
            {
                _subscriptions.ForEach(x => x.Dispose());
            }
        }
    }
}
