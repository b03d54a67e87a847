/*
 * Builds two data templates for a confirmation popup on the transfer-out posting page: a bold
 * title line, and a body with a grid of out-of-stock rows beside a text message. Each template
 * binds by property name to whatever binding context its root stack inherits. The grid and message
 * each have their own visibility flag.
 */
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LorroTix.Views.TransferOut {
    public partial class TransferOutPostView : ContentPage {
        #region Confirmation Popup Templates
        private static DataTemplate CreateConfirmationTitleTemplate () {
            // The factory lambda runs for each instantiation, so every popup gets fresh view
            // objects.
            return new DataTemplate(() => {
                var stack = new StackLayout {
                    Padding = new Thickness(20, 10, 0, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // Gives the template root its own name scope, separate from the page's.
                NameScope.SetNameScope(stack, new NameScope());

                var titleLabel = new Label {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 19,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    LineBreakMode = LineBreakMode.WordWrap
                };
                // If the context has no such property, the label stays empty rather than throwing.
                titleLabel.SetBinding(Label.TextProperty, "ConfirmationPopupTitle");
                titleLabel.TextColor = Color.Black;
                stack.Children.Add(titleLabel);

                return stack;
            });
        }

        private static DataTemplate CreateConfirmationContentTemplate () {
            return new DataTemplate(() => {
                var stack = new StackLayout();
                var dataGrid = new SfDataGrid();

                // Registering both views in the new scope lets FindByName on an instantiated
                // template locate them; StyleId is filled only when not already set.
                var scope = new NameScope();
                NameScope.SetNameScope(stack, scope);
                ((INameScope)scope).RegisterName("stack", stack);
                if (stack.StyleId == null) {
                    stack.StyleId = "stack";
                }
                ((INameScope)scope).RegisterName("dataGrid", dataGrid);
                if (dataGrid.StyleId == null) {
                    dataGrid.StyleId = "dataGrid";
                }

                stack.Padding = new Thickness(20, 10, 5, 5);
                stack.BackgroundColor = Color.White;
                // Horizontal orientation puts the grid and the label side by side; both can show
                // at once if both flags are true.
                stack.Orientation = StackOrientation.Horizontal;

                dataGrid.AutoGenerateColumns = false;
                // Columns are declared explicitly; the last column stretches to fill leftover
                // width.
                dataGrid.ColumnSizer = ColumnSizer.AutoLastColumnFill;
                dataGrid.SetBinding(VisualElement.IsVisibleProperty, "ShowConfirmationPopupGrid");
                // Each item must expose the five mapped property names below.
                dataGrid.SetBinding(SfDataGrid.ItemsSourceProperty, "OutOfStockItems");
                dataGrid.Columns.Add(new GridTextColumn { HeaderText = "Product Name", MappingName = "ProductName" });
                dataGrid.Columns.Add(new GridTextColumn { HeaderText = "Warehouse Name", MappingName = "WarehouseName" });
                dataGrid.Columns.Add(new GridTextColumn { HeaderText = "Batch Number", MappingName = "BatchNumber" });
                dataGrid.Columns.Add(new GridTextColumn { HeaderText = "Serial Number", MappingName = "SerialNumber" });
                // The Quantity header shows the item's Message value, not a numeric quantity
                // field.
                dataGrid.Columns.Add(new GridTextColumn { HeaderText = "Quantity", MappingName = "Message" });
                stack.Children.Add(dataGrid);

                var contentLabel = new Label {
                    BackgroundColor = Color.White,
                    FontSize = 16
                };
                contentLabel.SetBinding(VisualElement.IsVisibleProperty, "ShowConfirmationPopupContent");
                contentLabel.SetBinding(Label.TextProperty, "ConfirmationPopupContent");
                contentLabel.TextColor = Color.Gray;
                stack.Children.Add(contentLabel);

                return stack;
            });
        }
        #endregion
    }
}
