/*
 * Builds a delete button for the purchase taxes list in code. An outer grid holds a rounded frame,
 * and that frame holds an opaque padded grid with a centred 28×28 delete icon. Tapping the padded
 * grid runs the delete command taken from the list view's binding context.
 */
namespace LorroTix.Views {
    using Xamarin.Forms;
    
    
    public partial class PurchaseInvoiceDetailFormView : Xamarin.Forms.ContentPage {
        
        private View CreatePurchaseTaxDeleteTemplate() {
            var titleFrameGrid = new Grid();
            titleFrameGrid.SetValue(View.MarginProperty, new Thickness(1));
            titleFrameGrid.SetValue(Layout.PaddingProperty, new Thickness(2));

            var frame = new Frame();
            frame.StyleId = "frame";
            frame.SetValue(View.MarginProperty, new Thickness(1, 10, 1, 1));
            frame.SetValue(Layout.PaddingProperty, new Thickness(1));
            frame.SetValue(Frame.CornerRadiusProperty, 2f);
            // Only Android and UWP get a shadow; every other platform gets a flat frame.
            switch (Device.RuntimePlatform) {
                case Device.Android:
                case Device.UWP:
                    frame.HasShadow = true;
                    break;
                default:
                    frame.HasShadow = false;
                    break;
            }
            frame.SetValue(Frame.OutlineColorProperty, Color.White);

            var buttonGrid = new Grid();
            buttonGrid.SetValue(Layout.PaddingProperty, new Thickness(10, 10, 10, 10));
            // The colour channels are fractions from 0 to 1, and alpha 1 makes the fill opaque
            // behind the icon.
            buttonGrid.SetValue(VisualElement.BackgroundColorProperty, new Color(0.8627451062202454, 0.3490196168422699, 0.37254902720451355, 1));
            buttonGrid.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Fill);
            buttonGrid.SetValue(View.VerticalOptionsProperty, LayoutOptions.Fill);

            var tapGesture = new TapGestureRecognizer();
            // Because the source is purchaseTaxesListView, the command comes from the list view's
            // BindingContext, not from any context this view inherits.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.PurchaseTaxDeleteCommand", source: purchaseTaxesListView));
            // Path "." with an explicit source gives the list view object itself as the command
            // parameter.
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", source: purchaseTaxesListView));
            // The recognizer is on buttonGrid, so the whole padded area takes taps, not just the
            // image.
            buttonGrid.GestureRecognizers.Add(tapGesture);

            var iconGrid = new Grid();
            iconGrid.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Center);
            iconGrid.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);

            var deleteImage = new Image();
            deleteImage.SetValue(Grid.RowProperty, 0);
            deleteImage.SetValue(Grid.ColumnProperty, 0);
            deleteImage.SetValue(VisualElement.BackgroundColorProperty, Color.Transparent);
            deleteImage.SetValue(VisualElement.HeightRequestProperty, 28d);
            // The converter turns the file name into an image source, the same way a XAML string
            // source would be resolved.
            deleteImage.SetValue(Image.SourceProperty, new ImageSourceConverter().ConvertFromInvariantString("Delete.png"));
            deleteImage.SetValue(VisualElement.WidthRequestProperty, 28d);

            iconGrid.Children.Add(deleteImage);
            buttonGrid.Children.Add(iconGrid);
            frame.SetValue(ContentView.ContentProperty, buttonGrid);
            titleFrameGrid.Children.Add(frame);
            // The caller gets the outer grid, and the frame's 10-unit top margin leaves space
            // above the button.
            return titleFrameGrid;
        }
    }
}
