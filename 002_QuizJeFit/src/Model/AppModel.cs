/*
 * Holds the app's stored state: the signed-in user, the activity logs and a few location and alert
 * settings. UserManagement replaces User after login or registration and calls Reset after
 * deregistration, then saves the model through AppRepository.
 */
using System.Collections.ObjectModel;
using CrossPlatform.ComponentModel;
using quizjefit.braromex.Models.Api;
using QuizJeFit.Service;

namespace QuizJeFit.Model
{
    public class AppModel : BindableBase
    {
        #region Private fields
        private User _user;
        private int _lastSelectedOrganisationGroupId;
        /// <summary>
        /// Created once, so views bound to it keep the same instance; Reset clears it rather than
        /// replacing it.
        /// </summary>
        private ObservableCollection<ActivityLog> _activityLogs = new ObservableCollection<ActivityLog>();
        private bool _enterActivityCircleAlertEnabled = true;
        private bool _showOnTrackRegions;
        private bool _offTrackReportsEnabled;
        private bool _useGeoSimulator;
        /// <summary>
        /// Starts at 2, and Reset restores that same value.
        /// </summary>
        private int _geoLocatorSetting = 2;
        #endregion

        #region Public properties
        public User User
        {
            get { return _user; }
            set { SetProperty(ref _user, value); }
        }

        public int LastSelectedOrganisationGroupId
        {
            get { return _lastSelectedOrganisationGroupId; }
            set { SetProperty(ref _lastSelectedOrganisationGroupId, value); }
        }

        public ObservableCollection<ActivityLog> ActivityLogs
        {
            get { return _activityLogs; }
            set { SetProperty(ref _activityLogs, value); }
        }

        public bool EnterActivityCircleAlertEnabled
        {
            get { return _enterActivityCircleAlertEnabled; }
            set { SetProperty(ref _enterActivityCircleAlertEnabled, value); }
        }

        public bool ShowOnTrackRegions
        {
            get { return _showOnTrackRegions; }
            set { SetProperty(ref _showOnTrackRegions, value); }
        }

        public bool OffTrackReportsEnabled
        {
            get { return _offTrackReportsEnabled; }
            set { SetProperty(ref _offTrackReportsEnabled, value); }
        }

        public bool UseGeoSimulator
        {
            get { return _useGeoSimulator; }
            set { SetProperty(ref _useGeoSimulator, value); }
        }

        public int GeoLocatorSetting
        {
            get { return _geoLocatorSetting; }
            set { SetProperty(ref _geoLocatorSetting, value); }
        }

        #endregion

        /// <summary>
        /// Restores only the user, the group ID, the logs, the alert flag and GeoLocatorSetting.
        /// ShowOnTrackRegions, OffTrackReportsEnabled and UseGeoSimulator keep their current
        /// values.
        /// </summary>
        public void Reset()
        {
            User = null;
            LastSelectedOrganisationGroupId = 0;
            // Clear raises a collection-changed event on the existing collection, so bound lists
            // empty without needing a new instance.
            ActivityLogs.Clear();
            EnterActivityCircleAlertEnabled = true;
            GeoLocatorSetting = 2;
        }
    }
}
