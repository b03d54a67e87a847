/*
 * Builds, in code, a delete-action view: an outer grid holding a framed red panel with a centred
 * 28x28 delete icon. Tapping the panel runs DeleteCommand from the binding context of the page's
 * element named listView, and passes that element as the command parameter. The frame and the
 * panel take IsEnabled one-way from their inherited binding context.
 */
namespace LorroTix.Views
{
    using Xamarin.Forms;

    using Xamarin.Forms.Internals;

    public partial class PurchaseReceiptFormView : ContentPage
    {
        private View CreateDeleteItemTemplate()
        {
            var layout = new Grid
            {
                Margin = new Thickness(1),
                Padding = new Thickness(2)
            };

            // The shadow is shown only when the app runs on Android or UWP.
            var frame = new Frame
            {
                StyleId = "frame",
                Margin = new Thickness(1),
                Padding = new Thickness(1),
                CornerRadius = 2f,
                HasShadow = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.UWP,
                OutlineColor = Color.White
            };

            // A new name scope on the outer grid lets the frame be looked up as "frame" within
            // this tree.
            var nameScope = new NameScope();
            NameScope.SetNameScope(layout, nameScope);
            ((INameScope)nameScope).RegisterName("frame", frame);

            frame.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.OneWay));

            var content = new Grid
            {
                Padding = new Thickness(10, 10, 10, 10),
                BackgroundColor = Color.FromRgb(220, 89, 95),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            content.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.OneWay));

            var deleteTap = new TapGestureRecognizer();
            // The listView lookup runs when this method is called, so both bindings use whatever
            // element has that name at that moment.
            deleteTap.SetBinding(TapGestureRecognizer.CommandProperty,
                new Binding("BindingContext.DeleteCommand", source: this.FindByName<object>("listView")));
            deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty,
                new Binding(".", source: this.FindByName<object>("listView")));
            content.GestureRecognizers.Add(deleteTap);

            var iconGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            var deleteIcon = new Image
            {
                BackgroundColor = Color.Transparent,
                HeightRequest = 28,
                Source = "Delete.png",
                WidthRequest = 28
            };
            // Row and column 0 place the icon in the icon grid's only cell.
            Grid.SetRow(deleteIcon, 0);
            Grid.SetColumn(deleteIcon, 0);

            iconGrid.Children.Add(deleteIcon);
            content.Children.Add(iconGrid);
            frame.Content = content;
            layout.Children.Add(frame);

            return layout;
        }
    }
}
