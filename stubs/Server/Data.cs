/*
 * Server stand-in: the data it keeps in memory, read from seed.json. The classes the app receives carry the exact member
 * names of the app's braromex/Models/Api classes; enums are plain numbers there; lists start empty so none is missing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Server
{
    /// <summary>
    /// Defines the record shapes the server keeps and returns, with Data as the root that holds one
    /// list of each kind, plus Pictures keyed by int id, Pages keyed by string name and a single
    /// FacebookUser, which stays null when absent. Records refer to one another by integer IDs such
    /// as OrganiserID, ActivityID and GroupID. Activity nests its own Groups, Description
    /// paragraphs and Locations, and each Location nests its DescriptionCards and Exercises.
    /// </summary>
    public class Data
    {
        public List<OrganisationGroup> OrganisationGroups { get; set; } = new();
        public List<Organiser> Organisers { get; set; } = new();
        public List<Activity> Activities { get; set; } = new();
        public List<Group> Groups { get; set; } = new();
        public List<User> Users { get; set; } = new();
        public List<Score> Scores { get; set; } = new();
        public List<UserMessage> Messages { get; set; } = new();
        public Dictionary<int, byte[]> Pictures { get; set; } = new();
        public FacebookUser FacebookUser { get; set; }
        public List<Place> Places { get; set; } = new();
        public Dictionary<string, string> Pages { get; set; } = new();
    }

    public class OrganisationGroup { public int ID { get; set; } public string Name { get; set; } public string OrganiserLabel { get; set; } }

    public class Organiser { public int ID { get; set; } public int OrganisationGroupID { get; set; } public string Name { get; set; } }

    public class Activity
    {
        public int ID { get; set; }
        public int OrganiserID { get; set; }
        public string Name { get; set; }
        public string ImageFileName { get; set; }
        public string ImageUrl { get; set; }
        public double ImageAspectRatio { get; set; }
        public bool NeedsRegistration { get; set; }
        public bool CanCorrect { get; set; }
        public int ActivityType { get; set; }
        public int SubmitResp { get; set; }
        public Track Route { get; set; }
        public string Location { get; set; }
        public double Distance { get; set; }
        public List<Group> Groups { get; set; } = new();
        public List<Paragraph> Description { get; set; } = new();
        public List<Location> Locations { get; set; } = new();
    }

    // Coordinates, Center and Bounds are [lon, lat]; Bounds is [minLon, minLat, maxLon, maxLat]
    public class Track
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public List<double[]> Coordinates { get; set; } = new();
        public double[] Center { get; set; }
        public double[] Bounds { get; set; }
    }

    public class Location
    {
        public int ID { get; set; }
        public int SeqNr { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public double[] Coordinate { get; set; }
        public double EnableCircleRadius { get; set; }
        public List<DescriptionCard> DescriptionCards { get; set; } = new();
        public List<Exercise> Exercises { get; set; } = new();
    }

    public class Exercise
    {
        public int ID { get; set; }
        public int SeqNr { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Title { get; set; }
        public List<DescriptionCard> DescriptionCards { get; set; } = new();
        public int RespOption { get; set; }
        public List<string> MultipleChoices { get; set; } = new();
        public int MaxResponseSeconds { get; set; }
        public int MaxPoints { get; set; }
        public bool GivesFixedPoints { get; set; }
        public string Solution { get; set; }
        public string Suggestion { get; set; }
        public string Keys { get; set; }
        public string SolutionDescription { get; set; }
    }

    public class DescriptionCard
    {
        public int ID { get; set; }
        public int NrOfRowsPortrait { get; set; }
        public int NrOfRowsLandscape { get; set; }
        public List<Description> Descriptions { get; set; } = new();
        public int Order { get; set; }
    }

    public class Description
    {
        public int ID { get; set; }
        public string Text { get; set; }
        public int TextStyle { get; set; }
        public string ImageFileName { get; set; }
        public string ImageUrl { get; set; }
        public double WidthFactor { get; set; }
        public double ImageAspectRatio { get; set; }
        public int Order { get; set; }
    }

    public class Paragraph { public int ID { get; set; } public int Style { get; set; } public string Content { get; set; } }

    public class Group
    {
        public int ID { get; set; }
        public int ActivityID { get; set; }
        public string Name { get; set; }
        public DateTime CreationDateTime { get; set; }
        public string CreationDateTimeStr => CreationDateTime.ToLocalTime().ToString("dd-MM-yyyy", CultureInfo.InvariantCulture);
    }

    public class User
    {
        public string UserId { get; set; }
        public string AccountType { get; set; }
        public string EmailAddress { get; set; }
        public string Password { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string ExtUserId { get; set; }
        public string ImageUri { get; set; }
        public bool Locked { get; set; }
        public string DisplayName => (FirstName + " " + LastName).Trim();
    }

    public class Score
    {
        public int ID { get; set; }
        public string UserId { get; set; }
        public int ActivityID { get; set; }
        public int LocationID { get; set; }
        public int ExerciseID { get; set; }
        public int GroupID { get; set; }
        public int Amount { get; set; }
    }

    public class UserMessage
    {
        public int Id { get; set; }
        public int ActivityID { get; set; }
        public string UserId { get; set; }
        public double Lat { get; set; }
        public double Lon { get; set; }
        public string CreationDateTime { get; set; }
        public string Message { get; set; }
        public List<int> Pictures { get; set; } = new();
    }

    public class FacebookUser
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string PictureUrl { get; set; }
    }

    public class Place { public string Name { get; set; } public string FormattedAddress { get; set; } public double Lat { get; set; } public double Lng { get; set; } }

    // DateTime as DataContractJsonSerializer writes and reads it: "\/Date(ms since 1970 UTC)\/"; the seed gives ISO dates
    public class MsDateConverter : JsonConverter<DateTime>
    {
        /// <summary>
        /// Reads only ISO 8601 strings, which GetDateTime requires, so a "\/Date(...)\/" value like
        /// the one Write produces makes it throw a FormatException. DataContractJsonSerializer, by
        /// contrast, reads its own format back. An ISO string with no Z or offset has Kind
        /// Unspecified, so ToUniversalTime treats it as local time.
        /// </summary>
        public override DateTime Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            => reader.GetDateTime().ToUniversalTime();

        public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options)
            => writer.WriteRawValue("\"\\/Date(" + new DateTimeOffset(value.ToUniversalTime()).ToUnixTimeMilliseconds() + ")\\/\"");
    }
}
