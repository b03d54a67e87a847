/*
 * Supplies two pieces of display setup: a row template that shows each bound item's Name as black
 * text in a horizontal row, and a grid style that shades alternating rows light gray.
 */
using Xamarin.Forms;
using Syncfusion.SfAutoComplete.XForms;
using Xamarin.Essentials;
using Acr.UserDialogs;
using LorroTix.Models;
using LorroTix.Services;
using LorroTix.Helper;
using Syncfusion.SfPullToRefresh.XForms;
using LorroTix.Behaviors;
using Syncfusion.SfDataGrid.XForms;
using System.Net.Http;

namespace LorroTix.Views.Reports.ProductWiseProfitReport
{
    public partial class ProductWiseProfitReport : ContentPage
    {
        // Item template used by the name lists of the report filters.
        private static DataTemplate CreateNameItemTemplate()
        {
            // The factory runs for each item shown, so every row gets its own layout and label,
            // and the "Name" binding resolves against that row's item.
            return new DataTemplate(() =>
            {
                var layout = new StackLayout
                {
                    Padding = new Thickness(2, 0, 0, 2),
                    Orientation = StackOrientation.Horizontal
                };

                var nameLabel = new Label
                {
                    Margin = new Thickness(10, 0, 0, 0),
                    FontSize = 18
                };
                nameLabel.SetBinding(Label.TextProperty, "Name");
                nameLabel.TextColor = Color.Black;
                nameLabel.VerticalOptions = LayoutOptions.Center;
                nameLabel.WidthRequest = 500;

                layout.Children.Add(nameLabel);
                return layout;
            });
        }
    }

    public class TableStyles : DataGridStyle
    {
        /// <summary>
        /// This is the only override, so every other grid color keeps the DataGridStyle default.
        /// </summary>
        public override Color GetAlternatingRowBackgroundColor()
        {
            return Color.LightGray;
        }
    }
}
