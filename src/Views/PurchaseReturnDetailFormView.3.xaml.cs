/*
 * Builds one delete-action cell for a list: an outer grid holds a named frame, which holds a red
 * grid with a centred delete image. Tapping the red grid runs the list view's DeleteCommand. The
 * list view is found by name through the name scopes of parentValues, so parentValues must be
 * filled before LoadDataTemplate runs.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LorroTix.Views
{
    public partial class PurchaseReturnDetailFormView : ContentPage
    {
        private sealed partial class fe
        {
            internal object LoadDataTemplate()
            {
                Grid grid2 = new Grid();
                Frame frame = new Frame();
                NameScope namescope = new NameScope();
                // The scope is attached to the returned root grid so that the name "frame" can be
                // looked up from this cell's tree.
                NameScope.SetNameScope(grid2, namescope);
                ((INameScope)namescope).RegisterName("frame", frame);
                // StyleId is only filled in when empty, so an existing value is kept.
                if (frame.StyleId == null)
                {
                    frame.StyleId = "frame";
                }
                grid2.Margin = new Thickness(1);
                grid2.Padding = new Thickness(2);
                frame.Margin = new Thickness(0);
                frame.Padding = new Thickness(0);
                frame.CornerRadius = 2f;
                // The shadow is on only for Android and UWP; it is false on every other platform.
                frame.HasShadow = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.UWP;
                frame.OutlineColor = Color.White;

                Grid grid3 = new Grid
                {
                    Padding = new Thickness(2, 2, 2, 2),
                    BackgroundColor = Color.FromRgb(220, 89, 95),
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };

                // This is null when no scope in parentValues registers "listView".
                object listView = FindByName("listView");
                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                // The command comes from the list view's binding context, not from the row item.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeleteCommand", source: listView));
                // The "." path with listView as source passes the list view object itself as the
                // command parameter.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", source: listView));
                grid3.GestureRecognizers.Add(tapGestureRecognizer);

                Grid grid = new Grid
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                Image image = new Image
                {
                    BackgroundColor = Color.Transparent,
                    Source = ImageSource.FromFile("Delete.png")
                };
                Grid.SetRow(image, 0);
                Grid.SetColumn(image, 0);

                grid.Children.Add(image);
                grid3.Children.Add(grid);
                frame.Content = grid3;
                grid2.Children.Add(frame);
                return grid2;
            }

            private object FindByName(string name)
            {
                // The first match in parentValues order wins, so an earlier scope hides the same
                // name in later ones.
                foreach (object value in parentValues)
                {
                    BindableObject bindable = value as BindableObject;
                    // Values that are not bindable, or have no name scope, are skipped.
                    INameScope scope = bindable != null ? NameScope.GetNameScope(bindable) : null;
                    object found = scope?.FindByName(name);
                    if (found != null)
                    {
                        return found;
                    }
                }
                return null;
            }
        }

        private sealed partial class ff
        {
            internal object[] parentValues;

            internal PurchaseReturnDetailFormView root;
        }
    }
}
