/*
 * Builds, in code, the title and content views for a confirmation popup on the sale invoice form.
 * Each nested class's LoadDataTemplate creates a new view tree on every call. None of the bindings
 * set a source, so they resolve against the BindingContext the views inherit from their host. The
 * title shows a bound heading. The content puts a grid of out-of-stock items beside a gray message
 * label, and each of the two has its own visibility flag.
 */
using LorroTix.Helper;
using LorroTix.ViewModels;
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Essentials;

namespace LorroTix.Views
{
    public partial class SaleInvoiceFormView : ContentPage
    {
        private sealed class ConfirmationTitleTemplate
        {
            /// <summary>
            /// Returns a padded stack holding a single bold, word-wrapped, centered label.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var titleLayout = new StackLayout
                {
                    Padding = new Thickness(20, 10, 0, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // Gives the layout its own name scope, as the content template does, although no
                // names are registered in it.
                NameScope.SetNameScope(titleLayout, new NameScope());

                var titleLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 19,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    LineBreakMode = LineBreakMode.WordWrap
                };
                // The text stays empty until the inherited BindingContext exposes
                // ConfirmationPopupTitle.
                titleLabel.SetBinding(Label.TextProperty, "ConfirmationPopupTitle");
                titleLabel.TextColor = Color.Black;

                titleLayout.Children.Add(titleLabel);
                return titleLayout;
            }
        }

        private sealed class ConfirmationContentTemplate
        {
            internal object LoadDataTemplate()
            {
                var stack = new StackLayout();
                var dataGrid = new SfDataGrid();

                // Registers the stack and the grid under fixed names in a new scope owned by the
                // stack.
                var nameScope = new NameScope();
                NameScope.SetNameScope(stack, nameScope);
                ((INameScope)nameScope).RegisterName("stack", stack);
                // A StyleId is only filled in when it is unset, so an existing one is kept.
                if (stack.StyleId == null)
                {
                    stack.StyleId = "stack";
                }
                ((INameScope)nameScope).RegisterName("dataGrid", dataGrid);
                if (dataGrid.StyleId == null)
                {
                    dataGrid.StyleId = "dataGrid";
                }

                stack.Padding = new Thickness(20, 10, 5, 5);
                stack.BackgroundColor = Color.White;
                // Horizontal orientation places the label to the right of the grid rather than
                // below it.
                stack.Orientation = StackOrientation.Horizontal;

                // With auto-generation off, only the five columns added below appear, and Star
                // sizing shares the width among them.
                dataGrid.AutoGenerateColumns = false;
                dataGrid.ColumnSizer = ColumnSizer.Star;
                // The grid and the label have separate visibility flags, so the popup can show the
                // table, the text, both, or neither.
                dataGrid.SetBinding(VisualElement.IsVisibleProperty, "ShowConfirmationPopupGrid");
                dataGrid.SetBinding(SfDataGrid.ItemsSourceProperty, "OutOfStockItems");
                dataGrid.Columns.Add(new GridTextColumn { HeaderText = "Product Name", MappingName = "ProductName" });
                dataGrid.Columns.Add(new GridTextColumn { HeaderText = "Warehouse Name", MappingName = "WarehouseName" });
                dataGrid.Columns.Add(new GridTextColumn { HeaderText = "Batch Number", MappingName = "BatchNumber" });
                dataGrid.Columns.Add(new GridTextColumn { HeaderText = "Serial Number", MappingName = "SerialNumber" });
                // The "Quantity" header displays each item's Message property, not a numeric
                // field.
                dataGrid.Columns.Add(new GridTextColumn { HeaderText = "Quantity", MappingName = "Message" });
                stack.Children.Add(dataGrid);

                var contentLabel = new Label
                {
                    BackgroundColor = Color.White,
                    FontSize = 16
                };
                contentLabel.SetBinding(VisualElement.IsVisibleProperty, "ShowConfirmationPopupContent");
                contentLabel.SetBinding(Label.TextProperty, "ConfirmationPopupContent");
                contentLabel.TextColor = Color.Gray;
                stack.Children.Add(contentLabel);

                return stack;
            }
        }
    }

}
