/*
 * Device stand-in for the phone/platform project: the program the phone runs. It sets up
 * Xamarin.Forms with the stand-in platform services, points the app at the server, creates the app
 * and shows its screen as text. Commands, one a line (keyboard or piped in):
 *   tap N, type N text, pick N I, back, gps LAT LON [ACCURACY], photo FILE, quit
 * Options: --server URL (default: the server stand-in, started in-process on a free loopback port),
 *   --data DIR (where the app keeps its settings and pictures).
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Media;
using Plugin.Settings;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Device
{
    public static class Program
    {
        private const string Usage = "commando's: tap N | type N tekst | pick N I | back | gps LAT LON [NAUWKEURIGHEID] | photo BESTAND | quit";

        private static readonly Browser Browser = new Browser();
        private static readonly Screen Screen = new Screen(Browser);
        private static Application _app;
        private static List<Page> _shown = new List<Page>();

        public static int Main(string[] args)
        {
            string server = null;
            for (int i = 0; i < args.Length; i += 2)
            {
                if (args[i] == "--server" && i + 1 < args.Length)
                    server = args[i + 1].TrimEnd('/');
                else if (args[i] == "--data" && i + 1 < args.Length)
                {
                    CrossSettings.Folder = Path.GetFullPath(args[i + 1]);
                    CrossMedia.Folder = Path.Combine(CrossSettings.Folder, "Pictures");
                }
                else
                {
                    Console.Error.WriteLine("gebruik: Device [--server URL] [--data MAP]");
                    return 2;
                }
            }
            Start(server);
            Show();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line == "")
                    continue;
                if (Console.IsInputRedirected)
                    Console.WriteLine("> " + line);
                if (line == "quit")
                    break;
                Console.WriteLine(Execute(line));
            }
            return 0;
        }

        /// <summary>
        /// What the platform project does when the phone starts the app: the settings, the platform, the app.
        /// </summary>
        public static Application Start(string server)
        {
            server = server ?? ServerHost.Start();
            Console.WriteLine("[apparaat] server: " + server);
            QuizJeFit.Service.ApiClient.ApiUrl = server;
            quizjefit.Helpers.GeoCoding.BaseAddress = server;
            CrossPlatform.Helpers.FacebookClient.GraphBaseAddress = server;
            CrossPlatform.ViewModel.FacebookLoginViewModel.DialogBaseAddress = server;

            HttpActivity.Listen();
            FormsPlatform.Init();
            QuizJeFit.App.ScreenWidth = ScreenInfo.Width;
            QuizJeFit.App.ScreenHeight = ScreenInfo.Height;
            _app = UiThread.Instance.Run(() => Task.FromResult<Application>(new QuizJeFit.App(Environment.UserName)));
            UiThread.Instance.Run(() => { _app.SendStart(); return Task.CompletedTask; });
            return _app;
        }

        /// <summary>
        /// Runs one command line and answers the screen that follows.
        /// </summary>
        public static string Execute(string line)
        {
            try
            {
                UiThread.Instance.Run(() => ExecuteAsync(line));
            }
            catch (Exception ex)
            {
                Console.WriteLine("[fout] " + ex.Message);
            }
            return Screenshot();
        }

        public static string Screenshot()
        {
            Settle();
            return UiThread.Instance.Run(() => Task.FromResult(Screen.Render(_app)));
        }

        private static void Show()
        {
            Console.WriteLine(Screenshot());
        }

        /// <summary>
        /// Waits until the app is done: the UI thread idle, no HTTP request under way, and the renderers'
        /// part done: the pages on screen told so, laid out on the screen, their web views loaded.
        /// </summary>
        private static void Settle()
        {
            // A phone shows the screen as it changes, but here it is written once per command,
            // after up to 30 seconds of waiting, so a state that passes sooner never shows.
            var until = DateTime.UtcNow.AddSeconds(30);
            do
            {
                long before;
                do
                {
                    before = UiThread.Instance.Executed;
                    UiThread.Instance.WaitIdle();
                    Thread.Sleep(300);
                }
                while ((UiThread.Instance.Executed != before || HttpActivity.InFlight > 0) && DateTime.UtcNow < until);
            }
            while (UiThread.Instance.Run(RenderAsync) && DateTime.UtcNow < until);
        }

        private static async Task<bool> RenderAsync()
        {
            var shown = Screen.ShownPages(_app);
            var gone = _shown.Except(shown).Reverse().ToList();
            var come = shown.Except(_shown).ToList();
            _shown = shown;
            foreach (var page in gone)
                page.SendDisappearing();
            foreach (var page in come)
                page.SendAppearing();
            var screen = new Rectangle(0, 0, ScreenInfo.Width, ScreenInfo.Height);
            // the roots fill the screen; a page inside another one gets it when that page did not lay it out
            var unsized = shown.Concat(PopupNavigation.PopupStack)
                .Where(page => page.Bounds.Width <= 0 || page.Bounds != screen && !(page.Parent is Page)).ToList();
            foreach (var page in unsized)
                page.Layout(screen);
            var top = PopupNavigation.PopupStack.Count > 0 ? PopupNavigation.PopupStack.Last() : shown.Last();
            var webViews = Screen.Find<WebView>(top).Where(Browser.MustLoad).ToList();
            foreach (var web in webViews)
                await Browser.LoadAsync(web);
            return gone.Count + come.Count + unsized.Count + webViews.Count > 0;
        }

        private static async Task ExecuteAsync(string line)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            int.TryParse(words.ElementAtOrDefault(1), out var number);
            var target = Screen.Target(number);
            switch (words[0])
            {
                case "tap":
                    Tap(target);
                    break;
                case "type":
                    var text = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries).ElementAtOrDefault(2) ?? "";
                    Type(target, text);
                    break;
                case "pick":
                    Pick(target, int.Parse(words[2]));
                    break;
                case "back":
                    await BackAsync();
                    break;
                case "gps":
                    var position = new Position(Number(words[1]), Number(words[2]));
                    if (words.Length > 3)
                        position.Accuracy = Number(words[3]);
                    CrossGeolocator.Report(position);
                    break;
                case "photo":
                    CrossMedia.NextPhoto = Path.GetFullPath(line.Substring(5).Trim());
                    Console.WriteLine("[camera] volgende foto: " + CrossMedia.NextPhoto);
                    break;
                default:
                    Console.WriteLine(Usage);
                    break;
            }
        }

        private static double Number(string text)
        {
            return double.Parse(text, CultureInfo.InvariantCulture);
        }

        private static void Tap(object target)
        {
            switch (target)
            {
                case Button button when button.IsEnabled:
                    button.SendClicked();
                    break;
                case Switch toggle when toggle.IsEnabled:
                    toggle.IsToggled = !toggle.IsToggled;
                    break;
                case ToolbarItem item:
                    ((IMenuItemController)item).Activate();
                    break;
                case Screen.Row row:
                    row.List.NotifyRowTapped(row.Index, row.Cell);
                    break;
                case Screen.Tab tab:
                    tab.Host.SelectTabPage(tab.TabPage);
                    break;
                case Screen.Gesture gesture:
                    gesture.Recognizer.SendTapped(gesture.View);
                    break;
                case Screen.Pin pin:
                    // the map renderer's part: a pin within reach opens its task, another one shows its text
                    if (pin.Location.IsWithinReach)
                        pin.Location.OpenTask.Execute(null);
                    else
                        Console.WriteLine("[kaart] " + pin.Location.PopupDescription);
                    break;
                case Screen.Background background:
                    background.Popup.SendBackgroundClick();
                    break;
                case VisualElement element when Touch.EffectOf(element) != null && element.IsEnabled:
                    Touch.Tap(element);
                    break;
                default:
                    Console.WriteLine("[apparaat] daar kan je niet op tikken");
                    break;
            }
        }

        private static void Type(object target, string text)
        {
            switch (target)
            {
                case Entry entry:
                    // The whole text is set at once, so TextChanged fires once and Completed
                    // follows as if return were pressed, whereas typing on a phone changes the
                    // text key by key.
                    entry.Text = text;
                    entry.SendCompleted();
                    break;
                case Editor editor:
                    editor.Text = text;
                    editor.SendCompleted();
                    break;
                case SearchBar search:
                    search.Text = text;
                    search.OnSearchButtonPressed();
                    break;
                default:
                    Console.WriteLine("[apparaat] daar kan je niet in typen");
                    break;
            }
        }

        private static void Pick(object target, int index)
        {
            switch (target)
            {
                case Picker picker:
                    picker.SelectedIndex = index;
                    break;
                case SegmentedControl.FormsPlugin.Abstractions.SegmentedControl segments:
                    segments.SelectedSegment = index;
                    break;
                default:
                    Console.WriteLine("[apparaat] daar kan je niet uit kiezen");
                    break;
            }
        }

        /// <summary>
        /// The hardware back key: the top popup gets it (and closes unless it keeps it), else the page.
        /// </summary>
        private static async Task BackAsync()
        {
            // When no popup is open and the page does not keep the key, only a message is written:
            // the app gets no OnSleep call, whereas on a phone leaving the app this way does raise
            // it.
            var popups = PopupNavigation.PopupStack;
            if (popups.Count > 0)
            {
                if (!popups.Last().SendBackButtonPressed())
                    await PopupNavigation.PopAsync();
            }
            else if (!_app.MainPage.SendBackButtonPressed())
                Console.WriteLine("[apparaat] de app gaat naar de achtergrond");
        }
    }
}
