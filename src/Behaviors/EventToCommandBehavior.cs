/*
 * Binds a control's event, chosen by name, to an ICommand. OnAttachedTo finds the event by
 * reflection and subscribes a delegate built over OnEvent, and OnDetachingFrom removes that same
 * delegate. EventName is read only at attach time, so it must be set before the behavior is
 * attached; a later change has no effect.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace LorroTix.Behaviors
{
    /// <summary>
    /// Runs a command when the named event of the control is raised. The command gets
    /// CommandParameter when one is set, else the event args put through EventArgsConverter when
    /// one is set, else the event args themselves.
    /// </summary>
    public class EventToCommandBehavior : BindableBehavior<View>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior), null);

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior), null);

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior), null);

        public static readonly BindableProperty EventArgsConverterProperty =
            BindableProperty.Create(nameof(EventArgsConverter), typeof(IValueConverter), typeof(EventToCommandBehavior), null);

        /// <summary>
        /// The subscription made in OnAttachedTo is kept here so the very same delegate can be
        /// removed on detach; _handler stays null when attaching threw before subscribing.
        /// </summary>
        private Delegate _handler;
        private EventInfo _eventInfo;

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

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public IValueConverter EventArgsConverter
        {
            get { return (IValueConverter)GetValue(EventArgsConverterProperty); }
            set { SetValue(EventArgsConverterProperty, value); }
        }

        protected override void OnAttachedTo(View visualElement)
        {
            base.OnAttachedTo(visualElement);
            // The event is looked up by name on the control's own type; a name the control does
            // not have is a fault of the page.
            _eventInfo = visualElement.GetType().GetRuntimeEvent(EventName);
            if (_eventInfo == null)
            {
                throw new ArgumentException($"EventToCommandBehavior: {visualElement.GetType().Name} has no event {EventName}");
            }
            // GetDeclaredMethod also finds the private OnEvent. Because its parameters are
            // (object, object), CreateDelegate can bind it to any handler type whose parameters
            // are reference types, for example EventHandler<TextChangedEventArgs>.
            var method = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent));
            _handler = method.CreateDelegate(_eventInfo.EventHandlerType, this);
            _eventInfo.AddEventHandler(visualElement, _handler);
        }

        protected override void OnDetachingFrom(View view)
        {
            if (_handler != null)
            {
                // Removal needs the delegate instance that was added; a newly built one would not
                // match.
                _eventInfo.RemoveEventHandler(view, _handler);
                _handler = null;
            }
            base.OnDetachingFrom(view);
        }

        private void OnEvent(object sender, object eventArgs)
        {
            // With no command bound the event is ignored; the command may arrive later through a
            // binding.
            if (Command == null)
            {
                return;
            }
            object parameter;
            // A non-null CommandParameter wins even when a converter is set; null counts as not
            // set.
            if (CommandParameter != null)
            {
                parameter = CommandParameter;
            }
            else if (EventArgsConverter != null)
            {
                // The converter gets the event args with target type object and no converter
                // parameter; whatever it returns, null included, becomes the parameter.
                parameter = EventArgsConverter.Convert(eventArgs, typeof(object), null, CultureInfo.CurrentUICulture);
            }
            else
            {
                parameter = eventArgs;
            }
            // CanExecute gets the same parameter as Execute; when it returns false, this event is
            // dropped.
            if (Command.CanExecute(parameter))
            {
                Command.Execute(parameter);
            }
        }
    }
}
