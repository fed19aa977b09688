/*
 * Shows an activity's route on a street map framed to the route's bounding box, with buttons that
 * recenter on the device position or back on the route, and timed overlays for the finished and
 * exercise-within-reach events. The constructor sets the view model as binding context and builds
 * the map. OnAppearing subscribes to the view model's two events and replays any state already
 * reached, and OnDisappearing unsubscribes, so calls must come in pairs or handlers stack up.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace QuizJeFit.View.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivityRouteView : ContentView
    {
        ActivityMap _activityMap;

        public ActivityRouteView(Object viewModel)
        {
            // The argument must be an ActivityRouteViewModel; any other type leaves vm null and
            // the bounds read below throws.
            ViewModel.ActivityRouteViewModel vm = viewModel as ViewModel.ActivityRouteViewModel;
            BindingContext = vm;
            InitializeComponent();

            // Bounds is read as longitude/latitude minimums then maximums, matching Center's
            // longitude-first order; only the longitude span gets a one-eighth margin, so a 0.08
            // degree span becomes 0.09.
            double width = vm.Activity.Route.Bounds[2] - vm.Activity.Route.Bounds[0];
            width += width / 8;
            double height = vm.Activity.Route.Bounds[3] - vm.Activity.Route.Bounds[1];

            _activityMap = new ActivityMap(vm, new MapSpan(new Position(vm.Activity.Route.Center[1], vm.Activity.Route.Center[0]), height, width))
            {
                IsShowingUser = false,
                MapType = MapType.Street,
                WidthRequest = App.ScreenWidth,
                HeightRequest = App.ScreenHeight,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            MapPanel.Children.Add(_activityMap);
        }

        public void OnAppearing()
        {
            ViewModel.ActivityRouteViewModel vm = BindingContext as ViewModel.ActivityRouteViewModel;
            vm.OnAllFinished += OnAllFinished;
            if (vm.AllFinished)
            {
                // Shows the overlay now when completion was reached before this subscription.
                OnAllFinished(this, null);
            }

            vm.OnExerciseWithinReach += OnExerciseWithinReach;
            // A WithinReachLocationNumber of zero is taken as no exercise within reach.
            if (vm.Activity.ActivityType == (int)quizjefit.braromex.Models.Api.ApiActivityType.ActivityWithExercises && vm.WithinReachLocationNumber != 0)
            {
                OnExerciseWithinReach(this, null);
            }
        }

        public void OnDisappearing()
        {
            ViewModel.ActivityRouteViewModel vm = BindingContext as ViewModel.ActivityRouteViewModel;
            vm.OnAllFinished -= OnAllFinished;
            vm.OnExerciseWithinReach -= OnExerciseWithinReach;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Frames take two thirds of the allocated width, so 360 gives 240.
            AllDoneFrame.WidthRequest = width / 1.5;
            DoActivityFrame.WidthRequest = width / 1.5;
        }

        private void GeoPosButton_Clicked(object sender, EventArgs e)
        {
            ViewModel.ActivityRouteViewModel vm = BindingContext as ViewModel.ActivityRouteViewModel;

            // Without a known position the button does nothing.
            if (vm.GeoPosition != null)
            {
                _activityMap.MoveToRegion(new MapSpan(new Position(vm.GeoPosition.Latitude, vm.GeoPosition.Longitude), 0.09, 0.09));
            }
        }

        private void RoutePosButton_Clicked(object sender, EventArgs e)
        {
            ViewModel.ActivityRouteViewModel vm = BindingContext as ViewModel.ActivityRouteViewModel;
            double width = vm.Activity.Route.Bounds[2] - vm.Activity.Route.Bounds[0];
            width += width / 8;
            double height = vm.Activity.Route.Bounds[3] - vm.Activity.Route.Bounds[1];
            // Recomputes the constructor's initial span to restore the route view.
            _activityMap.MoveToRegion(new MapSpan(new Position(vm.Activity.Route.Center[1], vm.Activity.Route.Center[0]), height, width));
        }

        private void OnAllFinished(object sender, EventArgs e)
        {
            AllDoneOverlay.IsVisible = true;
            // Returning false makes the timer fire once, hiding the overlay after ten seconds;
            // repeated events each start their own timer.
            Device.StartTimer(TimeSpan.FromSeconds(10), () =>
                {
                    AllDoneOverlay.IsVisible = false;
                    return false;
                });
        }

        private void OnExerciseWithinReach(object sender, EventArgs e)
        {
            ExerciseIsWithinReachOverlay.IsVisible = true;
            Device.StartTimer(TimeSpan.FromSeconds(10), () =>
                {
                    ExerciseIsWithinReachOverlay.IsVisible = false;
                    return false;
                });
        }
    }
}
