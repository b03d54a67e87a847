/*
 * Builds a data template whose instances are a tappable red delete button, wrapped in a frame and
 * a padded grid. Tapping it runs the DeleteCommand found on the listView's binding context and
 * passes the listView itself as the command parameter.
 */
using Syncfusion.ListView.XForms;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using SQLite;
using LorroTix.Services;
using LorroTix.Model;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleReturnDetailFormView : ContentPage
    {
        private DataTemplate CreateDeleteTemplate()
        {
            // The factory runs once per created instance, so each one gets its own recognizer and
            // views rather than sharing them.
            return new DataTemplate(() =>
            {
                var deleteTap = new TapGestureRecognizer();
                // With listView as the source, the path is resolved against the list view rather
                // than the row's item, so the command comes from the list's binding context.
                deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeleteCommand", source: listView));
                // Path "." with the same source yields the listView object itself, not the tapped
                // item.
                deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", source: listView));

                var deleteImage = new Image
                {
                    BackgroundColor = Color.Transparent,
                    Source = "Delete.png"
                };
                Grid.SetRow(deleteImage, 0);
                Grid.SetColumn(deleteImage, 0);

                var imageGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                imageGrid.Children.Add(deleteImage);

                var deleteGrid = new Grid
                {
                    Padding = new Thickness(2, 2, 2, 2),
                    BackgroundColor = Color.FromRgb(220, 89, 95),
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };
                // The recognizer sits on the fill-sized red grid, so the whole coloured area
                // responds to taps, not only the image.
                deleteGrid.GestureRecognizers.Add(deleteTap);
                deleteGrid.Children.Add(imageGrid);

                var frame = new Frame
                {
                    StyleId = "frame",
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    CornerRadius = 2f,
                    HasShadow = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.UWP,
                    BorderColor = Color.White,
                    Content = deleteGrid
                };

                var container = new Grid
                {
                    Margin = new Thickness(1),
                    Padding = new Thickness(2)
                };
                container.Children.Add(frame);
                return container;
            });
        }
    }
}
