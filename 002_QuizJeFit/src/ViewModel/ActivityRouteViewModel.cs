/*
 * Tracks the user's geolocation against an activity route and its exercise locations, and
 * publishes the results as bindable properties for a map page. Initialize builds the location view
 * models, the padded route rectangle and the track points, then starts the device geolocator or,
 * in simulator mode, feeds the route centre. Device updates and the simulator move commands all go
 * through ProcessGeoPositionUpdateAsync. That method decides which locations are within reach and
 * whether the position lies on a route segment, snaps an on-track position onto that segment, and
 * plays alerts. The matched segment index, direction hint, last position and visible circles are
 * shared between updates, so each update builds on the state left by the one before.
 */
using CrossPlatform.Command;
using CrossPlatform.ComponentModel;
using CrossPlatform.Event;
using CrossPlatform.Media;
using CrossPlatform.Services;
using CrossPlatform.Shapes;
using CrossPlatform.UI.Controls;
using Plugin.Geolocator.Abstractions;
using QuizJeFit.Event;
using QuizJeFit.Helpers;
using QuizJeFit.Model;
using QuizJeFit.Service;
using quizjefit.braromex.Models.Api;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Plugin.Geolocator;
using QuizJeFit.View.Pages;
using Xamarin.Forms;

namespace QuizJeFit.ViewModel
{
    public class ActivityRouteViewModel : BindableBase
    {
        private const double cOnTrackMargin = 10.0;
        private string _userId;
        private ActivityLog _activityLog;
        private IGeolocator _geoLocator;
        private ApiActivity _activity;
        private Position _geoPosition;
        private bool _geoPositionOnTrack;
        /// <summary>
        /// Start and end points of the last matched route segment, exposed as OnTrackLine; set to
        /// null whenever an update finds the position off track.
        /// </summary>
        private Point[] _onTrackSegment;
        /// <summary>
        /// Polygon that LineToPolygon builds around the matched segment using cPolygonOffset,
        /// exposed as OnTrackSegmentPolygon. Each update tests this polygon first, so a position
        /// that stays near the same segment skips the segment search.
        /// </summary>
        private Point[] _onTrackSegmentBoundary;
        /// <summary>
        /// Direction hint for the segment search: when true the next search starts one segment
        /// before the matched index, otherwise one segment after it.
        /// </summary>
        private bool _isMovingDown;
        /// <summary>
        /// SeqNr + 1 of the location most recently entered, so location SeqNr 0 shows as 1 and 0
        /// means no location is within reach.
        /// </summary>
        private int _withinReachLocationNumber;
        private ObservableCollection<LocationViewModel> _locationViewModels = new ObservableCollection<LocationViewModel>();
        private ObservableCollection<Point> _unfinishedTrack = new ObservableCollection<Point>();

        /// <summary>
        /// Simulated position, with longitude at index 0 and latitude at index 1, which is why it
        /// is passed as Position(_setPoint[1], _setPoint[0]).
        /// </summary>
        private double[] _setPoint = new double[2];
        private bool _isLoading;
        private bool _notRotating;
        private bool _allFinished;

        /// <summary>
        /// Indexes 0 and 2 are the lower and upper X (longitude) limits and indexes 1 and 3 the
        /// lower and upper Y (latitude) limits, all pushed outward from the route bounds.
        /// </summary>
        private double[] _routeBoundary = new double[4];
        /// <summary>
        /// Index of the first coordinate of the matched segment; -1 means none, which makes the
        /// next search scan forward from coordinate 0.
        /// </summary>
        private int _matchingCoordinateIndex = -1;
        /// <summary>
        /// Previous accepted position. It starts as a default Position, so the first update is
        /// compared with that value both for the duplicate check and for the computed bearing.
        /// </summary>
        private Position _lastLocation = new Position();
        /// <summary>
        /// Number of updates that must pass before a computed bearing replaces a missing or
        /// unsupported heading; see the countdown in ProcessGeoPositionUpdateAsync.
        /// </summary>
        private int _ignoreLocationUpdateCount = 2;

        /// <summary>
        /// Circles of locations currently within reach, each keyed by its view model, so removals
        /// look up the pair by key.
        /// </summary>
        private ObservableCollection<KeyValuePair<LocationViewModel, Circle>> _visibleLocationCircles =
            new ObservableCollection<KeyValuePair<LocationViewModel, Circle>>();

        public event EventHandler OnAllFinished;
        public event EventHandler OnExerciseWithinReach;

        private TRelayCommand<object> _sendMessageCmd;
        private TRelayCommand<object> _showMessagesCmd;
        private TRelayCommand<object> _showInfoCmd;
        private TRelayCommand<object> _showScoreCmd;
        private TRelayCommand<object> _setStartLocation;
        private TRelayCommand<object> _movePositionLeft;
        private TRelayCommand<object> _movePositionRight;
        private TRelayCommand<object> _movePositionUp;
        private TRelayCommand<object> _movePositionDown;
        private TRelayCommand<int> _subAnimationStartedCmd;
        private TRelayCommand<object> _showMorePagesCmd;
        private const double cPolygonOffset = 0.00015; //approximately 15-17 meters

        //GeoLocator settings per row: accuracy (meter), minimum time (milliseconds), minimum distance (meter)
        private int[,] _geoLocatorSettings =
        {
            { 200, 100, 1 },
            { 200, 500, 1 },
            { 200, 1000, 1 },
            { 200, 2000, 2 },
            { 200, 3000, 3 },
            { 200, 5000, 5 }
        };

        public ActivityRouteViewModel(ApiActivity activity, ActivityLog activityLog)
        {
            Activity = activity;
            _activityLog = activityLog;
            // The field is set directly, so OnAllFinished is not raised for a log that is already
            // finished at construction.
            _allFinished = activityLog != null && activityLog.IsFinished;
            _userId = QuizJeFit.Service.AppRepository.Instance.Model.User.UserId;

            // Initialize is async void and is not awaited, so the constructor returns before the
            // geolocator has started or the first position is processed.
            Initialize();
        }

        private async void Initialize()
        {
            // Listen to view unbound, so we can stop GeoLocator
            ServicesBus.Instance.Events[ViewModelUnboundEvent.ID].OnEvent
                += OnViewModelUnboundEvent;

            // Listen to the LocationExercise task score events
            ServicesBus.Instance.Events[LocationExerciseTasksProgressEvent.ID].OnEvent
                += OnLocationExerciseTasksProgressEvent;

            // Initialize the activity locations
            if (Activity.Locations != null)
            {
                foreach (var location in Activity.Locations)
                {
                    // A location with no recorded result gets null from FirstOrDefault and is
                    // passed on to its view model as such.
                    var locationResult = _activityLog.LocationsResults.FirstOrDefault(r => r.LocationID == location.ID);
                    var locationVM = new LocationViewModel(location, locationResult, Activity, _activityLog)
                                { IsWithinReach = false };
                    _locationViewModels.Add(locationVM);
                }
            }

            //Set the route boundary coordinates (approximately cOnTrackMargin meters outside the route bounds)
            const double cOutlineOffset = 8.983345800106981e-05;

            // A longitude degree shrinks with the cosine of the latitude, so the longitude offset
            // is divided by cos(latitude) to keep roughly the same distance in metres. For
            // example, at latitude 60 the cosine is 0.5 and the longitude padding becomes twice
            // the latitude padding.
            _routeBoundary[0] = Activity.Route.Bounds[0] - cOutlineOffset / Math.Cos(Activity.Route.Bounds[1] * Math.PI / 180);
            _routeBoundary[1] = Activity.Route.Bounds[1] - cOutlineOffset;
            _routeBoundary[2] = Activity.Route.Bounds[2] + cOutlineOffset / Math.Cos(Activity.Route.Bounds[3] * Math.PI / 180);
            _routeBoundary[3] = Activity.Route.Bounds[3] + cOutlineOffset;

            // Route coordinates are stored as [X, Y], the same order used for every Point in this
            // class.
            foreach (double[] ap in Activity.Route.Coordinates)
            {
                _unfinishedTrack.Add(new Point(ap[0], ap[1]));
            }

            if (!QuizJeFit.Service.AppRepository.Instance.Model.UseGeoSimulator)
            {
                // Handle GeoLocator position updates
                _geoLocator = CrossGeolocator.Current;

                bool isGeoEnabled = false;
                string disabledMsg = "Locatiebepaling is niet beschikbaar op het toestel";
                // Handlers are attached only when geolocation is available; otherwise isGeoEnabled
                // stays false and the dialog below reports it.
                if (_geoLocator.IsGeolocationAvailable)
                {
                    isGeoEnabled = true;

                    _geoLocator.PositionChanged += OnGeoPositionChanged;
                    _geoLocator.PositionError += OnGeoPositionError;
                    // It's possible that the Activity page has been re-opened and GeoLocator was still running
                    if (!_geoLocator.IsListening)
                    {
                        try
                        {
                            // Set desired accuracy to 500 meter, and start listening
                            _geoLocator.DesiredAccuracy = 500;
                            // The row is chosen by the user's GeoLocatorSetting and columns 1 and
                            // 2 give the minimum time and distance; for example, setting 3 gives
                            // 2000 ms and 2 m.
                            int timeMs = _geoLocatorSettings[QuizJeFit.Service.AppRepository.Instance.Model.GeoLocatorSetting, 1];
                            double distanceM = _geoLocatorSettings[QuizJeFit.Service.AppRepository.Instance.Model.GeoLocatorSetting, 2];  
                            // The third argument asks the plugin to include heading data in
                            // position updates.
                            await _geoLocator.StartListeningAsync(TimeSpan.FromMilliseconds(timeMs), distanceM, true);
                        }
                        catch ( Exception ex )
                        {
                            // A failed start is reported through the same dialog as an unavailable
                            // service, with the exception message appended.
                            isGeoEnabled = false;
                            disabledMsg = $"De locatiedienst kan niet gestart worden: {ex.Message}";
                        }
                    }
                    else
                    {
                        // Get current position if listener already running
                        var currentLocation = await _geoLocator.GetLastKnownLocationAsync();
                        // The listener only reports changes, so the last known location is
                        // processed right away to place the marker without waiting for the next
                        // movement.
                        await ProcessGeoPositionUpdateAsync(currentLocation);
                    }
                }

                // The dialog is shown when the service is unavailable or when starting it threw.
                if ( !isGeoEnabled )
                {
                    var dialog = new ExtMessageDialog(disabledMsg, "Fout!", "Sluiten");
                    await dialog.ShowAsync();
                }
            }
            else
            {
                // In simulator mode the position starts at the route centre, and the move commands
                // shift it from there.
                _setPoint[0] = Activity.Route.Center[0];
                _setPoint[1] = Activity.Route.Center[1];

                // Setting the count to 1 makes the first simulated update already compute a
                // bearing, because 1 is decremented to 0.
                _ignoreLocationUpdateCount = 1;
                await ProcessGeoPositionUpdateAsync(new Position(_setPoint[1], _setPoint[0]));
            }
        }

        // Unsubscribe events, and dispose
        private void OnViewModelUnboundEvent(object sender, ServiceEvent sEvent)
        {
            // Stop GeoLocator
            if (!QuizJeFit.Service.AppRepository.Instance.Model.UseGeoSimulator)
            {
                var geoLocator = CrossGeolocator.Current;
                // Only the handlers are detached, from the shared CrossGeolocator.Current
                // instance, so a geolocator that keeps listening no longer reaches this view
                // model.
                geoLocator.PositionChanged -= OnGeoPositionChanged;
                geoLocator.PositionError -= OnGeoPositionError;
            }

            // Unsubscribe from messages
            ServicesBus.Instance.Events[LocationExerciseTasksProgressEvent.ID].OnEvent
                -= OnLocationExerciseTasksProgressEvent;

            // Unsubscribe from events
            ServicesBus.Instance.Events[ViewModelUnboundEvent.ID].OnEvent
                -= OnViewModelUnboundEvent;
        }

        // 
        // Location Exercises Events
        // 
        private void OnLocationExerciseTasksProgressEvent(object sender, ServiceEvent sEvent)
        {
            // TotalScore is read from the activity log, so a task progress event only needs to ask
            // bindings to read it again.
            OnPropertyChanged(nameof(TotalScore));
            if (_activityLog.IsFinished)
            {
                AllFinished = true;
            }

            var ev = sEvent as LocationExerciseTasksProgressEvent;

            // Get (the key of) the KeyValuePair
            var p = _visibleLocationCircles.FirstOrDefault(c => c.Key.Location.ID == ev.LocationID);
            // A default KeyValuePair has a null key, so equality with default means no circle is
            // shown for the reported location.
            if (!p.Equals(default(KeyValuePair<LocationViewModel, Circle>)))
            {
                var locationVM = p.Key;
                // Only a location whose tasks are all finished loses its circle and its
                // within-reach state; a partly finished location stays visible.
                if (locationVM.AllFinished)
                {
                    _visibleLocationCircles.Remove(p);
                    locationVM.IsWithinReach = false;
                    // Ignore a canceled WithinReachLocationNumber value, if already another location is (being set) active
                    if ((locationVM.Location.SeqNr + 1) == WithinReachLocationNumber)
                        WithinReachLocationNumber = 0;
                }
            }
        }

        /// <summary>
        /// It's required to use the Device.BeginInvokeOnMainThread, as otherwise 
        /// the update does not occur
        /// </summary>
        private void OnGeoPositionChanged(object sender, PositionEventArgs e)
        {
            // The position is processed on the main thread so the bound properties it changes are
            // updated on the UI.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await ProcessGeoPositionUpdateAsync(e.Position);
            });
        }

        private void OnGeoPositionError(object sender, PositionErrorEventArgs e)
        {
            // Errors are only counted and logged for diagnostics; tracking state is left
            // untouched.
            AppLog.Instance.ViewModel.GeoLocationErrorCount += 1;
            AppLog.Instance.ViewModel.GeoLocationError = e.Error.ToString();
        }

        /// <summary>
        /// Returns false only when the position matches the previous accepted one exactly; every
        /// other update is accepted. Accuracy buckets are counted only when a real geolocator is in
        /// use.
        /// </summary>
        private bool IsValidLocationUpdate(Position location)
        {
            // Skip if on same location
            if ((location.Latitude == _lastLocation.Latitude) && (location.Longitude == _lastLocation.Longitude))
                return false;

            if (_geoLocator != null)
            {
                // Count the updates with a low accuracy
                if ( location.Accuracy > 200.0 ) 
                {
                    // Accuracy above 200 counts as high, (100, 200] and (50, 100] have their own
                    // counters, and 50 or less is not counted; for example, an accuracy of 150
                    // increments the 100-to-200 counter.
                    AppLog.Instance.ViewModel.GeoLocationInaccurateHighCount += 1;
                }
                else if ( location.Accuracy > 100.0 ) 
                {
                    AppLog.Instance.ViewModel.GeoLocationInaccurate100To200Count += 1;
                }
                else if ( location.Accuracy > 50.0 ) 
                {
                    AppLog.Instance.ViewModel.GeoLocationInaccurate50To100Count += 1;
                }
            }

            return true;
        }

        /// <summary>
        /// Handles geo-position update events (in iOS, the latitude, longitude and heading values are just the same in some cases!)
        /// </summary>
        /// <param name="location"></param>
        /// <returns></returns>
        public async Task ProcessGeoPositionUpdateAsync(Position location)
        {
            // Exact duplicates stop here, so a simulator command that lands on the same point,
            // such as setting the start location twice, changes nothing.
            if (!IsValidLocationUpdate(location))
            {
                return;
            }

            // Any exception thrown during the update is caught and ignored, so state assigned
            // before the throw remains while later steps are skipped.
            try
            {
                //Custom heading: in iOS, the heading value is the same as latitude. Only the first time when the app is reloaded,
                // the heading shows always the value 122. In the case when the heading is not supported (e.g., in iOS Simulator), 
                // or the first time the activity is loaded, calculate heading
                if ((_geoLocator == null) || (!_geoLocator.SupportsHeading) || (location.Heading == 0.0))
                {
                    // Countdown trace with the default count of 2: the first update decrements it
                    // to 1 and keeps the reported heading; the second decrements it to 0 and
                    // computes a bearing. After that the left operand is true, so no further
                    // decrement happens and the count never goes below zero.
                    if (_ignoreLocationUpdateCount == 0 || --_ignoreLocationUpdateCount == 0)
                    {
                        // Bearing from the previous accepted position to the new one; in simulator
                        // mode _geoLocator is null, so this path is always the one that sets the
                        // heading.
                        location.Heading = GeoCalculation.Bearing(_lastLocation.Latitude, _lastLocation.Longitude, location.Latitude, location.Longitude);
                    }
                }

                // The raw position is stored before any snapping, so the next duplicate check and
                // bearing use the reported coordinates rather than the displayed ones.
                _lastLocation = location;

                // Check geo-point location within any of the route points        
                Point positionPoint = new Point(location.Longitude, location.Latitude);

                // The on-track state from before this update is kept so an alert can be played
                // only when the state changes.
                var currentIsOnTrack = IsOnTrack;

                // Strict comparisons: a point exactly on the padded rectangle edge counts as
                // outside the route area.
                if (positionPoint.Y < _routeBoundary[3] && positionPoint.Y > _routeBoundary[1]
                            && positionPoint.X < _routeBoundary[2] && positionPoint.X > _routeBoundary[0])
                {
                    // Check if the user is within reach of any of the locations
                    foreach (LocationViewModel locationVM in LocationViewModels)
                    {
                        // For activities with exercises, finished locations are skipped, so they
                        // never come back within reach or show a circle again.
                        if (Activity.ActivityType == (int)ApiActivityType.ActivityWithExercises && locationVM.AllFinished)
                        {
                            continue;
                        }

                        // Location coordinates are [X, Y], matching positionPoint.
                        Point locationPoint = new Point(locationVM.Location.Coordinate[0], locationVM.Location.Coordinate[1]);
                        double distanceMeter = GeoCalculation.DistanceBetweenPoints(locationPoint, positionPoint);

                        // The radius is divided by 1000 before it is compared with the
                        // DistanceBetweenPoints result; a zero EnableCircleRadius falls back to
                        // 50, which gives 0.05.
                        double enableRadius = locationVM.Location.EnableCircleRadius == 0 ? 50 / 1000.0 
                                                        : locationVM.Location.EnableCircleRadius / 1000.0;
                        if (distanceMeter < enableRadius)
                        {
                            // Only when it's first update
                            if (!locationVM.IsWithinReach)
                            {
                                // The guard above makes each entry into range act once: one
                                // circle, one number change and at most one alert until the
                                // location is left.
                                locationVM.IsWithinReach = true;

                                var locationCircle = new Circle
                                {
                                    Center = locationPoint,
                                    Radius = enableRadius
                                };
                                _visibleLocationCircles.Add(
                                        new KeyValuePair<LocationViewModel, Circle>(locationVM, locationCircle));
                                // Assigning the number raises OnExerciseWithinReach through the
                                // setter for activities with exercises, as long as the value
                                // changes.
                                WithinReachLocationNumber = locationVM.Location.SeqNr + 1;
                                // The entry alert sound plays only when the user has enabled it.
                                if ( QuizJeFit.Service.AppRepository.Instance.Model.EnterActivityCircleAlertEnabled ) {
                                    await MediaPlayerService.PlayMediaAsync("sms_alert_2_pat_jansen.mp3");
                                }
                            }
                        }
                        else if (locationVM.IsWithinReach)
                        {
                            // Leaving the radius removes the location's circle, if it has one.
                            locationVM.IsWithinReach = false;

                            var p = _visibleLocationCircles.FirstOrDefault(c => c.Key == locationVM);
                            if (!p.Equals(default(KeyValuePair<LocationViewModel, Circle>)))
                            {
                                _visibleLocationCircles.Remove(p);
                            }

                            // The number is cleared only if it still belongs to this location, so
                            // a different location that became current since is kept.
                            if (locationVM.Location.SeqNr + 1 == WithinReachLocationNumber)
                                WithinReachLocationNumber = 0;
                        }
                    }

                    // If we are still on the route, then nothing to do anymore...
                    bool isOnTrack = true;
                    // Fast path: if the position is still inside the polygon of the segment
                    // already matched, the segment search is skipped.
                    if (_onTrackSegmentBoundary == null || !GeoLocationNearTrackSegment(positionPoint, _onTrackSegmentBoundary))
                    {
                        isOnTrack = false;

                        // Movement is either forward or backwards, so determine just a small search range
                        // Instead of iterating over all (maybe 10k) coordinates every time.
                        int startLoop = 0;
                        if (_matchingCoordinateIndex != -1)
                        {
                            // Example: with matched index 5 and moving forward, the search starts
                            // at segment 6; with moving down it starts at 4. With moving down and
                            // index 0 the start is -1, and the forward loop is skipped.
                            startLoop = (_isMovingDown ? _matchingCoordinateIndex - 1 : _matchingCoordinateIndex + 1);
                        }

                        if (startLoop >= 0)
                        {
                            // Segment i joins coordinates i and i + 1, so the last valid start
                            // index is Count - 2.
                            for (int i = startLoop; (i < (Activity.Route.Coordinates.Count - 1)); i++)
                            {
                                if (IsPointOnTrackSegmentAt(i, positionPoint))
                                {
                                    isOnTrack = true;
                                    if (i != startLoop)
                                    {
                                        // A match past the start index means movement along the
                                        // coordinate order, so the direction hint is cleared; a
                                        // match exactly at the start keeps the current hint.
                                        _isMovingDown = false;
                                    }
                                    break;
                                }
                            }
                        }

                        // Also loop from the first index, for some reason the forward loop can sometime miss the real matching coordinate index...
                        if (!isOnTrack)
                        {
                            // Fallback scan from segment 0 up to the previous matched index; when
                            // that index is -1 it runs zero times. A match here sets the direction
                            // hint to moving down.
                            for (int i = 0; i <= _matchingCoordinateIndex; i++)
                            {
                                if (IsPointOnTrackSegmentAt(i, positionPoint))
                                {
                                    isOnTrack = true;
                                    _isMovingDown = true;
                                    break;
                                }
                            }
                        }
                    }

                    // When on track, the displayed position is then snapped to the closest point
                    // on the matched segment, so the marker sits on the route line.
                    IsOnTrack = isOnTrack;

                    //Custom: If we are on track, show user position as the closest point of the linesegment where the position is
                    if (IsOnTrack)
                        positionPoint = GeoCalculation.GetClosestPointOnLineSegment(positionPoint, _onTrackSegment[0], _onTrackSegment[1]);
                }
                else
                {
                    // Outside the padded rectangle nothing can be on track or within reach, so
                    // every circle, within-reach flag and the location number are cleared
                    // together.
                    IsOnTrack = false;
                    foreach (var e in _visibleLocationCircles)
                        e.Key.IsWithinReach = false;
                    _visibleLocationCircles.Clear();
                    WithinReachLocationNumber = 0;
                }

                // The published position is the snapped point when on track and the raw point
                // otherwise, and it keeps the reported or computed heading.
                GeoPosition = new Position
                {
                    Latitude = positionPoint.Y,
                    Longitude = positionPoint.X,
                    Heading = location.Heading
                };

                //Custom: if the user is off track, then clear the matching coordinate index and the along trace                       
                if (!IsOnTrack)
                {
                    // Resetting to -1 makes the next on-track search start again from coordinate
                    // 0.
                    _matchingCoordinateIndex = -1;
                    _isMovingDown = false;
                    _onTrackSegment = null;
                    _onTrackSegmentBoundary = null;

                    if (QuizJeFit.Service.AppRepository.Instance.Model.ShowOnTrackRegions)
                    {
                        // The segment overlays are refreshed only when on-track regions are shown,
                        // matching the notifications raised on a match.
                        OnPropertyChanged(nameof(OnTrackSegmentPolygon));
                        OnPropertyChanged(nameof(OnTrackLine));
                    }
                }

                //Play off-track or on-track alert if this option is enabled
                if ( (currentIsOnTrack != IsOnTrack) && QuizJeFit.Service.AppRepository.Instance.Model.OffTrackReportsEnabled ) 
                {
                    // The track alert plays only when the on-track state changed during this
                    // update and off-track reports are enabled, so it sounds for leaving and for
                    // rejoining the route alike.
                    await MediaPlayerService.PlayMediaAsync("sms_alert_1_pat_jansen.mp3");
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns boolean value if the object's location is on the given route segment. This method calculates also private fields
        ///  MatchingCoordinateIndex, _onTrackSegment and _onTrackSegmentBoundary needed in onTrack tracking, unless the position is off-track!
        /// </summary>
        /// <param name="segmentIndex">Route's start segment's zero-based index in the coordinates array</param>
        /// <param name="positionPoint">Point where the position is</param>
        /// <returns>Boolean value, true if the position point is on the given segment</returns>
        private bool IsPointOnTrackSegmentAt(int segmentIndex, Point positionPoint)
        {
            // Requires 0 <= segmentIndex <= Coordinates.Count - 2, because the segment end point
            // is read at segmentIndex + 1.
            Point p1 = new Point(Activity.Route.Coordinates[segmentIndex][0], Activity.Route.Coordinates[segmentIndex][1]);
            Point p2 = new Point(Activity.Route.Coordinates[segmentIndex + 1][0], Activity.Route.Coordinates[segmentIndex + 1][1]);
            // The out argument overwrites _onTrackSegmentBoundary on every call, whether or not
            // the point matches; the off-track branch of the caller then clears it.
            if (GeoLocationNearTrackSegment(positionPoint, p1, p2, out _onTrackSegmentBoundary))
            {
                _matchingCoordinateIndex = segmentIndex;
                _onTrackSegment = new Point[] { p1, p2 };

                if (QuizJeFit.Service.AppRepository.Instance.Model.ShowOnTrackRegions)
                {
                    OnPropertyChanged(nameof(OnTrackSegmentPolygon));
                    OnPropertyChanged(nameof(OnTrackLine));
                }

                return true;
            }

            return false;
        }

        private bool GeoLocationNearTrackSegment(Point location, Point[] trackSegmentBoundary)
        {
            // Fast-path test against a polygon that has already been built.
            return GeoCalculation.IsPointInPolygon(location, trackSegmentBoundary);
        }

        private bool GeoLocationNearTrackSegment(Point location, Point p1, Point p2, out Point[] trackSegmentBoundary)
        {
            // Builds the polygon around p1–p2 using cPolygonOffset and then tests the point
            // against it.
            trackSegmentBoundary = GeoCalculation.LineToPolygon(p1, p2, cPolygonOffset);
            return GeoCalculation.IsPointInPolygon(location, trackSegmentBoundary);
        }

        public bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value); }
        }

        public ApiActivity Activity
        {
            get { return _activity; }
            set => SetProperty(ref _activity, value);
        }

        public Position GeoPosition
        {
            get { return _geoPosition; }
            set => SetProperty(ref _geoPosition, value);
        }

        public bool IsOnTrack
        {
            get { return _geoPositionOnTrack; }
            set => SetProperty(ref _geoPositionOnTrack, value);
        }

        public ObservableCollection<LocationViewModel> LocationViewModels
        {
            get { return _locationViewModels; }
            set => SetProperty(ref _locationViewModels, value);
        }

        public ObservableCollection<Point> UnfinishedTrack
        {
            get { return _unfinishedTrack; }
            set => SetProperty(ref _unfinishedTrack, value);
        }

        public ObservableCollection<Point> RouteBoundary
        {
            // The rectangle is rebuilt on every read from _routeBoundary and is null when on-track
            // regions are hidden.
            get
            {
                if ( QuizJeFit.Service.AppRepository.Instance.Model.ShowOnTrackRegions )
                {
                    var boundaryPath = new ObservableCollection<Point>();

                    //Add the coordinates: tl, bl, br, tr, tl
                    boundaryPath.Add(new Point(_routeBoundary[0], _routeBoundary[1]));
                    // Five points, with the first repeated at the end, so the path draws a closed
                    // outline.
                    boundaryPath.Add(new Point(_routeBoundary[0], _routeBoundary[3]));
                    boundaryPath.Add(new Point(_routeBoundary[2], _routeBoundary[3]));
                    boundaryPath.Add(new Point(_routeBoundary[2], _routeBoundary[1]));
                    boundaryPath.Add(new Point(_routeBoundary[0], _routeBoundary[1]));

                    return boundaryPath;
                }
                else
                {
                    return null;
                }
            }
        }

        public ObservableCollection<KeyValuePair<LocationViewModel, Circle>> VisibleLocationCircles
        {
            get { return _visibleLocationCircles; }
            set => SetProperty(ref _visibleLocationCircles, value);
        }

        public int WithinReachLocationNumber
        {
            get { return _withinReachLocationNumber; }
            set
            {
                // Dependent notifications run only when SetProperty reports a change, so setting
                // the same number twice raises nothing.
                if (SetProperty(ref _withinReachLocationNumber, value))
                {
                    OnPropertyChanged(nameof(DoExercisesLabelText));

                    //Notify that the exercises of a location are within reach
                    if (value != 0 && Activity.ActivityType == (int)ApiActivityType.ActivityWithExercises)
                    {
                        OnExerciseWithinReach?.Invoke(this, null);
                    }
                }
            }
        }

        /// <summary>
        /// Reads WithinReachLocationNumber, which is why its setter raises a change notification
        /// for this label.
        /// </summary>
        public string DoExercisesLabelText => $"Je kan nu de opdrachten doen voor locatie {WithinReachLocationNumber}";

        public bool NotRotating
        {
            get { return _notRotating; }
            set { SetProperty(ref _notRotating, value); }
        }

        public bool UseGeoSimulator
        {
            get { return QuizJeFit.Service.AppRepository.Instance.Model.UseGeoSimulator; }
        }


        public bool AllFinished
        {
            get { return _allFinished; }
            set
            {
                // OnAllFinished is raised only on an actual change of value, so repeated progress
                // events for a finished log raise it once.
                if (SetProperty(ref _allFinished, value))
                {
                    OnAllFinished?.Invoke(this, null);
                }
            }
        }

        /// <summary>
        /// Returns 0 when the view model was built without an activity log.
        /// </summary>
        public int TotalScore => _activityLog == null ? 0 : _activityLog.TotalScore;

        public Point[] OnTrackLine => _onTrackSegment;

        public Point[] OnTrackSegmentPolygon => _onTrackSegmentBoundary;


        #region Commands

        public ICommand SendMessageCmd
        {
            get
            {
                if (_sendMessageCmd == null)
                {
                    // Each command is created on first access and then cached in its field.
                    _sendMessageCmd = new TRelayCommand<object>(o =>
                    {
                        // The message page receives the current displayed position, which is the
                        // snapped point when the user is on track.
                        SendMessageViewModel vm = new SendMessageViewModel(Activity, GeoPosition);
                        var ev = new OpenContentPageEvent()
                        {
                            ViewType = typeof(SendMessagePage),
                            ViewModel = vm,
                            KeepPageHistory = true //Since it's initiated from ActivityPage->ActivityRoutePage
                        };

                        // Navigation is requested through the service bus instead of pushing a
                        // page directly.
                        ServicesBus.Instance.Events[OpenContentPageEvent.ID].Dispatch(this, ev);
                    });
                }
                return _sendMessageCmd;
            }
        }

        public ICommand ShowMessagesCmd
        {
            get
            {
                if (_showMessagesCmd == null)
                {
                    _showMessagesCmd = new TRelayCommand<object>(o =>
                    {
                        //Init the view model
                        UserMessagesViewModel vm = new UserMessagesViewModel(this);
                        var ev = new OpenContentPageEvent()
                        {
                            ViewType = typeof(UserMessagesPage),
                            ViewModel = vm,
                            KeepPageHistory = true
                        };
                        ServicesBus.Instance.Events[OpenContentPageEvent.ID].Dispatch(this, ev);
                    });
                }
                return _showMessagesCmd;
            }
        }

        public ICommand ShowInfoCmd
        {
            get
            {
                if (_showInfoCmd == null)
                {
                    _showInfoCmd = new TRelayCommand<object>(o =>
                    {
                        ActivityInfoViewModel vm = new ActivityInfoViewModel(Activity, _activityLog, false);
                        var ev = new OpenContentPageEvent()
                        {
                            ViewType = typeof(ActivityInfoPage),
                            ViewModel = vm,
                            KeepPageHistory = true //Since it's initiated from ActivityPage
                        };

                        ServicesBus.Instance.Events[OpenContentPageEvent.ID].Dispatch(this, ev);
                    });
                }
                return _showInfoCmd;
            }
        }

        public ICommand ShowScoreCmd
        {
            get
            {
                if (_showScoreCmd == null)
                {
                    _showScoreCmd = new TRelayCommand<object>(o =>
                    {
                        // The score page uses the log found in the repository by activity ID, not
                        // _activityLog; when no log matches, no page opens.
                        var log = QuizJeFit.Service.AppRepository.Instance.Model.ActivityLogs.FirstOrDefault(l => l.Activity.ID == Activity.ID);
                        if (log != null)
                        {
                            ActivityScoreViewModel vm = new ActivityScoreViewModel(log);
                            var ev = new OpenContentPageEvent()
                            {
                                ViewType = typeof(ActivityScorePage),
                                ViewModel = vm,
                                KeepPageHistory = true
                            };

                            ServicesBus.Instance.Events[OpenContentPageEvent.ID].Dispatch(this, ev);
                        }
                    });
                }
                return _showScoreCmd;
            }
        }

        public ICommand SetStartLocation
        {
            get
            {
                if (_setStartLocation == null)
                {
                    _setStartLocation = new TRelayCommand<object>(async o =>
                    {
                        // Resets the simulated position to the route centre.
                        _setPoint[0] = Activity.Route.Center[0];
                        _setPoint[1] = Activity.Route.Center[1];

                        // Clearing IsOnTrack first means an update that lands on the route counts
                        // as a state change and can play the track alert.
                        IsOnTrack = false;
                        await ProcessGeoPositionUpdateAsync(new Position(_setPoint[1], _setPoint[0]));
                    });
                }
                return _setStartLocation;
            }
        }

        public ICommand MovePositionLeft
        {
            get
            {
                if (_movePositionLeft == null)
                {
                    _movePositionLeft = new TRelayCommand<object>(async o =>
                    {
                        if (_setPoint != null)
                        {
                            //Delta 0.00005 degree ~ approximately 5 meters
                            _setPoint[0] -= 0.00005;
                            // Left and right change longitude (index 0), and up and down change
                            // latitude (index 1), each by 0.00005 degree per press, and the update
                            // runs through the normal processing.
                            await ProcessGeoPositionUpdateAsync(new Position(_setPoint[1], _setPoint[0]));
                        }
                    });
                }
                return _movePositionLeft;
            }
        }

        public ICommand MovePositionRight
        {
            get
            {
                if (_movePositionRight == null)
                {
                    _movePositionRight = new TRelayCommand<object>(async o =>
                    {
                        if (_setPoint != null)
                        {
                            //Delta 0.00005 degree ~ approximately 5 meters
                            _setPoint[0] += 0.00005;
                            await ProcessGeoPositionUpdateAsync(new Position(_setPoint[1], _setPoint[0]));
                        }
                    });
                }
                return _movePositionRight;
            }
        }

        public ICommand MovePositionUp
        {
            get
            {
                if (_movePositionUp == null)
                {
                    _movePositionUp = new TRelayCommand<object>(async o =>
                    {
                        if (_setPoint != null)
                        {
                            //Delta 0.00005 degree ~ approximately 5 meters
                            _setPoint[1] += 0.00005;
                            await ProcessGeoPositionUpdateAsync(new Position(_setPoint[1], _setPoint[0]));
                        }
                    });
                }
                return _movePositionUp;
            }
        }

        public ICommand MovePositionDown
        {
            get
            {
                if (_movePositionDown == null)
                {
                    _movePositionDown = new TRelayCommand<object>(async o =>
                    {
                        if (_setPoint != null)
                        {
                            //Delta 0.00005 degree ~ approximately 5 meters
                            _setPoint[1] -= 0.00005;
                            await ProcessGeoPositionUpdateAsync(new Position(_setPoint[1], _setPoint[0]));
                        }
                    });
                }
                return _movePositionDown;
            }
        }

        public ICommand SubAnimationStartedCmd
        {
            get
            {
                if (_subAnimationStartedCmd == null)
                {
                    _subAnimationStartedCmd = new TRelayCommand<int>(i =>
                    {
                        // NotRotating is true only when the command parameter equals 1.
                        NotRotating = (i == 1);
                    });
                }
                return _subAnimationStartedCmd;
            }
        }

        public ICommand ShowMorePagesCmd
        {
            get
            {
                if (_showMorePagesCmd == null)
                {
                    _showMorePagesCmd = new TRelayCommand<object>(o => 
                    {
                        // The helper receives this view model to open the extra pages view.
                        MorePagesHelper.OpenMorePagesView(this);
                    });
                }
                return _showMorePagesCmd;
            }
        }

        #endregion //Commands
    }
}
