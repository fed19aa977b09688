/*
 * Server stand-in: the work of the app's backend (accounts, catalogue, activity trees with the user's scores, scores and
 * rankings, groups, messages with pictures) and of the geocoding and Facebook services, on the data in memory.
 * Each method answers with the members of the app's response class; a refusal is an answer with its result code.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public class Backend
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, Converters = { new MsDateConverter() } };

        public readonly Data Db;
        public readonly string SeedText;
        private readonly HashSet<string> _facebookTokens = new HashSet<string>();
        private int _lastUserNr;

        public Backend(string seedFile)
        {
            SeedText = File.ReadAllText(seedFile);
            Db = JsonSerializer.Deserialize<Data>(SeedText, Options);
            _lastUserNr = Db.Users.Select(u => int.Parse(u.UserId.Substring(1))).DefaultIfEmpty().Max();
        }

        // Runs a request on the data and writes its answer as JSON; "{base}" in the data becomes this server's address
        public IResult Answer(HttpContext c, Func<object> handler)
        {
            string json;
            lock (Db)
                json = JsonSerializer.Serialize(handler(), Options);
            return Results.Text(json.Replace("{base}", c.Request.Scheme + "://" + c.Request.Host), "application/json; charset=utf-8");
        }

        #region Accounts

        public object Register(Func<string, string> a)
        {
            string email = a("emailAddress").Trim(), password = a("password");
            int result = !Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$") ? 3 : password.Length < 6 ? 4 : FindByEmail(email) != null ? 2 : 0;
            User user = null;
            if (result == 0)
                Db.Users.Add(user = new User { UserId = "u" + ++_lastUserNr, AccountType = "EmailAccount", EmailAddress = email, Password = password, FirstName = a("firstName"), LastName = a("lastName") });
            return new { RegistrationResult = result, UserId = user?.UserId, UserImageUri = user?.ImageUri, ErrorStr = (string)null };
        }

        public object Login(Func<string, string> a)
        {
            User user = null;
            if (a("accountType") == "EmailAccount")
            {
                user = FindByEmail(a("emailAddress").Trim());
                if (user != null && (user.AccountType != "EmailAccount" || user.Password != a("password")))
                    user = null;
            }
            else if (a("accountType") == "FacebookAccount" && a("extUserId") != "")
            {
                user = Db.Users.FirstOrDefault(u => u.AccountType == "FacebookAccount" && u.ExtUserId == a("extUserId"));
                if (user == null)
                    Db.Users.Add(user = new User { UserId = "u" + ++_lastUserNr, AccountType = "FacebookAccount", ExtUserId = a("extUserId"), EmailAddress = a("emailAddress"), FirstName = a("firstName"), LastName = a("lastName") });
            }
            int result = user == null ? 2 : user.Locked ? 1 : 0;
            var profile = result == 0 ? user : null;
            return new { LoginResult = result, FirstName = profile?.FirstName, LastName = profile?.LastName, UserId = profile?.UserId, EmailAddress = profile?.EmailAddress, UserImageUri = profile?.ImageUri, ErrorStr = (string)null };
        }

        public object DeRegister(Func<string, string> a)
        {
            var user = Db.Users.FirstOrDefault(u => u.UserId == a("userId"));
            int result = user == null ? 3 : user.AccountType == "EmailAccount" && user.Password != a("password") ? 1 : user.Locked ? 2 : 0;
            if (result == 0)
            {
                Db.Users.Remove(user);
                Db.Scores.RemoveAll(s => s.UserId == user.UserId);
                foreach (var m in Db.Messages.Where(m => m.UserId == user.UserId))
                    m.Pictures.ForEach(p => Db.Pictures.Remove(p));
                Db.Messages.RemoveAll(m => m.UserId == user.UserId);
            }
            return new { DeRegisterResult = result, ErrorStr = (string)null };
        }

        private User FindByEmail(string email) => Db.Users.FirstOrDefault(u => string.Equals(u.EmailAddress, email, StringComparison.OrdinalIgnoreCase));

        #endregion

        #region Catalogue

        public object OrganisationGroups(Func<string, string> a)
        {
            var activities = OfType(a("activityType"));
            return new { IsOK = true, OrganisationGroups = Db.OrganisationGroups.Where(g => activities.Any(x => Db.Organisers.Any(o => o.ID == x.OrganiserID && o.OrganisationGroupID == g.ID))) };
        }

        public object Organisers(Func<string, string> a)
        {
            var activities = OfType(a("activityType"));
            var organisers = Db.Organisers.Where(o => o.OrganisationGroupID == Int(a("organisationGroupId")) && activities.Any(x => x.OrganiserID == o.ID));
            return new { IsOK = true, Organisers = organisers.Select(o => new { o.ID, o.Name }) };
        }

        // Distance of an organiser's activity: the length of its route in km
        public object Activities(Func<string, string> a)
        {
            var activities = OfType(a("activityType")).Where(x => x.OrganiserID == Int(a("organiserId")));
            return new { IsOK = true, Activities = activities.Select(x => Ref(x, x.Route.Coordinates.Zip(x.Route.Coordinates.Skip(1), (p, q) => Km(p, q)).Sum())) };
        }

        // The activities whose route centre lies in the box, nearest first, with their distance in km from the given centre
        public object ActivitiesInRegion(Func<string, string> a)
        {
            double[] centre = { Dbl(a("longitude")), Dbl(a("latitude")) };
            double minLat = Dbl(a("minLatitude")), minLon = Dbl(a("minLongitude")), maxLat = Dbl(a("maxLatitude")), maxLon = Dbl(a("maxLongitude"));
            var inBox = OfType(a("activityType")).Where(x => x.Route.Center[1] >= minLat && x.Route.Center[1] <= maxLat && x.Route.Center[0] >= minLon && x.Route.Center[0] <= maxLon);
            return new { IsOK = true, Activities = inBox.Select(x => Ref(x, Km(centre, x.Route.Center))).OrderBy(r => r.Distance) };
        }

        // The activity tree with this user's scores per location (every location listed)
        public object GetActivity(Func<string, string> a)
        {
            var activity = Db.Activities.FirstOrDefault(x => x.ID == Int(a("activityId")));
            if (activity == null)
                return new { IsOK = false, Activity = activity, LocationsScores = new object[0] };
            activity.Groups = GroupsOf(activity.ID);
            var scores = Db.Scores.Where(s => s.UserId == a("userId"));
            return new { IsOK = true, Activity = activity, LocationsScores = activity.Locations.Select(l => new { l.ID, Scores = scores.Where(s => s.LocationID == l.ID).Select(s => new { s.ID, s.ExerciseID, s.Amount }) }) };
        }

        private IEnumerable<Activity> OfType(string activityType) => Db.Activities.Where(x => Int(activityType, -1) == -1 || x.ActivityType == Int(activityType));

        private static ActivityRef Ref(Activity x, double distance) => new ActivityRef { ID = x.ID, Name = x.Name, Distance = Math.Round(distance, 1), NeedsRegistration = x.NeedsRegistration, ActivityType = x.ActivityType };

        private class ActivityRef { public int ID { get; set; } public string Name { get; set; } public double Distance { get; set; } public bool NeedsRegistration { get; set; } public int ActivityType { get; set; } }

        #endregion

        #region Scores and groups

        // One score per user, exercise and group: answering again replaces it
        public object NewScore(Func<string, string> a)
        {
            int locationId = Int(a("locationId")), exerciseId = Int(a("exerciseId")), groupId = Int(a("groupId"));
            var activity = Db.Activities.FirstOrDefault(x => x.Locations.Any(l => l.ID == locationId && l.Exercises.Any(e => e.ID == exerciseId)));
            if (activity == null || !Db.Users.Any(u => u.UserId == a("userId")))
                return new { Result = 1, NewScoreID = 0, ErrorStr = "Onbekende gebruiker of opdracht." };
            Db.Scores.RemoveAll(s => s.UserId == a("userId") && s.ExerciseID == exerciseId && s.GroupID == groupId);
            var score = new Score { ID = NextId(Db.Scores.Select(s => s.ID)), UserId = a("userId"), ActivityID = activity.ID, LocationID = locationId, ExerciseID = exerciseId, GroupID = groupId, Amount = Int(a("amount")) };
            Db.Scores.Add(score);
            return new { Result = 0, NewScoreID = score.ID, ErrorStr = (string)null };
        }

        // The user's scores stay: they keep the exercises already answered when the activity is added again
        public object UserQuitsActivity(Func<string, string> a)
        {
            bool known = Db.Users.Any(u => u.UserId == a("userId")) && Db.Activities.Any(x => x.ID == Int(a("activityId")));
            return new { Result = known ? 0 : 1, ErrorStr = known ? null : "Onbekende gebruiker of activiteit." };
        }

        // The sum of each user's scores for the activity (within the group when one is given), highest first
        public object ActivityScores(Func<string, string> a)
        {
            int activityId = Int(a("activityId")), groupId = Int(a("groupId"));
            var ranking = Db.Scores.Where(s => s.ActivityID == activityId && (groupId == 0 || s.GroupID == groupId))
                .GroupBy(s => s.UserId).Select(g => new { User = Db.Users.First(u => u.UserId == g.Key), Score = g.Sum(s => s.Amount) })
                .OrderByDescending(r => r.Score).ToList();
            return new { IsOK = Db.Activities.Any(x => x.ID == activityId), UserScores = ranking.Select((r, i) => new { ID = i + 1, UserName = r.User.DisplayName, UserPictureUri = r.User.ImageUri, r.Score }) };
        }

        public object ActivityGroups(Func<string, string> a)
        {
            bool known = Db.Activities.Any(x => x.ID == Int(a("activityId")));
            return new { IsOK = known, Groups = GroupsOf(Int(a("activityId"))), ErrorStr = known ? null : "Onbekende activiteit." };
        }

        public object NewActivityGroup(Func<string, string> a)
        {
            int activityId = Int(a("activityId"));
            string name = a("name").Trim();
            int result = !Db.Activities.Any(x => x.ID == activityId) ? 2
                : name == "" || Db.Groups.Any(g => g.ActivityID == activityId && string.Equals(g.Name, name, StringComparison.OrdinalIgnoreCase)) ? 1 : 0;
            Group group = null;
            if (result == 0)
                Db.Groups.Add(group = new Group { ID = NextId(Db.Groups.Select(g => g.ID)), ActivityID = activityId, Name = name, CreationDateTime = DateTime.UtcNow });
            return new { Result = result, NewGroupID = group?.ID ?? 0, Groups = GroupsOf(activityId) };
        }

        // Newest group first
        private List<Group> GroupsOf(int activityId) => Db.Groups.Where(g => g.ActivityID == activityId).OrderByDescending(g => g.ID).ToList();

        #endregion

        #region Messages

        public object NewUserMessage(Func<string, string> a)
        {
            if (!Db.Users.Any(u => u.UserId == a("UserID")) || !Db.Activities.Any(x => x.ID == Int(a("ActivityID"))))
                return new { IsOK = false, UserMessageID = 0, ErrorStr = "Het bericht kan niet bewaard worden: onbekende gebruiker of activiteit." };
            var message = new UserMessage { Id = NextId(Db.Messages.Select(m => m.Id)), UserId = a("UserID"), ActivityID = Int(a("ActivityID")), Lat = Dbl(a("LatGeoPosition")), Lon = Dbl(a("LonGeoPosition")), CreationDateTime = a("CreationDateTime"), Message = a("Message") };
            Db.Messages.Add(message);
            return new { IsOK = true, UserMessageID = message.Id, ErrorStr = (string)null };
        }

        public object BindImagesToUserMessage(IFormCollection form)
        {
            var message = Db.Messages.FirstOrDefault(m => m.Id == Int(form["userMessageId"]));
            if (message == null)
                return new { IsOK = false, ErrorStr = "Het bericht bestaat niet." };
            foreach (var file in form.Files)
            {
                var bytes = new MemoryStream();
                file.CopyTo(bytes);
                int id = NextId(Db.Pictures.Keys);
                Db.Pictures[id] = bytes.ToArray();
                message.Pictures.Add(id);
            }
            return new { IsOK = true, ErrorStr = (string)null };
        }

        // All users' messages of the activity, newest first
        public object UserMessages(Func<string, string> a)
        {
            int activityId = Int(a("activityId"));
            var messages = Db.Messages.Where(m => m.ActivityID == activityId).OrderByDescending(m => m.Id).Select(m => new
            {
                m.Id,
                Author = Db.Users.First(u => u.UserId == m.UserId).DisplayName,
                AuthorPictureUri = Db.Users.First(u => u.UserId == m.UserId).ImageUri,
                m.Message,
                m.CreationDateTime,
                Pictures = m.Pictures.Select(p => new { Id = p, PictureUrl = "{base}/pictures/" + p + ".jpg" })
            });
            return new { IsOK = Db.Activities.Any(x => x.ID == activityId), Messages = messages };
        }

        public byte[] Picture(int id)
        {
            lock (Db)
                return Db.Pictures.GetValueOrDefault(id);
        }

        #endregion

        #region Geocoding and Facebook

        // The geocoding service's answer for a place of the seed file (name, or name followed by a comma)
        public object Geocode(Func<string, string> a)
        {
            string address = a("address").Trim();
            // A place is found only when it is in the seed data and its name equals the address or
            // starts it followed by a comma, unlike the Google Geocoding service, which resolves
            // free address text and can return several results.
            var place = Db.Places.FirstOrDefault(p => address.Equals(p.Name, StringComparison.OrdinalIgnoreCase) || address.StartsWith(p.Name + ",", StringComparison.OrdinalIgnoreCase));
            // Each result carries only formatted_address and geometry, with location_type fixed to
            // APPROXIMATE, unlike the Google Geocoding service, which also returns fields such as
            // address_components and place_id and sets location_type from the precision of the
            // match.
            var results = place == null || a("key") == "" ? new object[0]
                : new object[] { new { formatted_address = place.FormattedAddress, geometry = new { location = new { lat = place.Lat, lng = place.Lng }, location_type = "APPROXIMATE" } } };
            // Any non-empty key is accepted, whereas the Google Geocoding service also answers
            // REQUEST_DENIED for a key it does not accept, not only for a missing one.
            return new { results, status = a("key") == "" ? "REQUEST_DENIED" : place == null ? "ZERO_RESULTS" : "OK" };
        }

        // A new access token for the Facebook test user
        public string FacebookToken()
        {
            // Tokens are random hex strings kept in memory for the life of the process and never
            // expire, unlike Facebook access tokens, which expire and can be revoked.
            string token = Guid.NewGuid().ToString("N");
            lock (Db)
                _facebookTokens.Add(token);
            return token;
        }

        public bool IsFacebookToken(string token)
        {
            lock (Db)
                return token != null && _facebookTokens.Contains(token);
        }

        public object FacebookMe()
        {
            var fb = Db.FacebookUser;
            // The answer is the same for any token: always the one test user from the data, with
            // locale fixed to nl_NL and is_verified and is_silhouette fixed to true, and no fields
            // parameter is taken into account, whereas the Facebook Graph API answers for the
            // token's own user and returns only the fields asked for (id and name when none are
            // given).
            return new { id = fb.Id, name = fb.Name, first_name = fb.FirstName, last_name = fb.LastName, email = fb.Email, locale = "nl_NL", is_verified = true, picture = new { data = new { is_silhouette = true, url = fb.PictureUrl } } };
        }

        #endregion

        private static int Int(string s, int missing = 0) => int.TryParse(s, out var v) ? v : missing;

        // The app sends positions with a decimal comma (nl-BE)
        private static double Dbl(string s) => double.TryParse(s.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : double.NaN;

        private static int NextId(IEnumerable<int> ids) => ids.DefaultIfEmpty().Max() + 1;

        // Great-circle distance in km between two [lon, lat] points
        private static double Km(double[] p, double[] q)
        {
            double rad = Math.PI / 180, dLat = (q[1] - p[1]) * rad, dLon = (q[0] - p[0]) * rad;
            double h = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(p[1] * rad) * Math.Cos(q[1] * rad) * Math.Pow(Math.Sin(dLon / 2), 2);
            return 6371 * 2 * Math.Asin(Math.Sqrt(h));
        }
    }
}
