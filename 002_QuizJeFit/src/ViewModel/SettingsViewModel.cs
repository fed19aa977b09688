/*
 * Exposes the user's app settings to a settings page, reading starting values from AppRepository's
 * model and writing each change straight back. Every boolean setting has a matching Dutch
 * description whose change notification is raised together with the setting. The location update
 * interval is stored as an index into a fixed list of labels, and ShowAccountCmd opens the account
 * page through the services bus.
 */
using CrossPlatform.Command;
using CrossPlatform.ComponentModel;
using CrossPlatform.Event;
using quizjefit.braromex.Models.Api;
using QuizJeFit.Model;
using QuizJeFit.Service;
using QuizJeFit.View.Pages;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using CrossPlatform.Services;
using CrossPlatform.ViewModel;

namespace QuizJeFit.ViewModel
{
    public class SettingsViewModel : BindableBase
    {
        public SettingsViewModel()
        {
            // Values are copied once here, so later changes to the model made elsewhere show only
            // in a newly created view model.
            _enterActivityCircleAlertEnabled = AppRepository.Instance.Model.EnterActivityCircleAlertEnabled;
            _showOnTrackRegions = AppRepository.Instance.Model.ShowOnTrackRegions;
            _offTrackReportsEnabled = AppRepository.Instance.Model.OffTrackReportsEnabled;
            _useGeoSimulator = AppRepository.Instance.Model.UseGeoSimulator;
            _geoLocatorSetting = AppRepository.Instance.Model.GeoLocatorSetting;
        }

        public string QuizjefitAccountDescr
        {
            get
            {
                // Facebook accounts show a fixed Dutch phrase instead of an email, giving "First
                // Last (phrase)" or "First Last (email)"; this throws if the model has no user.
                String accountName = AppRepository.Instance.Model.User.AccountType == Model.User.UserAccountType.FacebookAccount ? "aangemeld via Facebook" : AppRepository.Instance.Model.User.EmailAddress;
                return String.Format("{0} {1} ({2})", AppRepository.Instance.Model.User.FirstName, AppRepository.Instance.Model.User.LastName, accountName);
            }
        }

        public bool EnterActivityCircleAlertEnabled
        {
            get { return _enterActivityCircleAlertEnabled; }
            set {
                // SetProperty returns true only when the value changed, so setting the same value
                // neither notifies nor writes storage.
                if (SetProperty(ref _enterActivityCircleAlertEnabled, value))
                {
                    // The description text is derived from this flag, so its change is announced
                    // by hand.
                    OnPropertyChanged("EnterActivityCircleAlertSettingText");
                    AppRepository.Instance.Model.EnterActivityCircleAlertEnabled = value;
                    // SaveModel serializes the whole model, so each toggle rewrites every stored
                    // setting.
                    AppRepository.Instance.SaveModel();
                }
            }
        }

        public string EnterActivityCircleAlertSettingText
        {
            get
            {
                return EnterActivityCircleAlertEnabled
                    ? "Je ontvangt een waarschuwingsgeluid wanneer je een activiteit nadert."
                    : "Er wordt geen waarschuwingsgeluid gegeven wanneer je een activiteit nadert.";
            }
        }
        
        public bool OffTrackReportsEnabled
        {
            get { return _offTrackReportsEnabled; }
            set
            {
                // Same pattern as above: notify the derived text, update the model, then persist
                // it.
                if (SetProperty(ref _offTrackReportsEnabled, value))
                {
                    OnPropertyChanged("OffTrackReportsSettingText");
                    AppRepository.Instance.Model.OffTrackReportsEnabled = value;
                    AppRepository.Instance.SaveModel();
                }
            }
        }

        public string OffTrackReportsSettingText
        {
            get
            {
                return OffTrackReportsEnabled
                    ? "Er worden waarschuwingen gegeven wanneer er te veel wordt afgeweken van de route."
                    : "Er worden geen waarschuwingen gegeven wanneer er wordt afgeweken van de route.";
            }
        }

        public bool ShowOnTrackRegions
        {
            get { return _showOnTrackRegions; }
            set
            {
                if (SetProperty(ref _showOnTrackRegions, value))
                {
                    OnPropertyChanged("ShowOnTrackRegionsText");
                    AppRepository.Instance.Model.ShowOnTrackRegions = value;
                    AppRepository.Instance.SaveModel();
                }
            }
        }

        public string ShowOnTrackRegionsText
        {
            get
            {
                return ShowOnTrackRegions
                    ? "Bij navigeren worden 'on-track' segmenten getoond."
                    : "Er worden geen 'on-track' segmenten getoond.";
            }
        }

        public bool UseGeoSimulator
        {
            get { return _useGeoSimulator; }
            set
            {
                if (SetProperty(ref _useGeoSimulator, value))
                {
                    OnPropertyChanged("UseGeoSimulatorText");
                    AppRepository.Instance.Model.UseGeoSimulator = value;
                    AppRepository.Instance.SaveModel();
                }
            }
        }

        public string UseGeoSimulatorText
        {
            get
            {
                return UseGeoSimulator
                    ? "De app maakt gebruik van een GPS simulator."
                    : "De app werkt met de GPS van het toestel.";
            }
        }

        public bool IsUnderTest
        {
            // True when the signed-in user's email matches one of the test accounts checked in
            // AppRepository.
            get { return AppRepository.Instance.IsUnderTest; }

        }

        public String[] GeoLocatorUpdateIntervals
        {
            get
            {
                return _geoLocatorUpdateIntervals;
            }
        }

        public string GeoLocatorUpdateIntervalStr
        {
            get
            {
                // GeoLocatorSetting is an index: 2 gives "1 sec.", and a value outside 0 to 5
                // makes this throw IndexOutOfRangeException.
                return GeoLocatorUpdateIntervals[GeoLocatorSetting];
            }
        }

        public int GeoLocatorSetting
        {
            get { return _geoLocatorSetting; }
            set {
                if (SetProperty(ref _geoLocatorSetting, value))
                {
                    // The label depends on the index, so its change is raised alongside.
                    OnPropertyChanged("GeoLocatorUpdateIntervalStr");
                    AppRepository.Instance.Model.GeoLocatorSetting = value;
                    AppRepository.Instance.SaveModel();
                }
            }
        }

        public ICommand ShowAccountCmd
        {
            get
            {
                if (_showAccountCmd == null)
                {
                    // Each run builds a new MeViewModel, so the account page starts with fresh
                    // state every time.
                    _showAccountCmd = new TRelayCommand<object>(o =>
                    {
                        // Show account view
                        var openEvent = new OpenContentPageEvent { ViewType = typeof(MePage), ViewModel = new MeViewModel(), KeepPageHistory = true};
                        ServicesBus.Instance.Events[OpenContentPageEvent.ID].Dispatch(this, openEvent);
                    });
                }
                return _showAccountCmd;
            }
        }

        private bool _enterActivityCircleAlertEnabled;
        private bool _showOnTrackRegions;
        private bool _offTrackReportsEnabled;
        private bool _useGeoSimulator;
        /// <summary>
        /// Labels indexed by GeoLocatorSetting; the stored setting is the position in this array,
        /// not a duration.
        /// </summary>
        private String[] _geoLocatorUpdateIntervals = { "0.1 sec.", "0.5 sec.", "1 sec.", "2 sec.", "3 sec.", "5 sec."};
        private int _geoLocatorSetting;
        private TRelayCommand<object> _showAccountCmd;
    }
}
