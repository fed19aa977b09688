/*
 * Loads the groups of one activity from the server, lets the user pick one or create a new one,
 * and then opens the activity's home page. Construction subscribes to the unbound event and starts
 * the group fetch. SetActivityGroups rebuilds the bound collection, preselects the first group and
 * raises the notifications for the computed flags and the proceed text. SelectActivityGroupCmd
 * moves the IsSelected flag between group view models. ShowRoute writes the chosen group into the
 * activity log, saves the repository model and dispatches an open-page event. AddActivityGroupCmd
 * shows a dialog, posts the name, replaces the list from the response, and prompts again when the
 * name is empty or the result is not OK.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CrossPlatform.ComponentModel;
using quizjefit.braromex.Models.Api;
using System.Collections.ObjectModel;
using System.Windows.Input;
using CrossPlatform.Command;
using CrossPlatform.UI.Controls;
using Xamarin.Forms;
using QuizJeFit.Service;
using CrossPlatform.Services;
using System.Threading.Tasks;
using CrossPlatform.Event;
using QuizJeFit.View.Pages;
using QuizJeFit.Model;

namespace QuizJeFit.ViewModel
{
	public class ActivityGroupSelectionViewModel : BindableBase
	{
		/// <summary>
		/// Raised after each replacement of the group list, with null event args.
		/// </summary>
		public event EventHandler OnActivityGroupsChanged;

		private ApiActivity _activity;
		private String _userId;
		private ActivityLog _activityLog;
		/// <summary>
		/// The group that ProceedText and ShowRoute read; it is null until a non-empty list is
		/// loaded.
		/// </summary>
		private ActivityGroupViewModel _selectedActivityGroupVM;

		private bool _isLoading = false;
		public bool IsLoading
		{
			get { return _isLoading; }
			set { SetProperty (ref _isLoading, value); }
		}

		private ObservableCollection<ActivityGroupViewModel> _activityGroups;
		public ObservableCollection<ActivityGroupViewModel> ActivityGroups
		{
			get { return _activityGroups; }
			set { SetProperty (ref _activityGroups, value); }
		}

		public bool HasGroups
		{
			// False both before any list has been set and when the server returned no groups.
			get { return _activityGroups != null && _activityGroups.Count != 0; }
		}

		public bool HasNoGroups
		{
			get { return !HasGroups; }
		}

		public string ProceedText
		{
			get
			{
				if (_selectedActivityGroupVM != null)
				{
					return String.Format ("Doorgaan als lid van {0}", _selectedActivityGroupVM.ActivityGroup.Name);
				}
				return "Doorgaan ?";
			}
		}

		TRelayCommand<ActivityGroupViewModel> _selectActivityGroupCmd;
		public ICommand SelectActivityGroupCmd
		{
			get
			{
				if (_selectActivityGroupCmd == null)
				{
					// Clears the flag on the previous selection before setting it on the new one,
					// so at most one group shows as selected. ProceedText has no setter, so its
					// change is raised by hand.
					_selectActivityGroupCmd = new TRelayCommand<ActivityGroupViewModel> ((activityGroupVM) =>
						{
							if (_selectedActivityGroupVM != null)
							{
								_selectedActivityGroupVM.IsSelected = false;
							}
							_selectedActivityGroupVM = activityGroupVM;
							_selectedActivityGroupVM.IsSelected = true;
							OnPropertyChanged("ProceedText");
						});
				}
				return _selectActivityGroupCmd;
			}
		}

		TRelayCommand<object> _syncActivityGroupsCmd;
		public ICommand SyncActivityGroupsCmd
		{
			get
			{
				if (_syncActivityGroupsCmd == null)
				{
					_syncActivityGroupsCmd = new TRelayCommand<object> ((o) =>
						{
							// RetrieveActivityGroups is async void, so the command returns as soon
							// as the request starts; any failure is reported there through
							// dialogs.
							RetrieveActivityGroups();
						});
				}
				return _syncActivityGroupsCmd;
			}
		}

		TRelayCommand<object> _addActivityGroupCmd;
		public ICommand AddActivityGroupCmd
		{
			get
			{
				if (_addActivityGroupCmd == null)
				{
					// Awaits the whole prompt, including the re-prompts it makes for an empty or
					// rejected name.
					_addActivityGroupCmd = new TRelayCommand<object> (async (o) =>
						{
							await PromptForNewActivityGroupAsync();
						});
				}
				return _addActivityGroupCmd;
			}
		}

		TRelayCommand<object> _showRoute;
		public ICommand ShowRoute
		{
			get
			{
				if (_showRoute == null)
				{
					_showRoute = new TRelayCommand<object> ((o) =>
						{
							// register chosen group
							_activityLog.ActivityGroupId = _selectedActivityGroupVM == null ? 0 : _selectedActivityGroupVM.ActivityGroup.ID;
							// With no selection the log gets group id 0 and an empty name;
							// ActivityLeaderBoardViewModel treats id 0 as an individual ranking.
							_activityLog.ActivityGroupName = _selectedActivityGroupVM == null ? "": _selectedActivityGroupVM.ActivityGroup.Name;
							_activityLog.IsActivated = true;
							// Persists the updated log before navigating, so the activation is
							// saved even if the next page fails to open.
							AppRepository.Instance.SaveModel();

							// next page : route
							HomeActivityViewModel homeActivityViewModel = new HomeActivityViewModel(_activity, _activityLog);
							// The event carries the page type, its view model and the history
							// settings; the page handler of OpenContentPageEvent acts on them.
							OpenContentPageEvent openPageEvent = new OpenContentPageEvent()
							{
								ViewType = typeof(HomeActivityTabbedPage),
								ViewModel = homeActivityViewModel,
								KeepPageHistory = true,
								PagesToPopCount = 2
							};
							ServicesBus.Instance.Events [OpenContentPageEvent.ID].Dispatch (this, openPageEvent);
						});
				}
				return _showRoute;
			}
		}

		/// <summary>
		/// The constructor starts the network fetch at once through Initialize. The userId passed
		/// in is used only when posting a new group, while the fetch reads the user id from the
		/// repository.
		/// </summary>
		public ActivityGroupSelectionViewModel (ApiActivity activity, ActivityLog activityLog, String userId)
		{
			_activity = activity;
			_activityLog = activityLog;
			_userId = userId;
			Initialize();
		}

		private void Initialize()
		{
			// The handler removes itself on the first unbound event it receives, without checking
			// which view model was unbound.
			ServicesBus.Instance.Events [ViewModelUnboundEvent.ID].OnEvent += OnViewModelUnboundEvent;
			RetrieveActivityGroups();
		}

		void OnViewModelUnboundEvent (object sender, CrossPlatform.Services.ServiceEvent sEvent)
		{
			ServicesBus.Instance.Events [ViewModelUnboundEvent.ID].OnEvent -= OnViewModelUnboundEvent;
		}

		/// <summary>
		/// Async void, so callers cannot await it. IsLoading brackets only the request. A null
		/// response is treated as an unreachable server, and a response that is not OK leaves the
		/// current list unchanged.
		/// </summary>
		private async void RetrieveActivityGroups()
		{
			IsLoading = true;
			string userId = AppRepository.Instance.Model.User.UserId;
			// get the activity groups
			string json = await ApiClient.Instance.GetStringAsync ("ApiActivity/ActivityGroups", new KeyValuePair<string, string>("userId", userId),
				new KeyValuePair<string, string>("activityId", _activity.ID.ToString()));
			// Cleared as soon as the request returns, before the response is checked or parsed.
			IsLoading = false;

			if (json != null)
			{
				// Parses the JSON text by wrapping its UTF-8 bytes in a memory stream for
				// DataContractJsonSerializer.
				var ser = new System.Runtime.Serialization.Json.DataContractJsonSerializer (typeof(ApiActivityGroupsResponse));
				System.IO.MemoryStream stream = new System.IO.MemoryStream (System.Text.Encoding.UTF8.GetBytes (json));
				ApiActivityGroupsResponse groupsResponse = (ApiActivityGroupsResponse)ser.ReadObject (stream);

				if (groupsResponse.IsOK)
				{
					// OK
					SetActivityGroups (groupsResponse.Groups);
				}
				else
				{
					ExtMessageDialog dialog = new ExtMessageDialog (
						"Er is een fout opgetreden bij het ophalen van de groepen.", "Fout", "Sluiten", null, null);
					await dialog.ShowAsync ();
				}
			}
			else
			{
				ExtMessageDialog dialog = new ExtMessageDialog (
					"De server vanwaar de groepen moeten opgehaald worden is niet bereikbaar!" +
					"\nMogelijke oorzaken: uw toestel heeft geen verbinding met het Internet of de server is tijdelijk niet bereikbaar. " +
					"Probeer dan later opnieuw.",
					"Fout", "Sluiten", null, null);
				await dialog.ShowAsync ();
			}
		}

		private void SetActivityGroups (List<ApiActivityGroup> srcGroups)
		{
			// Clears the selection before the rebuild. For example, with groups A, B and C, only A
			// is built with the first flag set to true and becomes the selection, while B and C
			// get false.
			_selectedActivityGroupVM = null;
			bool first = true;
			ObservableCollection<ActivityGroupViewModel> groups = new ObservableCollection<ActivityGroupViewModel> ();
			foreach (ApiActivityGroup group in srcGroups)
			{
				ActivityGroupViewModel activityGroupVM = new ActivityGroupViewModel (group, first);
				groups.Add (activityGroupVM);
				if (first)
				{
					_selectedActivityGroupVM = activityGroupVM;
					OnPropertyChanged ("ProceedText");
					first = false;
				}
			}
			// Assigns a whole new collection, so bindings see a single property change rather than
			// one change per added item.
			ActivityGroups = groups;

			if (OnActivityGroupsChanged != null)
			{
				OnActivityGroupsChanged (this, null);
			}

			// Both flags are computed from the collection, so their changes must be raised after
			// the assignment.
			OnPropertyChanged("HasNoGroups");
			OnPropertyChanged("HasGroups");
		}

		/// <summary>
		/// Re-prompts by calling itself recursively. Each retry nests one more await, and the outer
		/// call completes only after the innermost dialog is done.
		/// </summary>
		private async Task PromptForNewActivityGroupAsync()
		{
			NewActivityGroupViewModel vm = new NewActivityGroupViewModel (_activity, _activityLog, _userId);
			View.Dialogs.NewActivityGroupDialog dialog = new View.Dialogs.NewActivityGroupDialog
			{
				BindingContext = vm
			};
			// Any dialog result other than Primary ends the prompt without a request.
			if (await dialog.ShowAsync () == ContentDialog.ContentDialogResult.Primary)
			{
				if (String.IsNullOrEmpty (vm.Name) == false)
				{
					IsLoading = true;
					// The name is sent unchanged, so a name made only of whitespace passes the
					// empty check.
					PostResult result = await ApiClient.Instance.PostAsync ("ApiActivity/NewActivityGroup", new KeyValuePair<string, string> ("userId", _userId),
						new KeyValuePair<string, string> ("activityId", _activity.ID.ToString()),
						new KeyValuePair<string, string> ("name", vm.Name));
					IsLoading = false;

					if (result.IsOK)
					{
						// deserialize result
						try
						{
							var ser = new System.Runtime.Serialization.Json.DataContractJsonSerializer (typeof(ApiNewActivityGroupResponse));
							System.IO.MemoryStream stream = new System.IO.MemoryStream (System.Text.Encoding.UTF8.GetBytes (result.JsonResult));
							ApiNewActivityGroupResponse newActivityGroupResponse = (ApiNewActivityGroupResponse)ser.ReadObject (stream);

							// now set the activity groups if everything is OK
							if (newActivityGroupResponse.Result == ApiNewActivityGroupResult.OK)
							{
								SetActivityGroups (newActivityGroupResponse.Groups);
							}
							else
							{
								ExtMessageDialog dlg = new ExtMessageDialog (
									"De voorgestelde naam bestaat al. Je moet een unieke naam opgeven.",
									"Fout", "Opnieuw", null, null);
								await dlg.ShowAsync ();

								await PromptForNewActivityGroupAsync ();
							}
						}
						catch (Exception)
						{
							// ignore
						}
					}
					else
					{
						// A post that is not OK shows an error and closes, with no retry.
						ExtMessageDialog dlg = new ExtMessageDialog (
							"Er is een fout opgetreden bij het doorsturen van de aanvraag. Mogelijk is de activiteit verwijderd op de server.",
							"Fout", "Sluiten", null, null);
						await dlg.ShowAsync ();
					}
				}
				else
				{
					// An empty or null name shows an error and opens the dialog again.
					ExtMessageDialog dlg = new ExtMessageDialog (
						"Je moet een naam opgeven.",
						"Fout", "Opnieuw", null, null);
					await dlg.ShowAsync ();

					await PromptForNewActivityGroupAsync ();
				}
			}
		}
	}
}
