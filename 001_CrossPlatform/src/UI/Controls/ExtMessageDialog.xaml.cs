/*
 * Content dialog that shows a message, a title and one or two buttons; the message label takes its
 * colour and font size from two bindable properties whose defaults are #606060 and 14.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CrossPlatform.UI.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ExtMessageDialog : ContentDialog
	{
		public static readonly BindableProperty MessageTextColorProperty = BindableProperty.Create(
			propertyName: nameof(MessageTextColor), 
			returnType: typeof(Color), 
			declaringType: typeof(ContentDialog), 
			defaultValue: Color.FromHex("#606060"));

		public Color MessageTextColor
		{
			get { return (Color)GetValue(MessageTextColorProperty); }
			set { SetValue(MessageTextColorProperty, value); } 
		}

		public static readonly BindableProperty MessageTextFontSizeProperty = BindableProperty.Create(
			propertyName: nameof(MessageTextFontSize),
			returnType: typeof(double),
			declaringType: typeof(ContentDialog), 
			defaultValue: 14.0); 

		public double MessageTextFontSize
		{
			get { return (double)GetValue(MessageTextFontSizeProperty); }
			set { SetValue(MessageTextFontSizeProperty, value); } 
		}

		public ExtMessageDialog(string message, 
			string title,
			string primaryButtonText,
			string secondaryButtonText = null,
			Style dialogStyle = null)
		{
			// Style is applied before the property reads below, so any dialogStyle setters for
			// MessageTextColor or MessageTextFontSize are already in effect when they are copied
			// onto MessageText.
			Style = dialogStyle;

			InitializeComponent();
			MessageText.Text = message;
			MessageText.TextColor = MessageTextColor;
			MessageText.FontSize = MessageTextFontSize;
			Title = title;

			PrimaryButtonText = primaryButtonText;
			// A null secondaryButtonText is passed straight through to SecondaryButtonText.
			SecondaryButtonText = secondaryButtonText;
		}
	}
}
