/*
 * Builds the filter form for a product ledger report in code. The form is a scroll view holding a
 * seven-row grid with branch, product and warehouse pickers, a from/to date pair, a batch combo
 * box and a serial number entry. The controls bind by path to the binding context they inherit, so
 * the layout holds no data of its own. Selections flow back two-way, and the product, warehouse
 * and batch pickers raise commands when their selection changes. Helpers build the repeated
 * pieces: bound row heights, validation labels fed from ValidationErrors entries through
 * converters, and date inputs. Styles and converters come from GetStaticResource, which reads root
 * first, so root must be assigned before LoadDataTemplate runs if page-level resources are to be
 * used.
 */
using LorroTix.Behaviors;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;

namespace LorroTix.Views.Reports.ProductLedgerReport {
    
    
    public partial class ProductLedgerReport : global::Xamarin.Forms.ContentPage {

        private sealed partial class FilterFormTemplate {

            // The page, whose resources GetStaticResource looks in first.
            internal VisualElement root;

            /// <summary>
            /// Each call creates a fresh control tree and a fresh NameScope attached to the scroll
            /// view. Names registered below therefore belong to this instance's scope rather than
            /// to the page's.
            /// </summary>
            internal object LoadDataTemplate() {
                var scrollView = new ScrollView();
                var nameScope = new global::Xamarin.Forms.Internals.NameScope();
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(scrollView, nameScope);

                var grid = new Grid {
                    Padding = new Thickness(15, 20, 15, 0),
                    BackgroundColor = Color.White
                };
                // The order of these definitions fixes the indices used by Grid.SetRow below: 0
                // branch, 1 product, 2 warehouse, 3 dates, 4 batch, 5 serial number, and 6 a
                // 30-unit row with no child. Rows 0, 2, 4 and 5 take their heights from bound
                // properties so they can be resized, while rows 1 and 3 stay fixed at 60.
                grid.RowDefinitions.Add(CreateBoundRow("BranchHeight"));
                grid.RowDefinitions.Add(new RowDefinition { Height = 60 });
                grid.RowDefinitions.Add(CreateBoundRow("MasterGroupHeight"));
                grid.RowDefinitions.Add(new RowDefinition { Height = 60 });
                grid.RowDefinitions.Add(CreateBoundRow("BatchHeight"));
                grid.RowDefinitions.Add(CreateBoundRow("SerialNumberHeight"));
                grid.RowDefinitions.Add(new RowDefinition { Height = 30 });

                // Branch
                var branchGrid = new Grid();
                Grid.SetRow(branchGrid, 0);
                // EnableBranch hides the grid and the auto complete, but the row's space comes
                // from BranchHeight. Hiding the branch therefore collapses the row only if
                // BranchHeight changes as well.
                branchGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("EnableBranch"));
                var branchStack = new StackLayout();
                var branchAutoComplete = new SfAutoComplete();
                branchAutoComplete.SetBinding(VisualElement.IsVisibleProperty, new Binding("EnableBranch"));
                branchAutoComplete.SetBinding(SfAutoComplete.DataSourceProperty, new Binding("BranchList"));
                branchAutoComplete.DisplayMemberPath = "Name";
                branchAutoComplete.MultiSelectMode = MultiSelectMode.None;
                branchAutoComplete.TokensWrapMode = TokensWrapMode.Wrap;
                branchAutoComplete.IsSelectedItemsVisibleInDropDown = false;
                branchAutoComplete.DropDownItemHeight = 40;
                branchAutoComplete.MaximumDropDownHeight = 150;
                // With MultiSelectMode.None only one branch is chosen, yet both SelectedItem and
                // SelectedIndices are pushed back to the view model two-way, so both properties
                // must agree on the selection.
                branchAutoComplete.SetBinding(SfAutoComplete.SelectedItemProperty, new Binding("SelectedBranch", BindingMode.TwoWay));
                branchAutoComplete.SetBinding(SfAutoComplete.SelectedIndicesProperty, new Binding("SelectedBranchIndices", BindingMode.TwoWay));
                branchAutoComplete.Style = (Xamarin.Forms.Style)GetStaticResource("SfAutoCompleteStyle");
                branchAutoComplete.Watermark = "Branches";
                branchAutoComplete.ItemTemplate = CreateNameItemTemplate();
                // The name goes into the template's own scope, and it becomes the StyleId only
                // when none is set yet.
                RegisterName(nameScope, "autoComplete1", branchAutoComplete);
                branchStack.Children.Add(branchAutoComplete);
                // The label reads the BranchId entry of the ValidationErrors indexer, so it
                // appears only when that key has errors.
                branchStack.Children.Add(CreateValidationLabel("ProductLedgerReportParams.ValidationErrors[BranchId]"));
                branchGrid.Children.Add(branchStack);
                grid.Children.Add(branchGrid);

                // Product
                var productGrid = new Grid();
                Grid.SetRow(productGrid, 1);
                var productStack = new StackLayout();
                var productAutoComplete = new SfAutoComplete();
                productAutoComplete.SetBinding(SfAutoComplete.DataSourceProperty, new Binding("ProductList"));
                productAutoComplete.DropDownItemHeight = 40;
                productAutoComplete.MaximumDropDownHeight = 150;
                productAutoComplete.SetBinding(SfAutoComplete.SelectedItemProperty, new Binding("SelectedProduct", BindingMode.TwoWay));
                productAutoComplete.Style = (Xamarin.Forms.Style)GetStaticResource("SfAutoCompleteStyle");
                productAutoComplete.Watermark = "Products";
                productAutoComplete.DisplayMemberPath = "Name";
                // Each SelectionChanged event on the product picker is turned into a run of
                // ProductChangeCommand, in addition to the two-way SelectedProduct update.
                productAutoComplete.Behaviors.Add(CreateSelectionChangedBehavior("ProductChangeCommand"));
                productAutoComplete.ItemTemplate = CreateNameItemTemplate();
                RegisterName(nameScope, "autoCompleteLableFont", productAutoComplete);
                productStack.Children.Add(productAutoComplete);
                productStack.Children.Add(CreateValidationLabel("ProductLedgerReportParams.ValidationErrors[ProductId]"));
                productGrid.Children.Add(productStack);
                grid.Children.Add(productGrid);

                // Warehouse
                var warehouseGrid = new Grid();
                Grid.SetRow(warehouseGrid, 2);
                var warehouseStack = new StackLayout();
                var warehouseAutoComplete = new SfAutoComplete();
                warehouseAutoComplete.SetBinding(SfAutoComplete.DataSourceProperty, new Binding("WarehouseList"));
                warehouseAutoComplete.DropDownItemHeight = 40;
                warehouseAutoComplete.MaximumDropDownHeight = 150;
                warehouseAutoComplete.SetBinding(SfAutoComplete.SelectedItemProperty, new Binding("SelectedWarehouse", BindingMode.TwoWay));
                warehouseAutoComplete.Style = (Xamarin.Forms.Style)GetStaticResource("SfAutoCompleteStyle");
                warehouseAutoComplete.Watermark = "Warehouse";
                warehouseAutoComplete.DisplayMemberPath = "Name";
                // A warehouse change runs its own command; the bound path is spelled
                // WareHouseChangeCommand and must match the view model's property exactly.
                warehouseAutoComplete.Behaviors.Add(CreateSelectionChangedBehavior("WareHouseChangeCommand"));
                warehouseAutoComplete.ItemTemplate = CreateNameItemTemplate();
                warehouseStack.Children.Add(warehouseAutoComplete);
                warehouseStack.Children.Add(CreateValidationLabel("ProductLedgerReportParams.ValidationErrors[WarehouseId]"));
                warehouseGrid.Children.Add(warehouseStack);
                grid.Children.Add(warehouseGrid);

                // Date range
                var dateGrid = new Grid();
                Grid.SetRow(dateGrid, 3);
                // Two 50-star columns split the width evenly: a 300-wide grid gives each date
                // input 150.
                var dateColumns = new Grid { RowSpacing = 0 };
                dateColumns.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });
                dateColumns.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });
                dateColumns.Children.Add(CreateDateInput(0, "From Date",
                    "ProductLedgerReportParams.ValidationErrors[From]", "ProductLedgerReportParams.From"));
                dateColumns.Children.Add(CreateDateInput(1, "To Date",
                    "ProductLedgerReportParams.ValidationErrors[To]", "ProductLedgerReportParams.To"));
                dateGrid.Children.Add(dateColumns);
                grid.Children.Add(dateGrid);

                // Batch
                var batchGrid = new Grid();
                Grid.SetRow(batchGrid, 4);
                // The batch row, its input layout and its combo box all follow HasBatch. The row
                // height, however, comes separately from BatchHeight.
                batchGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasBatch", BindingMode.TwoWay));
                var batchStack = new StackLayout();
                var batchInputLayout = new SfTextInputLayout { Hint = "Batch" };
                batchInputLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasBatch", BindingMode.TwoWay));
                batchInputLayout.Style = (Xamarin.Forms.Style)GetStaticResource("sftextInputLayoutStyle");
                var batchComboBox = new SfComboBox();
                // Items are shown by their BatchDisplayName, and the chosen one is written back to
                // SelectedBatch.
                batchComboBox.SetBinding(SfComboBox.DataSourceProperty, new Binding("BatchList", BindingMode.TwoWay));
                batchComboBox.DisplayMemberPath = "BatchDisplayName";
                batchComboBox.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasBatch", BindingMode.TwoWay));
                batchComboBox.SetBinding(SfComboBox.SelectedItemProperty, new Binding("SelectedBatch", BindingMode.TwoWay));
                batchComboBox.Style = (Xamarin.Forms.Style)GetStaticResource("SfComboBoxStyle");
                batchComboBox.Behaviors.Add(CreateSelectionChangedBehavior("BatchChangeCommand"));
                RegisterName(nameScope, "comboBox5", batchComboBox);
                // The combo box becomes the input view of the text input layout, which supplies
                // the "Batch" hint and the shared outline style.
                batchInputLayout.InputView = batchComboBox;
                batchStack.Children.Add(batchInputLayout);
                batchGrid.Children.Add(batchStack);
                grid.Children.Add(batchGrid);

                // Serial number
                var serialGrid = new Grid();
                Grid.SetRow(serialGrid, 5);
                serialGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasSerial", BindingMode.TwoWay));
                var serialInputLayout = new SfTextInputLayout { ErrorColor = Color.Red };
                // The same error path feeds two converters. FirstValidationErrorConverter supplies
                // the message and ValidPropertyConverter decides whether the layout shows its
                // error state.
                serialInputLayout.SetBinding(SfTextInputLayout.ErrorTextProperty,
                    new Binding("ProductLedgerReportParams.ValidationErrors[SerialNumber]", converter: (IValueConverter)GetStaticResource("FirstValidationErrorConverter")));
                serialInputLayout.SetBinding(SfTextInputLayout.HasErrorProperty,
                    new Binding("ProductLedgerReportParams.ValidationErrors[SerialNumber]", converter: (IValueConverter)GetStaticResource("ValidPropertyConverter")));
                serialInputLayout.Hint = "Serial Number";
                serialInputLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasSerial", BindingMode.TwoWay));
                serialInputLayout.Style = (Xamarin.Forms.Style)GetStaticResource("sftextInputLayoutStyle");
                var serialEntry = new Entry();
                serialEntry.Style = (Xamarin.Forms.Style)GetStaticResource("EntryStyle");
                // Typed text goes straight into ProductLedgerReportParams.SerialNumber, the same
                // object whose ValidationErrors drive the error display above.
                serialEntry.SetBinding(Entry.TextProperty, new Binding("ProductLedgerReportParams.SerialNumber", BindingMode.TwoWay));
                serialInputLayout.InputView = serialEntry;
                serialGrid.Children.Add(serialInputLayout);
                grid.Children.Add(serialGrid);

                // Wrapping the grid in a scroll view keeps the lower rows reachable when the bound
                // heights exceed the screen.
                scrollView.Content = grid;
                return scrollView;
            }

            /// <summary>
            /// The row stays in the grid even when its bound height shrinks. Later rows therefore
            /// keep their indices, and only the space taken changes.
            /// </summary>
            private static RowDefinition CreateBoundRow(string heightPath) {
                var row = new RowDefinition();
                row.SetBinding(RowDefinition.HeightProperty, new Binding(heightPath));
                return row;
            }

            /// <summary>
            /// Registers the element under the name in the given scope. It copies the name into
            /// StyleId only when StyleId is null, so an existing StyleId is kept.
            /// </summary>
            private static void RegisterName(global::Xamarin.Forms.Internals.INameScope nameScope, string name, Element element) {
                nameScope.RegisterName(name, element);
                if (element.StyleId == null) {
                    element.StyleId = name;
                }
            }

            /// <summary>
            /// Builds a behavior that listens for the event named "SelectionChanged" on the control
            /// it is attached to and invokes the command found at commandPath.
            /// </summary>
            private static EventToCommandBehavior CreateSelectionChangedBehavior(string commandPath) {
                var behavior = new EventToCommandBehavior();
                behavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding(commandPath));
                behavior.SetValue(EventToCommandBehavior.EventNameProperty, "SelectionChanged");
                return behavior;
            }

            /// <summary>
            /// Builds a small error label under a picker. Visibility and text come from the same
            /// error path: ValidPropertyConverter decides whether it shows, and
            /// FirstValidationErrorConverter picks the message. FontSize and TextColor are set as
            /// local values, so they win over any matching setters in AutoCompleteValidationStyle.
            /// </summary>
            private Label CreateValidationLabel(string errorPath) {
                var label = new Label { FontSize = 12 };
                label.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding(errorPath, converter: (IValueConverter)GetStaticResource("ValidPropertyConverter")));
                label.Style = (Xamarin.Forms.Style)GetStaticResource("AutoCompleteValidationStyle");
                label.SetBinding(Label.TextProperty,
                    new Binding(errorPath, converter: (IValueConverter)GetStaticResource("FirstValidationErrorConverter")));
                label.TextColor = Color.Red;
                return label;
            }

            /// <summary>
            /// Builds one half of the date row: a cell in row 0 at the given column (0 for From, 1
            /// for To), holding an outlined date picker with its own error state.
            /// </summary>
            private Grid CreateDateInput(int column, string hint, string errorPath, string datePath) {
                var cell = new Grid { VerticalOptions = LayoutOptions.Center };
                Grid.SetRow(cell, 0);
                Grid.SetColumn(cell, column);
                var inputLayout = new SfTextInputLayout { ErrorColor = Color.Red };
                inputLayout.SetBinding(SfTextInputLayout.ErrorTextProperty,
                    new Binding(errorPath, converter: (IValueConverter)GetStaticResource("FirstValidationErrorConverter")));
                inputLayout.SetBinding(SfTextInputLayout.HasErrorProperty,
                    new Binding(errorPath, converter: (IValueConverter)GetStaticResource("ValidPropertyConverter")));
                inputLayout.Hint = hint;
                inputLayout.Style = (Xamarin.Forms.Style)GetStaticResource("sftextInputLayoutStyle");
                var datePicker = new DatePicker();
                // The date passes through UtcToLocalDateTimeConverter in both directions. The
                // picker shows the converted value, and a picked date is converted back before it
                // is stored at datePath.
                datePicker.SetBinding(DatePicker.DateProperty,
                    new Binding(datePath, BindingMode.TwoWay, (IValueConverter)GetStaticResource("UtcToLocalDateTimeConverter")));
                datePicker.FontSize = 12;
                inputLayout.InputView = datePicker;
                cell.Children.Add(inputLayout);
                return cell;
            }

            /// <summary>
            /// Resolves a resource by key. It tries root's own dictionary first, skipping that step
            /// when root or its Resources is null. Otherwise it falls back to the application's
            /// resource dictionary, so a key missing from the page still resolves if it is defined
            /// at the application level.
            /// </summary>
            private object GetStaticResource(string key) {
                if (root != null && root.Resources != null && root.Resources.TryGetValue(key, out object value)) {
                    return value;
                }
                return Application.Current.Resources[key];
            }
        }
    }
}
