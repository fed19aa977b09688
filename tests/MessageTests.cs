/*
 * Drives the app through an AppSession to check an activity's message list and the send-message
 * page. Picture writes throw-away bitmap files that the second test feeds to the photo picker.
 * That test then downloads the uploaded copies to compare their bytes. Both tests are in the
 * "Device" collection, so xUnit never runs them in parallel with other tests in that collection.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using CrossPlatform.UI.Pages;
using QuizJeFit.View.Pages;
using Xamarin.Forms;
using Xunit;

namespace Tests
{
    [Collection("Device")]
    public class MessageTests
    {
        /// <summary>
        /// Writes a 1×1 pixel, 24-bit BMP of the given colour to a uniquely named temp file and
        /// returns its path. Different colours give different bytes, so uploaded pictures can be
        /// told apart.
        /// </summary>
        static string Picture(byte red, byte green, byte blue)
        {
            var path = Path.Combine(Path.GetTempPath(), "foto-" + Guid.NewGuid().ToString("N") + ".bmp");
            // The 14-byte file header plus the 40-byte info header make 54 bytes. The single pixel
            // takes 3 bytes, and one zero pad byte rounds the row up to 4, giving 58.
            var bmp = new byte[58];
            "BM"u8.CopyTo(bmp);
            BitConverter.GetBytes(58).CopyTo(bmp, 2);
            BitConverter.GetBytes(54).CopyTo(bmp, 10);
            BitConverter.GetBytes(40).CopyTo(bmp, 14);
            BitConverter.GetBytes(1).CopyTo(bmp, 18);
            BitConverter.GetBytes(1).CopyTo(bmp, 22);
            BitConverter.GetBytes((short)1).CopyTo(bmp, 26);
            BitConverter.GetBytes((short)24).CopyTo(bmp, 28);
            // BMP stores pixels as blue, green, red; byte 57 stays zero as row padding.
            bmp[54] = blue; bmp[55] = green; bmp[56] = red;
            File.WriteAllBytes(path, bmp);
            return path;
        }

        [Fact]
        public void MessagesShowAuthorTextAndTimeOrTheNoMessagesText()
        {
            var s = AppSession.NewUser("Bram");
            s.StartNear("Utrecht", "Stadsquiz Utrecht");
            s.Tap("tab: Berichten");
            // Dropping carriage returns lets the multi-line expectation match whatever line ending
            // the screen text uses.
            var screen = s.Screen.Replace("\r", "");
            // Author, timestamp and text must appear on consecutive lines.
            Assert.Contains("Tester Twee\n2026-12-01 14:03:00\nMooi uitzicht vanaf de Dom!", screen);
            Assert.DoesNotContain("Er zijn nog geen berichten", screen);

            // the route page of a GPX route without messages
            s = AppSession.NewUser("Bram");
            s.PickNear("Utrecht", "GPX-route Utrechtse Heuvelrug");
            Assert.IsType<GPXRoutePage>(s.Current);
            s.Tap("menu: Berichten");
            Assert.IsType<UserMessagesPage>(s.Current);
            Assert.Contains("Er zijn nog geen berichten voor deze activiteit.", s.Screen);
        }

        [Fact]
        public async Task SendMessageWithTwoOfThreePicturesReloadsListAndOpensPicture()
        {
            string red = Picture(255, 0, 0), green = Picture(0, 255, 0), blue = Picture(0, 0, 255);
            var s = AppSession.NewUser("Bram");
            s.StartNear("Utrecht", "Stadsquiz Utrecht");
            // Fixes the position so the new-message page shows these coordinates.
            s.Do("gps 52.0918 5.1196");
            s.Tap("tab: Berichten");
            s.Tap("Nieuw bericht");
            Assert.IsType<SendMessagePage>(s.Current);
            Assert.Contains("52.0918/5.1196", s.Screen);
            // The send page also shows a time of day on its own line, in H:MM or HH:MM form.
            Assert.Matches(@"\n\d{1,2}:\d\d\r?\n", s.Screen);

            // A random suffix makes the text unique, so it can be found in the reloaded list among
            // messages from earlier runs.
            var text = "Groeten van de brug " + Guid.NewGuid().ToString("N").Substring(0, 6);
            s.Type("Je bericht", text);
            s.Do("photo " + red);
            s.TapItem("add_photo.png");
            s.Do("photo " + green);
            s.TapItem("add_photo.png");
            // With two pictures attached the add tile is gone, so a third cannot be added yet.
            Assert.Equal(2, Regex.Matches(s.Screen, @"\[afbeelding\]").Count);
            Assert.DoesNotContain("add_photo.png", s.Screen);

            // the first picture's menu removes it; the add tile comes back
            s.TapItem("[afbeelding]");
            s.TapItem("Verwijderen");
            Assert.Single(Regex.Matches(s.Screen, @"\[afbeelding\]"));
            // After the removal only green is left, so blue becomes the second picture and the
            // sent message should carry green then blue.
            s.Do("photo " + blue);
            s.TapItem("add_photo.png");
            Assert.DoesNotContain("add_photo.png", s.Screen);

            s.Tap("Verzenden");
            Assert.IsType<HomeActivityTabbedPage>(s.Current);
            // Author, timestamp and text are consecutive lines, so the author sits two lines above
            // the text.
            var lines = s.Screen.Split('\n').Select(l => l.Trim()).ToArray();
            var i = Array.IndexOf(lines, text);
            Assert.True(i > 1, s.Screen);
            Assert.Equal("Bram Zoeker", lines[i - 2]);
            // Picture links follow the text until the next message's author line, which starts
            // with "Tester" in this data.
            var urls = lines.Skip(i + 1).TakeWhile(l => !l.StartsWith("Tester")).Select(l => Regex.Match(l, @"afbeelding: \[(http.*/pictures/.*)\]")).Where(m => m.Success).Select(m => m.Groups[1].Value).ToArray();
            Assert.Equal(2, urls.Length);
            using (var http = new HttpClient())
            {
                // Downloading each link confirms the server returns the same bytes, in the order
                // they were attached.
                Assert.Equal(File.ReadAllBytes(green), await http.GetByteArrayAsync(urls[0]));
                Assert.Equal(File.ReadAllBytes(blue), await http.GetByteArrayAsync(urls[1]));
            }

            s.TapItem(urls[0]);
            Assert.IsType<ShowImagePage>(s.Current);
            Assert.Contains("Foto", s.Screen);
            Assert.Contains(urls[0], s.Screen);
        }
    }
}
