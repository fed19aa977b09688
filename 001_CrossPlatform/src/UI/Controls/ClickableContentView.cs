/*
 * Turns raw touch events into clicks for any content placed inside it. The constructor attaches a
 * capturing TouchEffect, and its handler dims the background and foreground while a finger is
 * down, then restores them on release or cancel. It runs the bound Command with its parameter and
 * raises Clicked only when the touch ends inside the view. The fields _bgColor, _fgColor and
 * _isEntered carry state from the Pressed event to the later Released or Cancelled event, so the
 * restore step reads colors saved by an earlier press. Bindable properties let Command,
 * CommandParameter and the colors be set from XAML or bindings.
 */
namespace CrossPlatform.UI.Controls
{
    using System;
    using System.Windows.Input;
    using CrossPlatform.UI.Effects;
    using Xamarin.Forms;

    public class ClickableContentView : ContentView
    {
        /// <summary>
        /// Executed by the touch handler on every completed click, before Clicked is raised.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            propertyName: "Command",
            returnType: typeof(ICommand),
            declaringType: typeof(ClickableContentView),
            defaultValue: default(ICommand));

        public ICommand Command
        {
            get { return (ICommand)this.GetValue(CommandProperty); }
            set { this.SetValue(CommandProperty, value); }
        }

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(
            propertyName: "CommandParameter",
            returnType: typeof(object),
            declaringType: typeof(ClickableContentView),
            defaultValue: default(object));

        public object CommandParameter
        {
            get { return this.GetValue(CommandParameterProperty); }
            set { this.SetValue(CommandParameterProperty, value); }
        }

        /// <summary>
        /// The touch handler dims this value while pressed and restores it on release.
        /// </summary>
        public static readonly BindableProperty ForegroundColorProperty = BindableProperty.Create(
            propertyName: "ForegroundColor",
            returnType: typeof(Color),
            declaringType: typeof(ClickableContentView),
            defaultValue: Color.Black);

        public Color ForegroundColor
        {
            get { return (Color)this.GetValue(ForegroundColorProperty); }
            set { this.SetValue(ForegroundColorProperty, value); }
        }

        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(
            propertyName: "BorderColor",
            returnType: typeof(Color),
            declaringType: typeof(ClickableContentView),
            defaultValue: Color.Black);

        public Color BorderColor
        {
            get { return (Color)this.GetValue(BorderColorProperty); }
            set { this.SetValue(BorderColorProperty, value); }
        }

        public static readonly BindableProperty BorderThicknessProperty = BindableProperty.Create(
           propertyName: "BorderThickness",
           returnType: typeof(Thickness),
           declaringType: typeof(ClickableContentView),
           defaultValue: new Thickness());

        public Thickness BorderThickness
        {
            get { return (Thickness)this.GetValue(BorderThicknessProperty); }
            set { this.SetValue(BorderThicknessProperty, value); }
        }

        /// <summary>
        /// Colors saved at Pressed and written back at Released or Cancelled.
        /// </summary>
        Color _bgColor;
        Color _fgColor;

        /// <summary>
        /// True while the touch is over the view. It is set by Pressed and Entered and cleared by
        /// Exited, and it decides whether a release counts as a click.
        /// </summary>
        bool _isEntered;

        public event EventHandler Clicked;

        public ClickableContentView()
        {
            var touchEffect = new TouchEffect();
            touchEffect.Capture = true;
            // The handler is subscribed before the effect is added, so no event reaches the view
            // without it.
            touchEffect.TouchAction += OnTouchEffectTouchAction;
            this.Effects.Add(touchEffect);
        }

        void OnTouchEffectTouchAction(object sender, TouchActionEventArgs args)
        {
            try
            {
                // A null args gives a null type that matches no case, so the event is ignored.
                switch (args?.Type)
                {
                    case TouchActionType.Entered:
                        _isEntered = true;
                        break;

                    case TouchActionType.Exited:
                        _isEntered = false;
                        break;

                    case TouchActionType.Pressed:
                        // A press always starts over the view, so it counts as entered even
                        // without a prior Entered event.
                        _isEntered = true;
                        // Current colors are saved before they are overwritten, so the release can
                        // put back whatever was set before the press.
                        this._bgColor = this.BackgroundColor;
                        // The color arguments are 0-255 values: 200,200,200 is a light grey, and
                        // an alpha of 64 is about 25% opacity (64/255).
                        this.BackgroundColor = Color.FromRgba(200, 200, 200, 64);
                        this._fgColor = this.ForegroundColor;
                        // A mid grey at an alpha of 100, about 39% opacity.
                        this.ForegroundColor = Color.FromRgba(100, 100, 100, 100);
                        break;

                    case TouchActionType.Released:
                    case TouchActionType.Cancelled:
                        // Colors are restored before the click test, so a cancelled touch or one
                        // lifted outside still loses its pressed look.
                        this.BackgroundColor = this._bgColor;
                        this.ForegroundColor = this._fgColor;

                        // A cancelled touch, or one lifted outside the view, is no click
                        if (args.Type == TouchActionType.Cancelled || !_isEntered)
                            break;

                        // With no command bound, only the Clicked event fires.
                        if (this.Command != null)
                        {
                            this.Command.Execute(this.CommandParameter);
                        }

                        if (Clicked != null)
                        {
                            Clicked(this, new EventArgs());
                        }

                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            var bgColor = this.BackgroundColor;
            this.BackgroundColor = Color.FromRgba(200, 200, 200, 64);
            await System.Threading.Tasks.Task.Delay(200);
            this.BackgroundColor = bgColor;

            if (this.Command != null)
            {
                this.Command.Execute(this.CommandParameter);
            }

            if (Clicked != null)
            {
                Clicked(this, new EventArgs());
            }
        }
    }
}
