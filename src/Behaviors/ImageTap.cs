using System.Windows.Input;
using Xamarin.Forms;

namespace LorroTix.Behaviors
{
    /// <summary>
    /// An attached command that runs when the view it is set on is tapped.
    /// </summary>
    public static class ImageTap
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.CreateAttached("Command", typeof(ICommand), typeof(ImageTap), null, propertyChanged: OnCommandChanged);

        public static ICommand GetCommand(BindableObject view)
        {
            return (ICommand)view.GetValue(CommandProperty);
        }

        public static void SetCommand(BindableObject view, ICommand value)
        {
            view.SetValue(CommandProperty, value);
        }

        private static void OnCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is View view)
            {
                // One tap recognizer per view; a new command replaces the old one on it.
                var tap = new TapGestureRecognizer { Command = (ICommand)newValue };
                foreach (var recognizer in view.GestureRecognizers)
                {
                    if (recognizer is TapGestureRecognizer existing && existing.Command == oldValue)
                    {
                        view.GestureRecognizers.Remove(existing);
                        break;
                    }
                }
                view.GestureRecognizers.Add(tap);
            }
        }
    }
}
