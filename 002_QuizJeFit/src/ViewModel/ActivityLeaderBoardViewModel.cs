/*
 * Fetches the scores of one activity, for the log's group or, when the group id is 0, for
 * individuals. It exposes them as a list of UserScoreViewModel with a loading flag and an empty
 * flag. The constructor copies the ids from the activity log and starts the async fetch at once.
 * SetActivityScores replaces the list and raises HasNoScores.
 */
using System;
using System.Collections.Generic;
using System.Text;
using QuizJeFit.Model;
using QuizJeFit.Service;
using quizjefit.braromex.Models.Api;
using CrossPlatform.UI.Controls;
using CrossPlatform.ComponentModel;

namespace QuizJeFit.ViewModel
{
	public class ActivityLeaderBoardViewModel : BindableBase
	{
		private int _activityId;
		private int _groupId;
		private String _groupName;

		public String ScoreCategory
		{
			get
			{
				// A group id of 0 means no group was chosen. For example, id 0 gives the
				// individual title, while id 5 with the name "Team" gives the group title quoting
				// 'Team'.
				if (_groupId != 0)
				{
					return String.Format ("Rangschikking groep '{0}'", _groupName);
				}
				return "Rangschikking individueel";
			}
		}

		private bool _isLoading = false;
		public bool IsLoading
		{
			get { return _isLoading; }
			set { SetProperty (ref _isLoading, value); }
		}

		private List<UserScoreViewModel> _activityScores;
		public List<UserScoreViewModel> ActivityScores
		{
			get { return _activityScores; }
			set { SetProperty (ref _activityScores, value); }
		}

		public bool HasNoScores
		{
			// Stays false while the list is null, so the empty message appears only after the
			// server has returned an empty list.
			get { return ActivityScores != null && ActivityScores.Count == 0; }
		}

		/// <summary>
		/// The log and its Activity must be non-null, because their values are read before the
		/// fetch starts.
		/// </summary>
		public ActivityLeaderBoardViewModel (ActivityLog activityLog)
		{
			_activityId = activityLog.Activity.ID;
			_groupId = activityLog.ActivityGroupId;
			_groupName = activityLog.ActivityGroupName;
			RetrieveActivityScores ();
		}
			
		/// <summary>
		/// Async void, started from the constructor. Only a null response produces a dialog; a
		/// parsed response that is not OK is dropped silently.
		/// </summary>
		private async void RetrieveActivityScores()
		{
			IsLoading = true;
			string userId = AppRepository.Instance.Model.User.UserId;
			// get the activity scores
			string json = await ApiClient.Instance.GetStringAsync ("ApiActivity/ActivityScores",
				new KeyValuePair<string, string>("userId", userId), 
				new KeyValuePair<string, string>("activityId", _activityId.ToString ()),
				new KeyValuePair<string, string>("groupId", _groupId.ToString ()));
			IsLoading = false;

			if (json != null)
			{
				var ser = new System.Runtime.Serialization.Json.DataContractJsonSerializer (typeof(ApiActivityScoresResponse));
				System.IO.MemoryStream stream = new System.IO.MemoryStream (System.Text.Encoding.UTF8.GetBytes (json));
				ApiActivityScoresResponse scoresResponse = (ApiActivityScoresResponse)ser.ReadObject (stream);

				if (scoresResponse.IsOK)
				{
					// OK
					SetActivityScores (scoresResponse.UserScores);
				}
			}
			else
			{
				ExtMessageDialog dialog = new ExtMessageDialog (
					"De server vanwaar de scores moeten opgehaald worden is niet bereikbaar!" +
					"\nMogelijke oorzaken: uw toestel heeft geen verbinding met het Internet of de server is tijdelijk niet bereikbaar. " +
					"Probeer dan later opnieuw.",
					"Fout", "Sluiten", null, null);
				await dialog.ShowAsync ();
			}
		}

		private void SetActivityScores (List<ApiUserScore> srcScores)
		{
			// Builds a new List and assigns it whole, because a plain List raises no change
			// notifications for the items added to it.
			List<UserScoreViewModel> scores = new List<UserScoreViewModel> ();
			foreach (ApiUserScore srcActivityScore in srcScores)
			{
				scores.Add (new UserScoreViewModel(srcActivityScore));
			}
			ActivityScores = scores;
			OnPropertyChanged ("HasNoScores");
		}
	}
}
