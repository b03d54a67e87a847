/*
 * Builds the ledger report's filter form in code: a scrolling grid with rows for branch, customer,
 * vendor, master group and a from/to date pair. Every control binds by path to whatever binding
 * context it inherits, so lists flow in, selections and dates flow back through two-way bindings,
 * and selection events become commands through EventToCommandBehavior. Styles and converters all
 * come through FindResource, which tries the page held in root before the application's resources.
 * CreateNameItemTemplate supplies the row template shared by the three autocomplete drop-downs.
 */
using System.Collections.Generic;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using LorroTix.Behaviors;
namespace LorroTix.Views.Reports.CustomerLedger
{
    public partial class ConsolidatedLedgerReportFormView : ContentPage
    {
        // Item template used by the page's lists: a horizontal row showing the item's Name.
        private static DataTemplate CreateNameItemTemplate()
        {
            // The factory lambda runs once per displayed item, so each drop-down row gets its own
            // label and stack layout rather than sharing views.
            return new DataTemplate(() =>
            {
                // The fixed 500 width and 10-unit left margin make the label's size independent of
                // the text length.
                var nameLabel = new Label
                {
                    Margin = new Thickness(10, 0, 0, 0),
                    FontSize = 18,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 500
                };
                // Text comes from each item's Name property, the same member the autocompletes use
                // as DisplayMemberPath, so the typed text and the listed rows match.
                nameLabel.SetBinding(Label.TextProperty, "Name");

                // The horizontal stack adds 2 units of padding on the left and bottom around the
                // single label.
                return new StackLayout
                {
                    Padding = new Thickness(2, 0, 0, 2),
                    Orientation = StackOrientation.Horizontal,
                    Children = { nameLabel }
                };
            });
        }

        private sealed partial class FilterFormTemplate
        {
            // The page, whose resources FindResource looks in first.
            internal object root;

            /// <summary>
            /// All views are created first, then named, then the grid rows are defined, and each
            /// section is configured and added to mainLayout in row order. The finished tree is
            /// returned as an object, with the ScrollView as its root.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // The ScrollView lets the form scroll when its rows are taller than the screen.
                var rootLayout = new ScrollView();
                var mainLayout = new Grid();

                var branchRow = new Grid();
                var branchStack = new StackLayout();
                var branchAutoComplete = new SfAutoComplete();
                var branchErrorLabel = new Label();

                var customerRow = new Grid();
                var customerStack = new StackLayout();
                var customerAutoComplete = new SfAutoComplete();
                var customerErrorLabel = new Label();

                var vendorRow = new Grid();
                var vendorStack = new StackLayout();
                var vendorAutoComplete = new SfAutoComplete();
                var vendorErrorLabel = new Label();
                var vendorMasterGroupLabel = new Label();

                var masterGroupRow = new Grid();
                var masterGroupInputLayout = new SfTextInputLayout();
                var masterGroupComboBox = new SfComboBox();
                var masterGroupLabel = new Label();

                var datesRow = new Grid();
                var datesLayout = new Grid();
                var fromGrid = new Grid();
                var fromInputLayout = new SfTextInputLayout();
                var fromDatePicker = new DatePicker();
                var toGrid = new Grid();
                var toInputLayout = new SfTextInputLayout();
                var toDatePicker = new DatePicker();

                // A fresh name scope is attached to the returned root on each call, so the three
                // autocomplete names resolve within this tree only and do not clash between
                // instances.
                var nameScope = new NameScope();
                NameScope.SetNameScope(rootLayout, nameScope);
                ((INameScope)nameScope).RegisterName("autoComplete1", branchAutoComplete);
                // StyleId is filled with the registered name only when it is still null, so a
                // StyleId that is already set is kept.
                if (branchAutoComplete.StyleId == null)
                    branchAutoComplete.StyleId = "autoComplete1";
                ((INameScope)nameScope).RegisterName("autoComplete", customerAutoComplete);
                if (customerAutoComplete.StyleId == null)
                    customerAutoComplete.StyleId = "autoComplete";
                ((INameScope)nameScope).RegisterName("autoCompleteVendor", vendorAutoComplete);
                if (vendorAutoComplete.StyleId == null)
                    vendorAutoComplete.StyleId = "autoCompleteVendor";

                mainLayout.BackgroundColor = Color.White;
                mainLayout.Padding = new Thickness(15, 20, 15, 0);

                // The first row's height comes from BranchHeight on the binding context, so the
                // view model decides how much space the branch row takes.
                var branchHeight = new RowDefinition();
                branchHeight.SetBinding(RowDefinition.HeightProperty, new Binding("BranchHeight"));
                mainLayout.RowDefinitions.Add(branchHeight);
                // Rows 1 and 2 are fixed at 60 units each, for the customer and vendor sections.
                mainLayout.RowDefinitions.Add(new RowDefinition { Height = 60 });
                mainLayout.RowDefinitions.Add(new RowDefinition { Height = 60 });
                // The fourth row, which holds the master group section, is also sized from the
                // binding context, through MasterGroupHeight.
                var masterGroupHeight = new RowDefinition();
                masterGroupHeight.SetBinding(RowDefinition.HeightProperty, new Binding("MasterGroupHeight"));
                mainLayout.RowDefinitions.Add(masterGroupHeight);
                mainLayout.RowDefinitions.Add(new RowDefinition { Height = 60 });
                // The sixth row's height depends on the platform: 55 on Android and iOS.
                var datesHeight = new OnPlatform<GridLength>
                {
                    Android = 55,
                    iOS = 55
                };
                // A further entry is added for UWP with the value "75".
                datesHeight.Platforms.Add(new On { Platform = new List<string> { "UWP" }, Value = "75" });
                mainLayout.RowDefinitions.Add(new RowDefinition { Height = datesHeight });

                // Branch selection
                Grid.SetRow(branchRow, 0);
                // Visibility only hides the content. The row's height still comes from
                // BranchHeight, so the binding context must change both to reclaim the space.
                branchRow.SetBinding(VisualElement.IsVisibleProperty, new Binding("EnableBranch"));
                branchAutoComplete.SetBinding(VisualElement.IsVisibleProperty, new Binding("EnableBranch"));
                branchAutoComplete.SetBinding(SfAutoComplete.DataSourceProperty, new Binding("BranchList"));
                branchAutoComplete.DisplayMemberPath = "Name";
                // Token mode allows several branches, shown as tokens that wrap onto new lines.
                // Already chosen branches are left out of the drop-down.
                branchAutoComplete.SetValue(SfAutoComplete.MultiSelectModeProperty, MultiSelectMode.Token);
                branchAutoComplete.SetValue(SfAutoComplete.TokensWrapModeProperty, TokensWrapMode.Wrap);
                branchAutoComplete.SetValue(SfAutoComplete.IsSelectedItemsVisibleInDropDownProperty, false);
                branchAutoComplete.SetValue(SfAutoComplete.DropDownItemHeightProperty, 40.0);
                // With 40-unit items and a 150-unit cap, the drop-down shows three full items and
                // part of a fourth before it scrolls.
                branchAutoComplete.SetValue(SfAutoComplete.MaximumDropDownHeightProperty, 150);
                // The selected item and the selected indices are both bound two-way, so the view
                // model can read or preset the selection either way.
                branchAutoComplete.SetBinding(SfAutoComplete.SelectedItemProperty, new Binding("SelectedBranch", BindingMode.TwoWay));
                branchAutoComplete.SetBinding(SfAutoComplete.SelectedIndicesProperty, new Binding("SelectedBranchIndices", BindingMode.TwoWay));
                // The cast fails if the resource under this key is not a Style. The same holds for
                // every other cast of a FindResource result below.
                branchAutoComplete.Style = (Style)FindResource("SfAutoCompleteStyle");
                branchAutoComplete.SetValue(SfAutoComplete.WatermarkProperty, "Branches");
                branchAutoComplete.SetValue(SfAutoComplete.ItemTemplateProperty, CreateNameItemTemplate());
                branchStack.Children.Add(branchAutoComplete);

                branchErrorLabel.FontSize = 12;
                // The indexed path looks up the BranchId entry in the validation errors. That one
                // entry feeds two converters: one sets the label's visibility and the other sets
                // its text.
                branchErrorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ConsolidatedLedgerParams.ValidationErrors[BranchId]", converter: (IValueConverter)FindResource("ValidPropertyConverter")));
                branchErrorLabel.Style = (Style)FindResource("AutoCompleteValidationStyle");
                branchErrorLabel.SetBinding(Label.TextProperty, new Binding("ConsolidatedLedgerParams.ValidationErrors[BranchId]", converter: (IValueConverter)FindResource("FirstValidationErrorConverter")));
                // Red is set as a local value after the style is applied, so it takes precedence
                // over any text colour the style sets.
                branchErrorLabel.TextColor = Color.Red;
                branchStack.Children.Add(branchErrorLabel);
                branchRow.Children.Add(branchStack);
                mainLayout.Children.Add(branchRow);

                // Customer selection
                Grid.SetRow(customerRow, 1);
                // No multi-select mode is set here, unlike the branch control, and the selection
                // binds only through SelectedItem.
                customerAutoComplete.SetBinding(SfAutoComplete.DataSourceProperty, new Binding("CustomerList"));
                customerAutoComplete.SetValue(SfAutoComplete.DropDownItemHeightProperty, 40.0);
                customerAutoComplete.SetValue(SfAutoComplete.MaximumDropDownHeightProperty, 150);
                customerAutoComplete.SetBinding(SfAutoComplete.SelectedItemProperty, new Binding("SelectedCustomer", BindingMode.TwoWay));
                customerAutoComplete.Style = (Style)FindResource("SfAutoCompleteStyle");
                customerAutoComplete.SetValue(SfAutoComplete.WatermarkProperty, "Customer");
                customerAutoComplete.SetValue(SfAutoComplete.DisplayMemberPathProperty, "Name");
                // The SelectionChanged event is forwarded to CustomerChangeCommand on the binding
                // context.
                var customerChangeBehavior = new EventToCommandBehavior();
                customerChangeBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("CustomerChangeCommand"));
                customerChangeBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "SelectionChanged");
                customerAutoComplete.Behaviors.Add(customerChangeBehavior);
                // A second behavior forwards the ValueChanged event to CustomerValueCommand, so
                // the view model sees both picks and changes to the typed text.
                var customerValueBehavior = new EventToCommandBehavior();
                customerValueBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("CustomerValueCommand"));
                customerValueBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "ValueChanged");
                customerAutoComplete.Behaviors.Add(customerValueBehavior);
                customerAutoComplete.SetValue(SfAutoComplete.ItemTemplateProperty, CreateNameItemTemplate());
                customerStack.Children.Add(customerAutoComplete);

                // The error label has the same structure as the branch error label, keyed on the
                // CustomerId entry.
                customerErrorLabel.FontSize = 12;
                customerErrorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ConsolidatedLedgerParams.ValidationErrors[CustomerId]", converter: (IValueConverter)FindResource("ValidPropertyConverter")));
                customerErrorLabel.Style = (Style)FindResource("AutoCompleteValidationStyle");
                customerErrorLabel.SetBinding(Label.TextProperty, new Binding("ConsolidatedLedgerParams.ValidationErrors[CustomerId]", converter: (IValueConverter)FindResource("FirstValidationErrorConverter")));
                customerErrorLabel.TextColor = Color.Red;
                customerStack.Children.Add(customerErrorLabel);
                customerRow.Children.Add(customerStack);
                mainLayout.Children.Add(customerRow);

                // Vendor selection
                Grid.SetRow(vendorRow, 2);
                // The vendor section repeats the customer setup, with a selection-change command
                // but no value-change command.
                vendorAutoComplete.SetBinding(SfAutoComplete.DataSourceProperty, new Binding("VendorList"));
                vendorAutoComplete.SetValue(SfAutoComplete.DropDownItemHeightProperty, 40.0);
                vendorAutoComplete.SetValue(SfAutoComplete.MaximumDropDownHeightProperty, 150);
                vendorAutoComplete.SetBinding(SfAutoComplete.SelectedItemProperty, new Binding("SelectedVendor", BindingMode.TwoWay));
                vendorAutoComplete.Style = (Style)FindResource("SfAutoCompleteStyle");
                vendorAutoComplete.SetValue(SfAutoComplete.WatermarkProperty, "Vendor");
                vendorAutoComplete.SetValue(SfAutoComplete.DisplayMemberPathProperty, "Name");
                var vendorChangeBehavior = new EventToCommandBehavior();
                vendorChangeBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("VendorChangeCommand"));
                vendorChangeBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "SelectionChanged");
                vendorAutoComplete.Behaviors.Add(vendorChangeBehavior);
                vendorAutoComplete.SetValue(SfAutoComplete.ItemTemplateProperty, CreateNameItemTemplate());
                vendorStack.Children.Add(vendorAutoComplete);

                // The error label is keyed on the VendorId entry of the validation errors.
                vendorErrorLabel.FontSize = 12;
                vendorErrorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ConsolidatedLedgerParams.ValidationErrors[VendorId]", converter: (IValueConverter)FindResource("ValidPropertyConverter")));
                vendorErrorLabel.Style = (Style)FindResource("AutoCompleteValidationStyle");
                vendorErrorLabel.SetBinding(Label.TextProperty, new Binding("ConsolidatedLedgerParams.ValidationErrors[VendorId]", converter: (IValueConverter)FindResource("FirstValidationErrorConverter")));
                vendorErrorLabel.TextColor = Color.Red;
                vendorStack.Children.Add(vendorErrorLabel);
                vendorRow.Children.Add(vendorStack);

                // This label sits directly in vendorRow, beside vendorStack, and neither has a row
                // or column set. Both therefore occupy the same cell and draw over each other.
                vendorMasterGroupLabel.FontSize = 12;
                vendorMasterGroupLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("MasterGroupValidateToggle"));
                vendorMasterGroupLabel.SetBinding(Label.TextProperty, new Binding("MasterGroupValidateLabel"));
                vendorMasterGroupLabel.TextColor = Color.Red;
                // It shares its visibility and text bindings with masterGroupLabel, so when
                // MasterGroupValidateToggle is true the same message shows in both sections.
                vendorRow.Children.Add(vendorMasterGroupLabel);
                mainLayout.Children.Add(vendorRow);

                // Master group selection
                Grid.SetRow(masterGroupRow, 3);
                // MasterGroupEnable drives the row, the input layout and the combo box together,
                // while the row height comes separately from MasterGroupHeight.
                masterGroupRow.SetBinding(VisualElement.IsVisibleProperty, new Binding("MasterGroupEnable"));
                masterGroupInputLayout.SetBinding(SfTextInputLayout.HintProperty, new Binding("MasterGroupCaption"));
                masterGroupInputLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("MasterGroupEnable"));
                masterGroupInputLayout.Style = (Style)FindResource("sftextInputLayoutStyle");
                masterGroupComboBox.SetBinding(SfComboBox.DataSourceProperty, new Binding("MasterGroupsList"));
                masterGroupComboBox.DisplayMemberPath = "Name";
                masterGroupComboBox.SetBinding(VisualElement.IsVisibleProperty, new Binding("MasterGroupEnable"));
                // The selected group binds two-way, and the SelectionChanged event also invokes
                // MasterGroupChangeCommand.
                masterGroupComboBox.SetBinding(SfComboBox.SelectedItemProperty, new Binding("SelectedMasterGroup", BindingMode.TwoWay));
                masterGroupComboBox.Style = (Style)FindResource("SfComboBoxStyle");
                var masterGroupChangeBehavior = new EventToCommandBehavior();
                masterGroupChangeBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("MasterGroupChangeCommand"));
                masterGroupChangeBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "SelectionChanged");
                masterGroupComboBox.Behaviors.Add(masterGroupChangeBehavior);
                // Setting the combo box as the input view wraps it in the text input layout, which
                // shows the caption bound from MasterGroupCaption.
                masterGroupInputLayout.InputView = masterGroupComboBox;
                masterGroupRow.Children.Add(masterGroupInputLayout);

                // The validation label is added to masterGroupRow after the input layout and
                // shares its cell, so it draws on top.
                masterGroupLabel.FontSize = 12;
                masterGroupLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("MasterGroupValidateToggle"));
                masterGroupLabel.SetBinding(Label.TextProperty, new Binding("MasterGroupValidateLabel"));
                masterGroupLabel.TextColor = Color.Red;
                masterGroupRow.Children.Add(masterGroupLabel);
                mainLayout.Children.Add(masterGroupRow);

                // Date range
                Grid.SetRow(datesRow, 4);
                // With zero row spacing, the single inner row holds the two date fields side by
                // side.
                datesLayout.RowSpacing = 0;
                // Two equal star weights split the width in half. For example, a 300-unit width
                // gives each date column 150 units, before any column spacing.
                datesLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });
                datesLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });

                Grid.SetRow(fromGrid, 0);
                Grid.SetColumn(fromGrid, 0);
                fromGrid.VerticalOptions = LayoutOptions.Center;
                fromInputLayout.ErrorColor = Color.Red;
                // The input layout's error text and error flag both come from the From entry of
                // the validation errors, through the same two converters the error labels use.
                fromInputLayout.SetBinding(SfTextInputLayout.ErrorTextProperty, new Binding("ConsolidatedLedgerParams.ValidationErrors[From]", converter: (IValueConverter)FindResource("FirstValidationErrorConverter")));
                fromInputLayout.SetBinding(SfTextInputLayout.HasErrorProperty, new Binding("ConsolidatedLedgerParams.ValidationErrors[From]", converter: (IValueConverter)FindResource("ValidPropertyConverter")));
                fromInputLayout.Hint = "From Date";
                fromInputLayout.Style = (Style)FindResource("sftextInputLayoutStyle");
                // The date binds two-way through the date-time converter, which runs in both
                // directions: when the field shows the model value and when it writes a pick back.
                fromDatePicker.SetBinding(DatePicker.DateProperty, new Binding("ConsolidatedLedgerParams.From", BindingMode.TwoWay, (IValueConverter)FindResource("UtcToLocalDateTimeConverter")));
                fromDatePicker.FontSize = 12;
                fromInputLayout.InputView = fromDatePicker;
                fromGrid.Children.Add(fromInputLayout);
                datesLayout.Children.Add(fromGrid);

                // The To field mirrors the From field in the second column and uses the To entries
                // of the params and the validation errors.
                Grid.SetRow(toGrid, 0);
                Grid.SetColumn(toGrid, 1);
                toGrid.VerticalOptions = LayoutOptions.Center;
                toInputLayout.ErrorColor = Color.Red;
                toInputLayout.SetBinding(SfTextInputLayout.ErrorTextProperty, new Binding("ConsolidatedLedgerParams.ValidationErrors[To]", converter: (IValueConverter)FindResource("FirstValidationErrorConverter")));
                toInputLayout.SetBinding(SfTextInputLayout.HasErrorProperty, new Binding("ConsolidatedLedgerParams.ValidationErrors[To]", converter: (IValueConverter)FindResource("ValidPropertyConverter")));
                toInputLayout.Hint = "To Date";
                toInputLayout.Style = (Style)FindResource("sftextInputLayoutStyle");
                toDatePicker.SetBinding(DatePicker.DateProperty, new Binding("ConsolidatedLedgerParams.To", BindingMode.TwoWay, (IValueConverter)FindResource("UtcToLocalDateTimeConverter")));
                toDatePicker.FontSize = 12;
                toInputLayout.InputView = toDatePicker;
                toGrid.Children.Add(toInputLayout);
                datesLayout.Children.Add(toGrid);

                datesRow.Children.Add(datesLayout);
                mainLayout.Children.Add(datesRow);

                // The grid becomes the scroll view's only content, and the scroll view is what the
                // caller receives.
                rootLayout.Content = mainLayout;
                return rootLayout;
            }

            /// <summary>
            /// Looks only in the root element's own Resources dictionary, not in its parents', and
            /// only when root is a VisualElement whose Resources dictionary is non-null.
            /// </summary>
            private object FindResource(string key)
            {
                if (root is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                    return value;
                // The fallback uses the application dictionary's indexer, which throws
                // KeyNotFoundException when the key is missing there as well.
                return Application.Current.Resources[key];
            }
        }
    }
}
