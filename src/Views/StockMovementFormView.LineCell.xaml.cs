/*
 * Builds the row template for stock movement lines, nesting controls as outer grey grid, then
 * frame, then padded grid, then a two-column grid. The product name and a "Qty:" row stack
 * vertically in the left column. The factory lambda runs for each cell the list creates, so every
 * row gets its own controls, and the bindings resolve against that row's item.
 */
using Xamarin.Forms;
namespace LorroTix.Views
{
    public partial class StockMovementFormView : ContentPage
    {
        /// <summary>
        /// Returns a template rather than views, so controls are only created when the list asks
        /// for a cell.
        /// </summary>
        DataTemplate LoadDataTemplate()
        {
            return new DataTemplate(() =>
            {
                Grid cellGrid = new Grid
                {
                    Margin = new Thickness(1),
                    Padding = new Thickness(2),
                    BackgroundColor = Color.FromHex("#F0F0F0")
                };

                Frame frame = new Frame
                {
                    StyleId = "frame",
                    Margin = new Thickness(1),
                    Padding = new Thickness(1),
                    CornerRadius = 2,
                    HasShadow = (Device.RuntimePlatform == Device.UWP || Device.RuntimePlatform == Device.Android) ? true : false,
                    OutlineColor = Color.White
                };

                Grid grid = new Grid
                {
                    StyleId = "grid",
                    Padding = new Thickness(10, 10, 10, 10),
                    RowSpacing = 0,
                    RowDefinitions = { new RowDefinition { Height = new GridLength(1, GridUnitType.Star) } }
                };

                Grid innerGridLeft = new Grid
                {
                    RowSpacing = 0,
                    ColumnDefinitions = { new ColumnDefinition { Width = new GridLength(70, GridUnitType.Star) }, new ColumnDefinition { Width = new GridLength(30, GridUnitType.Star) } }
                };

                Grid innerGridProductname = new Grid
                {
                    RowDefinitions = { new RowDefinition { Height = new GridLength(1, GridUnitType.Star) } },
                    VerticalOptions = LayoutOptions.Center
                };

                StackLayout productStack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };

                StackLayout productStack_StackProduct_name = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal
                };
                Label product_name = new Label()
                {                    
                    LineBreakMode = LineBreakMode.WordWrap,
                    Style = (Xamarin.Forms.Style)Application.Current.Resources["HeadingLableFont"],
                    TextColor = Color.Gray
                };

                // The path goes through the row item's Product, so the label updates only if that
                // item raises change notifications.
                product_name.SetBinding(Label.TextProperty, "Product.Name");
                productStack_StackProduct_name.Children.Add(product_name);

                
                productStack.Children.Add(productStack_StackProduct_name);


                innerGridProductname.Children.Add(productStack);

                innerGridLeft.Children.Add(innerGridProductname,0,0);

                StackLayout innerStacklabel = new StackLayout
                {                    
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                Label lbl_qtyname = new Label()
                {
                    LineBreakMode = LineBreakMode.NoWrap,
                    Style = (Xamarin.Forms.Style)Application.Current.Resources["LableFont"],
                    Text = "Qty:",
                    TextColor = Color.Green
                };
                

                innerStacklabel.Children.Add(lbl_qtyname);

                Label lbl_qtynum = new Label()
                {
                    LineBreakMode = LineBreakMode.NoWrap,
                    Style = (Xamarin.Forms.Style)Application.Current.Resources["LableFont"],
                };
                // The format groups thousands and forces two decimals, so 1234.5 shows as
                // "1,234.50" and 0 as "0.00", with separators taken from the current culture.
                lbl_qtynum.SetBinding(Label.TextProperty, new Binding("Quantity", stringFormat: "{0:#,0.00}"));
                innerStacklabel.Children.Add(lbl_qtynum);

                // Added after the name stack, so the quantity row appears below the product name
                // in the vertical stack.
                productStack.Children.Add(innerStacklabel);
                grid.Children.Add(innerGridLeft);


                frame.Content = grid;
                cellGrid.Children.Add(frame);

                // The outer grid becomes the cell's view, so its margin and grey background frame
                // each row.
                return new ViewCell { View = cellGrid };
            });
        }
    }
}
