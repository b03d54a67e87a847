/*
 * Builds the customer ledger report's filter form in code. The form is a scroll view around a
 * seven-row grid holding branch and customer autocompletes, a master group combo box, a from/to
 * date pair and three option checkboxes. Every binding is a path with no explicit source, so it
 * resolves against whatever binding context the returned view inherits. LoadDataTemplate drives
 * the build and uses the helper methods for date inputs, checkboxes, event-to-command behaviors,
 * named registrations and resource lookup. Resource lookup tries the page in root before the
 * application, so root must be set before building if page-level resources are to take effect.
 */
using System;
using LorroTix.Behaviors;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views.Reports.CustomerLedger
{
    public partial class CustomerLedgerReportFormView : ContentPage
    {
        private sealed partial class FilterFormTemplate
        {
            // The page, whose resources FindResource looks in first.
            internal ContentPage root;

            /// <summary>
            /// Creates a new control tree and a new name scope on every call, so two calls never
            /// share controls or registered names; the result is a ScrollView typed as object.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var scrollView = new ScrollView();
                // The scope is attached to the scroll view so the names registered below can be
                // found from the root of this tree rather than from the page.
                Xamarin.Forms.Internals.INameScope nameScope = new Xamarin.Forms.Internals.NameScope();
                Xamarin.Forms.Internals.NameScope.SetNameScope(scrollView, nameScope);

                var formGrid = new Grid
                {
                    Padding = new Thickness(15, 20, 15, 0),
                    BackgroundColor = Color.White
                };

                // Row 0 gets its height from BranchHeight so the view model can shrink the branch
                // row, and row 2 likewise from MasterGroupHeight; rows 1 and 3 are fixed at 60 and
                // rows 4 to 6 at 30, matching the Grid.SetRow indices used below.
                var branchRow = new RowDefinition();
                branchRow.SetBinding(RowDefinition.HeightProperty, "BranchHeight");
                formGrid.RowDefinitions.Add(branchRow);
                formGrid.RowDefinitions.Add(new RowDefinition { Height = 60 });
                var masterGroupRow = new RowDefinition();
                masterGroupRow.SetBinding(RowDefinition.HeightProperty, "MasterGroupHeight");
                formGrid.RowDefinitions.Add(masterGroupRow);
                formGrid.RowDefinitions.Add(new RowDefinition { Height = 60 });
                formGrid.RowDefinitions.Add(new RowDefinition { Height = 30 });
                formGrid.RowDefinitions.Add(new RowDefinition { Height = 30 });
                formGrid.RowDefinitions.Add(new RowDefinition { Height = 30 });

                // Branch selection
                var branchGrid = new Grid();
                Grid.SetRow(branchGrid, 0);
                // Visibility comes from EnableBranch both here and on the autocomplete itself, so
                // hiding it hides the error label too, while the row height is governed separately
                // by BranchHeight.
                branchGrid.SetBinding(VisualElement.IsVisibleProperty, "EnableBranch");
                var branchStack = new StackLayout();

                var branchAutoComplete = new SfAutoComplete();
                RegisterName(nameScope, "autoComplete1", branchAutoComplete);
                branchAutoComplete.SetBinding(VisualElement.IsVisibleProperty, "EnableBranch");
                branchAutoComplete.SetBinding(SfAutoComplete.DataSourceProperty, "BranchList");
                branchAutoComplete.MultiSelectMode = MultiSelectMode.None;
                branchAutoComplete.TokensWrapMode = TokensWrapMode.Wrap;
                branchAutoComplete.IsSelectedItemsVisibleInDropDown = false;
                branchAutoComplete.DropDownItemHeight = 40;
                branchAutoComplete.MaximumDropDownHeight = 150;
                // SelectedItem and SelectedIndices are both two-way, so the view model sees the
                // branch choice either as the item or as its indices.
                branchAutoComplete.SetBinding(SfAutoComplete.SelectedItemProperty, new Binding("SelectedBranch", BindingMode.TwoWay));
                branchAutoComplete.SetBinding(SfAutoComplete.SelectedIndicesProperty, new Binding("SelectedBranchIndices", BindingMode.TwoWay));
                branchAutoComplete.Style = (Style)FindResource("SfAutoCompleteStyle");
                branchAutoComplete.Watermark = "Branches";
                // Items show, and are looked up by, their Name.
                branchAutoComplete.DisplayMemberPath = "Name";
                branchStack.Children.Add(branchAutoComplete);

                var branchErrorLabel = new Label { FontSize = 12 };
                // The path indexes ValidationErrors with the string key BranchId; the same entry
                // drives visibility through ValidPropertyConverter and the shown text through
                // FirstValidationErrorConverter.
                branchErrorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("CustomerLedgerParams.ValidationErrors[BranchId]", converter: (IValueConverter)FindResource("ValidPropertyConverter")));
                branchErrorLabel.Style = (Style)FindResource("AutoCompleteValidationStyle");
                branchErrorLabel.SetBinding(Label.TextProperty, new Binding("CustomerLedgerParams.ValidationErrors[BranchId]", converter: (IValueConverter)FindResource("FirstValidationErrorConverter")));
                branchErrorLabel.TextColor = Color.Red;
                branchStack.Children.Add(branchErrorLabel);

                branchGrid.Children.Add(branchStack);
                formGrid.Children.Add(branchGrid);

                // Customer selection
                var customerGrid = new Grid();
                Grid.SetRow(customerGrid, 1);
                var customerStack = new StackLayout();

                var customerAutoComplete = new SfAutoComplete();
                RegisterName(nameScope, "autoComplete", customerAutoComplete);
                customerAutoComplete.SetBinding(SfAutoComplete.DataSourceProperty, "CustomerList");
                customerAutoComplete.DropDownItemHeight = 40;
                customerAutoComplete.MaximumDropDownHeight = 150;
                customerAutoComplete.SetBinding(SfAutoComplete.SelectedItemProperty, new Binding("SelectedCustomer", BindingMode.TwoWay));
                customerAutoComplete.Style = (Style)FindResource("SfAutoCompleteStyle");
                customerAutoComplete.Watermark = "Customer";
                // Two behaviors route separate events: SelectionChanged invokes
                // CustomerChangeCommand and ValueChanged invokes CustomerValueCommand, each looked
                // up on the binding context.
                customerAutoComplete.Behaviors.Add(CreateEventToCommand("SelectionChanged", "CustomerChangeCommand"));
                customerAutoComplete.Behaviors.Add(CreateEventToCommand("ValueChanged", "CustomerValueCommand"));
                customerAutoComplete.DisplayMemberPath = "Name";
                customerStack.Children.Add(customerAutoComplete);

                var customerErrorLabel = new Label { FontSize = 12 };
                customerErrorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("CustomerLedgerParams.ValidationErrors[CustomerId]", converter: (IValueConverter)FindResource("ValidPropertyConverter")));
                customerErrorLabel.Style = (Style)FindResource("AutoCompleteValidationStyle");
                customerErrorLabel.SetBinding(Label.TextProperty, new Binding("CustomerLedgerParams.ValidationErrors[CustomerId]", converter: (IValueConverter)FindResource("FirstValidationErrorConverter")));
                customerErrorLabel.TextColor = Color.Red;
                customerStack.Children.Add(customerErrorLabel);

                customerGrid.Children.Add(customerStack);
                formGrid.Children.Add(customerGrid);

                // Master group selection
                var masterGroupGrid = new Grid();
                Grid.SetRow(masterGroupGrid, 2);
                // MasterGroupEnable is bound on the grid, the input layout and the combo box, so
                // all three hide together.
                masterGroupGrid.SetBinding(VisualElement.IsVisibleProperty, "MasterGroupEnable");

                var masterGroupInputLayout = new SfTextInputLayout();
                masterGroupInputLayout.SetBinding(SfTextInputLayout.HintProperty, "MasterGroupCaption");
                masterGroupInputLayout.SetBinding(VisualElement.IsVisibleProperty, "MasterGroupEnable");
                masterGroupInputLayout.Style = (Style)FindResource("sftextInputLayoutStyle");

                var masterGroupComboBox = new SfComboBox();
                masterGroupComboBox.SetBinding(SfComboBox.DataSourceProperty, "MasterGroupsList");
                masterGroupComboBox.DisplayMemberPath = "Name";
                masterGroupComboBox.SetBinding(VisualElement.IsVisibleProperty, "MasterGroupEnable");
                // The combo box is nested as the InputView of the text input layout, which
                // supplies the floating hint bound to MasterGroupCaption.
                masterGroupComboBox.SetBinding(SfComboBox.SelectedItemProperty, new Binding("SelectedMasterGroup", BindingMode.TwoWay));
                masterGroupComboBox.Style = (Style)FindResource("SfComboBoxStyle");
                masterGroupComboBox.Behaviors.Add(CreateEventToCommand("SelectionChanged", "MasterGroupChangeCommand"));
                masterGroupInputLayout.InputView = masterGroupComboBox;
                masterGroupGrid.Children.Add(masterGroupInputLayout);

                // Unlike the branch and customer labels, this one reads MasterGroupValidateToggle
                // and MasterGroupValidateLabel rather than an entry of ValidationErrors. It is
                // given no row, so it sits in the same cell as the input layout.
                var masterGroupErrorLabel = new Label { FontSize = 12 };
                masterGroupErrorLabel.SetBinding(VisualElement.IsVisibleProperty, "MasterGroupValidateToggle");
                masterGroupErrorLabel.SetBinding(Label.TextProperty, "MasterGroupValidateLabel");
                masterGroupErrorLabel.TextColor = Color.Red;
                masterGroupGrid.Children.Add(masterGroupErrorLabel);

                formGrid.Children.Add(masterGroupGrid);

                // Date range
                var dateRowGrid = new Grid();
                Grid.SetRow(dateRowGrid, 3);
                var dateGrid = new Grid { RowSpacing = 0 };
                // Two star columns of equal weight split the width evenly between the From and To
                // pickers.
                dateGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });
                dateGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });

                var fromGrid = new Grid { VerticalOptions = LayoutOptions.Center };
                Grid.SetRow(fromGrid, 0);
                Grid.SetColumn(fromGrid, 0);
                // The field name passed here becomes both the date property path and the
                // validation key, for example CustomerLedgerParams.From and
                // ValidationErrors[From].
                fromGrid.Children.Add(CreateDateInput("From", "From Date"));
                dateGrid.Children.Add(fromGrid);

                var toGrid = new Grid { VerticalOptions = LayoutOptions.Center };
                Grid.SetRow(toGrid, 0);
                Grid.SetColumn(toGrid, 1);
                toGrid.Children.Add(CreateDateInput("To", "To Date"));
                dateGrid.Children.Add(toGrid);

                dateRowGrid.Children.Add(dateGrid);
                formGrid.Children.Add(dateRowGrid);

                // Options
                var detailNarrationGrid = new Grid();
                Grid.SetRow(detailNarrationGrid, 4);
                // Each option checkbox binds its checked state to a CustomerLedgerParams flag and
                // raises its own command when its state changes.
                var detailNarrationCheckBox = CreateCheckBox("CustomerLedgerParams.ShowDetailedNarration", "Show Detailed Narration", "ShowDetailNarrarionCommand");
                RegisterName(nameScope, "detailNarationCheckBox", detailNarrationCheckBox);
                detailNarrationGrid.Children.Add(detailNarrationCheckBox);
                formGrid.Children.Add(detailNarrationGrid);

                var showZeroGrid = new Grid();
                Grid.SetRow(showZeroGrid, 5);
                var showZeroCheckBox = CreateCheckBox("CustomerLedgerParams.ShowZero", "Show Zero Value", "ShowZeroChangeCommand");
                RegisterName(nameScope, "showZeroCheckBox", showZeroCheckBox);
                showZeroGrid.Children.Add(showZeroCheckBox);
                formGrid.Children.Add(showZeroGrid);

                var showVoidGrid = new Grid();
                Grid.SetRow(showVoidGrid, 6);
                var showVoidCheckBox = CreateCheckBox("CustomerLedgerParams.ShowVoid", "Show Void Transactions", "ShowVoidCommand");
                RegisterName(nameScope, "ShowVoidCheckBox", showVoidCheckBox);
                showVoidGrid.Children.Add(showVoidCheckBox);
                formGrid.Children.Add(showVoidGrid);

                scrollView.Content = formGrid;
                return scrollView;
            }

            /// <summary>
            /// Builds a labelled date picker for one CustomerLedgerParams property. For field "To"
            /// the picker binds two-way to CustomerLedgerParams.To through the
            /// UtcToLocalDateTimeConverter resource. HasError and ErrorText both read
            /// CustomerLedgerParams.ValidationErrors[To].
            /// </summary>
            private SfTextInputLayout CreateDateInput(string field, string hint)
            {
                var inputLayout = new SfTextInputLayout { ErrorColor = Color.Red };
                // ErrorText and HasError come from the same dictionary entry, so the message and
                // the red error state switch together.
                inputLayout.SetBinding(SfTextInputLayout.ErrorTextProperty, new Binding("CustomerLedgerParams.ValidationErrors[" + field + "]", converter: (IValueConverter)FindResource("FirstValidationErrorConverter")));
                inputLayout.SetBinding(SfTextInputLayout.HasErrorProperty, new Binding("CustomerLedgerParams.ValidationErrors[" + field + "]", converter: (IValueConverter)FindResource("ValidPropertyConverter")));
                inputLayout.Hint = hint;
                inputLayout.Style = (Style)FindResource("sftextInputLayoutStyle");

                var datePicker = new DatePicker();
                datePicker.SetBinding(DatePicker.DateProperty, new Binding("CustomerLedgerParams." + field, BindingMode.TwoWay, (IValueConverter)FindResource("UtcToLocalDateTimeConverter")));
                datePicker.FontSize = 12;
                inputLayout.InputView = datePicker;
                return inputLayout;
            }

            /// <summary>
            /// Static because it touches no page resources; the colour and text are fixed, and only
            /// the checked-state path and command path vary per option.
            /// </summary>
            private static SfCheckBox CreateCheckBox(string isCheckedPath, string text, string commandPath)
            {
                var checkBox = new SfCheckBox { CheckedColor = Color.FromHex("#40DCB2") };
                checkBox.SetBinding(ToggleButton.IsCheckedProperty, isCheckedPath);
                // Three-state is turned off so the box has only checked and unchecked states to
                // report to the bound flag.
                checkBox.IsThreeState = false;
                checkBox.Text = text;
                checkBox.Behaviors.Add(CreateEventToCommand("StateChanged", commandPath));
                return checkBox;
            }

            /// <summary>
            /// The event name is set as a constant value while the command is bound by path, so the
            /// command resolves against the behavior's binding context rather than being captured
            /// here.
            /// </summary>
            private static EventToCommandBehavior CreateEventToCommand(string eventName, string commandPath)
            {
                var behavior = new EventToCommandBehavior();
                behavior.SetBinding(EventToCommandBehavior.CommandProperty, commandPath);
                behavior.SetValue(EventToCommandBehavior.EventNameProperty, eventName);
                return behavior;
            }

            /// <summary>
            /// Puts the element into the tree's name scope under the given name and copies that
            /// name into StyleId only when StyleId is still null, leaving any existing StyleId as
            /// it was.
            /// </summary>
            private static void RegisterName(Xamarin.Forms.Internals.INameScope nameScope, string name, Element element)
            {
                nameScope.RegisterName(name, element);
                if (element.StyleId == null)
                {
                    element.StyleId = name;
                }
            }

            /// <summary>
            /// Looks first in the page's own Resources and skips that step when root or its
            /// Resources is null. Otherwise it reads Application.Current.Resources by indexer,
            /// which throws KeyNotFoundException for a missing key rather than returning null.
            /// </summary>
            private object FindResource(string key)
            {
                if (root != null && root.Resources != null && root.Resources.TryGetValue(key, out object value))
                {
                    return value;
                }
                // Callers cast the result straight to Style or IValueConverter, so the key must
                // name a resource of the type they expect.
                return Application.Current.Resources[key];
            }
        }
    }
}
