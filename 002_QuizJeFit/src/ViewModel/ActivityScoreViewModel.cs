/*
 * Wraps one activity log for binding; the constructor sets the log once and exposes it read-only.
 */
using QuizJeFit.Model;
using CrossPlatform.ComponentModel;

namespace QuizJeFit.ViewModel
{
	public class ActivityScoreViewModel : BindableBase
	{
		public ActivityLog ActivityLog
		{
			get;
			private set;
		}

		public ActivityScoreViewModel (ActivityLog activityLog)
		{
			ActivityLog = activityLog;
		}
	}
}
