/*
 * Lists the organisers of one organisation group for an activity type. Picking one loads that
 * organiser's activities of the type and opens the activity list. The group and organiser go along
 * for the activity page's prompt, with the depth raised by one. A null result shows an error
 * dialog instead.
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
    public class SelectOrganiserViewModel : BindableBase
    {
        #region Fields
        private ApiActivityType _activityType;
        /// <summary>
        /// 2 when opened from the shown group page, so the activity page gets 3.
        /// </summary>
        private int _selectionDepth;

        private bool _isLoading;
        private List<ApiOrganiser> _organisers;
        #endregion

        #region Constructor
        public SelectOrganiserViewModel(ApiActivityType activityType, ApiOrganisationGroup organisationGroup, List<ApiOrganiser> organisers, int selectionDepth)
        {
            _activityType = activityType;
            _selectionDepth = selectionDepth;
            OrganisationGroup = organisationGroup;
            Organisers = organisers;
        }
        #endregion

        #region Properties
        public bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value); }
        }

        /// <summary>
        /// Kept only to hand on to SelectActivityViewModel, where a non-null group selects the
        /// prompt that names the organiser.
        /// </summary>
        public ApiOrganisationGroup OrganisationGroup { get; private set; }
        public List<ApiOrganiser> Organisers
        {
            get { return _organisers; }
            set { SetProperty(ref _organisers, value); }
        }
        public string ActivityTypeStr
        {
            get { return ApiActivity.ActivityTypeStr(_activityType); }
        }
        #endregion

        #region Commands
        private TRelayCommand<ApiOrganiser> _selectOrganiserCmd;
        public ICommand SelectOrganiserCmd
        {
            get
            {
                // The parameter is the tapped organiser, and IsLoading covers only the single
                // retrieval.
                if (_selectOrganiserCmd == null) _selectOrganiserCmd = new TRelayCommand<ApiOrganiser>(async (organiser) =>
                {
                    IsLoading = true;
                    List <ApiActivityRef> activityRefs = await ApiHelper.RetrieveActivitiesAsync(organiser, _activityType);
                    IsLoading = false;
                    // An empty list gets no special handling, and the activity page opens with no
                    // entries.
                    if (activityRefs != null)
                    {
                        OpenContentPageEvent ev = new OpenContentPageEvent();
                        ev.ViewType = typeof(SelectActivityPage);
                        // Both the group and the organiser are non-null here, which the activity
                        // page prompt relies on.
                        ev.ViewModel = new SelectActivityViewModel(_activityType, OrganisationGroup, organiser, activityRefs, _selectionDepth + 1);
                        ev.KeepPageHistory = true;
                        ServicesBus.Instance.Events[OpenContentPageEvent.ID].Dispatch(this, ev, null);
                    }
                    else
                    {
                        await new ExtMessageDialog("De server vanwaar de uitgevers moeten opgehaald worden is niet bereikbaar!\nMogelijke oorzaken: uw toestel heeft geen verbinding met het Internet of de server is tijdelijk niet bereikbaar. Probeer dan later opnieuw.", "Fout", "Sluiten").ShowAsync();
                    }
                });
                return _selectOrganiserCmd;
            }
        }
        #endregion
    }
}
