/*
 * Builds in code the header and content views of a confirmation popup for the sale delivery form.
 * Each method returns a fresh StackLayout whose children bind by path to properties of the
 * inherited binding context. The header shows a bold, wrapped title. The content stacks a grid of
 * out-of-stock rows above a gray message label.
 */
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LorroTix.Views
{
    public partial class SaleDeliveryFormView
    {
        private object LoadConfirmationPopupHeaderTemplate()
        {
            var stack = new StackLayout
            {
                Padding = new Thickness(20, 10, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // The header gets its own empty name scope so its elements stay separate from names
            // elsewhere on the page.
            NameScope.SetNameScope(stack, new NameScope());

            var titleLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 19,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Color.Black
            };
            titleLabel.SetBinding(Label.TextProperty, "ConfirmationPopupTitle");

            stack.Children.Add(titleLabel);
            return stack;
        }

        private object LoadConfirmationPopupContentTemplate()
        {
            var stack = new StackLayout
            {
                Padding = new Thickness(20, 10, 5, 5),
                BackgroundColor = Color.White,
                Orientation = StackOrientation.Vertical
            };
            var dataGrid = new SfDataGrid
            {
                AutoGenerateColumns = false,
                ColumnSizer = ColumnSizer.Star
            };

            var nameScope = new NameScope();
            // Both views are registered in this template's scope, and StyleId mirrors each name,
            // so either can be found by name inside this popup.
            NameScope.SetNameScope(stack, nameScope);
            ((INameScope)nameScope).RegisterName("stack", stack);
            stack.StyleId = "stack";
            ((INameScope)nameScope).RegisterName("dataGrid", dataGrid);
            dataGrid.StyleId = "dataGrid";

            // The grid and the label have separate visibility flags, so one, both or neither may
            // show.
            dataGrid.SetBinding(VisualElement.IsVisibleProperty, "ShowConfirmationPopupGrid");
            dataGrid.SetBinding(SfDataGrid.ItemsSourceProperty, "OutOfStockItems");
            // With AutoGenerateColumns off, only these five columns appear, and Star sizing splits
            // the width among them.
            dataGrid.Columns.Add(new GridTextColumn { HeaderText = "Product Name", MappingName = "ProductName" });
            dataGrid.Columns.Add(new GridTextColumn { HeaderText = "Warehouse Name", MappingName = "WarehouseName" });
            dataGrid.Columns.Add(new GridTextColumn { HeaderText = "Batch Number", MappingName = "BatchNumber" });
            dataGrid.Columns.Add(new GridTextColumn { HeaderText = "Serial Number", MappingName = "SerialNumber" });
            // The Quantity column shows each row's Message value rather than a numeric field.
            dataGrid.Columns.Add(new GridTextColumn { HeaderText = "Quantity", MappingName = "Message" });
            stack.Children.Add(dataGrid);

            var contentLabel = new Label
            {
                BackgroundColor = Color.White,
                FontSize = 16,
                TextColor = Color.Gray
            };
            contentLabel.SetBinding(VisualElement.IsVisibleProperty, "ShowConfirmationPopupContent");
            contentLabel.SetBinding(Label.TextProperty, "ConfirmationPopupContent");
            stack.Children.Add(contentLabel);

            return stack;
        }
    }
}
