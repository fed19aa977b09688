/*
 * Code-behind for a dialog whose content is declared in XAML, compiled ahead of time rather than
 * parsed at runtime.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CrossPlatform;
using CrossPlatform.UI;
using CrossPlatform.UI.Controls;
using QuizJeFit;
using QuizJeFit.View;
using QuizJeFit.View.Dialogs;

namespace QuizJeFit.View.Dialogs
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FaultDialog : ContentDialog
	{
		public FaultDialog ()
		{
			// Builds the controls from the paired XAML; any x:Name fields stay null until this
			// call.
			InitializeComponent ();
		}
	}
}
