/*
 * Builds the customer payment report's filter panel in code. It is a scroll view over a five-row
 * grid holding a branch picker, a customer picker, a from/to date pair, a status combo box and a
 * master-group combo box. Every control binds by path to the inherited binding context, so that
 * context must expose the listed properties and commands, such as BranchList, SelectedCustomer and
 * CustomerPaymentParams. Styles and converters come from FindStaticResource, which searches page
 * resources before application resources. Validation messages are read from
 * CustomerPaymentParams.ValidationErrors, keyed by field name.
 */
using LorroTix.Behaviors;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    public partial class CustomerPaymentReportFormView : ContentPage
    {
        /// <summary>
        /// Returns the page-level entry when both dictionaries hold the key, otherwise the
        /// application-level one, otherwise null. Callers cast the result straight to Style or
        /// IValueConverter. A missing key therefore yields null rather than an exception, while an
        /// entry of another type makes the cast throw InvalidCastException.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // Reuses the out variable declared in the first lookup, so a miss there does not leak
            // a stale value into this branch.
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }

        /// <summary>
        /// Creates a new control tree on each call. Its object return type matches the
        /// Func&lt;object&gt; that DataTemplate accepts, the same shape as the item-template
        /// loaders passed to the autocompletes below.
        /// </summary>
        private object LoadFilterTemplate()
        {
            var scrollView = new ScrollView();
            // The name scope is attached to the scroll view, so "autoComplete1" and "autoComplete"
            // are registered per tree. Each call gets its own scope, so building the template
            // twice never registers the same name twice in one scope.
            var nameScope = new Xamarin.Forms.Internals.NameScope();
            Xamarin.Forms.Internals.NameScope.SetNameScope(scrollView, nameScope);

            var filterGrid = new Grid
            {
                Padding = new Thickness(15, 20, 15, 20),
                BackgroundColor = Color.White
            };

            // Row 0's height is bound to BranchHeight, which lets the binding context shrink the
            // branch row when branches are not used. The bound value must be a GridLength.
            var branchRow = new RowDefinition();
            branchRow.SetBinding(RowDefinition.HeightProperty, "BranchHeight");
            filterGrid.RowDefinitions.Add(branchRow);
            // Rows 1 to 3 are each 1*, so they split whatever height rows 0 and 4 leave over into
            // equal thirds.
            filterGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            filterGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            filterGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            var masterGroupRow = new RowDefinition();
            masterGroupRow.SetBinding(RowDefinition.HeightProperty, "MasterGroupHeight");
            filterGrid.RowDefinitions.Add(masterGroupRow);

            // Branch
            var branchGrid = new Grid();
            Grid.SetRow(branchGrid, 0);
            // The grid and the autocomplete inside it are both bound to EnableBranch, so the error
            // label is hidden along with the picker.
            branchGrid.SetBinding(VisualElement.IsVisibleProperty, "EnableBranch");
            var branchStack = new StackLayout();

            var branchAutoComplete = new SfAutoComplete { StyleId = "autoComplete1" };
            ((Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("autoComplete1", branchAutoComplete);
            branchAutoComplete.SetBinding(VisualElement.IsVisibleProperty, "EnableBranch");
            branchAutoComplete.SetBinding(SfAutoComplete.DataSourceProperty, "BranchList");
            branchAutoComplete.DisplayMemberPath = "Name";
            // Single-item selection. Even so, both SelectedBranch and SelectedBranchIndices are
            // written back two-way, so both properties on the binding context change when the user
            // picks a branch.
            branchAutoComplete.SetValue(SfAutoComplete.MultiSelectModeProperty, MultiSelectMode.None);
            branchAutoComplete.SetValue(SfAutoComplete.TokensWrapModeProperty, TokensWrapMode.Wrap);
            branchAutoComplete.SetValue(SfAutoComplete.IsSelectedItemsVisibleInDropDownProperty, false);
            // The literal is a double because SetValue stores the boxed value as given, with no
            // numeric conversion.
            branchAutoComplete.SetValue(SfAutoComplete.DropDownItemHeightProperty, 40d);
            branchAutoComplete.SetValue(SfAutoComplete.MaximumDropDownHeightProperty, 150);
            branchAutoComplete.SetBinding(SfAutoComplete.SelectedItemProperty, "SelectedBranch", BindingMode.TwoWay);
            branchAutoComplete.SetBinding(SfAutoComplete.SelectedIndicesProperty, "SelectedBranchIndices", BindingMode.TwoWay);
            // The style is applied after the explicit SetValue calls. Values set directly on the
            // control still take precedence over style setters for the same properties, whatever
            // the order.
            branchAutoComplete.Style = (Style)FindStaticResource("SfAutoCompleteStyle");
            branchAutoComplete.SetValue(SfAutoComplete.WatermarkProperty, "Branches");
            // Branches use the indented name template, while customers further down use the plain
            // one.
            branchAutoComplete.SetValue(SfAutoComplete.ItemTemplateProperty, new DataTemplate(new ItemTemplates.IndentedNameTemplate().LoadDataTemplate));
            branchStack.Children.Add(branchAutoComplete);

            var branchErrorLabel = new Label { FontSize = 12 };
            // The visibility and text bindings share the indexer path ValidationErrors[BranchId].
            // ValidPropertyConverter turns the entry into a visibility flag, and
            // FirstValidationErrorConverter picks the message shown. Changing the key in only one
            // of the two bindings would desynchronise them.
            branchErrorLabel.SetBinding(VisualElement.IsVisibleProperty, "CustomerPaymentParams.ValidationErrors[BranchId]", converter: (IValueConverter)FindStaticResource("ValidPropertyConverter"));
            branchErrorLabel.Style = (Style)FindStaticResource("AutoCompleteValidationStyle");
            branchErrorLabel.SetBinding(Label.TextProperty, "CustomerPaymentParams.ValidationErrors[BranchId]", converter: (IValueConverter)FindStaticResource("FirstValidationErrorConverter"));
            branchErrorLabel.TextColor = Color.Red;
            branchStack.Children.Add(branchErrorLabel);

            branchGrid.Children.Add(branchStack);
            filterGrid.Children.Add(branchGrid);

            // Customer
            var customerGrid = new Grid();
            // There is no IsVisible binding here, so the customer row is always shown, unlike the
            // branch and master-group rows.
            Grid.SetRow(customerGrid, 1);
            var customerStack = new StackLayout();

            var customerAutoComplete = new SfAutoComplete { StyleId = "autoComplete" };
            ((Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("autoComplete", customerAutoComplete);
            customerAutoComplete.SetBinding(SfAutoComplete.DataSourceProperty, "CustomerList");
            customerAutoComplete.SetValue(SfAutoComplete.DropDownItemHeightProperty, 40d);
            customerAutoComplete.SetValue(SfAutoComplete.MaximumDropDownHeightProperty, 150);
            customerAutoComplete.SetBinding(SfAutoComplete.SelectedItemProperty, "SelectedCustomer", BindingMode.TwoWay);
            customerAutoComplete.Style = (Style)FindStaticResource("SfAutoCompleteStyle");
            customerAutoComplete.SetValue(SfAutoComplete.WatermarkProperty, "Customer");
            customerAutoComplete.SetValue(SfAutoComplete.DisplayMemberPathProperty, "Name");

            // The EventToCommandBehavior instances route the autocomplete's SelectionChanged and
            // ValueChanged events to CustomerChangeCommand and CustomerValueCommand. Each behavior
            // is matched to its event only by the EventName string.
            var customerChangeBehavior = new EventToCommandBehavior();
            customerChangeBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "CustomerChangeCommand");
            customerChangeBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "SelectionChanged");
            customerAutoComplete.Behaviors.Add(customerChangeBehavior);

            var customerValueBehavior = new EventToCommandBehavior();
            customerValueBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "CustomerValueCommand");
            customerValueBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "ValueChanged");
            customerAutoComplete.Behaviors.Add(customerValueBehavior);

            // The item template is set after the behaviors are attached, a step that does not
            // depend on them.
            customerAutoComplete.SetValue(SfAutoComplete.ItemTemplateProperty, new DataTemplate(new ItemTemplates.NameTemplate().LoadDataTemplate));
            customerStack.Children.Add(customerAutoComplete);

            var customerErrorLabel = new Label { FontSize = 12 };
            customerErrorLabel.SetBinding(VisualElement.IsVisibleProperty, "CustomerPaymentParams.ValidationErrors[CustomerId]", converter: (IValueConverter)FindStaticResource("ValidPropertyConverter"));
            customerErrorLabel.Style = (Style)FindStaticResource("AutoCompleteValidationStyle");
            customerErrorLabel.SetBinding(Label.TextProperty, "CustomerPaymentParams.ValidationErrors[CustomerId]", converter: (IValueConverter)FindStaticResource("FirstValidationErrorConverter"));
            customerErrorLabel.TextColor = Color.Red;
            customerStack.Children.Add(customerErrorLabel);

            customerGrid.Children.Add(customerStack);
            filterGrid.Children.Add(customerGrid);

            // Date range
            var dateGrid = new Grid();
            Grid.SetRow(dateGrid, 2);
            // Two 50* columns give the From and To pickers equal halves of the row. RowSpacing 0
            // keeps the single row tight.
            var dateColumnsGrid = new Grid { RowSpacing = 0 };
            dateColumnsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });
            dateColumnsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });

            var fromGrid = new Grid { VerticalOptions = LayoutOptions.Center };
            Grid.SetRow(fromGrid, 0);
            Grid.SetColumn(fromGrid, 0);
            var fromInputLayout = new SfTextInputLayout { ErrorColor = Color.Red };
            // Date errors are shown through the input layout's own ErrorText and HasError rather
            // than a separate label. They use the same pair of converters, keyed by From.
            fromInputLayout.SetBinding(SfTextInputLayout.ErrorTextProperty, "CustomerPaymentParams.ValidationErrors[From]", converter: (IValueConverter)FindStaticResource("FirstValidationErrorConverter"));
            fromInputLayout.SetBinding(SfTextInputLayout.HasErrorProperty, "CustomerPaymentParams.ValidationErrors[From]", converter: (IValueConverter)FindStaticResource("ValidPropertyConverter"));
            fromInputLayout.Hint = "From Date";
            fromInputLayout.Style = (Style)FindStaticResource("sftextInputLayoutStyle");
            var fromDatePicker = new DatePicker();
            // The date passes through UtcToLocalDateTimeConverter in both directions, converting
            // on the way into the picker and on the way back to CustomerPaymentParams.From.
            fromDatePicker.SetBinding(DatePicker.DateProperty, "CustomerPaymentParams.From", BindingMode.TwoWay, (IValueConverter)FindStaticResource("UtcToLocalDateTimeConverter"));
            fromDatePicker.FontSize = 12;
            fromInputLayout.InputView = fromDatePicker;
            fromGrid.Children.Add(fromInputLayout);
            dateColumnsGrid.Children.Add(fromGrid);

            var toGrid = new Grid { VerticalOptions = LayoutOptions.Center };
            Grid.SetRow(toGrid, 0);
            Grid.SetColumn(toGrid, 1);
            var toInputLayout = new SfTextInputLayout { ErrorColor = Color.Red };
            toInputLayout.SetBinding(SfTextInputLayout.ErrorTextProperty, "CustomerPaymentParams.ValidationErrors[To]", converter: (IValueConverter)FindStaticResource("FirstValidationErrorConverter"));
            toInputLayout.SetBinding(SfTextInputLayout.HasErrorProperty, "CustomerPaymentParams.ValidationErrors[To]", converter: (IValueConverter)FindStaticResource("ValidPropertyConverter"));
            toInputLayout.Hint = "To Date";
            toInputLayout.Style = (Style)FindStaticResource("sftextInputLayoutStyle");
            var toDatePicker = new DatePicker();
            // Mirrors the From picker against CustomerPaymentParams.To, with errors keyed by To.
            toDatePicker.SetBinding(DatePicker.DateProperty, "CustomerPaymentParams.To", BindingMode.TwoWay, (IValueConverter)FindStaticResource("UtcToLocalDateTimeConverter"));
            toDatePicker.FontSize = 12;
            toInputLayout.InputView = toDatePicker;
            toGrid.Children.Add(toInputLayout);
            dateColumnsGrid.Children.Add(toGrid);

            dateGrid.Children.Add(dateColumnsGrid);
            filterGrid.Children.Add(dateGrid);

            // Status
            var statusGrid = new Grid();
            Grid.SetRow(statusGrid, 3);
            // Status has no validation binding. Its selection reaches the binding context two-way
            // through SelectedStatus and through StatusChangeCommand on SelectionChanged.
            var statusInputLayout = new SfTextInputLayout { Hint = "Status" };
            statusInputLayout.Style = (Style)FindStaticResource("sftextInputLayoutStyle");
            var statusComboBox = new SfComboBox();
            statusComboBox.SetBinding(SfComboBox.DataSourceProperty, "StatusList");
            // The combo box shows each item's Description, whereas the other pickers display Name.
            statusComboBox.SetValue(SfComboBox.DisplayMemberPathProperty, "Description");
            statusComboBox.SetBinding(SfComboBox.SelectedItemProperty, "SelectedStatus", BindingMode.TwoWay);
            statusComboBox.Style = (Style)FindStaticResource("SfComboBoxStyle");
            var statusChangeBehavior = new EventToCommandBehavior();
            statusChangeBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "StatusChangeCommand");
            statusChangeBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "SelectionChanged");
            statusComboBox.Behaviors.Add(statusChangeBehavior);
            statusInputLayout.InputView = statusComboBox;
            statusGrid.Children.Add(statusInputLayout);
            filterGrid.Children.Add(statusGrid);

            // Master group
            var masterGroupGrid = new Grid();
            // Row 4's height comes from MasterGroupHeight, and the grid, input layout and combo
            // box are each bound to MasterGroupEnable for visibility.
            Grid.SetRow(masterGroupGrid, 4);
            masterGroupGrid.SetBinding(VisualElement.IsVisibleProperty, "MasterGroupEnable");
            var masterGroupInputLayout = new SfTextInputLayout();
            // The hint is bound to MasterGroupCaption, so its label text comes from the binding
            // context rather than being fixed like the other hints.
            masterGroupInputLayout.SetBinding(SfTextInputLayout.HintProperty, "MasterGroupCaption");
            masterGroupInputLayout.SetBinding(VisualElement.IsVisibleProperty, "MasterGroupEnable");
            masterGroupInputLayout.Style = (Style)FindStaticResource("sftextInputLayoutStyle");
            var masterGroupComboBox = new SfComboBox();
            masterGroupComboBox.SetBinding(SfComboBox.DataSourceProperty, "MasterGroupsList");
            masterGroupComboBox.DisplayMemberPath = "Name";
            masterGroupComboBox.SetBinding(VisualElement.IsVisibleProperty, "MasterGroupEnable");
            masterGroupComboBox.SetBinding(SfComboBox.SelectedItemProperty, "SelectedMasterGroup", BindingMode.TwoWay);
            masterGroupComboBox.Style = (Style)FindStaticResource("SfComboBoxStyle");
            var masterGroupChangeBehavior = new EventToCommandBehavior();
            masterGroupChangeBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "MasterGroupChangeCommand");
            masterGroupChangeBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "SelectionChanged");
            masterGroupComboBox.Behaviors.Add(masterGroupChangeBehavior);
            masterGroupInputLayout.InputView = masterGroupComboBox;
            masterGroupGrid.Children.Add(masterGroupInputLayout);

            var masterGroupErrorLabel = new Label { FontSize = 12 };
            // This label is driven by MasterGroupValidateToggle and MasterGroupValidateLabel, not
            // by CustomerPaymentParams.ValidationErrors. It therefore needs no converters, but it
            // updates only when the binding context raises changes for those two properties.
            masterGroupErrorLabel.SetBinding(VisualElement.IsVisibleProperty, "MasterGroupValidateToggle");
            masterGroupErrorLabel.SetBinding(Label.TextProperty, "MasterGroupValidateLabel");
            masterGroupErrorLabel.TextColor = Color.Red;
            masterGroupGrid.Children.Add(masterGroupErrorLabel);
            filterGrid.Children.Add(masterGroupGrid);

            // The scroll view is the name scope's owner and the root returned, so lookups of the
            // registered autocompletes must go through this instance.
            scrollView.Content = filterGrid;
            return scrollView;
        }
    }
}
