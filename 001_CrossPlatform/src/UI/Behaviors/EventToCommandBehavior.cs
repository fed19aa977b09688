/*
 * Runs Command when the event EventName of the element it is attached to is raised. The event's
 * arguments are passed through Converter when one is set (MorePage turns the ListView's
 * ItemSelected arguments into the selected item this way), and the command runs only when
 * CanExecute allows it.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace CrossPlatform.UI.Behaviors
{
    internal class EventToCommandBehavior : BehaviorBase<View>
    {
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior), null);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior), null);
        public static readonly BindableProperty ConverterProperty = BindableProperty.Create(nameof(Converter), typeof(IValueConverter), typeof(EventToCommandBehavior), null);

        EventInfo _eventInfo;
        Delegate _eventHandler;

        public string EventName
        {
            get { return (string)GetValue(EventNameProperty); }
            set { SetValue(EventNameProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public IValueConverter Converter
        {
            get { return (IValueConverter)GetValue(ConverterProperty); }
            set { SetValue(ConverterProperty, value); }
        }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);

            _eventInfo = bindable.GetType().GetRuntimeEvent(EventName);
            MethodInfo handler = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent));
            _eventHandler = handler.CreateDelegate(_eventInfo.EventHandlerType, this);
            _eventInfo.AddEventHandler(bindable, _eventHandler);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            _eventInfo.RemoveEventHandler(bindable, _eventHandler);
            base.OnDetachingFrom(bindable);
        }

        void OnEvent(object sender, object eventArgs)
        {
            object parameter = Converter != null ? Converter.Convert(eventArgs, typeof(object), null, CultureInfo.CurrentUICulture) : eventArgs;
            if (Command != null && Command.CanExecute(parameter))
            {
                Command.Execute(parameter);
            }
        }
    }
}
