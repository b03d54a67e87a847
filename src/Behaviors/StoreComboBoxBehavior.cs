using Xamarin.Forms;

namespace LorroTix.Behaviors
{
    /// <summary>
    /// Attached in XAML only; no file gives it work of its own (the page binds the control's
    /// values directly), so it adds nothing to the control.
    /// </summary>
    public class StoreComboBoxBehavior : Behavior<View>
    {
    }
}
