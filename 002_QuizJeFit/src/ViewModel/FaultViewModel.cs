/*
 * Holds an activity log and a retry count for a wrong-answer view and turns them into a message
 * and the log's total score.
 */
using System;
using CrossPlatform.ComponentModel;
using QuizJeFit.Model;

namespace QuizJeFit.ViewModel
{
	public class FaultViewModel : BindableBase
	{
		public ActivityLog ActivityLog
		{
			get;
			set;
		}

		public int NumberOfRetries
		{
			get;
			set;
		}

		public string FaultDescription
		{
			get
			{
				// Zero gives the text for no attempts left; for example, 2 gives the message with
				// 2 filled in.
				if (NumberOfRetries == 0)
					return "Jammer, je kan geen nieuw antwoord meer geven.";
				return String.Format ("Je hebt nog {0} pogingen om het juiste antwoord te geven.", NumberOfRetries);
			}
		}

		public int TotalScore
		{
			// Requires ActivityLog to be set before it is bound.
			get { return ActivityLog.TotalScore; }
		}
	}
}
