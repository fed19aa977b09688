/*
 * Tracks a user's progress in one activity: which locations it has, what each exercise scored and
 * whether it is finished. ActivityLog holds the activity plus one LocationResult per location, and
 * each LocationResult holds one ExerciseResult per exercise. Scores and the finished state are
 * computed on each read by walking this tree, so they are never stored. The constructor seeds
 * results from scores the server already has, and SyncActivity later reconciles the tree against a
 * refreshed activity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using quizjefit.braromex.Models.Api;
using QuizJeFit.Service;
using CrossPlatform.ComponentModel;
using Xamarin.Forms;

namespace QuizJeFit.Model
{
    public class ActivityLog : BindableBase
    {
        #region Private fields

        private ApiActivity _activity;
        private bool _isActivated;
        private bool _isSubmitted;

        /// <summary>
        /// Starts as an empty list, so TotalScore and IsFinished work even before any location is
        /// added.
        /// </summary>
        private List<LocationResult> _locationsResults = new List<LocationResult>();

        private int _activityGroupId;
        private string _activityGroupName;

        #endregion

        #region Public properties/events

        public ApiActivity Activity
        {
            get { return _activity; }
            set { SetProperty(ref _activity, value); }
        }

        public List<LocationResult> LocationsResults
        {
            get { return _locationsResults; }
            set { SetProperty(ref _locationsResults, value); }
        }

        public bool IsActivated
        {
            get { return _isActivated; }
            set { SetProperty(ref _isActivated, value); }
        }

        public bool IsSubmitted
        {
            get { return _isSubmitted; }
            set { SetProperty(ref _isSubmitted, value); }
        }

        public int ActivityGroupId
        {
            get { return _activityGroupId; }
            set { SetProperty(ref _activityGroupId, value); }
        }

        public string ActivityGroupName
        {
            get { return _activityGroupName; }
            set { SetProperty(ref _activityGroupName, value); }
        }
        
        /// <summary>
        /// Builds a new image source on every read, so it throws if Activity is null or if ImageUrl
        /// is not an absolute URI that System.Uri accepts.
        /// </summary>
        public UriImageSource ImageSource
        {
            get
            {
                return new UriImageSource
                {
                    Uri = new Uri(Activity.ImageUrl),
                    CachingEnabled = true
                };
            }    
        }

        /// <summary>
        /// Sums LocationScore over every location, which in turn sums every exercise score; for
        /// example, locations scoring 3 + 4 and 5 give 12.
        /// </summary>
        public int TotalScore
        {
            get
            {
                int totalScore = 0;
                foreach (LocationResult locationResult in LocationsResults)
                {
                    totalScore += locationResult.LocationScore;
                }
                return totalScore;
            }
        }

        /// <summary>
        /// Reads the field directly as the inverse of IsSubmitted.
        /// </summary>
        public bool SubmitPending
        {
            get
            {
                return !_isSubmitted;
            }
        }

        /// <summary>
        /// An empty result list counts as not finished, as does any activity type other than
        /// ActivityWithExercises. A location with no exercises does not block the result.
        /// </summary>
        public bool IsFinished
        {
            get
            {
                if (Activity.ActivityType != (int)ApiActivityType.ActivityWithExercises || LocationsResults.Count == 0) return false;

                foreach (LocationResult locationResult in LocationsResults)
                {
                    foreach (ExerciseResult exerciseResult in locationResult.ExerciseResults)
                    {
                        if (!exerciseResult.IsFinished) return false;
                    }
                }
                return true;
            }
        }

        public Task<PostResult> AppRepository { get; internal set; }
        #endregion

        #region Constructors
        public ActivityLog()
        {
        }

        /// <summary>
        /// Results are built only for exercise activities when scores are supplied; otherwise the
        /// list stays empty until SyncActivity adds locations. A location with no matching score
        /// entry gets null scores, so all its exercises start unfinished at 0.
        /// </summary>
        public ActivityLog(ApiActivity activity, IList<ApiLocationScore> locationsScores = null)
        {
            _activity = activity;
            if (activity.ActivityType == (int)ApiActivityType.ActivityWithExercises && locationsScores != null)
            {
                // Fill list with locationResults
                foreach (ApiLocation location in activity.Locations)
                {
                    ApiLocationScore locationScore = locationsScores.FirstOrDefault(ls => ls.ID == location.ID);
                    _locationsResults.Add(new LocationResult(location, locationScore != null ? locationScore.Scores : null));
                }
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Returns true when any location was removed or added, so the caller knows the log
        /// changed. The list is changed in place, without going through the LocationsResults
        /// setter. Existing locations keep their exercise results even if their exercises changed
        /// in the new activity.
        /// </summary>
        public bool SyncActivity(ApiActivity activity)
        {
            bool result = false;
            _activity = activity;

            // Remove the locations that aren't there anymore
            for (int i = LocationsResults.Count - 1; i >= 0; i--)
            {
                LocationResult locationResult = LocationsResults.ElementAt(i);
                // The removal step runs for every activity type, but locations are only added back
                // for exercise activities.
                if (!activity.Locations.Exists(l => l.ID == locationResult.LocationID))
                {
                    LocationsResults.Remove(locationResult);
                    result = true;
                }
            }

            // Now add the new locations
            if (activity.ActivityType == (int)ApiActivityType.ActivityWithExercises)
            {
                foreach (ApiLocation location in activity.Locations)
                {
                    // Adds an empty result only for a location ID not present yet, so calling this
                    // again with the same activity adds nothing.
                    if (LocationsResults.FirstOrDefault(lr => lr.LocationID == location.ID) == null)
                    {
                        LocationsResults.Add(new LocationResult(location, null));
                        result = true;
                    }
                }
            }

            return result;
        }

        #endregion
    }

    // A LocationResult (= local score) keeps the results of the questions of there location
    public class LocationResult : BindableBase
    {
        private List<ExerciseResult> _exerciseResults = new List<ExerciseResult>();

        public int LocationID { get; set; } // for sorting

        public List<ExerciseResult> ExerciseResults
        {
            get { return _exerciseResults; }
            set { SetProperty(ref _exerciseResults, value); }
        }

        /// <summary>
        /// True for a location with no exercises, because Exists finds nothing unfinished.
        /// </summary>
        public bool AllExercisesFinished
        {
            get { return !_exerciseResults.Exists(er => !er.IsFinished); }
        }

        public int LocationScore
        {
            get
            {
                int locationScore = 0;
                foreach (ExerciseResult exerciseResult in ExerciseResults)
                {
                    locationScore += exerciseResult.Score;
                }
                return locationScore;
            }
        }

        public LocationResult()
        {
        }

        /// <summary>
        /// An exercise counts as finished exactly when a score with its ID exists. In that case it
        /// takes the score amount and a fixed placeholder as its solution. OnSolutionSubmitted
        /// cannot fire here because the object has no subscribers yet.
        /// </summary>
        public LocationResult(ApiLocation location, IList<ApiScore> scores)
        {
            LocationID = location.ID;
            foreach (ApiExercise exercise in location.Exercises)
            {
                ApiScore score = scores != null ? scores.FirstOrDefault(s => s.ExerciseID == exercise.ID) : null;
                var exerciseResult = new ExerciseResult
                {
                    ExerciseID = exercise.ID,
                    Score = score != null ? score.Amount : 0,
                    IsFinished = score != null,
                    Solution = score != null ? "<<Oplossing niet meer beschikbaar>>" : null
                };
                _exerciseResults.Add(exerciseResult);
            }
        }
    }

    public class ExerciseResult : BindableBase
    {
        public delegate void ExerciseResultEventHandler(object sender, ExerciseResultEventArgs e);

        public class ExerciseResultEventArgs : EventArgs
        {
            public string Solution { get; private set; }

            public ExerciseResultEventArgs(string solution)
            {
                Solution = solution;
            }
        }

        private string _solution;
        private bool _isFinished;
        private int _score;

        public int ExerciseID { get; set; } // for sorting

        public string Solution
        {
            get { return _solution; }
            set
            {
                // The event fires only when SetProperty returns true and someone has subscribed,
                // and it carries the new value.
                if (SetProperty(ref _solution, value) && OnSolutionSubmitted != null)
                {
                    OnSolutionSubmitted(this, new ExerciseResultEventArgs(value));
                }
            }
        }

        public bool IsFinished
        {
            get { return _isFinished; }
            set { SetProperty(ref _isFinished, value); }
        }

        public int Score
        {
            get { return _score; }
            set { SetProperty(ref _score, value); }
        }

        public event ExerciseResultEventHandler OnSolutionSubmitted;
    }
}
