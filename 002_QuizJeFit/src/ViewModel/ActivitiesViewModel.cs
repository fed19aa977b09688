/*
 * Shows the activity logs stored on the device and turns taps on them into navigation, server
 * refreshes and deletions. The list is not copied: Initialize binds the field straight to the
 * repository's ActivityLogs collection and listens to its changes, so the empty-state flag stays
 * current, and the unbound-event handler removes those listeners again. Each command is created on
 * first read and then cached, and most of them open a new page by dispatching an
 * OpenContentPageEvent on the services bus. Activity fetches go through ApiHelper with IsLoading
 * raised around them, and local changes are persisted with AppRepository.Instance.SaveModel.
 */
using CrossPlatform.ComponentModel;
using CrossPlatform.Command;
using CrossPlatform.UI.Controls;
using CrossPlatform.UI.Pages;
using CrossPlatform.Event;
using CrossPlatform.Services;
using CrossPlatform.ViewModel;
using QuizJeFit.Event;
using QuizJeFit.Helpers;
using QuizJeFit.Model;
using QuizJeFit.Service;
using QuizJeFit.View.Pages;
using quizjefit.braromex.Models.Api;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace QuizJeFit.ViewModel
{
    /// <summary>
    /// View model for the activities list. The constructor reads
    /// AppRepository.Instance.Model.ActivityLogs at once, so the repository model has to exist
    /// before this class is created.
    /// </summary>
    public class ActivitiesViewModel : BindableBase
    {        
        #region Fields

        /// <summary>
        /// Bound busy flag, set only around the awaited activity fetches in the update and open
        /// commands.
        /// </summary>
        private bool _isLoading;

        /// <summary>
        /// After Initialize this is the repository's own ActivityLogs instance, so removals made
        /// through the repository show up in the bound list.
        /// </summary>
        private ObservableCollection<ActivityLog> _savedActivityLogs;
        /// <summary>
        /// Bindable selection; the commands below take their log as a command parameter, not from
        /// this field.
        /// </summary>
        private ActivityLog _selectedActivityLog;

        private TRelayCommand<object> _showMorePagesCmd;

        private TRelayCommand<ActivityLog> _showActivityActionsCmd;
        private TRelayCommand<object> _loadActivity;
        private TRelayCommand<ActivityLog> _updateActivityCmd;
        private TRelayCommand<ActivityLog> _openActivityCmd;
        private TRelayCommand<ActivityLog> _deleteActivityLogCmd;

        #endregion


        #region Properties


        public bool IsLoading
        {
            get { return _isLoading; }
            set {
                SetProperty(ref _isLoading, value);
            }
        }


        /// <summary>
        /// Fixed caption, the same for every log.
        /// </summary>
        public string ProceedWithActivityText
        {
            get
            {
                return "Ga verder met ...";
            }
        }

        public ObservableCollection<ActivityLog> SavedActivityLogs
        {
            get { return _savedActivityLogs; }
        }

        /// <summary>
        /// Recomputed on each read and not stored, so its change notices are raised by hand in
        /// Initialize, in the collection-change handler and in the delete command.
        /// </summary>
        public bool SavedActivityLogsIsEmpty
        {
            get { return _savedActivityLogs.Count == 0; }
        }

        /// <summary>
        /// Always 0; it is notified together with the empty flag, so bindings re-read it whenever
        /// the collection changes.
        /// </summary>
        public int AddButtonAnimationType
        {
            get { return 0; }
        }
        
        public ActivityLog SelectedActivityLog
        {
            get { return _selectedActivityLog; }
            set
            {
                SetProperty(ref _selectedActivityLog, value);
            }
        }

        /// <summary>
        /// Created on first read and cached, like every command here; it ignores its parameter and
        /// passes this view model to MorePagesHelper.
        /// </summary>
        public ICommand ShowMorePagesCmd
        {
            get
            {
                if (_showMorePagesCmd == null)
                {
                    _showMorePagesCmd = new TRelayCommand<object>((o) =>
                    {
                        MorePagesHelper.OpenMorePagesView(this);
                    });
                }

                return _showMorePagesCmd;
            }
        }

        /// <summary>
        /// Builds a popup with three actions for the tapped log: start, update and delete. Each
        /// menu item stores that same ActivityLog as State next to the command it triggers. The
        /// popup title is read from activityLog.Activity.Name, so the parameter and its Activity
        /// must not be null.
        /// </summary>
        public ICommand ShowActivityActionsCmd
        {
            get
            {
                if (_showActivityActionsCmd == null)
                {
                    _showActivityActionsCmd = new TRelayCommand<ActivityLog>((activityLog) =>
                    {
                        ObservableCollection<MenuItemViewModel> initialMenuItems = new ObservableCollection<MenuItemViewModel>();

                        initialMenuItems.Add(new MenuItemViewModel()
                        {
                            Name = "Start activiteit",
                            Icon = "start_activity.png",
                            OnTappedCommand = OpenActivityCmd,
                            State = activityLog
                        });
                        initialMenuItems.Add(new MenuItemViewModel()
                        {
                            Name = "Update activiteit",
                            Icon = "update.png",
                            OnTappedCommand = UpdateActivityCmd,
                            State = activityLog
                        });
                        initialMenuItems.Add(new MenuItemViewModel()
                        {
                            Name = "Verwijderen",
                            Icon = "ic_delete_black.png",
                            OnTappedCommand = DeleteActivityLogCmd,
                            State = activityLog
                        });

                        PopupMenu popupMenu = new PopupMenu(initialMenuItems, activityLog.Activity.Name);
                        // ShowAsync is not awaited, so the command returns as soon as the popup
                        // has been started.
                        popupMenu.ShowAsync();
                    });
                }

                return _showActivityActionsCmd;
            }
        }

        /// <summary>
        /// Starts adding an activity by opening SelectActivityTypePage with a fresh
        /// SelectActivityTypeViewModel, with page history kept.
        /// </summary>
        public ICommand LoadActivity
        {
            get
            {
                if (_loadActivity == null)
                {
                    _loadActivity = new TRelayCommand<object>((o) =>
                    {
                        OpenContentPageEvent openContentPageEvent = new OpenContentPageEvent();
                        openContentPageEvent.ViewType = typeof(SelectActivityTypePage);
                        openContentPageEvent.ViewModel = new SelectActivityTypeViewModel();
                        openContentPageEvent.KeepPageHistory = true;

                        ServicesBus.Instance.Events[OpenContentPageEvent.ID].Dispatch(this, openContentPageEvent);
                    });
                }

                return _loadActivity;
            }
        }

        public ICommand UpdateActivityCmd
        {
            get
            {
                if (_updateActivityCmd == null)
                {
                    // Refreshes one stored log from the server, looked up by activity ID and the
                    // current user ID. On success the log merges the fetched activity and the
                    // whole model is saved, whatever SyncActivity returns. On failure the API's
                    // error message is shown in a dialog and the log is left as it was.
                    _updateActivityCmd = new TRelayCommand<ActivityLog>(async (activityLog) =>
                    {
                        // Model.User is read before any request, so a user must be signed in when
                        // this runs.
                        string userId = AppRepository.Instance.Model.User.UserId;

                        IsLoading = true;
                        ApiHelper.RetrieveActivityResult retrieveActivityResult = await ApiHelper.RetrieveActivityAsync(activityLog.Activity.ID, userId);
                        IsLoading = false;

                        if (retrieveActivityResult.Activity != null)
                        {
                            activityLog.SyncActivity(retrieveActivityResult.Activity);
                            AppRepository.Instance.SaveModel();
                        }
                        else
                        {
                            await (new ExtMessageDialog(retrieveActivityResult.ErrorMsg, "Fout", "Sluiten")).ShowAsync();
                        }
                    });
                }

                return _updateActivityCmd;
            }
        }
        
        public ICommand OpenActivityCmd
        {
            get
            {
                if (_openActivityCmd == null)
                {
                    // Opens a stored log. Exercise, organised walking and organised biking
                    // activities are fetched from the server first. Follow-route activities open
                    // from the stored data alone. Any other type value matches no case, so the
                    // command does nothing.
                    _openActivityCmd = new TRelayCommand<ActivityLog>(async (activityLog) =>
                    {
                        string userId = AppRepository.Instance.Model.User.UserId;

                        switch (activityLog.Activity.ActivityType)
                        {
                            case (int)ApiActivityType.ActivityWithExercises:
                            case (int)ApiActivityType.OrganisedWalkingActivity:
                            case (int)ApiActivityType.OrganisedBikingActivity:
                                {
                                    IsLoading = true;
                                    // A failed fetch opens no page; the else branch below shows
                                    // the error message and the user stays on the list.
                                    ApiHelper.RetrieveActivityResult retrieveActivityResult = await ApiHelper.RetrieveActivityAsync(activityLog.Activity.ID, userId);
                                    IsLoading = false;

                                    if (retrieveActivityResult.Activity != null)
                                    { 
                                        // Determine if activity log needs to be updated
                                        if (activityLog.SyncActivity(retrieveActivityResult.Activity))
                                        {
                                            // Save changes
                                            AppRepository.Instance.SaveModel();
                                        }

                                        // Open page
                                        OpenContentPageEvent openContentPageEvent = new OpenContentPageEvent();

                                        openContentPageEvent.KeepPageHistory = true;

                                        // The freshly fetched activity, not the stored copy, goes
                                        // to the next view model. IsActivated chooses between the
                                        // activity's tabbed home page and its info page, and the
                                        // info view model also gets true as its third argument.
                                        if (activityLog.IsActivated)
                                        {
                                            // Activity is already activated
                                            openContentPageEvent.ViewType = typeof(HomeActivityTabbedPage);
                                            openContentPageEvent.ViewModel = new HomeActivityViewModel(retrieveActivityResult.Activity, activityLog);
                                        }
                                        else
                                        {
                                            // Activity is not yet activated by the user
                                            openContentPageEvent.ViewType = typeof(ActivityInfoPage);
                                            openContentPageEvent.ViewModel = new ActivityInfoViewModel(retrieveActivityResult.Activity, activityLog, true);
                                        }

                                        ServicesBus.Instance.Events[OpenContentPageEvent.ID].Dispatch(this, openContentPageEvent);
                                    }
                                    else
                                    {
                                        await (new ExtMessageDialog(retrieveActivityResult.ErrorMsg, "Fout", "Sluiten")).ShowAsync();
                                    }
                                    break;                                        
                                }

                            case (int)ApiActivityType.FollowRouteActivity:
                                {
                                    // No server call here: a minimal ApiActivity is rebuilt from
                                    // the stored name, type and route, and that is all the route
                                    // view model gets apart from the log.
                                    ApiActivity apiActivity = new ApiActivity()
                                    {
                                        Name = activityLog.Activity.Name,
                                        ActivityType = activityLog.Activity.ActivityType,
                                        Route = activityLog.Activity.Route
                                    };

                                    OpenContentPageEvent openContentPageEvent = new OpenContentPageEvent();

                                    openContentPageEvent.KeepPageHistory = true;

                                    openContentPageEvent.ViewType = typeof(GPXRoutePage);
                                    openContentPageEvent.ViewModel = new ActivityRouteViewModel(apiActivity, activityLog);

                                    ServicesBus.Instance.Events[OpenContentPageEvent.ID].Dispatch(this, openContentPageEvent);
                                    break;
                                }
                        }
                    });
                }

                return _openActivityCmd;
            }
        }

        public ICommand DeleteActivityLogCmd
        {
            get
            {
                if (_deleteActivityLogCmd == null)
                {
                    // Asks for confirmation, with a warning chosen by activity type. Exercise
                    // activities warn that tasks already answered cannot be redone. Organised
                    // walks and rides can only be re-added while the file is still on the server.
                    // Every other type adds that the GPX file may have to be uploaded by the user.
                    _deleteActivityLogCmd = new TRelayCommand<ActivityLog>(async (activityLog) =>
                    {
                        string extraText = null;

                        if (activityLog.Activity.ActivityType == (int)ApiActivityType.ActivityWithExercises)
                        {
                            extraText = "Als de activiteit nog beschikbaar is op de server kan je deze later nog wel terug toevoegen.\nLet dan wel op: de opdrachten/ vragen die je nu al hebt afgehandeld kan je later niet meer opnieuw doen.";
                        }
                        else if (activityLog.Activity.ActivityType == (int)ApiActivityType.OrganisedWalkingActivity || activityLog.Activity.ActivityType == (int)ApiActivityType.OrganisedBikingActivity)
                        {
                            extraText = "Je kan deze 'route' activiteit alleen terug toevoegen indien het bestand nog op de server staat.";
                        }
                        else
                        {
                            extraText = "Je kan deze 'route' activiteit alleen terug toevoegen indien het bestand nog op de server staat. Indien niet zal je het GPX bestand eerst zelf moeten uploaden.";                        
                        }

                        // The message is the activity name, a blank line, the type-specific
                        // warning, another blank line and the closing question.
                        var confirmationBox = new ExtMessageDialog(
                            $"De activiteit '{activityLog.Activity.Name}' wordt permanent verwijderd uit de lijst en van het toestel!\n\n{extraText}\n\nBen je zeker?",
                            "Deze activiteit verwijderen?",
                            "OK",
                            "Annuleren");
                        var dialogResult = await confirmationBox.ShowAsync();

                        // Only the primary (OK) result deletes; any other result leaves the log in
                        // place.
                        if (dialogResult == ContentDialog.ContentDialogResult.Primary)
                        {
                            // Remove activity from the collection on the device
                            AppRepository.Instance.Model.ActivityLogs.Remove(activityLog);
                            OnPropertyChanged("SavedActivityLogsIsEmpty");
                            // The log is removed from the shared repository collection and saved
                            // before the server is told, so the device copy is already gone if the
                            // post below throws.
                            AppRepository.Instance.SaveModel();

                            // Remove activity from the collection on the server
                            string userId = AppRepository.Instance.Model.User.UserId;

                            // Reports to the server that this user quits the activity, posting
                            // user, activity and group IDs as string pairs; the response is not
                            // read.
                            await ApiClient.Instance.PostAsync("ApiActivity/UserQuitsActivity", 
                                new KeyValuePair<string, string>("userId", userId),
                                new KeyValuePair<string, string>("activityId", activityLog.Activity.ID.ToString()),
                                new KeyValuePair<string, string>("groupId", activityLog.ActivityGroupId.ToString()));
                        }
                    });
                }

                return _deleteActivityLogCmd;
            }
        }


        #endregion


        #region Constructors

        public ActivitiesViewModel()
        {
            Initialize();
        }


        #endregion


        #region Methods

        private void Initialize()
        {
            // This subscription lets the view model detach itself once the bus signals that a view
            // model was unbound.
            ServicesBus.Instance.Events[ViewModelUnboundEvent.ID].OnEvent += OnViewModelUnboundEvent;

            _savedActivityLogs = AppRepository.Instance.Model.ActivityLogs;
            // The repository collection is shared, so its change events reach this instance until
            // OnViewModelUnboundEvent removes the handler.
            _savedActivityLogs.CollectionChanged += OnSavedActivityLogsCollectionChanged;

            // The field was assigned directly, not through a setter, so the three bindings are
            // notified once by hand.
            OnPropertyChanged("SavedActivityLogs");
            OnPropertyChanged("SavedActivityLogsIsEmpty");
            OnPropertyChanged("AddButtonAnimationType");
        }


        /// <summary>
        /// Undoes both subscriptions made in Initialize. Without this, the longer-lived repository
        /// collection and the bus would keep referencing this instance and keep raising its
        /// notices. The handler does not check which view model was unbound.
        /// </summary>
        private void OnViewModelUnboundEvent(object sender, ServiceEvent sEvent)
        {
            _savedActivityLogs.CollectionChanged -= OnSavedActivityLogsCollectionChanged;

            ServicesBus.Instance.Events[ViewModelUnboundEvent.ID].OnEvent -= OnViewModelUnboundEvent;
        }

        
        /// <summary>
        /// Every add, remove or reset of the shared collection re-notifies the two derived
        /// properties.
        /// </summary>
        private void OnSavedActivityLogsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("SavedActivityLogsIsEmpty");
            OnPropertyChanged("AddButtonAnimationType");
        }
        
        #endregion       
    }
}
