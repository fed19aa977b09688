/*
 * Runs a single exercise. A timer counts elapsed answer seconds from construction. The SetSolution
 * command scores the submitted answer. Both paths end by closing the page and raising
 * OnExerciseFinished with the exercise id, solution and score. A fixed-points exercise gets full
 * marks; otherwise the score drops in tenths of the maximum as time passes. When the activity
 * submits after each answer and the exercise has a solution, a success or fault dialog appears
 * before closing. If MaxResponseSeconds is set and reached, the timer stops itself and finishes
 * with a null solution and zero score. A ViewModelUnboundEvent stops the timer.
 */
using System;
using System.Linq;
using CrossPlatform.ComponentModel;
using CrossPlatform.Services;
using CrossPlatform.Event;
using Timer = CrossPlatform.Timer.Timer;
using System.Threading;
using CrossPlatform.Command;
using Xamarin.Forms;
using quizjefit.braromex.Models.Api;
using QuizJeFit.Service;
using QuizJeFit.Event;
using QuizJeFit.Model;
using QuizJeFit.View.Dialogs;
using QuizJeFit.View.Pages;
using CrossPlatform.UI.Controls;

namespace QuizJeFit.ViewModel
{
    public class ExerciseTaskViewModel : BindableBase
    {
        /// <summary>
        /// Carries the outcome to OnExerciseFinished subscribers. Solution is null and Score is 0
        /// when time ran out.
        /// </summary>
        public class ExerciseFinishedEventArgs : EventArgs
        {
            public int ExerciseID { get; private set; }
            public string Solution { get; private set; }
            public int Score { get; private set; }

            public ExerciseFinishedEventArgs(int exerciseID, string solution, int score)
            {
                ExerciseID = exerciseID;
                Solution = solution;
                Score = score;
            }
        }

        public delegate void ExerciseFinishedEventHandler(object sender, ExerciseFinishedEventArgs e);
        public event ExerciseFinishedEventHandler OnExerciseFinished;

        // fields
        private ApiActivity _activity;
        private ActivityLog _activityLog;
        private int _locationId;

        /// <summary>
        /// Shared by the timer callback, SetSolution and the unbound handler. Whichever stops it
        /// first sets it to null, so the others skip cancelling.
        /// </summary>
        private Timer _progressTimer;
        private bool _isPosting;
        private int _responseSeconds;
        TRelayCommand<String> _setSolution;

        // properties
        public ApiExercise Exercise { get; private set; }

        public int MaxScore
        {
            get
            {
                // A MaxPoints of 0 is treated as not configured, and 100 is used instead.
                if (Exercise.MaxPoints == 0)
                    return 100;
                else
                    return Exercise.MaxPoints;
            }
        }

        public bool IsPosting
        {
            get
            {
                return _isPosting;
            }
            set
            {
                SetProperty(ref _isPosting, value);
            }
        }

        public int ResponseSeconds
        {
            get
            {
                return _responseSeconds;
            }
            set
            {
                SetProperty(ref _responseSeconds, value);
                // The display string depends on ResponseSeconds, so it is renotified on every
                // change.
                OnPropertyChanged("StopWatchTimeStr");
            }
        }

        public String StopWatchTimeStr
        {
            get
            {
                // Counts down from MaxResponseSeconds when one is set and counts up otherwise. For
                // example, a 300-second limit with 20 seconds spent shows 00:04:40.
                return TimeSpan.FromSeconds(Exercise.MaxResponseSeconds != 0 ? Exercise.MaxResponseSeconds - ResponseSeconds : ResponseSeconds).ToString("hh\\:mm\\:ss");
            }
        }

        public String ImageRequestUriPart
        {
            get
            {
                // Ends with imageId= so an image id can be appended to form a request URL.
                return String.Format("{0}/Activity/GetImage?imageId=", ApiClient.ApiUrl);
            }
        }

        public System.Windows.Input.ICommand SetSolution
        {
            get
            {
                if (_setSolution == null)
                {
                    _setSolution = new TRelayCommand<String>(async (String solution) =>
                    {
                        try
                        {
                            // cancel the timer (if busy) because activity is ready
                            if (_progressTimer != null)
                            {
                                // Stopping the timer first freezes ResponseSeconds for scoring and
                                // keeps later ticks from reaching the timeout path.
                                _progressTimer.Cancel();
                                _progressTimer = null;
                            }
                            int score = 0;
                            bool isCorrectAnswer = false;

                            // Score = MAXSCORE - 10% of MAXSCORE for each 10% of the response time spent
                            // if a max response time is not set in back-end, the time will be 1800 seconds = 30 min
                            // if a max points is not set in back-end, the max points will be 100
                            // if solution is null or empty, student has solved the exercise freely and will get max points

                            if (String.IsNullOrEmpty(Exercise.Solution) || solution.Equals(Exercise.Solution, StringComparison.OrdinalIgnoreCase))
                            {
                                // Besides an empty expected solution, a match ignoring case
                                // counts, so paris matches Paris. A wrong answer leaves the score
                                // at 0.
                                isCorrectAnswer = true;

                                // determine if points are given according to the response time, or if fixed points will be added
                                if (Exercise.GivesFixedPoints)
                                {
                                    score = MaxScore;
                                }
                                else
                                {
                                    int maxSeconds = Exercise.MaxResponseSeconds != 0 ? Exercise.MaxResponseSeconds : 1800;
                                    // Integer division: a MaxScore of 100 gives steps of 10, and
                                    // 15 gives steps of 1.
                                    int scoreStep = MaxScore / 10;

                                    // At or past the limit the score floors at one step instead of
                                    // reaching zero.
                                    if (ResponseSeconds >= maxSeconds)
                                        score = scoreStep;
                                    else
                                    {
                                        // Whole tenths of the limit used. With 500 s of 1800, 5000
                                        // / 1800 = 2, so the score is 100 - 2 * 10 = 80. Anything
                                        // under 180 s keeps the full 100.
                                        int ceilingSeconds = ResponseSeconds * 10 / maxSeconds;
                                        score = MaxScore - scoreStep * ceilingSeconds;
                                    }
                                }
                            }

                            // Only the per-submit mode shows immediate feedback; in other modes
                            // the page closes without a dialog.
                            if (_activity.SubmitResp == ApiActivity.SubmitResponse.AfterEachSubmit)
                            {
                                if (Exercise.Solution != null)
                                {
                                    // Finds the stored log for this activity by id to bind into
                                    // the dialog; it is null if none matches.
                                    var activityLog = AppRepository.Instance.Model.ActivityLogs.FirstOrDefault(a => a.Activity.ID == _activity.ID);

                                    ContentDialog dialog;
                                    if (isCorrectAnswer)
                                        dialog = new SuccessDialog() { BindingContext = new SuccessViewModel() { Points = score, RequiredSeconds = this.ResponseSeconds, ActivityLog = activityLog, SolutionDescription = Exercise.SolutionDescription } };
                                    else
                                    {
                                        dialog = new FaultDialog() { BindingContext = new FaultViewModel() { ActivityLog = activityLog, NumberOfRetries = 0 } };
                                    }
                                    // Awaiting the dialog holds off closing the page and raising
                                    // the finish event until the user dismisses it.
                                    await dialog.ShowAsync();
                                }
                            }

                            //Close page + fallback if not just popped in the case of view model switching when returning to the map
                            var evClose = new CloseContentPageEvent();
                            ServicesBus.Instance.Events[CloseContentPageEvent.ID].Dispatch(this, evClose);
                            // Copying the delegate to a local keeps the null check and the call on
                            // the same handler list.
                            var h = OnExerciseFinished;
                            if (h != null)
                                h(this, new ExerciseFinishedEventArgs(this.Exercise.ID, solution, score));
                        }
                        catch (Exception ex)
                        {
                            // Any exception from scoring, dialogs or navigation is shown in a
                            // message dialog instead of escaping the async command.
                            await new ExtMessageDialog($"Het antwoord kan niet verwerkt worden: {ex.Message}", "Fout", "Sluiten").ShowAsync();
                        }
                    }
                    );
                }

                return _setSolution;
            }
        }

        // functions

        public ExerciseTaskViewModel(int locationId, ApiExercise exercise, ApiActivity activity, ActivityLog activityLog)
        {
            // Subscribes on the shared bus; the handler removes itself on the first unbound event
            // it receives.
            ServicesBus.Instance.Events[ViewModelUnboundEvent.ID].OnEvent += OnViewModelUnboundEvent;
            _locationId = locationId;
            Exercise = exercise;
            _activity = activity;
            _activityLog = activityLog;

            _responseSeconds = 0;

            //Take one second off for every second spent
            _progressTimer = new Timer(
                state =>
                    {
                        // Each tick adds one elapsed second, and the setter's notifications
                        // refresh the stopwatch text.
                        ResponseSeconds++;
                        // A MaxResponseSeconds of 0 means no limit, so the timer keeps running
                        // until an answer is given or the view model is unbound.
                        if (Exercise.MaxResponseSeconds != 0 && ResponseSeconds >= Exercise.MaxResponseSeconds)
                        {
                            _progressTimer.Cancel();
                            _progressTimer = null;

                            // The dialog and navigation run on the main thread through
                            // Device.BeginInvokeOnMainThread instead of inside the timer callback.
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                // give a screen alert
                                var uiDialog = new ExtMessageDialog("De tijdslimiet om de vraag te beantwoorden is overschreden", "Fout", "Sluiten");
                                await uiDialog.ShowAsync();

                                var evClose = new CloseContentPageEvent();
                                ServicesBus.Instance.Events[CloseContentPageEvent.ID].Dispatch(this, evClose);
                                // A null solution and a zero score tell the listener that time ran
                                // out.
                                var h = OnExerciseFinished;
                                if (h != null)
                                    h(this, new ExerciseFinishedEventArgs(this.Exercise.ID, null, 0));
                            });
                        }
                    },
                "timer",
                1000,
                1000,
                false
            );
        }

        /// <summary>
        /// Detaches itself first so this instance gets no further unbound events, then stops the
        /// timer if it is still running.
        /// </summary>
        private void OnViewModelUnboundEvent(object sender, ServiceEvent sEvent)
        {
            ServicesBus.Instance.Events[ViewModelUnboundEvent.ID].OnEvent -= OnViewModelUnboundEvent;
            if (_progressTimer != null)
            {
                _progressTimer.Cancel();
                _progressTimer = null;
            }
        }
    }
}
