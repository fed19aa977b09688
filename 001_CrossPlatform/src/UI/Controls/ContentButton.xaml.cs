/*
 * A tappable view with a border layout wrapped around a content layout. While a touch is held it
 * switches to selected colours. When the touch ends in place, it runs Command and then raises
 * Clicked. Touches arrive from a TouchEffect added in the constructor, and its handler acts as a
 * small state machine driven by _isPressed and the press position. The colours in effect at press
 * time are saved, then restored on release, on drifting away or on cancel. Content is placed by
 * assigning View, which copies the border and padding settings into the inner layouts at that
 * moment.
 */
using CrossPlatform.UI.Effects;
using System;
using System.Diagnostics;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CrossPlatform.UI.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContentButton : ContentView
    {
        public event EventHandler Clicked;
        public event EventHandler Pressed;
        public event EventHandler Released;

        /// <summary>
        /// Executed on a completed tap before Clicked is raised, with CommandParameter as its
        /// argument.
        /// </summary>
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(propertyName: "Command",
                returnType: typeof(ICommand),
                declaringType: typeof(ContentButton),
                defaultValue: null,
                defaultBindingMode: BindingMode.OneWay);
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(
            propertyName: "CommandParameter",
            returnType: typeof(object),
            declaringType: typeof(ContentButton),
            defaultValue: null);
        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public static readonly BindableProperty ForegroundColorProperty = BindableProperty.Create(
            propertyName: "ForegroundColor",
            returnType: typeof(Color),
            declaringType: typeof(ContentButton),
            defaultValue: Color.Black);
        public Color ForegroundColor
        {
            get { return (Color)GetValue(ForegroundColorProperty); }
            set { SetValue(ForegroundColorProperty, value); }
        }

        /// <summary>
        /// Swapped in as ForegroundColor while pressed.
        /// </summary>
        public static readonly BindableProperty SelectedForegroundColorProperty = BindableProperty.Create(
            propertyName: "SelectedForegroundColor",
            returnType: typeof(Color),
            declaringType: typeof(ContentButton),
            defaultValue: Color.White);
        public Color SelectedForegroundColor
        {
            get { return (Color)GetValue(SelectedForegroundColorProperty); }
            set { SetValue(SelectedForegroundColorProperty, value); }
        }

        public static readonly BindableProperty SelectedBackgroundColorProperty = BindableProperty.Create(
            propertyName: "SelectedBackgroundColor",
            returnType: typeof(Color),
            declaringType: typeof(ContentButton),
            defaultValue: Color.FromRgb(230, 230, 230));
        public Color SelectedBackgroundColor
        {
            get { return (Color)GetValue(SelectedBackgroundColorProperty); }
            set { SetValue(SelectedBackgroundColorProperty, value); }
        }

        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(
            propertyName: "BorderColor",
            returnType: typeof(Color),
            declaringType: typeof(ContentButton),
            defaultValue: Color.Black);
        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public static readonly BindableProperty SelectedBorderColorProperty = BindableProperty.Create(
            propertyName: "SelectedBorderColor",
            returnType: typeof(Color),
            declaringType: typeof(ContentButton),
            defaultValue: Color.FromRgb(211, 211, 211));
        public Color SelectedBorderColor
        {
            get { return (Color)GetValue(SelectedBorderColorProperty); }
            set { SetValue(SelectedBorderColorProperty, value); }
        }

        public static readonly BindableProperty BorderThicknessProperty = BindableProperty.Create(
            propertyName: "BorderThickness",
            returnType: typeof(Thickness),
            declaringType: typeof(ContentButton),
            defaultValue: new Thickness());
        public Thickness BorderThickness
        {
            get { return (Thickness)GetValue(BorderThicknessProperty); }
            set { SetValue(BorderThicknessProperty, value); }
        }

        /// <summary>
        /// Assigning View calls ViewAssigned through OnViewChanged, which inserts the view into
        /// ContentLayout.
        /// </summary>
        public static readonly BindableProperty ViewProperty = BindableProperty.Create(
            propertyName: "View",
            returnType: typeof(View),
            declaringType: typeof(ContentButton),
            defaultValue: new ContentView(),
            propertyChanged: OnViewChanged);
        public View View
        {
            get { return (View)GetValue(ViewProperty); }
            set { SetValue(ViewProperty, value); }
        }

        public static void OnViewChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ContentButton cBttn)
            {
                cBttn.ViewAssigned();
            }
        }

        /// <summary>
        /// Background colour saved at press time and restored when the press ends.
        /// </summary>
        private Color _bgColor;
        /// <summary>
        /// Foreground colour saved at press time and restored when the press ends.
        /// </summary>
        private Color _fgColor;
        /// <summary>
        /// Where the touch went down; a later move is measured against it for the 10-unit drift
        /// check.
        /// </summary>
        private Point _pressedPosition;
        /// <summary>
        /// This is true from Pressed until a release, a cancel or a drift ends the press. Release
        /// and cancel do nothing while it is false.
        /// </summary>
        private bool _isPressed;

        public ContentButton()
        {
            InitializeComponent();
            Effects.Add(new TouchEffect
            {
                Capture = true
            });
            ((TouchEffect)Effects[0]).TouchAction += OnTouchEffectTouchAction;
        }

        /// <summary>
        /// Copies BorderThickness, BorderColor, BackgroundColor and Padding into the layouts once,
        /// so later changes to them are not reflected. The button's own Padding is moved onto
        /// ContentLayout and then zeroed, so the spacing applies inside the border. View is
        /// inserted first among ContentLayout's children.
        /// </summary>
        private void ViewAssigned()
        {
            BorderLayout.Padding = BorderThickness;
            BorderLayout.BackgroundColor = BorderColor;
            ContentLayout.BackgroundColor = BackgroundColor;
            ContentLayout.Padding = Padding;
            Padding = new Thickness();
            ContentLayout.Children.Insert(0, View);
        }

        private void OnTouchEffectTouchAction(object sender, TouchActionEventArgs args)
        {
            try
            {
                // A null args gives a null type, which matches no case, so nothing happens.
                switch (args?.Type)
                {
                    case TouchActionType.Moved:
                        {
                            if (_isPressed)
                            {
                                // For example, a press at (50,50) followed by a move to (61,50)
                                // differs by 11 in X and ends the press. A move to (60,50) differs
                                // by exactly 10 and keeps it.
                                if (Math.Abs(_pressedPosition.X - args.Location.X) > 10 ||
                                   Math.Abs(_pressedPosition.Y - args.Location.Y) > 10)
                                {
                                    _isPressed = false;
                                    BorderLayout.BackgroundColor = BorderColor;
                                    ContentLayout.BackgroundColor = BackgroundColor = _bgColor;
                                    ForegroundColor = _fgColor;
                                    // A drift raises Released, not Clicked, and because _isPressed
                                    // is now false the eventual lift does nothing.
                                    Released?.Invoke(this, new EventArgs());
                                }
                            }
                        }
                        break;
                    case TouchActionType.Pressed:
                        {
                            _isPressed = true;
                            _pressedPosition = args.Location;

                            // The current colours are saved before the selected ones overwrite
                            // them.
                            _bgColor = BackgroundColor;
                            _fgColor = ForegroundColor;

                            BorderLayout.BackgroundColor = SelectedBorderColor;
                            // The chained assignment sets both the inner layout and the view's own
                            // BackgroundColor, so the saved value is restored later in both
                            // places.
                            ContentLayout.BackgroundColor = BackgroundColor = SelectedBackgroundColor;
                            ForegroundColor = SelectedForegroundColor;
                            Pressed?.Invoke(this, new EventArgs());
                        }
                        break;
                    case TouchActionType.Released:
                        {
                            if (_isPressed)
                            {
                                _isPressed = false;
                                BorderLayout.BackgroundColor = BorderColor;
                                ContentLayout.BackgroundColor = BackgroundColor = _bgColor;
                                ForegroundColor = _fgColor;
                                // Command runs without checking CanExecute, and it runs before
                                // Clicked subscribers are notified.
                                if (Command != null)
                                {
                                    Command.Execute(CommandParameter);
                                }
                                Clicked?.Invoke(this, new EventArgs());
                            }
                        }
                        break;
                    case TouchActionType.Cancelled:
                        {
                            if (_isPressed)
                            {
                                _isPressed = false;
                                BorderLayout.BackgroundColor = BorderColor;
                                ContentLayout.BackgroundColor = BackgroundColor = _bgColor;
                                ForegroundColor = _fgColor;
                                Released?.Invoke(this, new EventArgs());
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown by a Command or an event subscriber, is only
                // written to debug output. _isPressed and the colours may already have been reset
                // when that happens.
                Debug.WriteLine(ex.Message);
            }
        }
    }
}
