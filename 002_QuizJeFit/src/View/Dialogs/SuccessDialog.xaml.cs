/*
 * Code-behind for a ContentDialog whose layout comes from XAML compiled at build time.
 */
using CrossPlatform.UI.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuizJeFit.View.Dialogs
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SuccessDialog : ContentDialog
	{
		public SuccessDialog()
		{
			// Builds the XAML-defined content, so named elements exist only after this call.
			this.InitializeComponent();
		}
	}
}
