using Xamarin.Forms;

namespace CrossPlatform.UI.Controls
{
	public partial class ResponsiveLayout : ResponsiveLayoutBase
	{
	}
}
