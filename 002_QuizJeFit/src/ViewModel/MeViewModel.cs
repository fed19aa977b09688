/*
 * Exposes the repository's current user to a profile view, with flags for the account type, and
 * offers commands to log out or delete the account. Deregistration first asks for confirmation.
 * For email accounts it also requires a non-empty password, and then it passes the account type,
 * the user id and the password to DeRegisterHelper.
 */
using System;
using QuizJeFit.Model;
using CrossPlatform.ComponentModel;
using System.Windows.Input;
using CrossPlatform.Command;
using QuizJeFit.Service;
using CrossPlatform.Event;
using CrossPlatform.Services;
using QuizJeFit.Helpers;
using CrossPlatform.UI.Controls;
using Xamarin.Forms;
using QuizJeFit.View.Dialogs;

namespace QuizJeFit.ViewModel
{
	public class MeViewModel : BindableBase
	{
		public User User
		{
			// Read from the repository on each get; this class raises no change when the stored
			// user is replaced.
			get { return AppRepository.Instance.Model.User; }
		}

		public bool IsFacebookAccount
		{
			get { return User.AccountType == User.UserAccountType.FacebookAccount; }
		}

		/// <summary>
		/// Every account type other than Facebook counts as email here.
		/// </summary>
		public bool IsEmailAccount
		{
			get { return IsFacebookAccount == false; }
		}

		TRelayCommand<object> _logoutCmd;
		public ICommand LogoutCmd
		{
			get
			{
				if (_logoutCmd == null)
				{
					_logoutCmd = new TRelayCommand<object>((o) =>
					{
						LogoutHelper.Logout (this);
					});
				}
				return _logoutCmd;
			}
		}

		TRelayCommand<object> _deRegisterCmd;
		public ICommand DeRegisterCmd
		{
			get
			{
				if (_deRegisterCmd == null)
				{
					_deRegisterCmd = new TRelayCommand<object> (async (o) =>
						{
							// confirm
							ExtMessageDialog dlg = new ExtMessageDialog ("Als je het account verwijdert worden al je gegevens op de QuizJeFit server " +
								"verwijderd en ook alle gedownloade routes in de app. Ben je zeker dat je het account wil verwijderen?",
								"Account verwijderen", "Verwijderen", "Annuleren", null);
							// Cancelling the confirmation ends the command with nothing changed.
							if (await dlg.ShowAsync () == ContentDialog.ContentDialogResult.Primary)
							{
								string password = null;
								bool proceed = true;
								// Only email accounts need a password; other account types go
								// ahead with a null password.
								if (User.AccountType == User.UserAccountType.EmailAccount)
								{
									// prompt for password
									proceed = false;
									PasswordEntryViewModel vm = new PasswordEntryViewModel ();
									PasswordEntryDialog pwDialog = new PasswordEntryDialog ()
									{
										BindingContext = vm
									};
									bool getPassword = true;
									// Reuses the same dialog and view model on each pass. An empty
									// password shows an error and loops, and any result other than
									// Primary leaves proceed false, which ends the loop and skips
									// deregistration.
									while (getPassword)
									{
										getPassword = false;
										var result = await pwDialog.ShowAsync ();
										if (result == ContentDialog.ContentDialogResult.Primary)
										{
											if (String.IsNullOrEmpty (vm.Password) == false)
											{
												password = vm.Password;
												proceed = true;
											}
											else
											{
												ExtMessageDialog errDlg = new ExtMessageDialog ("Je moet een wachtwoord ingeven",
													"Foutief wachtwoord", "Opnieuw", null, null);
												await errDlg.ShowAsync ();
												getPassword = true;
											}
										}
									}
								}
								if (proceed)
								{
									DeRegisterHelper.DeRegisterUser (this, User.AccountType, User.UserId, password);
								}
							}
						});
				}
				return _deRegisterCmd;
			}
		}
	}
}
