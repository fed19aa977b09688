/*
 * Image that runs a looping scale or Y-rotation animation on its parent, chosen by the integer
 * AnimationType. A change of AnimationType and attaching to a parent both call
 * HandleSetAnimationType, which starts or aborts an animation committed on the parent under a
 * single name. Each cycle that finishes without being aborted rebuilds and recommits itself. The
 * rotation loop also reports its phases through SubAnimationStartedCommand.
 */
using Xamarin.Forms;
using System.Windows.Input;

namespace CrossPlatform.UI.Controls
{
	public class AnimatedImage : Image
	{
		Animation _animation;
		string _animationName;
		double _yStart;
		/// <summary>
		/// Target angle of the current rotation cycle; together with _yStart it alternates between
		/// 0→180 and 180→360.
		/// </summary>
		double _yEnd = 180;

		public static readonly BindableProperty AnimationTypeProperty = BindableProperty.Create(
			nameof(AnimationType),
			typeof(int),
			typeof(AnimatedImage),
			defaultValue: 0,
			propertyChanged: OnAnimationTypeChanged);

		public int AnimationType
		{
			get { return (int)GetValue(AnimationTypeProperty); }
			set { SetValue(AnimationTypeProperty, value); }
		}

		public static void OnAnimationTypeChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var self = bindable as AnimatedImage;
			if (self != null)
			{
				self.HandleSetAnimationType();
			}
		}

		public static readonly BindableProperty SubAnimationStartedCommandProperty = BindableProperty.Create(
			nameof(SubAnimationStartedCommand),
			typeof(ICommand),
			typeof(AnimatedImage),
			null);

		public ICommand SubAnimationStartedCommand
		{
			get { return (ICommand)GetValue(SubAnimationStartedCommandProperty); }
			set { SetValue(SubAnimationStartedCommandProperty, value); }
		}

		public AnimatedImage()
		{
		}

		protected override void OnParentSet()
		{
			base.OnParentSet();
            HandleSetAnimationType();
		}

		private void HandleSetAnimationType()
		{
			// Animations are committed on the parent, so nothing starts or stops until Parent is
			// set and is IAnimatable; AnimationType values other than the three cases below are
			// ignored.
			var parent = Parent as IAnimatable;
			if (parent != null)
			{
				switch(AnimationType)
				{
					case (int)AnimatedImageAnimationType.AnimationNone:
						if(_animation != null)
						{
							parent.AbortAnimation(_animationName);
						}
						break;

					case (int)AnimatedImageAnimationType.AnimationScale:
                        animateScale();
						break;

					case (int)AnimatedImageAnimationType.AnimationRotateY:
                        animateRotationY();
						break;
				}
			}
		}

		private void animateScale()
		{
			var parent = Parent as IAnimatable;

			if (_animation == null)
			{
				_animationName = "ImageAnimation";

    			_animation = new Animation();
                // Over the 8000 ms commit below, Scale goes from 1 to 2 in the first 4000 ms and
                // back to 1 in the last 4000 ms.
                _animation.Add(0.0, 0.5, new Animation(p => Scale = p, 1.0, 2.0));
                _animation.Add(0.5, 1.0, new Animation(p => Scale = p, 2.0, 1.0));
			}

            _animation.Commit(parent, _animationName, 16, 8000, Easing.Linear, (v, c) =>
            {
                // an aborted animation (AnimationType 0) is not restarted
                if (c) return;

                // restart animation
                _animation = null;

                // start a new one
                animateScale();
            });
		}

		private void animateRotationY()
		{
			var parent = Parent as IAnimatable;

			if (_animation == null)
			{
				_animationName = "ImageAnimation";

    			_animation = new Animation();
                // The first half (1000 of the 2000 ms) turns RotationY from _yStart to _yEnd and
                // then executes the command with 1; the empty second half holds the angle.
                _animation.Add(0.0, 0.5, new Animation(
					p => RotationY = p,
					_yStart,
					_yEnd,
					null,
					() =>
					{
						if(SubAnimationStartedCommand != null)
						{
							SubAnimationStartedCommand.Execute(1);
						}
					}));
				_animation.Add(0.5, 1.0, new Animation());
			}

			if(SubAnimationStartedCommand != null)
			{
				SubAnimationStartedCommand.Execute(0);
			}

            _animation.Commit(parent, _animationName, 16, 2000, Easing.Linear, (v, c) =>
            {
                // an aborted animation (AnimationType 0) is not restarted
                if (c) return;

                // restart animation
                _animation = null;

				// Trace: cycle 1 runs 0→180 and the fields become 180/360, so cycle 2 runs 180→360
				// and they return to 0/180.
				_yStart = _yStart == 0 ? 180 : 0;
				_yEnd = _yEnd == 180 ? 360 : 180;

                // start a new one
                animateRotationY();
            });
		}
	}
}
