/*
 * Keeps a behavior's BindingContext in step with the element it is attached to, and exposes that
 * element as AssociatedObject between attach and detach.
 */
using System;
using Xamarin.Forms;

namespace CrossPlatform.UI.Behaviors
{
    internal class BehaviorBase<T> : Behavior<T> where T : BindableObject
    {
        public T AssociatedObject { get; private set; }

        protected override void OnAttachedTo(T bindable)
        {
            base.OnAttachedTo(bindable);
            AssociatedObject = bindable;

            // Copies the context only when one is already set.
            if (bindable.BindingContext != null)
            {
                BindingContext = bindable.BindingContext;
            }

            // Later context changes flow through this handler. It is removed on detach.
            bindable.BindingContextChanged += OnBindingContextChanged;
        }

        protected override void OnDetachingFrom(T bindable)
        {
            base.OnDetachingFrom(bindable);
            bindable.BindingContextChanged -= OnBindingContextChanged;
            AssociatedObject = null;
        }

        void OnBindingContextChanged(object sender, EventArgs e)
        {
            OnBindingContextChanged();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Reads AssociatedObject, which is null after detaching.
            BindingContext = AssociatedObject.BindingContext;
        }
    }
}
