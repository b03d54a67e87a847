/*
 * Builds the title and body views of the purchase return form's confirmation popup in code, using
 * two nested template classes. Each class's LoadDataTemplate method returns a new StackLayout on
 * every call. Neither view holds data itself. The label texts, the grid's rows and both visibility
 * flags all come from bindings by property name, so they resolve against whatever binding context
 * the popup gives the returned layout.
 */
namespace LorroTix.Views
{
    using Syncfusion.SfDataGrid.XForms;
    using Xamarin.Forms;

    public partial class PurchaseReturnFormView : ContentPage
    {
        /// <summary>
        /// Template for the popup title. Each LoadDataTemplate call builds a new layout and label,
        /// so no view instance is shared between popups.
        /// </summary>
        private sealed class ConfirmationTitleTemplate
        {
            internal object[] parentValues;
            internal PurchaseReturnFormView root;

            internal object LoadDataTemplate()
            {
                global::Xamarin.Forms.StackLayout stack = new global::Xamarin.Forms.StackLayout();
                // Gives the returned layout its own name scope, separate from the page's.
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(stack, new global::Xamarin.Forms.Internals.NameScope());
                // Thickness takes left, top, right, bottom, so the heading is inset 20 from the
                // left and 10 from the top, with no right or bottom padding.
                stack.Padding = new global::Xamarin.Forms.Thickness(20.0, 10.0, 0.0, 0.0);
                stack.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                stack.VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                global::Xamarin.Forms.StackLayout stackLayout = stack;
                global::Xamarin.Forms.Label label1 = new global::Xamarin.Forms.Label();
                // Font values go through the same converters used for XAML attribute strings, so
                // "Bold" parses to FontAttributes.Bold and "19" to a size of 19.
                label1.FontAttributes =
                    (global::Xamarin.Forms.FontAttributes) new global::Xamarin.Forms.FontAttributesConverter().ConvertFromInvariantString("Bold");
                label1.FontSize = (double) new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("19");
                label1.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.CenterAndExpand;
                label1.LineBreakMode = global::Xamarin.Forms.LineBreakMode.WordWrap;
                // Path-only binding, so the heading follows ConfirmationPopupTitle on the
                // inherited binding context.
                label1.SetBinding(global::Xamarin.Forms.Label.TextProperty, "ConfirmationPopupTitle");
                label1.TextColor = global::Xamarin.Forms.Color.Black;
                stackLayout.Children.Add(label1);
                return stackLayout;
            }
        }

        /// <summary>
        /// Template for the popup body. Two independent flags control a grid of items and a plain
        /// message, so the body can show either one, both or neither.
        /// </summary>
        private sealed class ConfirmationContentTemplate
        {
            internal object[] parentValues;
            internal PurchaseReturnFormView root;

            internal object LoadDataTemplate()
            {
                GridTextColumn productNameColumn;
                GridTextColumn warehouseNameColumn;
                GridTextColumn batchNumberColumn;
                GridTextColumn serialNumberColumn;
                GridTextColumn messageColumn;
                global::Syncfusion.SfDataGrid.XForms.SfDataGrid dataGrid = new global::Syncfusion.SfDataGrid.XForms.SfDataGrid();
                global::Xamarin.Forms.StackLayout stack = new global::Xamarin.Forms.StackLayout();
                global::Xamarin.Forms.Internals.NameScope namescope = new global::Xamarin.Forms.Internals.NameScope();
                // Registers the stack and the grid under the names "stack" and "dataGrid" in a
                // scope private to this layout. The names can then be found within each popup
                // instance without clashing with the page or another instance.
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(stack, namescope);
                ((global::Xamarin.Forms.Internals.INameScope) namescope).RegisterName("stack", stack);
                // StyleId is filled with the registered name only when nothing has set it already.
                if (stack.StyleId == null)
                    stack.StyleId = "stack";
                ((global::Xamarin.Forms.Internals.INameScope) namescope).RegisterName("dataGrid", dataGrid);
                if (dataGrid.StyleId == null)
                    dataGrid.StyleId = "dataGrid";
                stack.Padding = new global::Xamarin.Forms.Thickness(20.0, 10.0, 5.0, 5.0);
                stack.BackgroundColor = global::Xamarin.Forms.Color.White;
                // Horizontal orientation places the grid and the message label side by side rather
                // than one above the other.
                stack.Orientation = global::Xamarin.Forms.StackOrientation.Horizontal;
                global::Xamarin.Forms.StackLayout stackLayout = stack;
                // Columns are declared by hand, so only the five properties added below are shown
                // for each item in OutOfStockItems.
                dataGrid.AutoGenerateColumns = false;
                // Star sizing divides the grid's available width among the columns.
                dataGrid.ColumnSizer = global::Syncfusion.SfDataGrid.XForms.ColumnSizer.Star;
                dataGrid.SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty, "ShowConfirmationPopupGrid");
                dataGrid.SetBinding(global::Syncfusion.SfDataGrid.XForms.SfDataGrid.ItemsSourceProperty, "OutOfStockItems");
                productNameColumn = new global::Syncfusion.SfDataGrid.XForms.GridTextColumn();
                productNameColumn.HeaderText = "Product Name";
                productNameColumn.MappingName = "ProductName";
                dataGrid.Columns.Add(productNameColumn);
                warehouseNameColumn = new global::Syncfusion.SfDataGrid.XForms.GridTextColumn();
                warehouseNameColumn.HeaderText = "Warehouse Name";
                warehouseNameColumn.MappingName = "WarehouseName";
                dataGrid.Columns.Add(warehouseNameColumn);
                batchNumberColumn = new global::Syncfusion.SfDataGrid.XForms.GridTextColumn();
                batchNumberColumn.HeaderText = "Batch Number";
                batchNumberColumn.MappingName = "BatchNumber";
                dataGrid.Columns.Add(batchNumberColumn);
                serialNumberColumn = new global::Syncfusion.SfDataGrid.XForms.GridTextColumn();
                serialNumberColumn.HeaderText = "Serial Number";
                serialNumberColumn.MappingName = "SerialNumber";
                dataGrid.Columns.Add(serialNumberColumn);
                // This column sets no HeaderText, unlike the four before it.
                messageColumn = new global::Syncfusion.SfDataGrid.XForms.GridTextColumn();
                messageColumn.MappingName = "Message";
                dataGrid.Columns.Add(messageColumn);
                stackLayout.Children.Add(dataGrid);
                global::Xamarin.Forms.Label messageLabel = new global::Xamarin.Forms.Label();
                messageLabel.BackgroundColor = global::Xamarin.Forms.Color.White;
                messageLabel.FontSize = (double) new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("16");
                // The label's visibility is bound separately from the grid's, so the two flags can
                // show or hide each view independently.
                messageLabel.SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty, "ShowConfirmationPopupContent");
                messageLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, "ConfirmationPopupContent");
                messageLabel.TextColor = global::Xamarin.Forms.Color.Gray;
                stackLayout.Children.Add(messageLabel);
                return stackLayout;
            }
        }
    }
}
