using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace CrossPlatform.UI.Controls
{
}
