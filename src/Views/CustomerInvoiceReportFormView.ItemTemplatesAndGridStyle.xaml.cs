/*
 * Builds two data templates that each render an item's Name as black 18-point text in a horizontal
 * row, differing only by a left indent, plus a grid style that fixes the alternating row colour.
 */
using Xamarin.Forms;

using Syncfusion.SfAutoComplete.XForms;

using LorroTix.Behaviors;


namespace LorroTix.Views
{
    // CustomerInvoiceReport
	public partial class CustomerInvoiceReportFormView : ContentPage
    {
        /// <summary>
        /// The label's 10-unit left margin adds to the row's 2-unit padding, so text starts 12
        /// units in.
        /// </summary>
        private static DataTemplate CreateIndentedNameItemTemplate()
        {
            // The factory runs once per displayed item, so each item gets its own layout and
            // label.
            return new DataTemplate(() =>
            {
                var layout = new StackLayout
                {
                    Padding = new Thickness(2, 0, 0, 2),
                    Orientation = StackOrientation.Horizontal
                };

                var label = new Label
                {
                    Margin = new Thickness(10, 0, 0, 0),
                    FontSize = 18,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 500
                };
                // The "Name" path resolves against each item's binding context. An item without
                // that property leaves the label empty.
                label.SetBinding(Label.TextProperty, "Name");

                layout.Children.Add(label);
                return layout;
            });
        }

        /// <summary>
        /// Same row as the indented template but without the label margin, so text starts 2 units
        /// in.
        /// </summary>
        private static DataTemplate CreateNameItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var layout = new StackLayout
                {
                    Padding = new Thickness(2, 0, 0, 2),
                    Orientation = StackOrientation.Horizontal
                };

                var label = new Label
                {
                    FontSize = 18,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 500
                };
                label.SetBinding(Label.TextProperty, "Name");

                layout.Children.Add(label);
                return layout;
            });
        }
    }

    public class CustomsStyles:Syncfusion.SfDataGrid.XForms.DataGridStyle
    {
        /// <summary>
        /// Returns the same colour on every call, whatever the grid's state.
        /// </summary>
        public override Color GetAlternatingRowBackgroundColor()
        {
            return Color.LightGray;
        }
    }
}
