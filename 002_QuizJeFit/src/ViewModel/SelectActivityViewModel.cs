/*
 * Shows a list of activity references. When one is picked, it downloads the full activity for the
 * current user and warns if earlier scores exist. It then makes sure the app model holds an
 * ActivityLog for that activity and opens either the route page or the info page. The type,
 * organisation group and organiser it was built with only feed the Prompt text. The selection
 * depth tells how many pages to drop from history when the activity opens.
 */
using quizjefit.braromex.Models.Api;
using System;
using System.Collections.Generic;
using System.Linq;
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
using QuizJeFit.Model;


namespace QuizJeFit.ViewModel
{
    public class SelectActivityViewModel : BindableBase
    {
        #region Fields
        private ApiActivityType _activityType;
        private ApiOrganisationGroup _organisationGroup;
        private ApiOrganiser _organiser;
        /// <summary>
        /// Number of selection pages opened so far including this one: 1 after a top-level search,
        /// or one more per step, so the type, group and organiser path reaches 3 here.
        /// </summary>
        private int _selectionDepth;

        private bool _isLoading;
        private List<ApiActivityRef> _activityRefs;
        #endregion

        #region Constructor
        public SelectActivityViewModel(ApiActivityType activityType, ApiOrganisationGroup organisationGroup, ApiOrganiser organiser, List<ApiActivityRef> activityRefs, int selectionDepth)
        {
            _activityType = activityType;
            _selectionDepth = selectionDepth;
            _organisationGroup = organisationGroup;
            _organiser = organiser;
            ActivityRefs = activityRefs;
        }
        #endregion

        #region Properties
        public bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value); }
        }
        public string Prompt
        {
            get
            {
                // None is checked first, so a region search without a type always gets the
                // all-types text.
                if (_activityType == ApiActivityType.None)
                {
                    return "Je koos: Alle types van activiteiten.";
                }
                if (_organisationGroup == null)
                {
                    return String.Format("Je koos: {0}.", ApiActivity.ActivityTypeStr(_activityType));
                }
                // Reached only with a group set; the shown callers always pass a group together
                // with a non-null organiser, whose Name is read here.
                return String.Format("Je koos: {0}.\nGepubliceerd door: {1}.", ApiActivity.ActivityTypeStr(_activityType), _organiser.Name);
            }
        }
        public List<ApiActivityRef> ActivityRefs
        {
            get { return _activityRefs; }
            set { SetProperty(ref _activityRefs, value); }
        }
        #endregion

        #region Commands
        private TRelayCommand<ApiActivityRef> _selectActivityCmd;
        public ICommand SelectActivityCmd
        {
            get
            {
                if (_selectActivityCmd == null) _selectActivityCmd = new TRelayCommand<ApiActivityRef>((activityRef) => HandleInstallActivity(activityRef));
                return _selectActivityCmd;
            }
        }
        #endregion

        #region Command Implementations
        private async void HandleInstallActivity(ApiActivityRef activityRef)
        {
            // The user id is read from the app-wide repository, so a user must be in the model
            // before an activity is picked.
            string userId = AppRepository.Instance.Model.User.UserId;
            IsLoading = true;
            var result = await ApiHelper.RetrieveActivityAsync(activityRef.ID, userId);
            IsLoading = false;

            // A null Activity means the retrieval failed, and ErrorMsg holds the text shown in the
            // else branch.
            if (result.Activity != null)
            {
                // if the activity has already been done at least once warn the user that the previous results will be deleted
                bool goOn = true;
                // At most one dialog appears: the loop stops at the first location with any score,
                // whichever button is chosen, and the secondary button cancels.
                foreach (ApiLocationScore locationScore in result.LocationsScores)
                {
                    if (locationScore.Scores.Count > 0)
                    {
                        if ((await new ExtMessageDialog("Je hebt deze activiteit vroeger al eens gedaan en toen een of meer opdrachten/vragen afgehandeld.\n\nJe kan de activiteit nu verder doen maar de al afgewerkte opdrachten/vragen kunnen niet meer opgeroepen worden.", "Opgelet", "Ga toch verder", "Annuleer", null).ShowAsync()) == ContentDialog.ContentDialogResult.Secondary)
                        {
                            goOn = false;
                        }
                        break;
                    }
                }

                if (goOn)
                {
                    // add an activity log for the selected activity if one does not yet exist
                    ActivityLog activityLog = (from al in AppRepository.Instance.Model.ActivityLogs where al.Activity.ID == result.Activity.ID select al).FirstOrDefault();
                    // An existing log with the same activity ID is reused unchanged, so the scores
                    // just received only seed a new log.
                    if (activityLog == null)
                    {
                        activityLog = new ActivityLog(result.Activity, result.LocationsScores);
                        // If adding or saving throws, the exception is swallowed and navigation
                        // still goes ahead with the new log object.
                        try
                        {
                            AppRepository.Instance.Model.ActivityLogs.Add(activityLog);
                            AppRepository.Instance.SaveModel();
                        }
                        catch (Exception)
                        {
                            // save failed
                        }
                    }

                    // open the right page
                    OpenContentPageEvent ev = new OpenContentPageEvent() { KeepPageHistory = true, PagesToPopCount = _selectionDepth + 1 };
                    // Popping _selectionDepth + 1 pages covers the selection pages plus the
                    // activity type page, for example depth 3 (group, organiser, activity) pops 4;
                    // route activities, compared by their int type, open the GPX route page and
                    // all others the info page.
                    if (result.Activity.ActivityType != (int)ApiActivityType.FollowRouteActivity)
                    {
                        ActivityInfoViewModel infoVM = new ActivityInfoViewModel(result.Activity, activityLog, true) ;
                        ev.ViewType = typeof(ActivityInfoPage);
                        ev.ViewModel = infoVM;
                    }
                    else
                    {
                        ActivityRouteViewModel routeVM = new ActivityRouteViewModel(result.Activity, activityLog);
                        ev.ViewType = typeof(GPXRoutePage);
                        ev.ViewModel = routeVM;
                    }
                    ServicesBus.Instance.Events[OpenContentPageEvent.ID].Dispatch(this, ev, null);
                }
            }
            else
            {
                await new ExtMessageDialog(result.ErrorMsg, "Fout", "Sluiten").ShowAsync();
            }
        }
        #endregion
    }
}
