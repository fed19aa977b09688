/*
 * Lists organisation groups for one activity type and lets the user search activities near a
 * place, filtered by that type, or pick a group. Picking a group loads its organisers, except that
 * the group with ID 1 skips the organiser page and opens its activity list through the first
 * organiser. Every page it opens gets _selectionDepth + 1. A null result at any step falls through
 * to the unreachable-server dialog.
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
    public class SelectOrganisationGroupViewModel : BindableBase
    {
        #region Fields
        private ApiActivityType _activityType;
        /// <summary>
        /// Depth of this page in the selection flow; the shown activity type page creates it with
        /// 1.
        /// </summary>
        private int _selectionDepth;

        private bool _isLoading;
        private string _searchLocation;
        private List<ApiOrganisationGroup> _organisationGroups;
        #endregion

        #region Constructor
        public SelectOrganisationGroupViewModel(ApiActivityType activityType, List<ApiOrganisationGroup> organisationGroups, int selectionDepth)
        {
            _activityType = activityType;
            _selectionDepth = selectionDepth;
            OrganisationGroups = organisationGroups;
        }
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
        public List<ApiOrganisationGroup> OrganisationGroups
        {
            get { return _organisationGroups; }
            set { SetProperty(ref _organisationGroups, value); }
        }
        /// <summary>
        /// Recomputed on each read with no change notification, since the type never changes after
        /// construction.
        /// </summary>
        public string ActivityTypeStr
        {
            get { return ApiActivity.ActivityTypeStr(_activityType); }
        }
        #endregion

        #region Commands
        private TRelayCommand<object> _searchLocationCmd;
        public ICommand SearchLocationCmd
        {
            get
            {
                if (_searchLocationCmd == null) _searchLocationCmd = new TRelayCommand<object>(async (o) =>
                {
                    // Same flow as the top-level search, but it sends this page's type as the
                    // filter and a depth one higher.
                    if (!String.IsNullOrEmpty(SearchLocation))
                    {
                        IsLoading = true;
                        List<ApiActivityRef> activityRefs = await ApiHelper.RetrieveActivitiesWithinRegionAsync(SearchLocation, _activityType);
                        IsLoading = false;
                        if (activityRefs != null)
                        {
                            if (activityRefs.Count > 0)
                            {
                                OpenContentPageEvent ev = new OpenContentPageEvent();
                                ev.ViewType = typeof(SelectActivityPage);
                                // No group or organiser is passed, so the activity page prompt
                                // names no publisher.
                                ev.ViewModel = new SelectActivityViewModel(_activityType, null, null, activityRefs, _selectionDepth + 1);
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
        private TRelayCommand<ApiOrganisationGroup> _selectOrganisationGroupCmd;
        public ICommand SelectOrganisationGroupCmd
        {
            get
            {
                // The parameter is the tapped group, which is sent to ApiHelper and handed on to
                // the next view model.
                if (_selectOrganisationGroupCmd == null) _selectOrganisationGroupCmd = new TRelayCommand<ApiOrganisationGroup>(async (organisationGroup) =>
                {
                    OpenContentPageEvent ev = new OpenContentPageEvent();
                    ev.KeepPageHistory = true;
                    // IsLoading stays true across both awaits in the ID 1 case and is cleared only
                    // after the navigation data is built.
                    IsLoading = true;
                    List<ApiOrganiser> organisers = await ApiHelper.RetrieveOrganisersAsync(organisationGroup, _activityType);
                    // if the selected organisation group is the Openbare overheid bypass the page showing the organisers and go directly to the page showing the activities
                    if (organisers != null)
                    {
                        // Group ID 1 takes the first organiser from the returned list and loads
                        // that organiser's activities of this type.
                        if (organisationGroup.ID == 1) // openbare overheid
                        {
                            List<ApiActivityRef> activityRefs = await ApiHelper.RetrieveActivitiesAsync(organisers[0], _activityType);
                            // Unlike the search, an empty activity list is not checked here and
                            // still opens the activity page.
                            if (activityRefs != null)
                            {
                                ev.ViewType = typeof(SelectActivityPage);
                                ev.ViewModel = new SelectActivityViewModel(_activityType, organisationGroup, organisers[0], activityRefs, _selectionDepth + 1);
                            }
                        }
                        else
                        {
                            ev.ViewType = typeof(SelectOrganiserPage);
                            // Other groups open the organiser list with the full organiser list
                            // and the chosen group.
                            ev.ViewModel = new SelectOrganiserViewModel(_activityType, organisationGroup, organisers, _selectionDepth + 1);
                        }
                    }
                    IsLoading = false;
                    // ViewModel stays null when the organisers or, for group 1, the activities
                    // came back null, and both cases end in the same error dialog.
                    if (ev.ViewModel != null)
                    {
                        ServicesBus.Instance.Events[OpenContentPageEvent.ID].Dispatch(this, ev, null);
                    }
                    else
                    {
                        await new ExtMessageDialog("De server is niet bereikbaar!\nMogelijke oorzaken: uw toestel heeft geen verbinding met het Internet of de server is tijdelijk niet bereikbaar. Probeer dan later opnieuw.", "Fout", "Sluiten").ShowAsync();
                    }
                });
                return _selectOrganisationGroupCmd;
            }
        }
        #endregion
    }
}
