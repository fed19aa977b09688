/*
 * Drives a search screen where the user picks an activity type, then either walks an organisation
 * group, organiser and activity chain or picks a GPS route, and finally opens the chosen activity.
 * Setting a selection property starts an async server fetch, and that fetch auto-selects the first
 * result, so one user choice cascades down the chain. The fetches share the IsLoading and
 * RetrieveFailed flags. Each reply is JSON deserialised into a response object and used only when
 * its IsOK is set. Installing looks up or creates an ActivityLog in AppRepository's model, saves
 * it, and asks the service bus to open the matching page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Input;
using CrossPlatform.ComponentModel;
using CrossPlatform.Event;
using CrossPlatform.Command;
using CrossPlatform.Services;
using CrossPlatform.UI.Controls;
using QuizJeFit.Helpers;
using QuizJeFit.Service;
using Xamarin.Forms;
using QuizJeFit.View.Pages;
using Plugin.Geolocator.Abstractions;
using quizjefit.braromex.Models;
using System.Runtime.Serialization.Json;
using quizjefit.braromex.Models.Api;
using QuizJeFit.Model;

namespace QuizJeFit.ViewModel
{
    /// <summary>
    /// View model bound to the search page; it holds no server state of its own beyond the last
    /// fetched lists and selections.
    /// </summary>
    class SearchActivityViewModel : BindableBase
    {
        bool _isLoading = false;
        public bool IsLoading { get { return _isLoading; } set { SetProperty(ref _isLoading, value); } }

        bool _retrieveFailed = false;
        public bool RetrieveFailed { get { return _retrieveFailed; } set { SetProperty(ref _retrieveFailed, value); } }

        int _selectedActivityTypeIndex = 0;
        public int SelectedActivityTypeIndex
        {
            get
            {
                return _selectedActivityTypeIndex;
            }
            set
            {
                // Dependent properties are raised only when the index really changes, so
                // reselecting the same type does not refetch routes.
                if (SetProperty(ref _selectedActivityTypeIndex, value))
                {
                    OnPropertyChanged("IsOrganizedActivity");
                    OnPropertyChanged("IsRouteActivity");
                    OnPropertyChanged("CanInstallActivity");
                    // Only index 3 is the route type, so routes are fetched only then; organised
                    // types wait for a group to be selected.
                    if (!IsOrganizedActivity)
                    {
                        RetrieveRoutes();
                    }
                }
            }
        }

        public bool IsOrganizedActivity { get { return SelectedActivityTypeIndex != 3; } }
        public bool IsRouteActivity { get { return SelectedActivityTypeIndex == 3; } }

        List<ApiOrganisationGroup> _organisationGroups;
        public List<ApiOrganisationGroup> OrganisationGroups
        {
            get { return _organisationGroups; }
            set 
            {
                SetProperty(ref _organisationGroups, value);
                OnPropertyChanged("ShowOrganisationGroups");
            }
        }
        public bool OrgGroupsAvailable { get { return OrganisationGroups != null && OrganisationGroups.Count > 0; } }
        public bool OrgGroupsUnavailable { get { return !OrgGroupsAvailable; } }
        /// <summary>
        /// Unlike OrgGroupsAvailable this is true for an empty but non-null list, so the section
        /// shows as soon as any reply has been assigned.
        /// </summary>
        public bool ShowOrganisationGroups { get { return _organisationGroups != null; } }

        ApiOrganisationGroup _selectedOrganisationGroup;
        public ApiOrganisationGroup SelectedOrganisationGroup
        {
            get { return _selectedOrganisationGroup; }
            set
            {
                // A new group triggers the organiser fetch, whose first result in turn triggers
                // the activity fetch. Clearing the group to null fetches nothing and only hides
                // the organiser section.
                if (SetProperty(ref _selectedOrganisationGroup, value))
                {
                    if (_selectedOrganisationGroup != null)
                    {
                        RetrieveOrganisers(_selectedOrganisationGroup);
                        OnPropertyChanged("OrganiserLabel");
                    }
                    OnPropertyChanged("ShowOrganisers");
                }
            }
        }
        public bool ShowOrganisers { get { return _selectedOrganisationGroup != null; } }
        /// <summary>
        /// Falls back to a fixed label until a group is chosen, then uses the group's own label
        /// text.
        /// </summary>
        public string OrganiserLabel { get { return _selectedOrganisationGroup == null ? "Organisator" : _selectedOrganisationGroup.OrganiserLabel; } }

        List<ApiOrganiser> _organisers;
        public List<ApiOrganiser> Organisers 
        {
            get { return _organisers; }
            set { SetProperty(ref _organisers, value); }
        }

        ApiOrganiser _selectedOrganiser;
        public ApiOrganiser SelectedOrganiser
        {
            get { return _selectedOrganiser; }
            set
            {
                // Same cascade step as the group: a non-null organiser loads its activities, and
                // null only updates ShowActivities.
                if (SetProperty(ref _selectedOrganiser, value))
                {
                    if (_selectedOrganiser != null)
                    {
                        RetrieveActivities(_selectedOrganiser);
                    }
                    OnPropertyChanged("ShowActivities");
                }
            }
        }
        public bool ShowActivities { get { return _selectedOrganiser != null; } }

        List<ApiActivityRef> _activities = null;
        public List<ApiActivityRef> Activities 
        {
            get { return _activities; }
            set { SetProperty(ref _activities, value); }
        }

        ApiActivityRef _selectedActivity = null;
        public ApiActivityRef SelectedActivity
        {
            get { return _selectedActivity; }
            set
            {
                // Install availability and the button text follow the selected activity in
                // organised mode.
                if (SetProperty(ref _selectedActivity, value))
                {
                    OnPropertyChanged("CanInstallActivity");
                    OnPropertyChanged("InstallText");
                }
            }
        }

        List<ApiTrackRef> _routes = null;
        public List<ApiTrackRef> Routes
        {
            get { return _routes; }
            set 
            { 
                SetProperty(ref _routes, value);
                OnPropertyChanged("RoutesListIsEmpty");
                OnPropertyChanged("RoutesAvailable");
            }
        }

        ApiTrackRef _selectedRoute = null;
        public ApiTrackRef SelectedRoute
        {
            get { return _selectedRoute; }
            set
            {
                // Install availability and the button text follow the selected route in route
                // mode.
                if (SetProperty(ref _selectedRoute, value))
                {
                    OnPropertyChanged("CanInstallActivity");
                    OnPropertyChanged("InstallText");
                }
            }
        }

        public bool RoutesListIsEmpty { get { return Routes == null || Routes.Count == 0; } }
        public bool RoutesAvailable { get { return !RoutesListIsEmpty; } }

        public bool CanInstallActivity { get { return IsOrganizedActivity ? SelectedActivity != null : SelectedRoute != null; } }
        /// <summary>
        /// For example, with an organised type and a selected activity named X this yields
        /// "Doorgaan met X"; with nothing selected it shows "...".
        /// </summary>
        public string InstallText { get { return IsOrganizedActivity ? (SelectedActivity == null ? "..." : String.Format("Doorgaan met {0}", SelectedActivity.Name)) : (SelectedRoute == null ? "..." : String.Format("Doorgaan met {0}", SelectedRoute.Name)); } }
         
        public string RegisteredUserId { get; set; } 

        TRelayCommand<object> _retryRetrieve;
        public ICommand RetryRetrieve
        {
            get
            {
                // Commands are created on first access and the same instance is returned
                // afterwards.
                if (_retryRetrieve == null)
                {
                    _retryRetrieve = new TRelayCommand<object>((o) =>
                    {
                        // In organised mode retry only clears the failure flag; only route mode
                        // refetches.
                        RetrieveFailed = false;
                        if (!IsOrganizedActivity) RetrieveRoutes();
                    });
                }
                return _retryRetrieve;
            }
        }

        TRelayCommand<object> _installActivity;
        public ICommand InstallActivity
        {
            get
            {
                if (_installActivity == null)
                {
                    _installActivity = new TRelayCommand<object>((o) =>
                    {
                        // Dispatches on the current mode, so the install target is always the
                        // selection that CanInstallActivity checked.
                        if (IsOrganizedActivity) HandleInstallActivity(SelectedActivity);
                        else HandleInstallRouteActivity(SelectedRoute);
                    });
                }
                return _installActivity;
            }
        }

        public SearchActivityViewModel()
        {
        }

        private async void RetrieveOrganisers(ApiOrganisationGroup group)
        {
            // The old list is replaced with an empty one before the await, so the picker empties
            // while loading. A failed or non-OK reply leaves it empty.
            Organisers = new List<ApiOrganiser>();
            IsLoading = true;
            var userId = AppRepository.Instance.Model.User.UserId;
            // Sends the user, the group ID and the numeric ApiActivityType produced by
            // SelectedActivityTypeIndexToType.
            var result = await ApiClient.Instance.GetStringAsync("ApiActivity/Organisers", new[] 
                { 
                    new KeyValuePair<string, string>("userId", userId), 
                    new KeyValuePair<string, string>("organisationGroupId", group.ID.ToString()), 
                    new KeyValuePair<string, string>("activityType", ((int)SelectedActivityTypeIndexToType()).ToString()) 
                }
            );
            IsLoading = false;
            // A null result shows an error dialog. A reply whose IsOK is false shows nothing.
            if (result != null)
            {
                var ser = new DataContractJsonSerializer(typeof(ApiOrganisersResponse));
                var ms = new MemoryStream(Encoding.UTF8.GetBytes(result));
                var resp = (ApiOrganisersResponse)ser.ReadObject(ms);
                if (resp.IsOK)
                {
                    Organisers = resp.Organisers;
                    // Sorted by name before auto-selecting. For example, organisers named B and A
                    // become A, B, and A is selected, which then starts RetrieveActivities for A.
                    Organisers.Sort((item0, item1) => item0.Name.CompareTo(item1.Name));
                    SelectedOrganiser = Organisers.FirstOrDefault();
                }
            }
            else
            {
                await new ExtMessageDialog("De lijst van organisators kan niet opgehaald worden. Gelieve later terug te proberen.", "Fout", "Sluiten").ShowAsync();
            }
        }

        private async void RetrieveActivities(ApiOrganiser organiser)
        {
            // Clears both the list and the selection first, so CanInstallActivity is false until
            // the new activities arrive.
            Activities = new List<ApiActivityRef>();
            SelectedActivity = null;
            IsLoading = true;
            var userId = AppRepository.Instance.Model.User.UserId;
            var result = await ApiClient.Instance.GetStringAsync("ApiActivity/Activities", new[] 
                    { 
                        new KeyValuePair<string, string>("userId", userId), 
                        new KeyValuePair<string, string>("organiserId", organiser.ID.ToString()), 
                        new KeyValuePair<string, string>("activityType", SelectedActivityTypeIndex.ToString()) 
                    }
            );
            IsLoading = false;
            if (result != null)
            {
                var ser = new DataContractJsonSerializer(typeof(ApiActivitiesResponse));
                var ms = new MemoryStream(Encoding.UTF8.GetBytes(result));
                var resp = (ApiActivitiesResponse)ser.ReadObject(ms);
                if (resp.IsOK)
                {
                    Activities = resp.Activities;
                    Activities.Sort((item0, item1) => item0.Name.CompareTo(item1.Name));
                    // Picking the first sorted activity makes the install button usable right
                    // away; an empty list leaves the selection null.
                    SelectedActivity = Activities.FirstOrDefault();
                }
            }
            else
            {
                await new ExtMessageDialog("De lijst van activiteiten kan niet opgehaald worden. Gelieve later terug te proberen.", "Fout", "Sluiten").ShowAsync();
            }
        }

        private async void HandleInstallActivity(ApiActivityRef activityRef)
        {
            var userId = AppRepository.Instance.Model.User.UserId;
            IsLoading = true;
            // On success the result carries the activity and per-location scores; on failure
            // Activity is null and ErrorMsg holds the text shown below.
            var result = await ApiHelper.RetrieveActivityAsync(activityRef.ID, userId);
            IsLoading = false;
            if (result.Activity != null)
            {
                bool goOn = true;
                // The warning appears once at most, for the first location that already has
                // scores. Continue keeps goOn true; any other answer stops. If no location has
                // scores, the activity opens without a prompt.
                foreach (var score in result.LocationsScores)
                {
                    if (score.Scores.Count > 0)
                    {
                        var res = await new ExtMessageDialog("Je hebt deze activiteit vroeger al eens gedaan en toen een of meer opdrachten/vragen afgehandeld.\n\nJe kan de activiteit nu verder doen maar de al afgewerkte opdrachten/vragen kunnen niet meer opgeroepen worden.", "Opgelet", "Ga toch verder", "Annuleer").ShowAsync();
                        if (res == ContentDialog.ContentDialogResult.Primary) break;
                        goOn = false;
                        break;
                    }
                }

                if (goOn)
                {
                    // Reuses an existing log for the same activity ID, so previous progress is
                    // kept and no duplicate log is added.
                    ActivityLog log = AppRepository.Instance.Model.ActivityLogs.FirstOrDefault(al => al.Activity.ID == result.Activity.ID);
                    if (log == null)
                    {
                        log = new ActivityLog(result.Activity, result.LocationsScores);
                        // Any exception from adding or saving is swallowed here, and the page
                        // still opens with the in-memory log.
                        try
                        {
                            AppRepository.Instance.Model.ActivityLogs.Add(log);
                            AppRepository.Instance.SaveModel();
                        }
                        catch (Exception) { }
                    }

                    // The third argument is passed as true on this install path.
                    ActivityInfoViewModel vm = new ActivityInfoViewModel(result.Activity, log, true);

                    // The page is opened through the service bus rather than directly; the
                    // registered handler acts on KeepPageHistory and PagesToPopCount.
                    OpenContentPageEvent sve = new OpenContentPageEvent() { ViewType=typeof(ActivityInfoPage), ViewModel=vm, KeepPageHistory = true, PagesToPopCount = 1 };
                    ServicesBus.Instance.Events[OpenContentPageEvent.ID].Dispatch(this, sve);
                }
            }
            else
            {
                await new ExtMessageDialog(result.ErrorMsg, "Fout", "Sluiten").ShowAsync();
            }
        }

        /// <summary>
        /// Same flow as HandleInstallActivity, but routes get no previous-score warning, and a new
        /// log is created without location scores.
        /// </summary>
        private async void HandleInstallRouteActivity(ApiTrackRef trackRef)
        {
            var userId = AppRepository.Instance.Model.User.UserId;
            IsLoading = true;
            var result = await ApiHelper.RetrieveActivityAsync(trackRef.ID, userId);
            IsLoading = false;
            if (result.Activity != null)
            {
                ActivityLog log = AppRepository.Instance.Model.ActivityLogs.FirstOrDefault(al => al.Activity.ID == result.Activity.ID);
                if (log == null)
                {
                    log = new ActivityLog(result.Activity, null);
                    AppRepository.Instance.Model.ActivityLogs.Add(log);
                    AppRepository.Instance.SaveModel();
                }

                ActivityRouteViewModel vm = new ActivityRouteViewModel(result.Activity, log);

                // Routes open on the GPX route page instead of the activity info page.
                OpenContentPageEvent sve = new OpenContentPageEvent() { ViewType = typeof(GPXRoutePage), ViewModel = vm, KeepPageHistory = true, PagesToPopCount = 1 };
                ServicesBus.Instance.Events[OpenContentPageEvent.ID].Dispatch(this, sve);
            }
            else
            {
                await new ExtMessageDialog(result.ErrorMsg, "Fout", "Sluiten").ShowAsync();
            }
        }

        private async void RetrieveRoutes()
        {
            // Resets the failure flag and the selected route before loading, so install stays
            // disabled while the fetch runs.
            RetrieveFailed = false;
            SelectedRoute = null;
            IsLoading = true;
            var userId = AppRepository.Instance.Model.User.UserId;
            // Routes are requested per user only; the group and organiser selections play no part.
            var result = await ApiClient.Instance.GetStringAsync("ApiActivity/Routes", new[] { new KeyValuePair<string, string>("userId", userId) });
            IsLoading = false;
            if (result != null)
            {
                var ser = new DataContractJsonSerializer(typeof(ApiRoutesResponse));
                var ms = new MemoryStream(Encoding.UTF8.GetBytes(result));
                var resp = (ApiRoutesResponse)ser.ReadObject(ms);
                if (resp.IsOK)
                {
                    // The Routes setter also raises RoutesListIsEmpty and RoutesAvailable so the
                    // empty-list message updates. The first route is then auto-selected.
                    Routes = resp.Routes;
                    SelectedRoute = Routes.FirstOrDefault();
                }
            }
            else
            {
                // The dialog is awaited, so RetrieveFailed becomes true only after the user closes
                // it, and the retry option appears afterwards.
                await new ExtMessageDialog("De server vanwaar een route moet opgehaald worden is niet bereikbaar!\nMogelijke oorzaken: uw toestel heeft geen verbinding met het Internet of de server is tijdelijk niet bereikbaar. Probeer dan later opnieuw.", "Fout", "Sluiten").ShowAsync();
                RetrieveFailed = true;
            }
        }

        /// <summary>
        /// Maps picker positions 0 to 3 to the API activity types in order. Position 3 is the route
        /// type, matching IsRouteActivity; any other index gives Unknown.
        /// </summary>
        private ApiActivityType SelectedActivityTypeIndexToType()
        {
            switch (SelectedActivityTypeIndex)
            {
                case 0: return ApiActivityType.ActivityWithExercises;
                case 1: return ApiActivityType.OrganisedWalkingActivity;
                case 2: return ApiActivityType.OrganisedBikingActivity;
                case 3: return ApiActivityType.FollowRouteActivity;  
                default: return ApiActivityType.Unknown;
            }
        }
    }
}
