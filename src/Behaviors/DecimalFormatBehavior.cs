using System;
using Xamarin.Forms;

namespace LorroTix.Behaviors
{
    /// <summary>
    /// A behavior that formats the decimal value of a label whenever its bound text changes.
    /// </summary>
    internal class DecimalFormatBehavior : Behavior<Label>
    {
        /// <summary>
        /// Text Property
        /// </summary>
        public static readonly BindableProperty TextProperty =
             BindableProperty.Create(nameof(Text), typeof(string), typeof(DecimalFormatBehavior), default(string), BindingMode.OneWay, 
                 null, OnNumberChanged);

        /// <summary>
        /// Called when Text property is changed.
        /// </summary>
        /// <param name="bindable">Bindable Object</param>
        /// <param name="oldValue">Old Value be changed</param>
        /// <param name="newValue">New updated value</param>
        private static void OnNumberChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The callback is static, so bindable is the behavior whose Text changed.
            var behavior = (DecimalFormatBehavior)bindable;

            // Text can change before the behavior is attached. That value is dropped and not shown
            // until Text changes again.
            if (behavior.AssociatedObject == null)
                return;
        
            // A null Text converts to 0. Text that is not a number in the current culture is shown as it is.
            decimal number = 0;
            string newValueString = behavior.Text == null || decimal.TryParse(behavior.Text, out number)
                ? number.ToString(Converters.DecimalStringFormat.DecimalFormat)
                : behavior.Text;
            FormattedString formattedString = new FormattedString();

            // The span copies the label's font size and attributes as they are now. Later font
            // changes on the label do not reach it.
            formattedString.Spans.Add(new Span()
            {
                Text = newValueString,
                FontSize = behavior.AssociatedObject.FontSize,
                FontAttributes = behavior.AssociatedObject.FontAttributes
            });
            
            // FormattedText replaces what the label displays, so the formatted value is what the
            // user sees.
            behavior.AssociatedObject.FormattedText = formattedString;
        }
    
        /// <summary>
        /// Gets or sets the text to be formatted.
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Gets or sets the view holds the behavior.
        /// </summary>
        public Label AssociatedObject { get; private set; }

        /// <summary>
        /// Called when attached to view.
        /// </summary>
        /// <param name="bindable">Bindable View</param>
        protected override void OnAttachedTo(Label bindable)
        {
            base.OnAttachedTo(bindable);
            // Set before BindingContext, because setting it runs OnBindingContextChanged, which
            // reads AssociatedObject.
            AssociatedObject = bindable;

            if (bindable.BindingContext != null)
                BindingContext = bindable.BindingContext;

            bindable.BindingContextChanged += OnBindingContextChanged;
        }

        /// <summary>
        /// Called when detaching from a view.
        /// </summary>
        /// <param name="bindable">Bindable View</param>
        protected override void OnDetachingFrom(Label bindable)
        {
            base.OnDetachingFrom(bindable);
            bindable.BindingContextChanged -= OnBindingContextChanged;
            // Cleared so a Text change after detaching hits the null check instead of writing to
            // the old label.
            AssociatedObject = null;
        }

        /// <summary>
        /// Called when bindable binding context is changed.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Arguments</param>
        private void OnBindingContextChanged(object sender, EventArgs e)
        {
            OnBindingContextChanged();
        }

        /// <summary>
        /// Override the binding context change method.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            BindingContext = AssociatedObject.BindingContext;
        }
    }
}
