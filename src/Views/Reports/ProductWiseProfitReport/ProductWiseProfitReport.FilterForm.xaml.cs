/*
 * Builds the filter form for the product-wise profit report in code: a scroll view around a
 * seven-row grid holding branch, customer, principal, category, brand, date-range and product
 * inputs. Each input binds by path to the binding context it inherits, so selections flow two-way
 * to the view model, and selection events reach commands through EventToCommandBehavior. Dates and
 * validation errors are read through the params object under ParamsPath. Styles and converters
 * come from FindResource, which looks in root's resources before the application's, so root should
 * be set before LoadDataTemplate runs if page-level resources are to win.
 */
using LorroTix.Behaviors;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views.Reports.ProductWiseProfitReport
{
    public partial class ProductWiseProfitReport : ContentPage
    {
        private sealed partial class FilterFormTemplate
        {
            // The page, whose resources FindResource looks in first.
            internal VisualElement root;

            /// <summary>
            /// Prefix for every binding into the report parameters object, used both by the date
            /// pickers and by ValidationPath; renaming it changes the date bindings and every error
            /// binding at once.
            /// </summary>
            private const string ParamsPath = "ProductWiseProfitReportParams";

            /// <summary>
            /// Each call builds a new control tree with its own name scope, so repeated calls yield
            /// independent instances. The result is typed object but is always the ScrollView built
            /// at the end.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var layoutGrid = new Grid
                {
                    Padding = new Thickness(15, 20, 15, 0),
                    BackgroundColor = Color.White
                };
                // Row 0's height is bound to BranchHeight rather than fixed, so the view model can
                // collapse the branch row when branches are hidden; visibility alone would leave
                // an empty gap.
                var branchRow = new RowDefinition();
                branchRow.SetBinding(RowDefinition.HeightProperty, new Binding("BranchHeight"));
                layoutGrid.RowDefinitions.Add(branchRow);
                // Adds rows 1 to 6 at 60 units each, giving seven rows whose indices match the
                // Grid.SetRow calls below (0 for branches through 6 for product).
                for (int i = 0; i < 6; i++)
                {
                    layoutGrid.RowDefinitions.Add(new RowDefinition { Height = 60 });
                }

                // Branches
                var branchAutoComplete = new SfAutoComplete
                {
                    MultiSelectMode = MultiSelectMode.None,
                    TokensWrapMode = TokensWrapMode.Wrap,
                    IsSelectedItemsVisibleInDropDown = false,
                    DropDownItemHeight = 40,
                    MaximumDropDownHeight = 150,
                    Style = (Style)FindResource("SfAutoCompleteStyle"),
                    Watermark = "Branches",
                    ItemTemplate = CreateNameItemTemplate()
                };
                // Visibility is bound here and again on the wrapper grid, so EnableBranch hides
                // both the control and its validation label.
                branchAutoComplete.SetBinding(VisualElement.IsVisibleProperty, new Binding("EnableBranch"));
                branchAutoComplete.SetBinding(SfAutoComplete.DataSourceProperty, new Binding("BranchList"));
                branchAutoComplete.DisplayMemberPath = "Name";
                // SelectedItem and SelectedIndices are both bound two-way; with
                // MultiSelectMode.None the view model can set the selection by either property.
                branchAutoComplete.SetBinding(SfAutoComplete.SelectedItemProperty, new Binding("SelectedBranch", BindingMode.TwoWay));
                branchAutoComplete.SetBinding(SfAutoComplete.SelectedIndicesProperty, new Binding("SelectedBranchIndices", BindingMode.TwoWay));

                var branchStack = new StackLayout();
                branchStack.Children.Add(branchAutoComplete);
                // The label shows the first error stored under "BranchId" and stays hidden when
                // there is none.
                branchStack.Children.Add(CreateValidationLabel("BranchId"));

                var branchGrid = new Grid();
                branchGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("EnableBranch"));
                branchGrid.Children.Add(branchStack);
                Grid.SetRow(branchGrid, 0);
                layoutGrid.Children.Add(branchGrid);

                // Customer
                var customerAutoComplete = new SfAutoComplete
                {
                    DropDownItemHeight = 40,
                    MaximumDropDownHeight = 150,
                    Style = (Style)FindResource("SfAutoCompleteStyle"),
                    Watermark = "Customer",
                    DisplayMemberPath = "Name",
                    ItemTemplate = CreateNameItemTemplate()
                };
                customerAutoComplete.SetBinding(SfAutoComplete.DataSourceProperty, new Binding("CustomerList"));
                customerAutoComplete.SetBinding(SfAutoComplete.SelectedItemProperty, new Binding("SelectedCustomer", BindingMode.TwoWay));
                // SelectionChanged and ValueChanged each fire their own command, so both picking
                // an item and changing the text reach the view model.
                customerAutoComplete.Behaviors.Add(CreateCommandBehavior("CustomerChangeCommand", "SelectionChanged"));
                customerAutoComplete.Behaviors.Add(CreateCommandBehavior("CustomerValueCommand", "ValueChanged"));

                var customerStack = new StackLayout();
                customerStack.Children.Add(customerAutoComplete);
                customerStack.Children.Add(CreateValidationLabel("CustomerId"));

                var customerGrid = new Grid();
                customerGrid.Children.Add(customerStack);
                Grid.SetRow(customerGrid, 1);
                layoutGrid.Children.Add(customerGrid);

                // Principal
                var principalAutoComplete = new SfAutoComplete
                {
                    DropDownItemHeight = 40,
                    MaximumDropDownHeight = 150,
                    Style = (Style)FindResource("SfAutoCompleteStyle"),
                    Watermark = "Principal",
                    ItemTemplate = CreateNameItemTemplate()
                };
                principalAutoComplete.SetBinding(SfAutoComplete.DataSourceProperty, new Binding("PrincipalList"));
                principalAutoComplete.SetBinding(SfAutoComplete.SelectedItemProperty, new Binding("SelectedPrincipal", BindingMode.TwoWay));
                // Only SelectionChanged is wired here; typing in this box raises no command of its
                // own.
                principalAutoComplete.Behaviors.Add(CreateCommandBehavior("PrincipalChangeCommand", "SelectionChanged"));

                var principalStack = new StackLayout();
                principalStack.Children.Add(principalAutoComplete);
                principalStack.Children.Add(CreateValidationLabel("PrincipalId"));

                var principalGrid = new Grid();
                principalGrid.Children.Add(principalStack);
                Grid.SetRow(principalGrid, 2);
                layoutGrid.Children.Add(principalGrid);

                // Product category
                var categoryComboBox = CreateComboBox("ProductCategoryList", "SelectedProductCategory", "ProductCategoryChangeCommand", "Name");
                // Only the category box has its drop-down height capped at 150; the brand and
                // product boxes keep whatever the style or control default gives.
                categoryComboBox.MaximumDropDownHeight = 150;
                var categoryGrid = new Grid();
                // A null error property means category never shows a validation error.
                categoryGrid.Children.Add(CreateInputLayout("Product category", null, categoryComboBox));
                Grid.SetRow(categoryGrid, 3);
                layoutGrid.Children.Add(categoryGrid);

                // Brand
                var brandComboBox = CreateComboBox("BrandList", "SelectedBrand", "BrandChangeCommand", "Name");
                var brandGrid = new Grid();
                brandGrid.Children.Add(CreateInputLayout("Brand", "BrandId", brandComboBox));
                Grid.SetRow(brandGrid, 4);
                layoutGrid.Children.Add(brandGrid);

                // Date range
                var dateGrid = new Grid { RowSpacing = 0 };
                // Two equal star columns split the width 50/50 between From and To.
                dateGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });
                dateGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });

                var fromGrid = new Grid { VerticalOptions = LayoutOptions.Center };
                // Binds the picker to "ProductWiseProfitReportParams.From" and shows errors stored
                // under the key "From"; the To picker below follows the same pattern.
                fromGrid.Children.Add(CreateInputLayout("From Date", "From", CreateDatePicker(ParamsPath + ".From")));
                Grid.SetRow(fromGrid, 0);
                Grid.SetColumn(fromGrid, 0);
                dateGrid.Children.Add(fromGrid);

                var toGrid = new Grid { VerticalOptions = LayoutOptions.Center };
                toGrid.Children.Add(CreateInputLayout("To Date", "To", CreateDatePicker(ParamsPath + ".To")));
                Grid.SetRow(toGrid, 0);
                Grid.SetColumn(toGrid, 1);
                dateGrid.Children.Add(toGrid);

                var dateRangeGrid = new Grid();
                dateRangeGrid.Children.Add(dateGrid);
                // The whole date pair sits in outer row 5, even though the product field is listed
                // after it.
                Grid.SetRow(dateRangeGrid, 5);
                layoutGrid.Children.Add(dateRangeGrid);

                // Product
                var productComboBox = CreateComboBox("ProductList", "SelectedProduct", "ProductChangeCommand", "Name");
                var productGrid = new Grid();
                productGrid.Children.Add(CreateInputLayout("Product", "ProductId", productComboBox));
                Grid.SetRow(productGrid, 6);
                layoutGrid.Children.Add(productGrid);

                var scrollView = new ScrollView { Content = layoutGrid };
                // Names are registered in a scope attached to the scroll view rather than the
                // page, so lookups by these names resolve within this template instance.
                var nameScope = new NameScope();
                NameScope.SetNameScope(scrollView, nameScope);
                RegisterName(nameScope, "autoComplete1", branchAutoComplete);
                RegisterName(nameScope, "autoComplete", customerAutoComplete);
                RegisterName(nameScope, "autoComplete2", principalAutoComplete);
                return scrollView;
            }

            private object FindResource(string key)
            {
                // Page resources take precedence: if root has a "SfComboBoxStyle" entry, that one
                // is used. Otherwise the key is read from Application.Current.Resources, whose
                // indexer throws when the key is missing there too.
                if (root?.Resources != null && root.Resources.TryGetValue(key, out object value))
                {
                    return value;
                }
                return Application.Current.Resources[key];
            }

            /// <summary>
            /// Registers the element under the given name, and copies the name into StyleId only
            /// when StyleId is still null, so an existing StyleId is kept.
            /// </summary>
            private static void RegisterName(INameScope nameScope, string name, Element element)
            {
                nameScope.RegisterName(name, element);
                if (element.StyleId == null)
                {
                    element.StyleId = name;
                }
            }

            private static string ValidationPath(string propertyName)
            {
                // Builds an indexer binding path; for example, "BrandId" gives
                // "ProductWiseProfitReportParams.ValidationErrors[BrandId]", which reads that key
                // from the ValidationErrors collection.
                return ParamsPath + ".ValidationErrors[" + propertyName + "]";
            }

            private Label CreateValidationLabel(string propertyName)
            {
                var label = new Label
                {
                    FontSize = 12,
                    Style = (Style)FindResource("AutoCompleteValidationStyle"),
                    TextColor = Color.Red
                };
                // The same error entry is bound twice through different converters:
                // ValidPropertyConverter drives visibility and FirstValidationErrorConverter
                // supplies the text, so the label appears only when there is a message to show.
                label.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding(ValidationPath(propertyName), converter: (IValueConverter)FindResource("ValidPropertyConverter")));
                label.SetBinding(Label.TextProperty,
                    new Binding(ValidationPath(propertyName), converter: (IValueConverter)FindResource("FirstValidationErrorConverter")));
                return label;
            }

            /// <summary>
            /// The command is bound by path, so it resolves against the behavior's binding context,
            /// while the event name is a fixed value. The behavior raises the command when the
            /// named event fires on the control it is attached to.
            /// </summary>
            private static EventToCommandBehavior CreateCommandBehavior(string commandPath, string eventName)
            {
                var behavior = new EventToCommandBehavior();
                behavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding(commandPath));
                behavior.SetValue(EventToCommandBehavior.EventNameProperty, eventName);
                return behavior;
            }

            /// <summary>
            /// Binds items and the two-way selection, applies the shared combo style, and routes
            /// SelectionChanged to the given command. A null displayMemberPath leaves
            /// DisplayMemberPath at the control's default.
            /// </summary>
            private SfComboBox CreateComboBox(string itemsPath, string selectedPath, string commandPath, string displayMemberPath)
            {
                var comboBox = new SfComboBox();
                comboBox.SetBinding(SfComboBox.DataSourceProperty, new Binding(itemsPath));
                if (displayMemberPath != null)
                {
                    comboBox.DisplayMemberPath = displayMemberPath;
                }
                comboBox.SetBinding(SfComboBox.SelectedItemProperty, new Binding(selectedPath, BindingMode.TwoWay));
                comboBox.Style = (Style)FindResource("SfComboBoxStyle");
                comboBox.Behaviors.Add(CreateCommandBehavior(commandPath, "SelectionChanged"));
                return comboBox;
            }

            private DatePicker CreateDatePicker(string datePath)
            {
                var datePicker = new DatePicker { FontSize = 12 };
                // Two-way through UtcToLocalDateTimeConverter, so the converter runs both when the
                // stored value is shown and when a picked date is written back.
                datePicker.SetBinding(DatePicker.DateProperty,
                    new Binding(datePath, BindingMode.TwoWay, (IValueConverter)FindResource("UtcToLocalDateTimeConverter")));
                return datePicker;
            }

            private SfTextInputLayout CreateInputLayout(string hint, string errorPropertyName, View inputView)
            {
                var inputLayout = new SfTextInputLayout();
                // With a null errorPropertyName no error text, error state or error colour is
                // bound, so the field can never show a validation error; the category field relies
                // on this.
                if (errorPropertyName != null)
                {
                    inputLayout.ErrorColor = Color.Red;
                    inputLayout.SetBinding(SfTextInputLayout.ErrorTextProperty,
                        new Binding(ValidationPath(errorPropertyName), converter: (IValueConverter)FindResource("FirstValidationErrorConverter")));
                    // HasError follows ValidPropertyConverter on the same entry that feeds
                    // ErrorText, keeping the error state and its message in step.
                    inputLayout.SetBinding(SfTextInputLayout.HasErrorProperty,
                        new Binding(ValidationPath(errorPropertyName), converter: (IValueConverter)FindResource("ValidPropertyConverter")));
                }
                inputLayout.Hint = hint;
                // The hint is set before the style is applied, and the wrapped control is attached
                // last as the layout's InputView.
                inputLayout.Style = (Style)FindResource("sftextInputLayoutStyle");
                inputLayout.InputView = inputView;
                return inputLayout;
            }
        }
    }
}
