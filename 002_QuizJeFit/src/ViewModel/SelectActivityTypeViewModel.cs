/*
 * Starts the activity selection flow at the top level, where the user either searches activities
 * near a place name or picks an activity type. Each command calls ApiHelper with IsLoading set
 * around the await. On success it dispatches an OpenContentPageEvent through ServicesBus to open
 * the next page with a new view model at selection depth 1. A null result is shown as an
 * unreachable-server dialog and an empty one as a nothing-found dialog. Both commands are built on
 * the first read of their property and then reused.
 */
using quizjefit.braromex.Models.Api;
using System;
using System.Collections.Generic;
using System.Windows.Input;

using CrossPlatform.ComponentModel;
using CrossPlatform.Command;
using CrossPlatform.UI.Controls;
using CrossPlatform.Event;
using CrossPlatform.Services;

using QuizJeFit.Service;
using QuizJeFit.View.Pages;
using QuizJeFit.Event;
using QuizJeFit.Helpers;


namespace QuizJeFit.ViewModel
{
    public class SelectActivityTypeViewModel : BindableBase
    {
        #region Fields
        private bool _isLoading;
        private string _searchLocation;
        #endregion

        #region Constructor
        #endregion

        #region Properties
        public bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value); }
        }
        public string SearchLocation
        {
            get { return _searchLocation; }
            set { SetProperty(ref _searchLocation, value); }
        }
        #endregion

        #region Commands
        private TRelayCommand<object> _searchLocationCmd;
        public ICommand SearchLocationCmd
        {
            get
            {
                // The search ignores its parameter and uses the bound SearchLocation, passing
                // ApiActivityType.None, which the next page's prompt shows as all activity types.
                if (_searchLocationCmd == null) _searchLocationCmd = new TRelayCommand<object>(async (o) =>
                {
                    // A null or empty location does nothing at all, not even a dialog.
                    if (!String.IsNullOrEmpty(SearchLocation))
                    {
                        IsLoading = true;
                        List<ApiActivityRef> activityRefs = await ApiHelper.RetrieveActivitiesWithinRegionAsync(SearchLocation, ApiActivityType.None);
                        // IsLoading is cleared before the result is checked, so the busy indicator
                        // is gone before any dialog appears.
                        IsLoading = false;
                        if (activityRefs != null)
                        {
                            if (activityRefs.Count > 0)
                            {
                                OpenContentPageEvent ev = new OpenContentPageEvent();
                                ev.ViewType = typeof(SelectActivityPage);
                                // Depth 1 marks this as the first page after the type page;
                                // SelectActivityViewModel later pops depth + 1 pages, so 2 here,
                                // when it opens the chosen activity.
                                ev.ViewModel = new SelectActivityViewModel(ApiActivityType.None, null, null, activityRefs, 1);
                                ev.KeepPageHistory = true;
                                ServicesBus.Instance.Events[OpenContentPageEvent.ID].Dispatch(this, ev, null);
                            }
                            else
                            {
                                await new ExtMessageDialog(String.Format("Er zijn geen activiteiten gevonden in de omgeving (+/- 25 km) van {0}!\nProbeer een andere plaats?", SearchLocation), "Spijtig", "Sluiten").ShowAsync();
                            }
                        }
                        else
                        {
                            await new ExtMessageDialog("De server is niet bereikbaar!\nMogelijke oorzaken: uw toestel heeft geen verbinding met het Internet of de server is tijdelijk niet bereikbaar. Probeer dan later opnieuw.", "Fout", "Sluiten").ShowAsync();
                        }
                    }
                });
                return _searchLocationCmd;
            }
        }
        private TRelayCommand<string> _selectActivityTypeCmd;
        public ICommand SelectActivityTypeCmd
        {
            get
            {
                if (_selectActivityTypeCmd == null) _selectActivityTypeCmd = new TRelayCommand<string>(async (activityTypeStr) =>
                {
                    OpenContentPageEvent ev = new OpenContentPageEvent();
                    ev.KeepPageHistory = true;
                    // The parameter is the numeric enum value as text, for example "3" becomes
                    // (ApiActivityType)3; Convert.ToInt32 returns 0 for null and throws
                    // FormatException for non-numeric text.
                    ApiActivityType activityType = (ApiActivityType)Convert.ToInt32(activityTypeStr);
                    IsLoading = true;
                    List<ApiOrganisationGroup> organisationGroups = await ApiHelper.RetrieveOrganisationGroupsAsync(activityType);
                    IsLoading = false;
                    if (organisationGroups != null)
                    {
                        // An empty list shows a message naming the type and returns without
                        // navigating.
                        if (organisationGroups.Count == 0)
                        {
                            await new ExtMessageDialog(String.Format("Er zijn geen activiteiten gevonden voor het type '{0}'!", ApiActivity.ActivityTypeStr(activityType)), "Spijtig", "Sluiten").ShowAsync();
                            return;
                        }
                        ev.ViewType = typeof(SelectOrganisationGroupPage);
                        // Depth 1 is handed to the organisation group page, which adds one for
                        // each further page it opens.
                        ev.ViewModel = new SelectOrganisationGroupViewModel(activityType, organisationGroups, 1);
                    }
                    // ViewModel can only still be null here when the retrieval returned null, so
                    // this branch is the unreachable-server case.
                    if (ev.ViewModel != null)
                    {
                        ServicesBus.Instance.Events[OpenContentPageEvent.ID].Dispatch(this, ev, null);
                    }
                    else
                    {
                        await new ExtMessageDialog("De server is niet bereikbaar!\nMogelijke oorzaken: uw toestel heeft geen verbinding met het Internet of de server is tijdelijk niet bereikbaar. Probeer dan later opnieuw.", "Fout", "Sluiten").ShowAsync();
                    }
                });
                return _selectActivityTypeCmd;
            }
        }
        private TRelayCommand<string> _selectNothingCmd;
        public ICommand SelectNothingCmd
        {
            get
            {
                if (_selectNothingCmd == null) _selectNothingCmd = new TRelayCommand<string>((activityTypeStr) =>
                {
                });
                return _selectNothingCmd;
            }
        }
        #endregion
    }
}
