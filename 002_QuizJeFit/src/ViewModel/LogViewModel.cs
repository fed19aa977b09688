/*
 * Bindable counters for geolocation readings grouped into bands of inaccuracy, plus an error count
 * and the last error text. Each setter raises its change through SetProperty, so bound views
 * update as the values are assigned.
 */
using CrossPlatform.ComponentModel;

namespace QuizJeFit.ViewModel
{
    public class LogViewModel : BindableBase
    {
        private int _geoLocationInaccurate50To100Count;

        public int GeoLocationInaccurate50To100Count
        {
            get { return _geoLocationInaccurate50To100Count; }
            set { SetProperty(ref _geoLocationInaccurate50To100Count, value); }
        }

        private int _geoLocationInaccurate100To200Count;

        public int GeoLocationInaccurate100To200Count
        {
            get { return _geoLocationInaccurate100To200Count; }
            set { SetProperty(ref _geoLocationInaccurate100To200Count, value); }
        }

        private int _geoLocationInaccurateHighCount;

        public int GeoLocationInaccurateHighCount
        {
            get { return _geoLocationInaccurateHighCount; }
            set { SetProperty(ref _geoLocationInaccurateHighCount, value); }
        }

        private int _geoLocationErrorCount;

        public int GeoLocationErrorCount
        {
            get { return _geoLocationErrorCount; }
            set { SetProperty(ref _geoLocationErrorCount, value); }
        }

        /// <summary>
        /// Starts as a text placeholder rather than null, so a bound label shows something before
        /// any error is set.
        /// </summary>
        private string _geoLocationError = "None.";

        public string GeoLocationError
        {
            get { return _geoLocationError; }
            set { SetProperty(ref _geoLocationError, value); }
        }

        /// <summary>
        /// The counters start at zero and are set only through the properties.
        /// </summary>
        public LogViewModel()
        {

        }



    }
}
