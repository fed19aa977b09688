/*
 * Signature of handlers called when a repeater view adds an item.
 */
using Xamarin.Forms;

namespace CrossPlatform.UI.Controls
{
    public delegate void RepeaterViewItemAddedEventHandler(object sender, RepeaterViewItemAddedEventArgs args);
}
