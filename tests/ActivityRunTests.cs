/*
 * Runs a started city quiz on the device and checks how the route tab follows positions given with
 * the gps command, what the device says through captured console output, and how exercises are
 * answered, timed out, scored and posted. StartCityQuiz gives each test the same start: a
 * logged-in user on the quiz's tabbed page with the position away from the route. Route reads the
 * first tab's binding context, so tests can inspect or change the route view model directly. Some
 * tests change model values such as time limits or coordinates before acting, and the shared API
 * address is put back in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Plugin.Geolocator.Abstractions;
using QuizJeFit.Model;
using QuizJeFit.Service;
using QuizJeFit.View.Pages;
using QuizJeFit.ViewModel;
using Xamarin.Forms;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Same serial collection as the other device tests, as they share the device, the repository
    /// and the API address.
    /// </summary>
    [Collection("Device")]
    public class ActivityRunTests
    {
        /// <summary>
        /// Only works while the current page is the activity's tabbed page with the route on its
        /// first tab; otherwise the cast throws.
        /// </summary>
        static ActivityRouteViewModel Route(AppSession s)
        {
            return (ActivityRouteViewModel)((HomeActivityTabbedPage)s.Current).TabPages[0].ViewContentPage.BindingContext;
        }

        // what the device says (sounds, map pins) while the action runs
        static string Said(Action action)
        {
            // Console.Out is swapped for a StringWriter only for the action's duration; the
            // finally puts the real writer back even when the action throws, so later output is
            // not lost.
            var said = new StringWriter();
            var console = Console.Out;
            Console.SetOut(said);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return said.ToString();
        }

        // a new user (or a test account, which has the simulator), with the city quiz picked and started
        // (individually, or as a member of the group)
        static AppSession StartCityQuiz(string group = null, bool testAccount = false)
        {
            // The test account has the GPS simulator; a new user gets the first name Loper and the
            // last name Zoeker from NewUser.
            var s = testAccount ? AppSession.LogIn("tester.one@mail.example", "welkom1") : AppSession.NewUser("Loper");
            s.StartNear("Utrecht", "Stadsquiz Utrecht", group);
            Assert.IsType<HomeActivityTabbedPage>(s.Current);
            // start away from the route (the GPS may still know a place of an earlier run)
            s.Do("gps 52.2 5.3");
            return s;
        }

        [Fact]
        public void TabbedPageShowsItsTabsAndLeavingUnbindsTheRoute()
        {
            var s = StartCityQuiz();
            Assert.Contains("== Stadsquiz Utrecht ==", s.Screen);
            // The selected tab carries "(gekozen)" after its label, so the route tab is shown as
            // the chosen one.
            foreach (var tab in new[] { "Route (gekozen)", "Opgaven", "Berichten", "Info", "Meer" })
                Assert.Contains("tab: " + tab, s.Screen);
            Assert.Contains("plaats 1: Domtoren", s.Screen);
            // Tap returns the new screen, so each tab's content is checked straight from it.
            Assert.Contains("Oplossingen Stadsquiz Utrecht", s.Tap("tab: Opgaven"));
            Assert.Contains("Nieuw bericht", s.Tap("tab: Berichten"));
            Assert.Contains("Hoe sneller je antwoordt", s.Tap("tab: Info"));
            s.Tap("tab: Meer");
            foreach (var item in new[] { "Gebruiksvoorwaarden", "Privacybeleid", "Instellingen", "Help en feedback" })
                Assert.Contains("knop: " + item, s.Screen);
            Assert.Contains("Home/TermsOfUseApp", s.Tap("Gebruiksvoorwaarden"));
            s.Do("back");
            Assert.Contains("knop: Help en feedback", s.Screen);

            // leaving the activity: its route no longer follows the GPS
            var route = Route(s);
            // The position object is kept so a later update can be shown not to replace it: after
            // leaving, a fix at the first location's coordinates must change neither the position
            // nor its within-reach state.
            var position = route.GeoPosition;
            s.Do("back");
            Assert.IsType<ActivitiesPage>(s.Current);
            s.Do("gps 52.0907 5.1214");
            Assert.Same(position, route.GeoPosition);
            Assert.False(route.LocationViewModels[0].IsWithinReach);
        }

        [Fact]
        public void RouteFollowsTheGpsTellsTrackAndReachAndSimulatorMoves()
        {
            var s = StartCityQuiz(testAccount: true);
            s.Tap("tab: Meer");
            s.Tap("Instellingen");
            // Switches have no label of their own, so the number of the first switch after the
            // setting's text is tapped to turn it on.
            s.Do("tap " + Regex.Match(s.Screen.Substring(s.Screen.IndexOf("afwijken van de route")), @"\[(\d+)\] schakelaar").Groups[1].Value);
            s.Tap("tab: Route");

            // Coming within reach of the first location must play both alert files and open its
            // tasks.
            var said = Said(() => s.Do("gps 52.0907 5.1214"));
            Assert.Contains("sms_alert_2_pat_jansen.mp3", said);
            Assert.Contains("sms_alert_1_pat_jansen.mp3", said);
            Assert.Contains("plaats 1: Domtoren (52.090700, 5.121400) binnen bereik", s.Screen);
            Assert.Contains("Je kan nu de opdrachten doen voor locatie 1", s.Screen);

            // off the route (out of its box), then back on it: the position is put on the track
            Assert.Contains("sms_alert_1_pat_jansen.mp3", Said(() => s.Do("gps 52.0950 5.1209")));
            // Off the route the shown position is the raw fix.
            Assert.Contains("jij: 52.095000, 5.120900", s.Screen);
            Assert.DoesNotContain("binnen bereik", s.Screen);
            Assert.Contains("sms_alert_1_pat_jansen.mp3", Said(() => s.Do("gps 52.0910 5.1209")));
            // Back on the route the fix is moved onto the track: 52.0910, 5.1209 is shown as
            // 52.090983, 5.120891.
            Assert.Contains("jij: 52.090983, 5.120891", s.Screen);
            Assert.Contains("plaats 2: Stadhuisbrug (52.091800, 5.119600) binnen bereik", s.Do("gps 52.0918 5.1196"));
            Assert.Contains("locatie 2", s.Screen);

            // the simulator: the buttons move the position
            s.Tap("tab: Meer");
            s.Tap("Instellingen");
            // The same switch lookup, now for the GPS simulator setting.
            s.Do("tap " + Regex.Match(s.Screen.Substring(s.Screen.IndexOf("GPS simulator")), @"\[(\d+)\] schakelaar").Groups[1].Value);
            // Back to the landing page and into the activity again, so the route starts with the
            // simulator on.
            s.Do("back");
            s.Do("back");
            s.TapItem("Stadsquiz Utrecht");
            s.TapItem("Start activiteit");
            // The simulator starts from the last position given, the second location.
            Assert.Contains("jij: 52.091800, 5.119600", s.Screen);
            // along the track, then off it
            s.Tap("knop: Down");
            // One Down press moves along the track, from 52.091800, 5.119600 to 52.091785,
            // 5.119623.
            Assert.Contains("jij: 52.091785, 5.119623", s.Screen);
            s.Tap("knop: Down");
            s.Tap("knop: Down");
            // The fourth press leaves the track, which plays the alert and shows the position
            // unsnapped.
            Assert.Contains("sms_alert_1_pat_jansen.mp3", Said(() => s.Tap("knop: Down")));
            Assert.Contains("jij: 52.091600, 5.119600", s.Screen);
        }

        [Fact]
        public void LeavingTheRouteBoxResetsEveryLocationWithinReach()
        {
            var s = StartCityQuiz();
            // The simulator is switched on in the model directly, not through the settings page.
            AppRepository.Instance.Model.UseGeoSimulator = true;
            // A new user has exactly one activity log, the quiz just started.
            var log = AppRepository.Instance.Model.ActivityLogs.Single();
            // two locations at the route's centre, where the simulator starts
            log.Activity.Locations[0].Coordinate = log.Activity.Locations[1].Coordinate;
            // A second route view model is built on the UI thread; WaitIdle lets its start-up work
            // finish before within-reach is read.
            var route = Device.UiThread.Instance.Run(() => System.Threading.Tasks.Task.FromResult(new ActivityRouteViewModel(log.Activity, log)));
            Device.UiThread.Instance.WaitIdle();
            // Both locations share the coordinate the simulator starts on, so both begin within
            // reach.
            Assert.True(route.LocationViewModels[0].IsWithinReach && route.LocationViewModels[1].IsWithinReach);

            // A position outside the route's box must clear within reach on every location.
            Device.UiThread.Instance.Run(() => route.ProcessGeoPositionUpdateAsync(new Position(52.2, 5.3)));
            Assert.All(route.LocationViewModels, l => Assert.False(l.IsWithinReach));
            // Back on the shared coordinate both locations are within reach again and both their
            // circles are visible.
            Device.UiThread.Instance.Run(() => route.ProcessGeoPositionUpdateAsync(new Position(52.0918, 5.1196)));
            Assert.All(route.LocationViewModels.Take(2), l => Assert.True(l.IsWithinReach));
            Assert.Equal(2, route.VisibleLocationCircles.Count);
        }

        [Fact]
        public void PinShowsTheDescriptionWithinReachOnly()
        {
            var s = StartCityQuiz();
            // Before the location is within reach, tapping its pin only shows the map message and
            // no page opens.
            Assert.Contains("[kaart] Je kan de opdrachten die bij deze plaats horen pas uitvoeren wanneer je in de omgeving bent.", Said(() => s.Tap("plaats 1:")));
            Assert.IsType<HomeActivityTabbedPage>(s.Current);

            s.Do("gps 52.0907 5.1214");
            s.Tap("plaats 1:");
            // Within reach the same tap opens the location's page with its text, image and a
            // button for the tasks.
            Assert.IsType<LocationPage>(s.Current);
            Assert.Contains("== Domtoren ==", s.Screen);
            Assert.Contains("De toren werd gebouwd tussen 1321 en 1382.", s.Screen);
            Assert.Contains("/img/domtoren.png", s.Screen);
            Assert.Contains("knop: Start de opdrachten", s.Screen);
            s.Do("back");
            Assert.IsType<HomeActivityTabbedPage>(s.Current);
        }

        [Fact]
        public void ExercisesTakeEachAnswerTimeOutRetryPostingAndGiveTheFinalScore()
        {
            var s = StartCityQuiz();

            // keyboard, through the description: a wrong answer
            s.Do("gps 52.0907 5.1214");
            s.Tap("plaats 1:");
            s.Tap("Start de opdrachten");
            Assert.IsType<ExerciseTaskPage>(s.Current);
            // The timer reads between 00:01:00 and 00:02:59 when the task opens.
            Assert.Matches(@"Tijd:\s+00:0[12]:\d\d", s.Screen);
            // Typing the wrong answer 100 is enough to get the result dialog.
            s.Type("Het antwoord", "100");
            Assert.Contains("Spijtig!", s.Screen);
            s.Tap("Sluit");
            Assert.IsType<HomeActivityTabbedPage>(s.Current);

            // multiple choice, left until its time limit is over
            Route(s).LocationViewModels[1].Location.Exercises[0].MaxResponseSeconds = 2;
            s.Do("gps 52.0918 5.1196");
            s.Tap("plaats 2:");
            Assert.Contains("knop: 1674", s.Screen);
            Thread.Sleep(3000);
            // The timeout dialog appears without any command, so the screen is read with
            // Program.Screenshot; the session's Screen is stale here.
            Assert.Contains("De tijdslimiet om de vraag te beantwoorden is overschreden", Device.Program.Screenshot());
            // Tap would search the stale Screen, so the close button's number is taken from a
            // fresh screenshot.
            s.Do("tap " + Regex.Match(Device.Program.Screenshot(), @"\[(\d+)\] knop: Sluiten").Groups[1].Value);
            Assert.IsType<HomeActivityTabbedPage>(s.Current);

            // key set with a time limit under ten seconds, answered right while the server cannot be reached,
            // then answers with an error status: retried
            Route(s).LocationViewModels[2].Location.Exercises[0].MaxResponseSeconds = 9;
            s.Do("gps 52.0929 5.1178");
            s.Tap("plaats 3:");
            s.Tap("Start de opdrachten");
            // The view model is kept to read how long the answer took.
            var task = (ExerciseTaskViewModel)s.Current.BindingContext;
            // Each letter key is tapped once, spelling the answer.
            foreach (var key in "RIJN")
                s.Tap("knop: " + key);
            // The real address is saved so the finally can restore it for every later test.
            string server = ApiClient.ApiUrl;
            ApiClient.ApiUrl = "http://127.0.0.1:9";
            string points;
            try
            {
                s.Tap("Beantwoorden");
                Assert.Contains("Correct!", s.Screen);
                // The score loses 10 points per full tenth of the limit used: ResponseSeconds 3
                // gives 3 * 10 / 9 = 3 in integer division, so 100 - 30 = 70.
                points = (100 - 10 * (task.ResponseSeconds * 10 / 9)).ToString();
                Assert.Matches(@"Totale score:\s+" + points, s.Screen);
                s.Tap("Sluit");
                Assert.Contains("De score kon niet ingestuurd worden", s.Screen);
                // A reachable server but a path it lacks, so the retry gets an error status and
                // fails again.
                ApiClient.ApiUrl = server + "/bestaat-niet";
                s.Tap("Opnieuw proberen");
                Assert.Contains("De score kon niet ingestuurd worden", s.Screen);
            }
            finally
            {
                ApiClient.ApiUrl = server;
            }
            // With the real address back, the retry posts the score and the final score matches
            // the computed points.
            s.Tap("Opnieuw proberen");
            Assert.Matches(@"Je eindscore is:\s+" + points, s.Screen);

            s.Tap("tab: Opgaven");
            // Picks segment 1 of the segmented control whose number stands before "segmenten",
            // switching to the ranking.
            s.Do("pick " + s.Number("segmenten") + " 1");
            Assert.Contains("Rangschikking individueel", s.Screen);
            // The user's full name is Loper Zoeker, as StartCityQuiz created it.
            Assert.Matches(@"Loper Zoeker\s+" + points, s.Screen);
        }

        [Fact]
        public void ScorePageShowsMyAnswersAndTheGroupRanking()
        {
            var s = StartCityQuiz("Klas 6B");
            s.Do("gps 52.0918 5.1196");
            s.Tap("plaats 2:");
            // Tapping the multiple-choice answer submits it at once.
            s.Tap("knop: 1674");
            Assert.Matches(@"Punten verdiend:\s+50", s.Screen);
            s.Tap("Sluit");

            s.Tap("tab: Opgaven");
            Assert.Matches(@"Totale score:\s+50", s.Screen);
            // Each row shows the location, its state, the points and the given answer; the
            // unanswered first location has 0.
            Assert.Matches(@"Stadhuisbrug\s+Afgewerkt\s+50\s+1674", s.Screen);
            Assert.Matches(@"Domtoren\s+0", s.Screen);
            // In a group the ranking lists the group's members, here also another account that
            // already scored 50.
            s.Do("pick " + s.Number("segmenten") + " 1");
            Assert.Contains("Rangschikking groep 'Klas 6B'", s.Screen);
            Assert.Matches(@"Loper Zoeker\s+50", s.Screen);
            Assert.Matches(@"Tester Twee\s+50", s.Screen);
        }
    }
}
