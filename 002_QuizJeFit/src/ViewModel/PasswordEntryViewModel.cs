/*
 * Bindable holder for the password typed into the password entry dialog; MeViewModel reads
 * Password after that dialog closes with the Primary result.
 */
using QuizJeFit.Model;
using CrossPlatform.ComponentModel;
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
	public class PasswordEntryViewModel : BindableBase
	{
		private string _password;
		public string Password
		{
			get { return _password; }
			set { SetProperty (ref _password, value); }
		}
	}
}
