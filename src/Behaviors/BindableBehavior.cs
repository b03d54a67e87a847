using Xamarin.Forms;

namespace LorroTix.Behaviors
{
    /// <summary>
    /// Overridden Behavior Class to avoid data binding behavior issue
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class BindableBehavior<T> : Behavior<T> where T : BindableObject
    {
        /// <summary>
        /// Initialize Behavior object
        /// </summary>
        public T AssociatedObject { get; private set; }

        /// <summary>
        /// Called when attaches behavior to the control.
        /// </summary>
        /// <param name="visualElement"></param>
        protected override void OnAttachedTo(T visualElement)
        {
            base.OnAttachedTo(visualElement);
            // Must be set before BindingContext, because setting it runs OnBindingContextChanged,
            // which reads AssociatedObject.
            AssociatedObject = visualElement;
            // Behaviors do not pick up the element's binding context, so it is copied here for
            // bindings declared on the behavior to resolve. A null context is skipped; later ones
            // arrive through the event.
            if (visualElement.BindingContext != null)
            {
                BindingContext = visualElement.BindingContext;
            }
            visualElement.BindingContextChanged += OnBindingContextChanged;
        }

        private void OnBindingContextChanged(object sender, System.EventArgs e)
        {
            OnBindingContextChanged();
        }

        /// <summary>
        /// Called when the behavior is detach from the control.
        /// </summary>
        /// <param name="view"></param>
        protected override void OnDetachingFrom(T view)
        {
            // Unsubscribing stops the element from holding a reference to this behavior after it
            // is detached.
            view.BindingContextChanged -= OnBindingContextChanged;
        }

        /// <summary>
        /// Called when a new binding context is set.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            BindingContext = AssociatedObject.BindingContext;
        }
    }
}
