using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading.Tasks;
using quizjefit.braromex.Models.Api;
using quizjefit.Helpers;
using QuizJeFit.Service;

namespace QuizJeFit.Helpers
{
    public static class ApiHelper
    {
        // range (meter) around a place in which activities are searched
        private const double cRegionRange = 25000;

        private const string cServerUnreachable = "De server is niet bereikbaar!\nMogelijke oorzaken: uw toestel heeft geen verbinding met het Internet of de server is tijdelijk niet bereikbaar. Probeer dan later opnieuw.";

        public class RetrieveActivityResult
        {
            public ApiActivity Activity { get; set; }
            public IList<ApiLocationScore> LocationsScores { get; set; }
            public string ErrorMsg { get; set; }
        }

        public class RetrieveUserMessagesResult
        {
            public List<ApiUserMessage> Messages { get; set; }
            public string ErrorMsg { get; set; }
        }

        public static async Task<RetrieveActivityResult> RetrieveActivityAsync(int activityId, string userId)
        {
            RetrieveActivityResult result = new RetrieveActivityResult();
            var json = await ApiClient.Instance.GetStringAsync("ApiActivity/Activity",
                new KeyValuePair<string, string>("activityId", activityId.ToString()),
                new KeyValuePair<string, string>("userId", userId));
            if (json != null)
            {
                var resp = Deserialize<ApiActivityResponse>(json);
                if (resp.IsOK)
                {
                    result.Activity = resp.Activity;
                    result.LocationsScores = resp.LocationsScores;
                }
                else
                {
                    result.ErrorMsg = "De activiteit kan niet opgehaald worden. Mogelijk bestaat ze niet meer op de server.";
                }
            }
            else
            {
                result.ErrorMsg = cServerUnreachable;
            }
            return result;
        }

        public static async Task<List<ApiOrganisationGroup>> RetrieveOrganisationGroupsAsync(ApiActivityType activityType)
        {
            var json = await ApiClient.Instance.GetStringAsync("ApiActivity/OrganisationGroups",
                new KeyValuePair<string, string>("userId", AppRepository.Instance.Model.User.UserId),
                new KeyValuePair<string, string>("activityType", ((int)activityType).ToString()));
            if (json != null)
            {
                var resp = Deserialize<ApiOrganisationGroupsResponse>(json);
                if (resp.IsOK)
                {
                    return resp.OrganisationGroups;
                }
            }
            return null;
        }

        public static async Task<List<ApiOrganiser>> RetrieveOrganisersAsync(ApiOrganisationGroup group, ApiActivityType activityType)
        {
            var json = await ApiClient.Instance.GetStringAsync("ApiActivity/Organisers",
                new KeyValuePair<string, string>("userId", AppRepository.Instance.Model.User.UserId),
                new KeyValuePair<string, string>("organisationGroupId", group.ID.ToString()),
                new KeyValuePair<string, string>("activityType", ((int)activityType).ToString()));
            if (json != null)
            {
                var resp = Deserialize<ApiOrganisersResponse>(json);
                if (resp.IsOK)
                {
                    resp.Organisers.Sort((item0, item1) => item0.Name.CompareTo(item1.Name));
                    return resp.Organisers;
                }
            }
            return null;
        }

        public static async Task<List<ApiActivityRef>> RetrieveActivitiesAsync(ApiOrganiser organiser, ApiActivityType activityType)
        {
            var json = await ApiClient.Instance.GetStringAsync("ApiActivity/Activities",
                new KeyValuePair<string, string>("userId", AppRepository.Instance.Model.User.UserId),
                new KeyValuePair<string, string>("organiserId", organiser.ID.ToString()),
                new KeyValuePair<string, string>("activityType", ((int)activityType).ToString()));
            if (json != null)
            {
                var resp = Deserialize<ApiActivitiesResponse>(json);
                if (resp.IsOK)
                {
                    resp.Activities.Sort((item0, item1) => item0.Name.CompareTo(item1.Name));
                    return resp.Activities;
                }
            }
            return null;
        }

        // activities within +/- 25 km of a place; null if a server cannot be reached, empty if the place is unknown
        public static async Task<List<ApiActivityRef>> RetrieveActivitiesWithinRegionAsync(string placeName, ApiActivityType activityType)
        {
            GeoCoding.GeoPoint center;
            try
            {
                center = await GeoCoding.GeoCodingRequestForAsync(placeName);
            }
            catch (Exception)
            {
                return null;
            }
            if (center == null)
            {
                return new List<ApiActivityRef>();
            }

            GeoCoding.GeoPoint north = GeoCoding.CalculateDerivedPosition(center, cRegionRange, 0);
            GeoCoding.GeoPoint east = GeoCoding.CalculateDerivedPosition(center, cRegionRange, 90);
            GeoCoding.GeoPoint south = GeoCoding.CalculateDerivedPosition(center, cRegionRange, 180);
            GeoCoding.GeoPoint west = GeoCoding.CalculateDerivedPosition(center, cRegionRange, 270);

            var json = await ApiClient.Instance.GetStringAsync("ApiActivity/ActivitiesInRegion",
                new KeyValuePair<string, string>("userId", AppRepository.Instance.Model.User.UserId),
                new KeyValuePair<string, string>("activityType", ((int)activityType).ToString()),
                new KeyValuePair<string, string>("latitude", center.Lat.ToString(CultureInfo.InvariantCulture)),
                new KeyValuePair<string, string>("longitude", center.Lon.ToString(CultureInfo.InvariantCulture)),
                new KeyValuePair<string, string>("minLatitude", south.Lat.ToString(CultureInfo.InvariantCulture)),
                new KeyValuePair<string, string>("minLongitude", west.Lon.ToString(CultureInfo.InvariantCulture)),
                new KeyValuePair<string, string>("maxLatitude", north.Lat.ToString(CultureInfo.InvariantCulture)),
                new KeyValuePair<string, string>("maxLongitude", east.Lon.ToString(CultureInfo.InvariantCulture)));
            if (json != null)
            {
                var resp = Deserialize<ApiActivitiesResponse>(json);
                if (resp.IsOK)
                {
                    return resp.Activities;
                }
            }
            return null;
        }

        public static async Task<RetrieveUserMessagesResult> RetrieveUserMessagesAsync(int activityId)
        {
            RetrieveUserMessagesResult result = new RetrieveUserMessagesResult();
            var json = await ApiClient.Instance.GetStringAsync("ApiActivity/UserMessages",
                new KeyValuePair<string, string>("userId", AppRepository.Instance.Model.User.UserId),
                new KeyValuePair<string, string>("activityId", activityId.ToString()));
            if (json != null)
            {
                var resp = Deserialize<ApiUserMessagesResponse>(json);
                if (resp.IsOK)
                {
                    result.Messages = resp.Messages;
                }
                else
                {
                    result.ErrorMsg = "De berichten kunnen niet opgehaald worden omwille van een server fout.";
                }
            }
            else
            {
                result.ErrorMsg = cServerUnreachable;
            }
            return result;
        }

        private static T Deserialize<T>(string json)
        {
            var ser = new DataContractJsonSerializer(typeof(T));
            var ms = new MemoryStream(Encoding.UTF8.GetBytes(json));
            return (T)ser.ReadObject(ms);
        }
    }
}
