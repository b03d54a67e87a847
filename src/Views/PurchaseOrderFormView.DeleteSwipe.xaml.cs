/*
 * Builds the swipe view for a purchase order list row: a red panel with a centred 28-unit delete
 * icon, inside a white-bordered frame and a padded grid. Tapping the panel runs DeleteCommand from
 * the list view's binding context.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LorroTix.ViewModels;
using Autofac.Features.OwnedInstances;
using LorroTix.Services;
using LorroTix.Extensions;
using Xamarin.Essentials;
using System.Runtime.CompilerServices;
using Acr.UserDialogs;
using Syncfusion.ListView.XForms;

namespace LorroTix.Views
{
    public partial class PurchaseOrderFormView : ContentPage
    {
        private DataTemplate CreateDeleteSwipeTemplate()
        {
            // The factory lambda runs each time the template is instantiated, so every swipe view
            // gets its own controls and its own gesture recognizer.
            return new DataTemplate(() =>
            {
                var container = new Grid
                {
                    Margin = new Thickness(1),
                    Padding = new Thickness(2)
                };

                // A shadow is drawn only on Android and UWP; on every other platform the frame has
                // none.
                var frame = new Frame
                {
                    StyleId = "frame",
                    Margin = new Thickness(1),
                    Padding = new Thickness(1),
                    CornerRadius = 2f,
                    HasShadow = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.UWP,
                    BorderColor = Color.White
                };

                var deletePanel = new Grid
                {
                    Padding = new Thickness(10, 10, 10, 10),
                    BackgroundColor = Color.FromRgb(220, 89, 95),
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };

                var deleteTap = new TapGestureRecognizer();
                // The source is the list view, so the command is looked up on the list view's
                // BindingContext instead of the template's own context.
                deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeleteCommand", source: listView));
                // Path "." with the list view as source passes the list view itself as the command
                // parameter, not the swiped item.
                deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", source: listView));
                deletePanel.GestureRecognizers.Add(deleteTap);

                var iconGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };

                var deleteImage = new Image
                {
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 28,
                    Source = ImageSource.FromFile("Delete.png"),
                    WidthRequest = 28
                };
                // The icon grid defines no rows or columns, so cell 0,0 is its single cell.
                Grid.SetRow(deleteImage, 0);
                Grid.SetColumn(deleteImage, 0);

                iconGrid.Children.Add(deleteImage);
                deletePanel.Children.Add(iconGrid);
                // Final nesting is container, then frame, then red panel, then icon grid, then
                // image.
                frame.Content = deletePanel;
                container.Children.Add(frame);

                return container;
            });
        }
    }
}
