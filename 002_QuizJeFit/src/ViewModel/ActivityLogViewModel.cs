/*
 * Presents a finished activity log as a list of exercise solutions grouped by location, for a
 * bindable page. The constructor pairs each location of the activity with its matching result by
 * ID. Each location view model pairs each exercise with its result the same way, so a location or
 * exercise without a result still appears, with empty values. Selecting a location collapses the
 * one selected before it, and the selected location switches its text from a one-line summary to
 * the full list. Submitting only dispatches a close-page event through the shared services bus.
 */
using System.Collections.Generic;
using CrossPlatform.ComponentModel;
using quizjefit.braromex.Models.Api;
using System.Linq;
using QuizJeFit.Model;
using System.Windows.Input;
using CrossPlatform.Command;
using CrossPlatform.Services;
using CrossPlatform.Event;
using System.Text;

namespace QuizJeFit.ViewModel {

    public class ActivityLogViewModel : BindableBase
    {
        #region Private members

        /// <summary>
        /// Holds the one expanded location so the select command can collapse it when another is
        /// chosen; it is null until the first selection.
        /// </summary>
        LocationSolutionsViewModel _selectedLocationSolutionsVM;
        bool _isLoading;

        TRelayCommand<LocationSolutionsViewModel> _selectLocationCmd;
        TRelayCommand<object> _submitCmd;

        #endregion

        #region Public properties

        public bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value); }
        }

        /// <summary>
        /// Model
        /// </summary>
        public Model.ActivityLog ActivityLog { get; private set; }

        public IList<LocationSolutionsViewModel> LocationsSolutions { get; private set; }

        public string Title
        {
            get { return $"Oplossingen {ActivityLog.Activity.Name}"; }
        }

        public bool SubmitPending
        {
            // It has no setter and raises no change notification of its own, so bindings see the
            // value it has when they read it.
            get { return !ActivityLog.IsSubmitted; } 
        }

        public int TotalScore
        {
            get { return ActivityLog.TotalScore; }
        }

        #endregion

        #region Commands

        public ICommand SelectLocationCmd
        {
            get
            {
                if (_selectLocationCmd == null) {
                    // The command is created on first read and reused after that. The handler sets
                    // IsSelected on vm directly, so it expects a non-null argument. Choosing the
                    // location that is already selected sets it false and then true again, so it
                    // stays expanded.
                    _selectLocationCmd = new TRelayCommand<LocationSolutionsViewModel>(vm =>
                    {
                        if (_selectedLocationSolutionsVM != null)
                            _selectedLocationSolutionsVM.IsSelected = false;

                        _selectedLocationSolutionsVM = vm;
                        _selectedLocationSolutionsVM.IsSelected = true;
                    });
                }
                return _selectLocationCmd;
            }
        }

        public ICommand SubmitCmd
        {
            get
            {
                if (_submitCmd == null) {
                    // Nothing in the log is saved here. The handler only asks for the page to
                    // close by dispatching a CloseContentPageEvent through the bus entry for its
                    // ID, with this view model as sender.
                    _submitCmd = new TRelayCommand<object>(o =>
                    {
                        CloseContentPageEvent ev = new CloseContentPageEvent();
                        ServicesBus.Instance.Events[CloseContentPageEvent.ID].Dispatch(this, ev, null);
                    });
                }
                return _submitCmd;
            }
        }

        #endregion

        #region Constructor

        public ActivityLogViewModel(Model.ActivityLog activityLog)
        {
            ActivityLog = activityLog;
            LocationsSolutions = new List<LocationSolutionsViewModel>();
            // FirstOrDefault takes the first result whose LocationID matches, or null if none
            // does; any later duplicates are ignored.
            foreach (var location in ActivityLog.Activity.Locations) {
                LocationsSolutions.Add(new LocationSolutionsViewModel(location,
                    ActivityLog.LocationsResults.FirstOrDefault(lr => lr.LocationID == location.ID)));
            }
        }

        #endregion

        #region Helpers

        public class ExerciseSolutionViewModel
        {
            public string ExerciseName { get; set; }
            public string Solution { get; private set; }

            public ExerciseSolutionViewModel(ApiExercise exercise, ExerciseResult exerciseResult)
            {
                ExerciseName = exercise.Name;
                // A missing result leaves Solution null.
                Solution = exerciseResult?.Solution;
            }
        }

        public class LocationSolutionsViewModel : BindableBase
        {
            bool _isSelected;

            public string LocationName { get; set; }
            public IList<ExerciseSolutionViewModel> ExerciseSolutions { get; private set; }

            public string CollapsedSolutionsStr
            {
                get
                {
                    // With one exercise its solution is shown unchanged, with none the result is
                    // null, and with more only the first is shown followed by ", ..."; for
                    // example, solutions "A", "B" and "C" give "A, ...".
                    if (ExerciseSolutions.Count == 1) {
                        return ExerciseSolutions[0].Solution;
                    }
                    else if (ExerciseSolutions.Count == 0) {
                        return null;
                    }
                    else {
                        // Aggregate solutions in one string
                        return $"{ExerciseSolutions[0].Solution}, ...";
                    }
                }
            }

            public string ExpandedSolutionsStr
            {
                get
                {
                    // Joins the solutions with line breaks and adds none after the last, so "A"
                    // and "B" give "A", a newline, then "B". A null solution appends nothing and
                    // leaves an empty line.
                    StringBuilder sb = new StringBuilder();
                    bool start = true;
                    foreach (var es in ExerciseSolutions) {
                        if (!start) {
                            sb.AppendLine();
                        }
                        start = false;
                        sb.Append(es.Solution);
                    }

                    return sb.ToString();
                }
            }

            public string SolutionsStr
            {
                get {
                    if (!_isSelected) {
                        return CollapsedSolutionsStr;
                    }
                    else {
                        return ExpandedSolutionsStr;
                    }
                }
            }

            public bool IsSelected
            {
                set
                {
                    // SolutionsStr depends on _isSelected, so a change for it is raised by hand
                    // right after the flag is set. It is raised even when the value did not
                    // change.
                    SetProperty(ref _isSelected, value);
                    OnPropertyChanged(nameof(SolutionsStr));
                }
            }

            public bool AllExercisesFinished { get; private set; }
            public int LocationScore { get; private set; }

            public LocationSolutionsViewModel(ApiLocation location, LocationResult locationResult)
            {
                LocationName = location.Name;
                ExerciseSolutions = new List<ExerciseSolutionViewModel>();
                foreach (var exercise in location.Exercises) {
                    ExerciseSolutions.Add(
                        new ExerciseSolutionViewModel(exercise,
                        locationResult?.ExerciseResults.FirstOrDefault(er => er.ExerciseID == exercise.ID)));
                }

                // With no matching location result, the location counts as unfinished with a score
                // of 0.
                AllExercisesFinished = locationResult?.AllExercisesFinished ?? false;
                LocationScore = locationResult?.LocationScore ?? 0;
            }
        }

        #endregion
    }
}
