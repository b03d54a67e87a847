/*
 * Builds two Xamarin.Forms data templates in code for the inventory adjustment post page: a footer
 * row that shows a caption next to the formatted net amount, and a confirmation popup header with
 * a bold bound title. Each template nests labels inside stack layouts, grids and frames. Its
 * bindings resolve against the binding context the created view receives, so that context must
 * expose InventoryAdjustment.NetAmount or ConfirmationPopupTitle respectively.
 */
using Xamarin.Forms;

namespace LorroTix.Views
{
    /// <summary>
    /// Class for Invetory Adjustment post page
    /// </summary>
    public partial class InventoryAdjustmentPostView : ContentPage
    {
        /// <summary>
        /// Template of the footer row that shows the net amount of the adjustment
        /// </summary>
        private DataTemplate CreateNetAmountTemplate()
        {
            // The factory lambda runs each time the template creates a view, so each row gets its
            // own label and layout instances.
            return new DataTemplate(() =>
            {
                var netAmountCaption = new Label
                {
                    FontSize = 12,
                    Text = "Net Amount:",
                    TextColor = Color.Green
                };

                var netAmountValue = new Label
                {
                    FontSize = 12,
                    HorizontalOptions = LayoutOptions.End,
                    TextColor = Color.Black
                };
                // The "#,0.00" format adds group separators and always two decimals, so 1234.5
                // displays as "1,234.50" and 0 as "0.00".
                netAmountValue.SetBinding(Label.TextProperty,
                    new Binding("InventoryAdjustment.NetAmount", BindingMode.TwoWay, stringFormat: "{0:#,0.00}"));

                var amountLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal
                };
                amountLayout.Children.Add(netAmountCaption);
                amountLayout.Children.Add(netAmountValue);

                var outerLayout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical
                };
                // Row 0 and column 0 refer to the single star-sized row and column that are added
                // to contentGrid below.
                Grid.SetRow(outerLayout, 0);
                Grid.SetColumn(outerLayout, 0);
                outerLayout.Children.Add(amountLayout);

                // EndAndExpand on both axes pushes the amount block toward the end edges of the
                // frame instead of stretching it.
                var contentGrid = new Grid
                {
                    Padding = new Thickness(10, 10, 10, 10),
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.EndAndExpand
                };
                contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                contentGrid.Children.Add(outerLayout);

                var frame = new Frame
                {
                    Margin = new Thickness(1),
                    Padding = new Thickness(1),
                    CornerRadius = 2f,
                    HasShadow = false,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Content = contentGrid
                };

                // The light gray background shows through the frame's 1-unit margin as a thin
                // border around the row.
                var rootGrid = new Grid
                {
                    BackgroundColor = Color.FromRgb(240, 240, 240)
                };
                rootGrid.Children.Add(frame);

                // The tree is wrapped in a ViewCell so the template produces a cell rather than a
                // bare view.
                return new ViewCell { View = rootGrid };
            });
        }

        /// <summary>
        /// Template of the header of the confirmation popup
        /// </summary>
        private DataTemplate CreateConfirmationPopupHeaderTemplate()
        {
            // Unlike the footer, this template returns the StackLayout itself, not a ViewCell.
            return new DataTemplate(() =>
            {
                var titleLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 19,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    LineBreakMode = LineBreakMode.WordWrap,
                    TextColor = Color.Black
                };
                // WordWrap lets a long title span several lines instead of being cut off.
                titleLabel.SetBinding(Label.TextProperty, new Binding("ConfirmationPopupTitle"));

                var headerLayout = new StackLayout
                {
                    Padding = new Thickness(20, 10, 0, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                headerLayout.Children.Add(titleLabel);

                return headerLayout;
            });
        }
    }
}
