/*
 * Plain holder, without change notification, for the activity and the log that ShowRoute passes to
 * the home tabbed page.
 */
using quizjefit.braromex.Models.Api;

namespace QuizJeFit.ViewModel
{
	public class HomeActivityViewModel
	{
		public ApiActivity Activity
		{
			get;
			private set;
		}

		public QuizJeFit.Model.ActivityLog ActivityLog
		{
			get;
			private set;
		}

		public HomeActivityViewModel (ApiActivity activity, QuizJeFit.Model.ActivityLog activityLog)
		{
			Activity = activity;
			ActivityLog = activityLog;
		}
	}
}
