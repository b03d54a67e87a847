/*
 * Builds the header and body of a confirmation popup in code rather than XAML. Each view binds by
 * property name, so its values come from whatever BindingContext it inherits. The header shows a
 * bound title. The body places a grid of out-of-stock rows beside a text label, and a separate
 * bound flag shows or hides each one.
 */
using Syncfusion.XForms.PopupLayout;
using Syncfusion.SfDataGrid.XForms;
using LorroTix.Controls;
using LorroTix.ViewModels;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;
using  Xamarin.Forms.Xaml;
using System.ComponentModel.DataAnnotations;
using LorroTix.Models;
using System.Runtime.CompilerServices;
using LorroTix.Extensions;

namespace LorroTix.Views
{
    public partial class SaleQuotationFormView : ContentPage
    {
        /// <summary>
        /// Returns a new stack each call, padded 20 on the left and 10 on top, holding only the
        /// title label.
        /// </summary>
        private View LoadConfirmationPopupHeader()
        {
            var stack = new StackLayout
            {
                Padding = new Thickness(20, 10, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var title = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 19,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Color.Black
            };
            // The path is a plain string, so a renamed or missing view model property leaves the
            // title empty rather than failing to build.
            title.SetBinding(Label.TextProperty, "ConfirmationPopupTitle");
            stack.Children.Add(title);

            return stack;
        }

        private View LoadConfirmationPopupContent()
        {
            // Horizontal orientation puts the grid and the label side by side, not stacked
            // vertically.
            var stack = new StackLayout
            {
                StyleId = "stack",
                Padding = new Thickness(20, 10, 5, 5),
                BackgroundColor = Color.White,
                Orientation = StackOrientation.Horizontal
            };

            // With auto-generation off, only the five columns added below appear, and Star sizing
            // splits the grid width evenly among them.
            var dataGrid = new SfDataGrid
            {
                StyleId = "dataGrid",
                AutoGenerateColumns = false,
                ColumnSizer = ColumnSizer.Star
            };
            dataGrid.SetBinding(VisualElement.IsVisibleProperty, "ShowConfirmationPopupGrid");
            // Each row item must expose the properties named by the MappingName values below.
            dataGrid.SetBinding(SfDataGrid.ItemsSourceProperty, "OutOfStockItems");
            dataGrid.Columns.Add(new GridTextColumn { HeaderText = "Product Name", MappingName = "ProductName" });
            dataGrid.Columns.Add(new GridTextColumn { HeaderText = "Warehouse Name", MappingName = "WarehouseName" });
            dataGrid.Columns.Add(new GridTextColumn { HeaderText = "Batch Number", MappingName = "BatchNumber" });
            dataGrid.Columns.Add(new GridTextColumn { HeaderText = "Serial Number", MappingName = "SerialNumber" });
            dataGrid.Columns.Add(new GridTextColumn { MappingName = "Message" });
            stack.Children.Add(dataGrid);

            var content = new Label
            {
                BackgroundColor = Color.White,
                FontSize = 16,
                TextColor = Color.Gray
            };
            // Visibility is bound apart from the grid's, so the grid, the text, both or neither
            // can be shown.
            content.SetBinding(VisualElement.IsVisibleProperty, "ShowConfirmationPopupContent");
            content.SetBinding(Label.TextProperty, "ConfirmationPopupContent");
            stack.Children.Add(content);

            return stack;
        }
    }
}
