/*
 * Binds the message list to the given view model. Tapping a picture dispatches an open-page event
 * that shows the picture's source in a new image page with history kept and the navigation bar
 * hidden.
 */
using CrossPlatform.Event;
using CrossPlatform.Services;
using CrossPlatform.UI.Pages;
using CrossPlatform.ViewModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuizJeFit.View.Pages
{
	public partial class UserMessagesPage : ContentPage
	{
		public UserMessagesPage (object viewModel)
		{
			BindingContext = viewModel;
			InitializeComponent ();
		}

		private void OnPictureTapped (object sender, EventArgs args)
		{
			// The handler expects to be attached to an Image; any other sender throws on this
			// cast.
			Image image = (Image)sender;
			ShowImageViewModel model = new ShowImageViewModel () { PictureSource = image.Source, Title = "Foto" };
			OpenContentPageEvent sEvent = new OpenContentPageEvent () { ViewType = typeof (ShowImagePage), ViewModel = model, KeepPageHistory = true, HideNavigationBar = true };
			ServicesBus.Instance.Events [OpenContentPageEvent.ID].Dispatch (this, sEvent, null);
		}
	}
}
