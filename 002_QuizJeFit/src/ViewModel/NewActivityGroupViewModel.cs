/*
 * Keeps the activity, its activity log and the user id given at construction, and exposes a
 * bindable name and saving flag for a form that creates an activity group.
 */
using CrossPlatform.ComponentModel;
using CrossPlatform.Command;
using CrossPlatform.UI.Controls;
using CrossPlatform.Event;
using CrossPlatform.Services;

using QuizJeFit.Event;
using quizjefit.braromex.Models.Api;
using QuizJeFit.Model;
using QuizJeFit.Helpers;
using QuizJeFit.Service;

namespace QuizJeFit.ViewModel
{
    public class NewActivityGroupViewModel : BindableBase
    {
        #region Fields
        string _userId;
        ApiActivity _activity;
        ActivityLog _activityLog;

        bool _isSaving;
        string _name;
        #endregion

        #region Constructor
        /// <summary>
        /// No argument is checked; null values are simply stored.
        /// </summary>
        public NewActivityGroupViewModel(ApiActivity activity, ActivityLog activityLog, string userId)
        {
            _activity = activity;
            _activityLog = activityLog;
            _userId = userId;
        }
        #endregion

        #region Properties
        public bool IsSaving
        {
            get { return _isSaving; }
            // SetProperty raises change notification, so a bound view can react while saving is in
            // progress.
            set { SetProperty(ref _isSaving, value); }
        }
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }
        #endregion
    }
}
