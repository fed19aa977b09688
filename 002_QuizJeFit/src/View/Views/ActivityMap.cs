/*
 * A map that holds an ActivityRouteViewModel and listens to its PropertyChanged only between
 * ViewIsLoaded and ViewIsUnLoaded. Each call to ViewIsLoaded adds one more subscription, so
 * callers must pair the two calls.
 */
using System.ComponentModel;
using Xamarin.Forms.Maps;
using QuizJeFit.ViewModel;

namespace QuizJeFit.View.Views
{
    public class ActivityMap : Map
	{
        public ActivityRouteViewModel ViewModel { get; private set; }

        /// <summary>
        /// The region is handed to the base Map as its initial visible span.
        /// </summary>
        public ActivityMap(ActivityRouteViewModel viewModel, MapSpan region) : base (region)
        {
			ViewModel = viewModel;
        }

        public void ViewIsLoaded()
        {
            ViewModel.PropertyChanged += OnViewModelPropertyChanged;
		}

        /// <summary>
        /// Removing the handler means the view model no longer holds a reference to this map
        /// through its event.
        /// </summary>
        public void ViewIsUnLoaded()
        {
            ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var propertyName = e.PropertyName;
            switch (propertyName)
            {
                default:
                    break;
            }
        }
	}
}
