/*
 * A device session in this process: the device program's own start (the server stand-in, the host settings,
 * the platform, new App) and its commands, given as a user gives them. Starting a session is a restart of the
 * app: its singletons and the bus begin anew, the settings file stays unless a fresh user is asked for.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using CrossPlatform.Services;
using Device;
using Plugin.Media;
using Plugin.Settings;
using QuizJeFit.Service;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Tests
{
    public sealed class AppSession
    {
        static string _server;

        public Application App { get; private set; }

        public string Screen { get; private set; }

        public Page Current => ((NavigationPage)App.MainPage).CurrentPage;

        public static string Server => _server = _server ?? ServerHost.Start();

        public static AppSession Start(bool freshUser = true)
        {
            if (freshUser)
            {
                CrossSettings.Folder = Directory.CreateTempSubdirectory("quizjefit").FullName;
                CrossMedia.Folder = Path.Combine(CrossSettings.Folder, "Pictures");
            }
            FormsPlatform.Init();
            UiThread.Instance.Run(async () =>
            {
                while (PopupNavigation.PopupStack.Count > 0)
                    await PopupNavigation.PopAsync();
            });
            typeof(AppRepository).GetField("sInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            ServicesBus.Instance.MaxEvents = ServicesBus.Instance.MaxEvents;
            var session = new AppSession { App = Program.Start(Server) };
            session.Screen = Program.Screenshot();
            return session;
        }

        public string Do(string command)
        {
            Screen = Program.Execute(command);
            // the user waits while the app says it is busy
            for (int i = 0; i < 20 && Screen.Contains("(bezig...)"); i++)
                Screen = Program.Screenshot();
            return Screen;
        }

        public string Tap(string text)
        {
            return Do("tap " + Number(text));
        }

        public string Type(string text, string value)
        {
            return Do("type " + Number(text) + " " + value);
        }

        /// <summary>
        /// Taps the list item whose number stands on the first line with the text, or on a line above it.
        /// </summary>
        public string TapItem(string text)
        {
            var lines = Screen.Split('\n');
            var i = Array.FindIndex(lines, l => l.Contains(text));
            if (i < 0)
                throw new InvalidOperationException("'" + text + "' staat niet op het scherm:\n" + Screen);
            var row = lines.Take(i + 1).Last(l => Regex.IsMatch(l, @"^\s*\[\d+\]"));
            return Do("tap " + Regex.Match(row, @"\[(\d+)\]").Groups[1].Value);
        }

        /// <summary>
        /// A restart without a saved user, then a log in with e-mail.
        /// </summary>
        public static AppSession LogIn(string email, string password)
        {
            var s = Start(freshUser: true);
            s.LogInWithEmail(email, password);
            return s;
        }

        /// <summary>
        /// From the welcome page: log in with e-mail.
        /// </summary>
        public void LogInWithEmail(string email, string password)
        {
            Tap("Aanmelden met e-mailadres");
            Type("Je e-mailadres", email);
            Type("Je wachtwoord", password);
            Tap("knop: Aanmelden");
        }

        /// <summary>
        /// A restart without a saved user, then a new e-mail account.
        /// </summary>
        public static AppSession NewUser(string firstName = "Jan")
        {
            var s = Start(freshUser: true);
            s.Tap("Nieuw account maken");
            s.Type("Je voornaam", firstName);
            s.Type("Je familienaam", "Zoeker");
            s.Type("Je e-mailadres", firstName.ToLower() + "." + Guid.NewGuid().ToString("N") + "@mail.example");
            s.Type("Je wachtwoord", "geheim12");
            s.Type("Herhaal je wachtwoord", "geheim12");
            s.Tap("Registreren");
            return s;
        }

        /// <summary>
        /// From the landing page: finds the activity near the place and picks it (going on when it was done before).
        /// </summary>
        public void PickNear(string place, string activity)
        {
            TapItem("Zoek een activiteit");
            Type("Stad, gemeente", place);
            TapItem(activity);
            if (Screen.Contains("Ga toch verder"))
                Tap("Ga toch verder");
        }

        /// <summary>
        /// Picks the activity near the place and starts it, individually or as a member of the group.
        /// </summary>
        public void StartNear(string place, string activity, string group = null)
        {
            PickNear(place, activity);
            Tap("Start de activiteit");
            if (group == null)
                TapItem("Individueel");
            else
            {
                TapItem("Als lid van een groep");
                TapItem(group);
                Tap("Doorgaan als lid van " + group);
            }
        }

        /// <summary>
        /// The number the screen shows before the first line that holds the text.
        /// </summary>
        public int Number(string text)
        {
            var line = Screen.Split('\n').FirstOrDefault(l => l.Contains(text) && Regex.IsMatch(l, @"^\s*\[\d+\]"));
            if (line == null)
                throw new InvalidOperationException("'" + text + "' staat niet op het scherm:\n" + Screen);
            return int.Parse(Regex.Match(line, @"\[(\d+)\]").Groups[1].Value);
        }
    }
}
