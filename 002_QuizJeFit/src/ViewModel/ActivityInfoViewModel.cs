/*
 * Backs the activity detail screen. It exposes the activity's image, type icon and two-part
 * description for binding, plus a command that either starts the activity or routes to group
 * selection. Starting marks the shared ActivityLog as activated, saves the app model and asks the
 * service bus to open the tabbed home page. For an activity with exercises that needs no
 * registration, a dialog first asks whether to play individually or as a group member. The group
 * path passes the activity, the log and the user id captured at construction to
 * ActivityGroupSelectionViewModel and opens that page instead.
 */
using System;
using System.Linq;
using CrossPlatform.ComponentModel;
using CrossPlatform.Services;
using CrossPlatform.UI.Controls;
using CrossPlatform.Event;
using QuizJeFit.Event;
using QuizJeFit.Service;
using QuizJeFit.Model;
using quizjefit.braromex.Models.Api;
using QuizJeFit.View.Pages;
using QuizJeFit.View.Dialogs;
using CrossPlatform.Command;
using System.Net.Http;
using System.Net.Http.Headers;
using Xamarin.Forms;

namespace QuizJeFit.ViewModel
{
    class ActivityInfoViewModel : BindableBase
    {
        // fields
        private string _userId;
        private ActivityLog _activityLog;
        private bool _isLoading;
        private ApiActivity _activity;
        TRelayCommand<Object> _startActivityCmd;

        /// <summary>
        /// Lookup table for ActivityTypeImage, with positions matching ActivityType values 0 to 3.
        /// </summary>
        string[] cType2Images = { "puzzle.png", "walking.png", "route.png", "biking.png" };

        // props
        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                SetProperty(ref _isLoading, value);
            }
        }

        public ApiActivity Activity
        {
            get
            {
                return _activity;
            }
            set
            {
                // SetProperty returns true only when the value actually changed, so the dependent
                // notifications are raised only then.
                if (SetProperty(ref _activity, value))
                {
                    OnPropertyChanged("TempDescription");
                    OnPropertyChanged("ImageUrl");
                }
            }
        }

        public String ActivityTypeImage
        {
            get
            {
                // Assumes Activity is set and its type is 0 to 3, for example type 1 gives
                // walking.png; any other value makes the index throw.
                return cType2Images[Activity.ActivityType];
            }
        }

        public double ImageAspectRatio
        {
            get
            {
                // Falls back to 0.5 before an activity is assigned, so the layout still has a
                // usable ratio.
                return Activity == null ? 0.5 : Activity.ImageAspectRatio;
            }
        }

        public UriImageSource ImageSource
        {
            get
            {
                // Returns no image rather than building a Uri from a null string. CachingEnabled
                // lets Xamarin.Forms reuse the downloaded image.
                if (Activity == null || Activity.ImageUrl == null) return null;
                else
                {
                    return new UriImageSource()
                    {
                        Uri = new Uri(Activity.ImageUrl),
                        CachingEnabled = true                        
                    };
                }
            }
        }

        public String TempDescription
        {
            get
            {
                // Joins the first two description entries with a newline, so the activity must
                // carry at least two Description items.
                return Activity == null ? "" : String.Format("{0}\n{1}", Activity.Description[0].Content, Activity.Description[1].Content);
            }
        }

        /// <summary>
        /// Set only in the constructor and raises no change notification, so it never changes for
        /// bindings after construction.
        /// </summary>
        public bool AllowStartActivity { get; private set; }

        public System.Windows.Input.ICommand StartActivityCmd
        {
            get
            {
                // Created lazily on first read and cached, so every binding shares the same
                // command instance.
                if (_startActivityCmd == null)
                {
                    _startActivityCmd = new TRelayCommand<object>(
                        async (o) =>
                        {
                            // activities that don't have to be fetched from Apollo can be started immediately
                            if (Activity.ActivityType != (int)ApiActivityType.ActivityWithExercises || Activity.NeedsRegistration)
                            {
                                StartActivity();
                            }
                            // If it's an Apollo activity, ask if member of group or individual
                            else
                            {
                                var dialog = new ChooseActionDialog("Hoe wil je de activiteit doen?", "Annuleer", new string[] { "Individueel", "Als lid van een groep..." });
                                await dialog.ShowAsync();

                                // Following the order of the options array, 0 is individual play
                                // and 1 is the group option. Any other value falls through the
                                // switch and does nothing.
                                var actionIndex = dialog.ActionIndex;

                                switch (actionIndex)
                                {
                                    case 0:
                                        StartActivity();
                                        break;

                                    case 1:
                                        // create a sub viewmodel of type ActivityGroupSelectionViewModel
                                        ActivityGroupSelectionViewModel vm = new ActivityGroupSelectionViewModel(Activity, _activityLog, _userId);

                                        //View selection screen
                                        OpenContentPageEvent sEvent = new OpenContentPageEvent
                                        {
                                            ViewType = typeof(ActivityGroupSelectionPage),
                                            ViewModel = vm,
                                            KeepPageHistory = true,
                                        };
                                        ServicesBus.Instance.Events[OpenContentPageEvent.ID].Dispatch(this, sEvent);
                                        break;
                                }
                            }
                        }
                    );
                }

                return _startActivityCmd;
            }
        }

        // fontions

        public ActivityInfoViewModel(ApiActivity activity, ActivityLog activityLog, bool allowStartActivity)
        {
            Activity = activity;
            _activityLog = activityLog;
            // The user id is read once here and later handed to the group selection view model.
            _userId = AppRepository.Instance.Model.User.UserId;
            AllowStartActivity = allowStartActivity;
        }

        private void StartActivity()
        {
            // start the activity
            _activityLog.IsActivated = true;
            // Persists the activated flag before navigating away.
            AppRepository.Instance.SaveModel();
            HomeActivityViewModel vm = new HomeActivityViewModel(Activity, _activityLog);
            OpenContentPageEvent sEvent = new OpenContentPageEvent
            {
                ViewType = typeof(HomeActivityTabbedPage),
                ViewModel = vm,
                KeepPageHistory = true,
                PagesToPopCount = 1
           };
            // PagesToPopCount of 1 asks the navigation to pop one page as the home page opens.
            ServicesBus.Instance.Events[OpenContentPageEvent.ID].Dispatch(this, sEvent);
       }
    }
}
