/*
 * Represents one map location of an activity and runs its exercises in order. OpenTask shows the
 * location's description page when the first description card has an image or text. From there,
 * StartExercisesCmd starts at exercise 0; with nothing to describe, OpenTask starts there itself.
 * Each exercise gets a new ExerciseTaskViewModel. Its finish handler stores score and solution in
 * LocationResult at the same index, saves the model, posts the score with user-confirmed retries,
 * and opens the next exercise. After the last, if every exercise is finished, AllFinished is
 * renotified and a LocationExerciseTasksProgressEvent is dispatched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CrossPlatform.ComponentModel;
using CrossPlatform.Services;
using CrossPlatform.Event;
using QuizJeFit.Service;
using quizjefit.braromex.Models.Api;
using QuizJeFit.View.Pages;
using QuizJeFit.Model;
using QuizJeFit.Event;
using CrossPlatform.Command;
using Xamarin.Forms;
using System.Net.Http;
using System.Net.Http.Headers;
using CrossPlatform.UI.Controls;

namespace QuizJeFit.ViewModel
{
    public class LocationViewModel : BindableBase
    {
        // fields
        private ApiActivity _activity;
        private ActivityLog _activityLog;
        /// <summary>
        /// Indexes both Location.Exercises and LocationResult.ExerciseResults, so the two lists
        /// must line up position by position.
        /// </summary>
        private int _activeExerciseIndex;
        /// <summary>
        /// Kept so OnExerciseFinished can unsubscribe from the exercise that just finished.
        /// </summary>
        private ExerciseTaskViewModel _activeExerciseTaskVM;
        private bool _isWithinReach;
        private TRelayCommand<Object> _openTask;
        private bool _isPosting;

        // properties
        public LocationResult LocationResult { get; private set; }
        public ApiLocation Location { get; private set; }

        public bool HasExercises
        {
            get
            {
                // A location without a result record is treated as having no exercises.
                return LocationResult != null;
            }
        }

        public bool AllFinished
        {
            get
            {
                // True when no result is unfinished, so an empty result list also counts as all
                // finished. LocationResult must be non-null.
                return !(LocationResult.ExerciseResults.Exists(er => !er.IsFinished));
            }
        }

        public bool IsWithinReach
        {
            get
            {
                return _isWithinReach;
            }
            set
            {
                SetProperty(ref _isWithinReach, value);
            }
        }

        public String PopupDescription
        {
            get
            {
                // HasExercises is checked before AllFinished, which keeps AllFinished from running
                // on a null LocationResult. Out of reach gives a hint; in reach shows the real
                // description.
                if (!IsWithinReach)
                {
                    if (!HasExercises)
                        return "Je kan de beschrijving van deze plaats pas zien wanneer je in de omgeving bent.";
                    else
                    {
                        if (!AllFinished)
                        {
                            return "Je kan de opdrachten die bij deze plaats horen pas uitvoeren wanneer je in de omgeving bent.";
                        }
                        else
                        {
                            return "Je hebt de opdrachten op deze locatie al uitgevoerd. Herkansing is niet mogelijk.";
                        }
                    }
                }
                else
                {
                    return Location.Description;
                }
            }
        }

        public System.Windows.Input.ICommand OpenTask
        {
            get
            {
                if (_openTask == null)
                {
                    _openTask = new TRelayCommand<Object>(o =>
                        {
                            // Only the first description of the first card decides whether a
                            // description page is shown.
                            if (Location.DescriptionCards.Count > 0 && Location.DescriptionCards[0].Descriptions.Count > 0)
                            {
                                if (!String.IsNullOrEmpty(Location.DescriptionCards[0].Descriptions[0].ImageUrl) || !String.IsNullOrEmpty(Location.DescriptionCards[0].Descriptions[0].Text))
                                {
                                    OpenContentPageEvent ev = new OpenContentPageEvent
                                    {
                                        ViewType = typeof(LocationPage),
                                        ViewModel = this,
                                        KeepPageHistory = true
                                    };
                                    ServicesBus.Instance.Events[OpenContentPageEvent.ID].Dispatch(this, ev);
                                    // Returns so the exercises are not started as well; the
                                    // description page starts them later.
                                    return;
                                }
                            }

                            // Without description content, the exercises open directly and no page
                            // is popped.
                            if (HasExercises)
                            {
                                _activeExerciseIndex = 0;
                                StartNextExerciseTask();
                            }
                        }
                    );
                }

                return _openTask;
            }
        }

        // functions
        public LocationViewModel(ApiLocation location, LocationResult locationResult, ApiActivity activity, ActivityLog activityLog)
        {
            Location = location;
            LocationResult = locationResult;
            _activity = activity;
            _activityLog = activityLog;
        }

        /// <summary>
        /// Unlike OpenTask, this command is not cached; a new command object is returned on every
        /// read.
        /// </summary>
        public System.Windows.Input.ICommand StartExercisesCmd
        {
            get
            {
                // from the LocationPage: its exercises take its place
                return new TRelayCommand<Object>(o => { _activeExerciseIndex = 0; StartNextExerciseTask(1); });
            }
        }

        private void StartNextExerciseTask(int pagesToPopCount = 0)
        {
            // A fresh view model per exercise means a fresh timer and a fresh finish event each
            // time.
            _activeExerciseTaskVM = new ExerciseTaskViewModel(Location.ID, Location.Exercises[_activeExerciseIndex], _activity, _activityLog);
            _activeExerciseTaskVM.OnExerciseFinished += OnExerciseFinished;
            OpenContentPageEvent ev = new OpenContentPageEvent
            {
                ViewType = typeof(ExerciseTaskPage),
                ViewModel = _activeExerciseTaskVM,
                KeepPageHistory = true,
                PagesToPopCount = pagesToPopCount
            };
            ServicesBus.Instance.Events[OpenContentPageEvent.ID].Dispatch(this, ev);
        }

        async private void OnExerciseFinished(object sender, ExerciseTaskViewModel.ExerciseFinishedEventArgs e)
        {
            // Unsubscribing first means this exercise's view model no longer reaches this handler.
            _activeExerciseTaskVM.OnExerciseFinished -= OnExerciseFinished;
            LocationResult.ExerciseResults[_activeExerciseIndex].IsFinished = true;
            LocationResult.ExerciseResults[_activeExerciseIndex].Score = e.Score;
            LocationResult.ExerciseResults[_activeExerciseIndex].Solution = e.Solution;
            // Saves locally before the network post, so the result stays stored even if posting is
            // cancelled.
            AppRepository.Instance.SaveModel();

            // post score
            await PostScoreAsync(e.ExerciseID, e.Score, e.Solution);

            // The pre-increment moves to the next exercise. With 3 exercises, finishing index 2
            // makes it 3 and ends the sequence.
            if (++_activeExerciseIndex < Location.Exercises.Count)
                StartNextExerciseTask();
            else
            {
                // Bindings and listeners are told only when LocationResult reports all finished,
                // and FinishedExerciseID is sent as 0.
                if (LocationResult.AllExercisesFinished)
                {
                    OnPropertyChanged("AllFinished");
                    var sEvent = new LocationExerciseTasksProgressEvent() { LocationID = Location.ID, FinishedExerciseID = 0 };
                    ServicesBus.Instance.Events[LocationExerciseTasksProgressEvent.ID].Dispatch(this, sEvent);
                }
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

        private async Task PostScoreAsync(int exerciseID, int score, string solution)
        {
            bool postScore = true;
            // Repeats until the server accepts the score or the user picks the secondary button,
            // Annuleren; cancelling leaves the score unsent.
            while (postScore)
            {
                // IsPosting brackets each attempt, so bound views can show that a post is in
                // progress.
                IsPosting = true;
                var result = await ApiClient.Instance.PostAsync("ApiActivity/NewScore",
                        new KeyValuePair<string, string>("userId", AppRepository.Instance.Model.User.UserId),
                        new KeyValuePair<string, string>("locationId", Location.ID.ToString()),
                        new KeyValuePair<string, string>("exerciseId", exerciseID.ToString()),
                        new KeyValuePair<string, string>("groupId", _activityLog.ActivityGroupId.ToString()),
                        new KeyValuePair<string, string>("amount", score.ToString())
                    );
                IsPosting = false;
                if (result.IsOK)
                    postScore = false;
                else
                {
                    var dialog = new ExtMessageDialog("De score kon niet ingestuurd worden. Kijk of je een internet verbinding hebt en tik op de 'Opnieuw proberen' toets", "Er is een fout opgetreden", "Opnieuw proberen", "Annuleren");
                    var dialogResult = await dialog.ShowAsync();

                    if (dialogResult == ContentDialog.ContentDialogResult.Secondary)
                        postScore = false;
                }
            }
        }

    }
}
