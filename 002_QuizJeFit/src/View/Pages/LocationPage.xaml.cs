/*
 * Lays out a location's description cards, plus a start button while exercises remain, and
 * rebuilds both when the page switches between portrait and landscape. SizeChanged drives the
 * rebuild: it derives the orientation from width versus height and compares it with the stored
 * mode. Content is therefore built on the first size change and after that only on real
 * orientation flips.
 */
using System;
using QuizJeFit.View.Views;
using QuizJeFit.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuizJeFit.View.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocationPage : ContentPage
    {
        /// <summary>
        /// Starts as Unknown (0), so the first SizeChanged always counts as a change and builds the
        /// content.
        /// </summary>
        private DescriptionCardsView.OrientationMode _orientationMode;

        public LocationPage(LocationViewModel viewModel)
        {
            BindingContext = viewModel;
            SizeChanged += OnSizeChanged;
            InitializeComponent();
        }

        private void OnSizeChanged(object sender, EventArgs e)
        {
            bool changedOrientationMode = false;

            // A square page, where Width equals Height, counts as landscape.
            if (Width < Height)
            {
                if (_orientationMode != DescriptionCardsView.OrientationMode.Portrait)
                {
                    _orientationMode = DescriptionCardsView.OrientationMode.Portrait;
                    changedOrientationMode = true;
                }
            }
            else
            {
                if (_orientationMode != DescriptionCardsView.OrientationMode.Landscape)
                {
                    _orientationMode = DescriptionCardsView.OrientationMode.Landscape;
                    changedOrientationMode = true;
                }
            }
            if (changedOrientationMode)
            {
                SetupView(BindingContext as LocationViewModel);
            }
        }

        private void SetupView(LocationViewModel viewModel)
		{

			DescriptionContent.Children.Clear();
			// The cards compute column widths from this page's Width, so they are built here,
			// after layout has given the page a size.
			DescriptionCardsView cardsView = new DescriptionCardsView(this, viewModel.Location.DescriptionCards, _orientationMode);
			DescriptionContent.Children.Add(cardsView);
			ResponseOption.Children.Clear();
			// The button appears only while there are exercises and not all of them are finished.
			if (viewModel.HasExercises && !viewModel.AllFinished)
			{
				ResponseOption.Children.Add(new Button { Text = "Start de opdrachten", Margin = new Thickness(12), Style = (Style)Application.Current.Resources["AppButtonStyle"], Command = viewModel.StartExercisesCmd });
			}
		}
	}
}
