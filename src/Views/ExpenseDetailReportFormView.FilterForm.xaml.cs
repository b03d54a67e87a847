/*
 * Builds the expense detail report's filter form in code and returns it inside a ScrollView. The
 * form holds a branch token autocomplete, combo boxes for the paying account, expense account,
 * contact, status and three grouping levels, and a pair of date pickers. Each control binds by
 * path to the inherited binding context for its items, selection, visibility, captions, row
 * heights and validation messages. Combo box selection changes are passed to bound commands
 * through an EventToCommandBehavior. Styles and converters come from FindResource, and some
 * controls are registered by name in a scope set on the returned ScrollView.
 */
using LorroTix.Behaviors;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    public partial class ExpenseDetailReportFormView : ContentPage
    {
        /// <summary>
        /// Lays out one control group per grid row by passing a fixed index to AddRow, so each
        /// index must agree with the order in which RowDefinitions are added below. For example,
        /// the master group goes to index 6, which is the row whose height is bound to
        /// MasterGroupHeight.
        /// </summary>
        private View CreateFilterFormContent()
        {
            var formGrid = new Grid
            {
                BackgroundColor = Color.White,
                Padding = new Thickness(15, 20, 15, 0)
            };

            // Row 0 takes its height from the binding context rather than a fixed size, so the row
            // can shrink together with the EnableBranch visibility bindings on its contents.
            formGrid.RowDefinitions.Add(CreateBoundRow("BranchHeight"));
            // Rows 1 to 5 are a fixed 60 units each and hold paid by, expense account, contact,
            // the date pair and status, in that order.
            formGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
            formGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
            formGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
            formGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
            formGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
            // Rows 6 to 8 hold the optional grouping levels; their bound heights pair with the
            // MasterGroupEnable, DetailGroupAEnable and DetailGroupBEnable visibility bindings
            // further down.
            formGrid.RowDefinitions.Add(CreateBoundRow("MasterGroupHeight"));
            formGrid.RowDefinitions.Add(CreateBoundRow("DetailGroupAHeight"));
            formGrid.RowDefinitions.Add(CreateBoundRow("DetailGroupBHeight"));

            GridLength footerHeight;
            // Row 9 is a footer of 55 units on Android and iOS and 75 on UWP, and it uses
            // default(GridLength) elsewhere. Nothing is placed in this row, so it only pads the
            // bottom of the scrolled form.
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                case Device.iOS:
                    footerHeight = new GridLength(55);
                    break;
                case Device.UWP:
                    footerHeight = new GridLength(75);
                    break;
                default:
                    footerHeight = default(GridLength);
                    break;
            }
            formGrid.RowDefinitions.Add(new RowDefinition { Height = footerHeight });

            // Branches
            var branchAutoComplete = new SfAutoComplete
            {
                MultiSelectMode = Syncfusion.SfAutoComplete.XForms.MultiSelectMode.Token,
                TokensWrapMode = Syncfusion.SfAutoComplete.XForms.TokensWrapMode.Wrap,
                IsSelectedItemsVisibleInDropDown = false,
                DropDownItemHeight = 40,
                MaximumDropDownHeight = 150,
                Style = (Style)FindResource("SfAutoCompleteStyle"),
                Watermark = "Branches",
                ItemTemplate = CreateNameItemTemplate()
            };
            // Token multi-select is used here, so both SelectedItem and SelectedIndices are bound
            // two-way. Items in BranchList must expose a Name property for DisplayMemberPath to
            // show them.
            branchAutoComplete.SetBinding(VisualElement.IsVisibleProperty, "EnableBranch");
            branchAutoComplete.SetBinding(SfAutoComplete.DataSourceProperty, "BranchList");
            branchAutoComplete.DisplayMemberPath = "Name";
            branchAutoComplete.SetBinding(SfAutoComplete.SelectedItemProperty, "SelectedBranch", BindingMode.TwoWay);
            branchAutoComplete.SetBinding(SfAutoComplete.SelectedIndicesProperty, "SelectedBranchIndices", BindingMode.TwoWay);

            var branchErrorLabel = new Label
            {
                FontSize = 12,
                Style = (Style)FindResource("AutoCompleteValidationStyle"),
                TextColor = Color.Red
            };
            // Visibility and text both read the ValidationErrors entry indexed by BranchId.
            // ValidPropertyConverter decides whether the label shows, and
            // FirstValidationErrorConverter picks the message it displays.
            branchErrorLabel.SetBinding(VisualElement.IsVisibleProperty, "ExpenseDetailParams.ValidationErrors[BranchId]",
                converter: (IValueConverter)FindResource("ValidPropertyConverter"));
            branchErrorLabel.SetBinding(Label.TextProperty, "ExpenseDetailParams.ValidationErrors[BranchId]",
                converter: (IValueConverter)FindResource("FirstValidationErrorConverter"));

            var branchStack = new StackLayout();
            branchStack.Children.Add(branchAutoComplete);
            branchStack.Children.Add(branchErrorLabel);
            // The wrapper grid is bound to EnableBranch as well, so hiding branches also hides the
            // error label that sits in the same stack.
            var branchGrid = AddRow(formGrid, 0, branchStack);
            branchGrid.SetBinding(VisualElement.IsVisibleProperty, "EnableBranch");

            // Paid by
            var payFromComboBox = CreateComboBox("AccountList", "SelectedAccount", "PayFromChangeCommand");
            // Only the paid by, expense account and contact lists cap their drop-down at 150
            // units; status and the group boxes keep whatever their style sets.
            payFromComboBox.MaximumDropDownHeight = 150;
            payFromComboBox.DisplayMemberPath = "Name";
            AddRow(formGrid, 1, CreateInputLayout("Paid By", payFromComboBox));

            // Expense account
            var expenseAccountComboBox = CreateComboBox("ExpenseAccountList", "ExpenseSelectedAccount", "ExpenseAccountChangeCommand");
            expenseAccountComboBox.MaximumDropDownHeight = 150;
            expenseAccountComboBox.DisplayMemberPath = "Name";
            AddRow(formGrid, 2, CreateInputLayout("Expense Account", expenseAccountComboBox));

            // Contact
            var contactComboBox = CreateComboBox("ContactList", "SelectedContact", "ContactChangeCommand");
            contactComboBox.MaximumDropDownHeight = 150;
            contactComboBox.DisplayMemberPath = "Name";
            AddRow(formGrid, 3, CreateInputLayout("Contact", contactComboBox));

            // Date range
            var dateGrid = new Grid { RowSpacing = 0 };
            // The two equal star widths split the row in half, giving From the left column and To
            // the right.
            dateGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });
            dateGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });

            var fromGrid = new Grid { VerticalOptions = LayoutOptions.Center };
            Grid.SetRow(fromGrid, 0);
            Grid.SetColumn(fromGrid, 0);
            // Binds From and its own ValidationErrors entry; CreateDateInputLayout converts
            // between the stored value and the local date shown in the picker.
            fromGrid.Children.Add(CreateDateInputLayout("From Date", "ExpenseDetailParams.From", "ExpenseDetailParams.ValidationErrors[From]"));
            dateGrid.Children.Add(fromGrid);

            var toGrid = new Grid { VerticalOptions = LayoutOptions.Center };
            Grid.SetRow(toGrid, 0);
            Grid.SetColumn(toGrid, 1);
            toGrid.Children.Add(CreateDateInputLayout("To Date", "ExpenseDetailParams.To", "ExpenseDetailParams.ValidationErrors[To]"));
            dateGrid.Children.Add(toGrid);

            AddRow(formGrid, 4, dateGrid);

            // Status
            var statusComboBox = CreateComboBox("StatusList", "SelectedStatus", "StatusChangeCommand");
            // Status items are shown by Description, while the other combo boxes show Name.
            statusComboBox.DisplayMemberPath = "Description";
            var statusLayout = CreateInputLayout("Status", statusComboBox);
            statusLayout.Margin = new Thickness(0, 10, 0, 0);
            AddRow(formGrid, 5, statusLayout);

            // Master group
            var masterGroupComboBox = CreateComboBox("MasterGroupsList", "SelectedMasterGroup", "MasterGroupChangeCommand");
            masterGroupComboBox.DisplayMemberPath = "Name";
            masterGroupComboBox.SetBinding(VisualElement.IsVisibleProperty, "MasterGroupEnable");
            // A null hint leaves Hint untouched in CreateInputLayout, so the MasterGroupCaption
            // binding below supplies the caption. The detail group rows use the same pattern.
            var masterGroupLayout = CreateInputLayout(null, masterGroupComboBox);
            masterGroupLayout.Margin = new Thickness(0, 10, 0, 0);
            masterGroupLayout.SetBinding(SfTextInputLayout.HintProperty, "MasterGroupCaption");
            masterGroupLayout.SetBinding(VisualElement.IsVisibleProperty, "MasterGroupEnable");

            // This error label is driven by MasterGroupValidateToggle and
            // MasterGroupValidateLabel, not by a ValidationErrors entry.
            var masterGroupErrorLabel = new Label { FontSize = 12, TextColor = Color.Red };
            masterGroupErrorLabel.SetBinding(VisualElement.IsVisibleProperty, "MasterGroupValidateToggle");
            masterGroupErrorLabel.SetBinding(Label.TextProperty, "MasterGroupValidateLabel");

            var masterGroupGrid = AddRow(formGrid, 6, masterGroupLayout);
            masterGroupGrid.SetBinding(VisualElement.IsVisibleProperty, "MasterGroupEnable");
            // The label is added to the wrapper grid without a row or column, so it shares cell
            // 0,0 with the input layout and is drawn over the same area.
            masterGroupGrid.Children.Add(masterGroupErrorLabel);

            // Detail group A
            var detailGroupAComboBox = CreateComboBox("DetailGroupAList", "SelectedDetailGroupA", "DetailAGroupChangeCommand");
            detailGroupAComboBox.DisplayMemberPath = "Name";
            var detailGroupALayout = CreateInputLayout(null, detailGroupAComboBox);
            detailGroupALayout.Margin = new Thickness(0, 10, 0, 0);
            detailGroupALayout.SetBinding(SfTextInputLayout.HintProperty, "DetailGroupACaption");
            detailGroupALayout.SetBinding(VisualElement.IsVisibleProperty, "DetailGroupAEnable");
            var detailGroupAGrid = AddRow(formGrid, 7, detailGroupALayout);
            detailGroupAGrid.SetBinding(VisualElement.IsVisibleProperty, "DetailGroupAEnable");

            // Detail group B
            var detailGroupBComboBox = CreateComboBox("DetailGroupBList", "SelectedDetailGroupB", "DetailBGroupChangeCommand");
            detailGroupBComboBox.DisplayMemberPath = "Name";
            var detailGroupBLayout = CreateInputLayout(null, detailGroupBComboBox);
            detailGroupBLayout.Margin = new Thickness(0, 10, 0, 0);
            detailGroupBLayout.SetBinding(SfTextInputLayout.HintProperty, "DetailGroupBCaption");
            detailGroupBLayout.SetBinding(VisualElement.IsVisibleProperty, "DetailGroupBEnable");
            var detailGroupBGrid = AddRow(formGrid, 8, detailGroupBLayout);
            detailGroupBGrid.SetBinding(VisualElement.IsVisibleProperty, "DetailGroupBEnable");

            var scrollView = new ScrollView { Content = formGrid };

            // Names are registered in a scope attached to the ScrollView, so name lookups resolve
            // against this tree. Branch, paid by, expense account, contact and both detail group
            // controls are named here; status and master group are not.
            Xamarin.Forms.Internals.INameScope nameScope = new Xamarin.Forms.Internals.NameScope();
            Xamarin.Forms.Internals.NameScope.SetNameScope(scrollView, nameScope);
            RegisterTemplateName(nameScope, "autoComplete1", branchAutoComplete);
            RegisterTemplateName(nameScope, "comboBox1", payFromComboBox);
            RegisterTemplateName(nameScope, "comboBox2", expenseAccountComboBox);
            RegisterTemplateName(nameScope, "comboBox3", contactComboBox);
            RegisterTemplateName(nameScope, "comboBox7", detailGroupAComboBox);
            RegisterTemplateName(nameScope, "comboBox8", detailGroupBComboBox);

            return scrollView;
        }

        /// <summary>
        /// Creates a row with no fixed height whose Height property is bound to the given path.
        /// </summary>
        private static RowDefinition CreateBoundRow(string heightPath)
        {
            var row = new RowDefinition();
            row.SetBinding(RowDefinition.HeightProperty, heightPath);
            return row;
        }

        /// <summary>
        /// Wraps the content in its own grid placed at the given row of formGrid. The wrapper is
        /// returned so callers can bind its visibility or add siblings such as an error label.
        /// </summary>
        private static Grid AddRow(Grid formGrid, int row, View content)
        {
            var rowGrid = new Grid();
            Grid.SetRow(rowGrid, row);
            rowGrid.Children.Add(content);
            formGrid.Children.Add(rowGrid);
            return rowGrid;
        }

        /// <summary>
        /// Binds the data source and a two-way selected item, then attaches a behavior that runs
        /// the command bound at commandPath whenever the box raises SelectionChanged.
        /// </summary>
        private SfComboBox CreateComboBox(string dataSourcePath, string selectedItemPath, string commandPath)
        {
            var comboBox = new SfComboBox { Style = (Style)FindResource("SfComboBoxStyle") };
            comboBox.SetBinding(SfComboBox.DataSourceProperty, dataSourcePath);
            comboBox.SetBinding(SfComboBox.SelectedItemProperty, selectedItemPath, BindingMode.TwoWay);

            var behavior = new EventToCommandBehavior();
            behavior.SetBinding(EventToCommandBehavior.CommandProperty, commandPath);
            // The event is named by string, so it must match the SfComboBox event name exactly for
            // the command to fire.
            behavior.SetValue(EventToCommandBehavior.EventNameProperty, "SelectionChanged");
            comboBox.Behaviors.Add(behavior);

            return comboBox;
        }

        /// <summary>
        /// Wraps an input view in the shared text input layout style. Hint is assigned only when a
        /// non-null value is given.
        /// </summary>
        private SfTextInputLayout CreateInputLayout(string hint, View inputView)
        {
            var inputLayout = new SfTextInputLayout
            {
                Style = (Style)FindResource("sftextInputLayoutStyle"),
                InputView = inputView
            };
            if (hint != null)
            {
                inputLayout.Hint = hint;
            }
            return inputLayout;
        }

        /// <summary>
        /// The DatePicker binds two-way through UtcToLocalDateTimeConverter, so edits are converted
        /// back before they reach the bound property. ErrorText and HasError read the same error
        /// path, so the message and the error state change together.
        /// </summary>
        private SfTextInputLayout CreateDateInputLayout(string hint, string datePath, string errorPath)
        {
            var datePicker = new DatePicker { FontSize = 12 };
            datePicker.SetBinding(DatePicker.DateProperty, datePath, BindingMode.TwoWay,
                (IValueConverter)FindResource("UtcToLocalDateTimeConverter"));

            var inputLayout = CreateInputLayout(hint, datePicker);
            inputLayout.ErrorColor = Color.Red;
            inputLayout.SetBinding(SfTextInputLayout.ErrorTextProperty, errorPath,
                converter: (IValueConverter)FindResource("FirstValidationErrorConverter"));
            inputLayout.SetBinding(SfTextInputLayout.HasErrorProperty, errorPath,
                converter: (IValueConverter)FindResource("ValidPropertyConverter"));
            return inputLayout;
        }

        /// <summary>
        /// Page resources are checked first and application resources only when the page has none
        /// or lacks the key, so a page entry hides an application entry with the same key. Callers
        /// cast the result, so each key must hold a value of the type they expect.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out object value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Registers the element under the given name in the scope. Its StyleId is filled with the
        /// same name only when none is already set, so an existing StyleId is kept.
        /// </summary>
        private static void RegisterTemplateName(Xamarin.Forms.Internals.INameScope nameScope, string name, Element element)
        {
            nameScope.RegisterName(name, element);
            if (element.StyleId == null)
            {
                element.StyleId = name;
            }
        }
    }
}
