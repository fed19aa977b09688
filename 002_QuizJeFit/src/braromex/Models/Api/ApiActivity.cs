/*
 * Describes one full activity as delivered by the API: image data, registration and correction
 * flags, how results are returned after submits, an optional route, locations and description
 * paragraphs. ActivityTypeStr turns an ApiActivityType into a Dutch label for display.
 */
using System;
using System.Collections.Generic;

namespace quizjefit.braromex.Models.Api
{
    

    public class ApiActivity
    {
        public int ID { get; set; }
        public String Name { get; set; }
        public String ImageFileName {get;set;}
        public String ImageUrl {get;set;}
        public Double ImageAspectRatio {get;set;}
        public bool NeedsRegistration { get; set; }
        public bool CanCorrect { get; set; }


        public enum SubmitResponse { None, AfterEachSubmit, AfterFinalSubmit };

        /// <summary>
        /// Stored as a plain int rather than ApiActivityType, so callers must cast it before
        /// passing it to ActivityTypeStr.
        /// </summary>
        public int ActivityType { get; set; }
        public SubmitResponse SubmitResp { get; set; }

        public ApiTrack Route { get; set; }

        public string Location { get; set; }
        public double Distance { get; set; }

        public List<ApiActivityGroup> Groups { get; set; }
        public List<ApiParagraph> Description { get; set; }
        public List<ApiLocation> Locations { get; set; }
        /// <summary>
        /// None, Unknown and any unlisted value fall to the default label, which covers all types
        /// together rather than one of them.
        /// </summary>
        public static String ActivityTypeStr(ApiActivityType activityType)
        {
            switch (activityType)
            {
                case ApiActivityType.ActivityWithExercises: return "Activiteit met quizvragen";
                case ApiActivityType.OrganisedWalkingActivity: return "Wandelroute met beschrijvingen";
                case ApiActivityType.OrganisedBikingActivity: return "Fietsroute met beschrijvingen";
                case ApiActivityType.FollowRouteActivity: return "Geüploade GPX route volgen";
                default: return "Alle types van activiteiten";
            }
        }


    }
}
