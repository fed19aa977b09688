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
            return Screen = Program.Execute(command);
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
