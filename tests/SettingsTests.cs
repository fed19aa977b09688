/*
 * Checks the settings page, the More menu and the log page through AppSession, reading switch
 * states and counts from the rendered screen text. Switch finds a labelled switch and yields its
 * item number for taps and its on/off word. Settings are flipped in one session and read back
 * after a restart. The GPS counters are compared before and after simulated fixes. A newly
 * registered account checks that the log and simulator are hidden from it.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using CrossPlatform.UI.Pages;
using QuizJeFit.Service;
using QuizJeFit.View.Pages;
using Xamarin.Forms;
using Xunit;

namespace Tests
{
    [Collection("Device")]
    public class SettingsTests
    {
        /// <summary>
        /// Switch labels as the settings page shows them; Switch searches the screen for these.
        /// </summary>
        const string CircleAlert = "Geluid bij het naderen van een activiteit";
        const string OffTrack = "Waarschuwing bij het afwijken van de route";
        const string OnTrack = "'On-track' segmenten tonen";
        const string Simulator = "GPS simulator gebruiken";

        // the switch on the first line below its label
        static Match Switch(AppSession s, string label)
        {
            var lines = s.Screen.Split('\n');
            var i = Array.FindIndex(lines, l => l.Contains(label));
            // On failure the message includes the whole screen, so a missing label is easy to see.
            Assert.True(i >= 0, "'" + label + "' staat niet op het scherm:\n" + s.Screen);
            // Skip(i) keeps the label's own line, so a switch on that line is found too. Group 1
            // is the item number passed to a tap, group 2 the state word aan or uit. First throws
            // if no switch follows.
            return lines.Skip(i).Select(l => Regex.Match(l, @"\[(\d+)\] schakelaar: (\w+)")).First(m => m.Success);
        }

        [Fact]
        public void SettingsChangeBehaviourAndAreKeptAfterRestart()
        {
            var s = AppSession.LogIn("tester.one@mail.example", "welkom1");
            s.Tap("menu: Meer");
            s.TapItem("Instellingen");
            Assert.Contains("Tester Een (tester.one@mail.example)", s.Screen);
            // Defaults for this account: only the approach sound is on.
            Assert.Equal(new[] { "aan", "uit", "uit", "uit" }, new[] { CircleAlert, OffTrack, OnTrack, Simulator }.Select(l => Switch(s, l).Groups[2].Value));
            foreach (var label in new[] { CircleAlert, OffTrack, OnTrack, Simulator })
                s.Do("tap " + Switch(s, label).Groups[1].Value);
            // Chooses entry 4 of the GPS interval list; after the restart that entry reads as "3
            // sec." and the model stores 4.
            s.Do("pick " + s.Number("keuzelijst GPS interval") + " 4");
            Assert.Contains("Er wordt geen waarschuwingsgeluid gegeven", s.Screen);
            s.Tap("Mijn account");
            Assert.IsType<MePage>(s.Current);

            // A restart with freshUser false keeps the stored account and settings, so the flipped
            // values must survive it.
            s = AppSession.Start(freshUser: false);
            s.Tap("menu: Meer");
            s.TapItem("Instellingen");
            Assert.Equal(new[] { "uit", "aan", "aan", "aan" }, new[] { CircleAlert, OffTrack, OnTrack, Simulator }.Select(l => Switch(s, l).Groups[2].Value));
            Assert.Contains("keuzelijst GPS interval: 3 sec.", s.Screen);
            Assert.Equal(4, AppRepository.Instance.Model.GeoLocatorSetting);

            // the simulator puts the user at the route's centre, within reach of a location: no alert, an on-track report
            s.Do("back");
            // Two backs leave settings and the More page before the quiz is started.
            s.Do("back");
            var sounds = new StringWriter();
            var console = Console.Out;
            // The test reads sound file names from standard output. The finally block restores the
            // console even if StartNear throws, so later tests still write to the real one.
            Console.SetOut(sounds);
            try
            {
                s.StartNear("Utrecht", "Stadsquiz Utrecht");
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("jij: 52.091800, 5.119600", s.Screen);
            Assert.Contains("knop: Mid", s.Screen);
            // With these settings the first alert sound must be written and the second must not.
            Assert.Contains("sms_alert_1_pat_jansen.mp3", sounds.ToString());
            Assert.DoesNotContain("sms_alert_2_pat_jansen.mp3", sounds.ToString());
        }

        [Fact]
        public void MorePagesOpenEachPageFromLandingAndGpxRoutePage()
        {
            var s = AppSession.LogIn("tester.one@mail.example", "welkom1");
            s.Tap("menu: Meer");
            Assert.IsType<MorePage>(s.Current);
            // Pairs each More item with text its page must show; Instellingen opens on the account
            // line.
            var pages = new[] { ("Gebruiksvoorwaarden", "Home/TermsOfUseApp"), ("Privacybeleid", "Home/PrivacyStatementApp"), ("Instellingen", "Mijn account"), ("Help en feedback", "Home/FAQApp"), ("Log", "GeoLocation errors") };
            foreach (var (item, shows) in pages)
            {
                s.TapItem(item);
                Assert.Contains(shows, s.Screen);
                // Back must return to More each time, or the next TapItem would search the wrong
                // page.
                s.Do("back");
                Assert.IsType<MorePage>(s.Current);
            }

            // From here More is reached a second way, from the route page of a GPX route.
            s.Do("back");
            s.TapItem("Zoek een activiteit");
            s.Type("Stad, gemeente", "Utrecht");
            s.TapItem("GPX-route Utrechtse Heuvelrug");
            Assert.IsType<GPXRoutePage>(s.Current);
            s.Tap("menu: Meer");
            Assert.IsType<MorePage>(s.Current);
            s.TapItem("Instellingen");
            Assert.IsType<SettingsPage>(s.Current);
        }

        [Fact]
        public void LogTabOnlyForTestAccountsCountsInaccurateGpsPositions()
        {
            var s = AppSession.LogIn("tester.one@mail.example", "welkom1");
            s.StartNear("Utrecht", "Stadsquiz Utrecht");
            var log = AppLog.Instance.ViewModel;
            // The log is a shared singleton, so the test compares counts before and after each fix
            // rather than checking absolute values.
            Func<int[]> counts = () => new[] { log.GeoLocationInaccurate50To100Count, log.GeoLocationInaccurate100To200Count, log.GeoLocationInaccurateHighCount };
            var before = counts();
            // The third number is the accuracy; 75 falls in the 50..100 bucket, so only the first
            // counter rises.
            s.Do("gps 52.09251 5.11871 75");
            var after = counts();
            Assert.True(after[0] > before[0] && after[1] == before[1] && after[2] == before[2]);
            // 250 lands in the 200-and-up bucket, raising only the third counter. before takes the
            // previous counts, so the check covers this fix alone.
            s.Do("gps 52.09262 5.11893 250");
            before = after;
            after = counts();
            Assert.True(after[0] == before[0] && after[1] == before[1] && after[2] > before[2]);

            s.Tap("tab: Meer");
            s.Tap("knop: Log");
            var lines = s.Screen.Split('\n').Select(l => l.Trim()).ToList();
            // Each count sits on the line after its label on the log page.
            Assert.Equal(after[0].ToString(), lines[lines.IndexOf("GeoLocation off (50..100)") + 1]);
            Assert.Equal(after[2].ToString(), lines[lines.IndexOf("GeoLocation off (200..)") + 1]);
            Assert.Equal(log.GeoLocationError, lines[lines.IndexOf("GeoLocation error message:") + 1]);

            // no log and no simulator for other accounts
            s = AppSession.Start(freshUser: true);
            s.Tap("Nieuw account maken");
            s.Type("Je voornaam", "Lotte");
            s.Type("Je familienaam", "Gewoon");
            // A random address keeps registration from clashing with an existing account.
            s.Type("Je e-mailadres", "lotte." + Guid.NewGuid().ToString("N") + "@mail.example");
            s.Type("Je wachtwoord", "geheim12");
            s.Type("Herhaal je wachtwoord", "geheim12");
            s.Tap("Registreren");
            s.Tap("menu: Meer");
            Assert.Contains("Instellingen", s.Screen);
            // A new account sees neither the Log item in More nor, below, the simulator switch in
            // settings.
            Assert.DoesNotContain("Log", s.Screen);
            s.TapItem("Instellingen");
            Assert.DoesNotContain(Simulator, s.Screen);
            s.Do("back");
            s.Do("back");
            s.StartNear("Utrecht", "Stadsquiz Utrecht");
            s.Tap("tab: Meer");
            // The More tab inside a started quiz also lacks Log for this account.
            Assert.DoesNotContain("Log", s.Screen);
        }
    }
}
