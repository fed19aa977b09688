/*
 * Makes an Image behave as a button through a touch effect: on press it shrinks to 0.8 scale over
 * 50 ms, and on release it grows back, runs Command with CommandParameter and raises Clicked.
 * Setting AnimationType to the scale value starts an endless 1-to-2 scale animation committed on
 * the parent, and any touch stops that animation. Because the animation needs an IAnimatable
 * parent, it is applied again each time the parent is set.
 */
using System;
using System.Windows.Input;
using CrossPlatform.UI.Effects;
using Xamarin.Forms;

namespace CrossPlatform.UI.Controls
{
    public class ImageButton : Image
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create<ImageButton, ICommand>(p => p.Command, null);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create<ImageButton, object>(p => p.CommandParameter, null);
        public event EventHandler Clicked;
        /// <summary>
        /// The running looping animation, or null; both the touch handler and
        /// HandleSetAnimationType use it to decide whether to abort.
        /// </summary>
        private Animation _animation;
        private string _buttonAnimationName;

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public static readonly BindableProperty AnimationTypeProperty = BindableProperty.Create(
            propertyName: "AnimationType",
            returnType: typeof(int),
            declaringType: typeof(ImageButton),
            defaultValue: 0,
            propertyChanged: OnAnimationTypeChanged);

        public int AnimationType
        {
            get { return (int)GetValue(AnimationTypeProperty); }
            set { SetValue(AnimationTypeProperty, value); }
        }

        public static void OnAnimationTypeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as ImageButton)?.HandleSetAnimationType();
        }

        public ImageButton()
        {
            var touchEffect = new TouchEffect();
            // Capture is turned on in the touch effect, whose TouchAction events drive the whole
            // press and release sequence.
            touchEffect.Capture = true;
            touchEffect.TouchAction += OnTouchEffectTouchAction;
            Effects.Add(touchEffect);
        }

        /// <summary>
        /// Any exception is caught here because an exception leaving an async void handler would
        /// not reach a caller.
        /// </summary>
        async void OnTouchEffectTouchAction(object sender, TouchActionEventArgs args)
        {
            try
            {
                if (args == null)
                    return;

                // Touching stops the looping scale, and it stays stopped until AnimationType
                // changes or the parent is set again.
                if (_animation != null)
                {
                    (Parent as IAnimatable)?.AbortAnimation(_buttonAnimationName);
                    _animation = null;
                }

                switch (args.Type)
                {
                    case TouchActionType.Pressed:
                        // The anchor is set before scaling, so the shrink is centered on this
                        // point.
                        AnchorX = 0.48;
                        AnchorY = 0.48;
                        await this.ScaleTo(0.8, 50, Easing.Linear);
                        break;

                    case TouchActionType.Released:
                        // Command and Clicked run only after the grow-back animation has finished.
                        await this.ScaleTo(1, 50, Easing.Linear);
                        if (this.Command != null)
                        {
                            this.Command.Execute(CommandParameter);
                        }
                        Clicked?.Invoke(this, new EventArgs());
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            this.HandleSetAnimationType();
        }

        /// <summary>
        /// Without an IAnimatable parent nothing happens; OnParentSet calls this again once a
        /// parent exists.
        /// </summary>
        private void HandleSetAnimationType()
        {
            var parent = Parent as IAnimatable;
            if (parent != null)
            {
                switch (this.AnimationType)
                {
                    case (int)ImageButtonAnimationType.AnimationNone:
                        if (_animation != null)
                        {
                            parent.AbortAnimation(_buttonAnimationName);
                            _animation = null;
                        }
                        break;
                    // repeatedly scales up to twice the size
                    case (int)ImageButtonAnimationType.AnimationScale:
                        this.animateScale();
                        break;
                }
            }
        }

        void animateScale()
        {
            var parent = Parent as IAnimatable;
            if (_animation == null)
            {
                // Adding Id makes the name unique to this button, so aborting by name stops only
                // its own animation.
                _buttonAnimationName = "ImageButtonAnimation" + Id;
                _animation = new Animation(
                    (v) => this.Scale = v,
                    1,
                    2);
            }

            // Rate 16 ms, length 1000 ms, and a repeat callback that always returns true, so it
            // loops until aborted by name.
            _animation.Commit(parent, _buttonAnimationName, 16, 1000, Easing.Linear, null, () => true);
        }
    }
}
