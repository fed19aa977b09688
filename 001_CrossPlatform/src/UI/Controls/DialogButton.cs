/*
 * A Button subtype that adds no behaviour of its own.
 */
using Xamarin.Forms;

namespace CrossPlatform.UI.Controls
{
    public class DialogButton : Button
    {
        public DialogButton()
        { }
    }
}
