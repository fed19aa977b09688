/*
 * Fills SegmContent with one view chosen by the segmented control. Segment 0 shows an activity log
 * view and segment 1 a leaderboard view, each given a new view model built from the same
 * ActivityLog of the page's ActivityScoreViewModel.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuizJeFit.View.Views;
using QuizJeFit.ViewModel;

namespace QuizJeFit.View.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivityScorePage : ContentPage
    {
        public ActivityScorePage(object viewModel)
        {
            BindingContext = viewModel;
			InitializeComponent();
			// Subscribed after InitializeComponent, because SegmCtrl exists only once the XAML is
			// loaded.
			SegmCtrl.ValueChanged += SegControl_ValueChanged;
        }

		private void SegControl_ValueChanged(object sender, EventArgs e)
		{
			try
			{
				// Clearing first keeps at most one segment view in the container. If
				// BindingContext is not an ActivityScoreViewModel, viewModel is null and the
				// exception is caught below, leaving the area empty.
				SegmContent.Children.Clear();
				ActivityScoreViewModel viewModel = BindingContext as ActivityScoreViewModel;

				switch (SegmCtrl.SelectedSegment)
				{
					case 0:
						SegmContent.Children.Add(new ActivityLogView(new ActivityLogViewModel(viewModel.ActivityLog)));
						break;
					case 1:
						SegmContent.Children.Add(new ActivityLeaderBoardView(new ActivityLeaderBoardViewModel(viewModel.ActivityLog)));
						break;
				}
			}
			catch (Exception)
			{
			}
		}
	}
}
