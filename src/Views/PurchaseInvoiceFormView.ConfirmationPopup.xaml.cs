/*
 * Builds the visual trees for a purchase invoice confirmation popup: a bold title and a body
 * holding a grid and a text label. Each LoadDataTemplate call creates new controls, sets their
 * layout, and returns the root as an object. No data is passed in. All text, visibility and rows
 * come from bindings with no explicit source, so they read properties such as
 * ConfirmationPopupTitle, OutOfStockItems and the two Show flags from whatever BindingContext the
 * returned element ends up with.
 */
namespace LorroTix.Views {
    public partial class PurchaseInvoiceFormView : global::Xamarin.Forms.ContentPage {
        /// <summary>
        /// Supplies the popup header: one word-wrapped label inside a stack that fills the
        /// available space.
        /// </summary>
        private sealed class ConfirmationTitleTemplate {

            /// <summary>
            /// Returns a new StackLayout on every call, so no controls are shared between popups.
            /// </summary>
            internal object LoadDataTemplate() {
                var titleLabel = new global::Xamarin.Forms.Label();
                var layout = new global::Xamarin.Forms.StackLayout();
                // The insets are left 20, top 10, right 0, bottom 0, so the title is pushed in
                // from the left edge and down from the top.
                layout.Padding = new global::Xamarin.Forms.Thickness(20, 10, 0, 0);
                layout.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                layout.VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                titleLabel.FontAttributes = global::Xamarin.Forms.FontAttributes.Bold;
                titleLabel.FontSize = 19;
                titleLabel.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.CenterAndExpand;
                titleLabel.LineBreakMode = global::Xamarin.Forms.LineBreakMode.WordWrap;
                // The title text tracks ConfirmationPopupTitle on the binding context and updates
                // whenever that property raises a change.
                titleLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("ConfirmationPopupTitle"));
                titleLabel.TextColor = global::Xamarin.Forms.Color.Black;
                layout.Children.Add(titleLabel);
                return layout;
            }
        }

        private sealed class ConfirmationContentTemplate {

            /// <summary>
            /// Places the out-of-stock grid and the message label side by side, and returns the
            /// stack as the root.
            /// </summary>
            internal object LoadDataTemplate() {
                var productNameColumn = new global::Syncfusion.SfDataGrid.XForms.GridTextColumn();
                var warehouseNameColumn = new global::Syncfusion.SfDataGrid.XForms.GridTextColumn();
                var batchNumberColumn = new global::Syncfusion.SfDataGrid.XForms.GridTextColumn();
                var serialNumberColumn = new global::Syncfusion.SfDataGrid.XForms.GridTextColumn();
                var quantityColumn = new global::Syncfusion.SfDataGrid.XForms.GridTextColumn();
                var dataGrid = new global::Syncfusion.SfDataGrid.XForms.SfDataGrid();
                var contentLabel = new global::Xamarin.Forms.Label();
                var stack = new global::Xamarin.Forms.StackLayout();
                // StyleId is assigned only when it is still null, so a value that is already
                // present is kept.
                if ((stack.StyleId == null)) {
                    stack.StyleId = "stack";
                }
                if ((dataGrid.StyleId == null)) {
                    dataGrid.StyleId = "dataGrid";
                }
                stack.Padding = new global::Xamarin.Forms.Thickness(20, 10, 5, 5);
                stack.BackgroundColor = global::Xamarin.Forms.Color.White;
                stack.Orientation = global::Xamarin.Forms.StackOrientation.Horizontal;
                // With auto-generation off, the grid shows only the five columns added below,
                // whatever properties the item type has.
                dataGrid.AutoGenerateColumns = false;
                // Star sizing splits the grid width across the columns in proportion, so the five
                // columns fit without horizontal scrolling.
                dataGrid.ColumnSizer = global::Syncfusion.SfDataGrid.XForms.ColumnSizer.Star;
                dataGrid.SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty, new global::Xamarin.Forms.Binding("ShowConfirmationPopupGrid"));
                // The rows come from OutOfStockItems, and each column reads the item property
                // named by its MappingName.
                dataGrid.SetBinding(global::Syncfusion.SfDataGrid.XForms.SfDataGrid.ItemsSourceProperty, new global::Xamarin.Forms.Binding("OutOfStockItems"));
                productNameColumn.HeaderText = "Product Name";
                productNameColumn.MappingName = "ProductName";
                dataGrid.Columns.Add(productNameColumn);
                warehouseNameColumn.HeaderText = "Warehouse Name";
                warehouseNameColumn.MappingName = "WarehouseName";
                dataGrid.Columns.Add(warehouseNameColumn);
                batchNumberColumn.HeaderText = "Batch Number";
                batchNumberColumn.MappingName = "BatchNumber";
                dataGrid.Columns.Add(batchNumberColumn);
                serialNumberColumn.HeaderText = "Serial Number";
                serialNumberColumn.MappingName = "SerialNumber";
                dataGrid.Columns.Add(serialNumberColumn);
                quantityColumn.HeaderText = "Quantity";
                // This column is headed Quantity but shows each item's Message property.
                quantityColumn.MappingName = "Message";
                dataGrid.Columns.Add(quantityColumn);
                stack.Children.Add(dataGrid);
                contentLabel.BackgroundColor = global::Xamarin.Forms.Color.White;
                contentLabel.FontSize = 16;
                // The label has its own visibility flag, separate from the grid's, so either one,
                // both or neither can show.
                contentLabel.SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty, new global::Xamarin.Forms.Binding("ShowConfirmationPopupContent"));
                contentLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("ConfirmationPopupContent"));
                contentLabel.TextColor = global::Xamarin.Forms.Color.Gray;
                stack.Children.Add(contentLabel);
                return stack;
            }
        }
    }
}
