/*
 * Supplies two pieces of presentation for the product ledger report page: a drop-down item
 * template that shows each item's bound Name in one horizontal row, and a grid style that fills
 * alternating rows with light gray.
 */
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using LorroTix.Extensions;
using LorroTix.Models;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms.Xaml.Internals;
using SfColumn = Syncfusion.SfDataGrid.XForms.GridColumn;

namespace LorroTix.Views.Reports.ProductLedgerReport
{
    public partial class ProductLedgerReport : ContentPage
    {
        // Item template shared by the page's drop-down lists: one row with the item's name.
        internal static DataTemplate CreateNameItemTemplate()
        {
            // The factory lambda runs once for each item the list creates, so every row gets its
            // own label and layout rather than sharing one.
            return new DataTemplate(() =>
            {
                var nameLabel = new Label
                {
                    Margin = new Thickness(10, 0, 0, 0),
                    FontSize = 18,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 500
                };
                // The path is resolved against each row's binding context, so bound items must
                // expose a Name property for text to appear.
                nameLabel.SetBinding(Label.TextProperty, "Name");

                return new StackLayout
                {
                    Padding = new Thickness(2, 0, 0, 2),
                    Orientation = StackOrientation.Horizontal,
                    Children = { nameLabel }
                };
            });
        }
    }

    /// <summary>
    /// Inside this namespace the name Style resolves to this class rather than Xamarin.Forms.Style.
    /// </summary>
    public class Style : DataGridStyle
    {
        public override Color GetAlternatingRowBackgroundColor()
        {
            // The same color is returned on every call.
            return Color.LightGray;
        }
    }
}
