/*
 * Code-behind for a dialog whose XAML is compiled at build time and loaded on construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuizJeFit.View.Dialogs {
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class PasswordEntryDialog
  {
    public PasswordEntryDialog () {
      // Builds the controls declared in the paired XAML.
      InitializeComponent ();
    }
  }
}
