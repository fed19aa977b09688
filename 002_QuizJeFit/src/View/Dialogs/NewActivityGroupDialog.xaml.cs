/*
 * Code-behind for a content dialog whose XAML is compiled at build time; the constructor only
 * loads that markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CrossPlatform.UI.Controls;

namespace QuizJeFit.View.Dialogs
{
	[XamlCompilationAttribute(XamlCompilationOptions.Compile)]
	public partial class NewActivityGroupDialog : ContentDialog
	{
		public NewActivityGroupDialog()
		{
			InitializeComponent ();
		}
	}
}
