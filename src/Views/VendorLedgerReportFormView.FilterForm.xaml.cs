/*
 * Builds in code the filter form for the vendor ledger report. The form holds branch and vendor
 * pickers, an optional master group combo box, a From/To date pair and three option check boxes,
 * stacked in one grid inside a scroll view. Every value, visibility and row height is bound by
 * path string to the page's binding context, so view-model properties such as BranchList,
 * SelectedVendor and BranchHeight drive the form. User actions reach view-model commands through
 * EventToCommandBehavior instances. Error text for the branch, vendor and date fields comes from
 * VendorLedgerParams.ValidationErrors, read through two shared converters, and styles and
 * converters are looked up on the page before the application.
 */
using LorroTix.Behaviors;
using LorroTix.ViewModels;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    public partial class VendorLedgerReportFormView : ContentPage
    {
        /// <summary>
        /// Checked color shared by the three option check boxes built through CreateCheckBox.
        /// </summary>
        private static readonly Color CheckBoxCheckedColor = Color.FromRgb(64, 220, 178);

        /// <summary>
        /// Each call builds a new control tree. Bindings are plain path strings resolved at runtime
        /// against whatever binding context the returned view inherits, so a misspelled path does
        /// not fail at compile time.
        /// </summary>
        private View CreateFilterView()
        {
            // Branch selection
            var branchAutoComplete = new SfAutoComplete
            {
                StyleId = "autoComplete1",
                MultiSelectMode = MultiSelectMode.None,
                TokensWrapMode = TokensWrapMode.Wrap,
                IsSelectedItemsVisibleInDropDown = false,
                DropDownItemHeight = 40,
                MaximumDropDownHeight = 150,
                Style = (Style)GetStaticResource("SfAutoCompleteStyle"),
                Watermark = "Branches",
                ItemTemplate = CreateNameItemTemplate()
            };
            // EnableBranch hides both the picker and its wrapping grid. The grid row's height is
            // bound separately to BranchHeight, so the row only collapses if the view model also
            // changes that height.
            branchAutoComplete.SetBinding(IsVisibleProperty, "EnableBranch");
            branchAutoComplete.SetBinding(SfAutoComplete.DataSourceProperty, "BranchList");
            branchAutoComplete.DisplayMemberPath = "Name";
            // Selected item and selected indices are both two-way, so either can carry the branch
            // choice back to the view model.
            branchAutoComplete.SetBinding(SfAutoComplete.SelectedItemProperty, "SelectedBranch", BindingMode.TwoWay);
            branchAutoComplete.SetBinding(SfAutoComplete.SelectedIndicesProperty, "SelectedBranchIndices", BindingMode.TwoWay);

            var branchStack = new StackLayout
            {
                Children =
                {
                    branchAutoComplete,
                    CreateValidationLabel("VendorLedgerParams.ValidationErrors[BranchId]")
                }
            };
            var branchGrid = new Grid { Children = { branchStack } };
            branchGrid.SetBinding(IsVisibleProperty, "EnableBranch");

            // Vendor selection
            var vendorAutoComplete = new SfAutoComplete
            {
                StyleId = "autoComplete",
                DropDownItemHeight = 40,
                MaximumDropDownHeight = 150,
                Style = (Style)GetStaticResource("SfAutoCompleteStyle"),
                Watermark = "Vendor",
                DisplayMemberPath = "Name",
                ItemTemplate = CreateNameItemTemplate()
            };
            vendorAutoComplete.SetBinding(SfAutoComplete.DataSourceProperty, "VendorList");
            vendorAutoComplete.SetBinding(SfAutoComplete.SelectedItemProperty, "SelectedVendor", BindingMode.TwoWay);
            // Raising SelectionChanged on the vendor picker runs the command found at
            // VendorChangeCommand.
            vendorAutoComplete.Behaviors.Add(CreateCommandBehavior("VendorChangeCommand", "SelectionChanged"));

            var vendorStack = new StackLayout
            {
                Children =
                {
                    vendorAutoComplete,
                    CreateValidationLabel("VendorLedgerParams.ValidationErrors[VendorId]")
                }
            };
            // Unlike the branch and master group grids, the vendor grid has no visibility binding.
            var vendorGrid = new Grid { Children = { vendorStack } };

            // Master group selection
            var masterGroupComboBox = new SfComboBox
            {
                Style = (Style)GetStaticResource("SfComboBoxStyle")
            };
            masterGroupComboBox.SetBinding(SfComboBox.DataSourceProperty, "MasterGroupsList");
            masterGroupComboBox.DisplayMemberPath = "Name";
            // MasterGroupEnable is bound on the combo box, its input layout and the outer grid,
            // while the row height comes from MasterGroupHeight.
            masterGroupComboBox.SetBinding(IsVisibleProperty, "MasterGroupEnable");
            masterGroupComboBox.SetBinding(SfComboBox.SelectedItemProperty, "SelectedMasterGroup", BindingMode.TwoWay);
            masterGroupComboBox.Behaviors.Add(CreateCommandBehavior("MasterGroupChangeCommand", "SelectionChanged"));

            var masterGroupInputLayout = new SfTextInputLayout
            {
                Style = (Style)GetStaticResource("sftextInputLayoutStyle"),
                InputView = masterGroupComboBox
            };
            masterGroupInputLayout.SetBinding(SfTextInputLayout.HintProperty, "MasterGroupCaption");
            masterGroupInputLayout.SetBinding(IsVisibleProperty, "MasterGroupEnable");

            var masterGroupValidationLabel = new Label
            {
                FontSize = 12,
                TextColor = Color.Red
            };
            // The master group error comes from two dedicated view-model properties rather than
            // from the ValidationErrors path used by the other fields.
            masterGroupValidationLabel.SetBinding(IsVisibleProperty, "MasterGroupValidateToggle");
            masterGroupValidationLabel.SetBinding(Label.TextProperty, "MasterGroupValidateLabel");

            var masterGroupGrid = new Grid { Children = { masterGroupInputLayout, masterGroupValidationLabel } };
            masterGroupGrid.SetBinding(IsVisibleProperty, "MasterGroupEnable");

            // Date range
            var dateGrid = new Grid
            {
                RowSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) }
                }
            };
            // Both columns have a star weight of 50, so each date field gets half the row. Passing
            // "From" yields the binding path VendorLedgerParams.From and the error key
            // ValidationErrors[From].
            dateGrid.Children.Add(CreateDateGrid("From", "From Date"), 0, 0);
            dateGrid.Children.Add(CreateDateGrid("To", "To Date"), 1, 0);
            var dateRowGrid = new Grid { Children = { dateGrid } };

            // Options
            var detailNarrationCheckBox = CreateCheckBox("detailNarationCheckBox", "VendorLedgerParams.ShowDetailedNarration", "Show Detailed Narration", "ShowDetailNarrarionCommand");
            var showZeroCheckBox = CreateCheckBox("showZeroCheckBox", "VendorLedgerParams.ShowZero", "Show Zero Value", "ShowZeroChangeCommand");
            var showVoidCheckBox = CreateCheckBox("ShowVoidCheckBox", "VendorLedgerParams.ShowVoid", "Show Void Transactions", "ShowVoidCommand");

            var branchRow = new RowDefinition();
            branchRow.SetBinding(RowDefinition.HeightProperty, "BranchHeight");
            var masterGroupRow = new RowDefinition();
            masterGroupRow.SetBinding(RowDefinition.HeightProperty, "MasterGroupHeight");

            // Gives the eighth row a height of 75 on UWP and 55 on Android or iOS. Other platforms
            // get default(GridLength).
            GridLength lastRowHeight;
            if (Device.RuntimePlatform == Device.UWP)
                lastRowHeight = new GridLength(75);
            else if (Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS)
                lastRowHeight = new GridLength(55);
            else
                lastRowHeight = default(GridLength);

            // Eight rows are declared but only seven children are added, so the last row stays
            // empty below the check boxes. Row indices in the Add calls must follow this order: 0
            // branch, 1 vendor, 2 master group, 3 dates, 4 to 6 check boxes.
            var layoutGrid = new Grid
            {
                BackgroundColor = Color.White,
                Padding = new Thickness(15, 20, 15, 0),
                RowDefinitions =
                {
                    branchRow,
                    new RowDefinition { Height = new GridLength(60) },
                    masterGroupRow,
                    new RowDefinition { Height = new GridLength(60) },
                    new RowDefinition { Height = new GridLength(30) },
                    new RowDefinition { Height = new GridLength(30) },
                    new RowDefinition { Height = new GridLength(30) },
                    new RowDefinition { Height = lastRowHeight }
                }
            };
            layoutGrid.Children.Add(branchGrid, 0, 0);
            layoutGrid.Children.Add(vendorGrid, 0, 1);
            layoutGrid.Children.Add(masterGroupGrid, 0, 2);
            layoutGrid.Children.Add(dateRowGrid, 0, 3);
            layoutGrid.Children.Add(new Grid { Children = { detailNarrationCheckBox } }, 0, 4);
            layoutGrid.Children.Add(new Grid { Children = { showZeroCheckBox } }, 0, 5);
            layoutGrid.Children.Add(new Grid { Children = { showVoidCheckBox } }, 0, 6);

            var scrollView = new ScrollView { Content = layoutGrid };

            // Attaches a fresh name scope to the scroll view and registers five controls in it, so
            // name lookups through this scope resolve them. "autoComplete1" is the branch picker
            // and "autoComplete" is the vendor picker.
            INameScope nameScope = new NameScope();
            NameScope.SetNameScope(scrollView, nameScope);
            nameScope.RegisterName("autoComplete1", branchAutoComplete);
            nameScope.RegisterName("autoComplete", vendorAutoComplete);
            nameScope.RegisterName("detailNarationCheckBox", detailNarrationCheckBox);
            nameScope.RegisterName("showZeroCheckBox", showZeroCheckBox);
            nameScope.RegisterName("ShowVoidCheckBox", showVoidCheckBox);

            return scrollView;
        }

        /// <summary>
        /// The same error path feeds both bindings. Visibility is whatever ValidPropertyConverter
        /// returns, and the text is whatever FirstValidationErrorConverter returns.
        /// </summary>
        private Label CreateValidationLabel(string errorPath)
        {
            var label = new Label
            {
                FontSize = 12,
                Style = (Style)GetStaticResource("AutoCompleteValidationStyle"),
                TextColor = Color.Red
            };
            // No mode is given, so both bindings use the property's default mode.
            label.SetBinding(IsVisibleProperty, errorPath, converter: (IValueConverter)GetStaticResource("ValidPropertyConverter"));
            label.SetBinding(Label.TextProperty, errorPath, converter: (IValueConverter)GetStaticResource("FirstValidationErrorConverter"));
            return label;
        }

        private Grid CreateDateGrid(string propertyName, string hint)
        {
            var datePicker = new DatePicker { FontSize = 12 };
            // The two-way binding sends picker edits back through the converter's ConvertBack
            // before they reach VendorLedgerParams.From or VendorLedgerParams.To.
            datePicker.SetBinding(DatePicker.DateProperty, "VendorLedgerParams." + propertyName, BindingMode.TwoWay,
                (IValueConverter)GetStaticResource("UtcToLocalDateTimeConverter"));

            string errorPath = "VendorLedgerParams.ValidationErrors[" + propertyName + "]";
            var inputLayout = new SfTextInputLayout
            {
                ErrorColor = Color.Red,
                Hint = hint,
                Style = (Style)GetStaticResource("sftextInputLayoutStyle"),
                InputView = datePicker
            };
            inputLayout.SetBinding(SfTextInputLayout.ErrorTextProperty, errorPath, converter: (IValueConverter)GetStaticResource("FirstValidationErrorConverter"));
            // HasError uses the same converter as the validation label's visibility, and ErrorText
            // uses the same converter as that label's text. Date errors therefore follow the same
            // rules as the branch and vendor errors.
            inputLayout.SetBinding(SfTextInputLayout.HasErrorProperty, errorPath, converter: (IValueConverter)GetStaticResource("ValidPropertyConverter"));

            return new Grid
            {
                VerticalOptions = LayoutOptions.Center,
                Children = { inputLayout }
            };
        }

        private SfCheckBox CreateCheckBox(string name, string checkedPath, string text, string commandPath)
        {
            // IsThreeState is false, so the check box only toggles between checked and unchecked.
            var checkBox = new SfCheckBox
            {
                StyleId = name,
                IsThreeState = false,
                CheckedColor = CheckBoxCheckedColor,
                Text = text
            };
            checkBox.SetBinding(ToggleButton.IsCheckedProperty, checkedPath);
            // Each StateChanged raises the command at commandPath, separately from the IsChecked
            // binding on the line above.
            checkBox.Behaviors.Add(CreateCommandBehavior(commandPath, "StateChanged"));
            return checkBox;
        }

        /// <summary>
        /// The pickers and check boxes all share this helper. eventName must name an event on the
        /// control the behavior is attached to.
        /// </summary>
        private static EventToCommandBehavior CreateCommandBehavior(string commandPath, string eventName)
        {
            var behavior = new EventToCommandBehavior { EventName = eventName };
            behavior.SetBinding(EventToCommandBehavior.CommandProperty, commandPath);
            return behavior;
        }

        private object GetStaticResource(string key)
        {
            // Page resources win over application resources when a key exists in both.
            if (Resources != null && Resources.TryGetValue(key, out object value))
                return value;
            // The application dictionary's indexer throws when the key is absent, so a missing
            // style or converter fails while the view is being built.
            return Application.Current.Resources[key];
        }
    }
}
