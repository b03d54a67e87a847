namespace LorroTix.Views
{
    using Syncfusion.SfDataGrid.XForms;
    using Xamarin.Forms;

    public partial class PurchaseReturnFormView : ContentPage
    {
        /// <summary>
        /// Builds the popup title: one bold, centred, word-wrapped label whose text comes from the
        /// binding context's ConfirmationPopupTitle.
        /// </summary>
        private sealed class ConfirmationTitleTemplate
        {
            internal object[] parentValues;
            internal PurchaseReturnFormView root;

            internal object LoadDataTemplate()
            {
                global::Xamarin.Forms.StackLayout stack = new global::Xamarin.Forms.StackLayout();
                // Each call creates a new layout with its own name scope, so every popup instance
                // starts from fresh controls.
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(stack, new global::Xamarin.Forms.Internals.NameScope());
                stack.Padding = new global::Xamarin.Forms.Thickness(20.0, 10.0, 0.0, 0.0);
                stack.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                stack.VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                global::Xamarin.Forms.StackLayout stackLayout = stack;
                global::Xamarin.Forms.Label label1 = new global::Xamarin.Forms.Label();
                label1.FontAttributes =
                    (global::Xamarin.Forms.FontAttributes) new global::Xamarin.Forms.FontAttributesConverter().ConvertFromInvariantString("Bold");
                // The converter parses "19" as a size of 19.0.
                label1.FontSize = (double) new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("19");
                label1.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.CenterAndExpand;
                label1.LineBreakMode = global::Xamarin.Forms.LineBreakMode.WordWrap;
                label1.SetBinding(global::Xamarin.Forms.Label.TextProperty, "ConfirmationPopupTitle");
                label1.TextColor = global::Xamarin.Forms.Color.Black;
                stackLayout.Children.Add(label1);
                return stackLayout;
            }
        }

        /// <summary>
        /// Builds the popup body: the out-of-stock grid and a message label in a row; either, both
        /// or neither can show, through two separate flags.
        /// </summary>
        private sealed class ConfirmationContentTemplate
        {
            internal object[] parentValues;
            internal PurchaseReturnFormView root;

            internal object LoadDataTemplate()
            {
                GridTextColumn __GridTextColumn1;
                GridTextColumn __GridTextColumn2;
                GridTextColumn __GridTextColumn3;
                GridTextColumn __GridTextColumn4;
                GridTextColumn __GridTextColumn5;
                global::Syncfusion.SfDataGrid.XForms.SfDataGrid __sfDataGrid = new global::Syncfusion.SfDataGrid.XForms.SfDataGrid();
                global::Xamarin.Forms.StackLayout stack = new global::Xamarin.Forms.StackLayout();
                global::Xamarin.Forms.Internals.NameScope namescope = new global::Xamarin.Forms.Internals.NameScope();
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(stack, namescope);
                ((global::Xamarin.Forms.Internals.INameScope) namescope).RegisterName("stack", stack);
                // A StyleId that is already set is kept; "stack" is only a default.
                if (((global::Xamarin.Forms.Element) stack).StyleId == null)
                    ((global::Xamarin.Forms.Element) stack).StyleId = "stack";
                ((global::Xamarin.Forms.Internals.INameScope) namescope).RegisterName("dataGrid", __sfDataGrid);
                if (__sfDataGrid.StyleId == null)
                    __sfDataGrid.StyleId = "dataGrid";
                stack.Padding = new global::Xamarin.Forms.Thickness(20.0, 10.0, 5.0, 5.0);
                stack.BackgroundColor = global::Xamarin.Forms.Color.White;
                // Horizontal, so the label sits to the right of the grid rather than below it.
                stack.Orientation = global::Xamarin.Forms.StackOrientation.Horizontal;
                global::Xamarin.Forms.StackLayout stackLayout = stack;
                // Only the five columns below are shown; each MappingName must match a property
                // name on the OutOfStockItems elements.
                __sfDataGrid.AutoGenerateColumns = false;
                // Star sizing shares the available width across the five columns instead of sizing
                // each to its content.
                __sfDataGrid.ColumnSizer = global::Syncfusion.SfDataGrid.XForms.ColumnSizer.Star;
                // Visibility comes from its own flag rather than from the item count, so an empty
                // OutOfStockItems can still show a grid with only headers.
                __sfDataGrid.SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty, "ShowConfirmationPopupGrid");
                __sfDataGrid.SetBinding(global::Syncfusion.SfDataGrid.XForms.SfDataGrid.ItemsSourceProperty, "OutOfStockItems");
                __GridTextColumn1 = new global::Syncfusion.SfDataGrid.XForms.GridTextColumn();
                __GridTextColumn1.HeaderText = "Product Name";
                __GridTextColumn1.MappingName = "ProductName";
                __sfDataGrid.Columns.Add(__GridTextColumn1);
                __GridTextColumn2 = new global::Syncfusion.SfDataGrid.XForms.GridTextColumn();
                __GridTextColumn2.HeaderText = "Warehouse Name";
                __GridTextColumn2.MappingName = "WarehouseName";
                __sfDataGrid.Columns.Add(__GridTextColumn2);
                __GridTextColumn3 = new global::Syncfusion.SfDataGrid.XForms.GridTextColumn();
                __GridTextColumn3.HeaderText = "Batch Number";
                __GridTextColumn3.MappingName = "BatchNumber";
                __sfDataGrid.Columns.Add(__GridTextColumn3);
                __GridTextColumn4 = new global::Syncfusion.SfDataGrid.XForms.GridTextColumn();
                __GridTextColumn4.HeaderText = "Serial Number";
                __GridTextColumn4.MappingName = "SerialNumber";
                __sfDataGrid.Columns.Add(__GridTextColumn4);
                // This column sets no HeaderText.
                __GridTextColumn5 = new global::Syncfusion.SfDataGrid.XForms.GridTextColumn();
                __GridTextColumn5.MappingName = "Message";
                __sfDataGrid.Columns.Add(__GridTextColumn5);
                stackLayout.Children.Add(__sfDataGrid);
                global::Xamarin.Forms.Label __label1 = new global::Xamarin.Forms.Label();
                __label1.BackgroundColor = global::Xamarin.Forms.Color.White;
                __label1.FontSize = (double) new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("16");
                // Shown or hidden independently of the grid.
                __label1.SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty, "ShowConfirmationPopupContent");
                __label1.SetBinding(global::Xamarin.Forms.Label.TextProperty, "ConfirmationPopupContent");
                __label1.TextColor = global::Xamarin.Forms.Color.Gray;
                stackLayout.Children.Add(__label1);
                return stackLayout;
            }
        }
    }
}
