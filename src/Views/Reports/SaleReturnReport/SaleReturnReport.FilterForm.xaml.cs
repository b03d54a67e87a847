/*
 * Builds in code the filter form for the sale return report. The form is a scroll view over a
 * six-row grid that holds, in order, a branch autocomplete, a customer autocomplete, a from/to
 * date pair, a master group combo box, a status combo box and a void-transactions checkbox.
 * Controls take their data, visibility and selections from bindings against the binding context
 * they end up with, and several selection events are routed to named commands through
 * EventToCommandBehavior. Validation messages are read from
 * SaleReturnReportParams.ValidationErrors by field key and turned into a visibility flag and a
 * message by two converters. Styles and converters come from GetResource, which checks root's
 * resources before the application's.
 */
using System;
using System.Collections.Generic;
using LorroTix;
using LorroTix.Behaviors;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views.Reports.SaleReturnReport
{ 
	public partial class SaleReturnReport : ContentPage
	{
		private sealed partial class FilterFormTemplate
		{
			// The page, whose resources GetResource looks in first.
			internal object root;

			/// <summary>
			/// Each call builds a new control tree and returns it as the template content. The name
			/// scope is attached to the returned scroll view, so the controls passed to Register
			/// can be found by name from that view.
			/// </summary>
			internal object LoadDataTemplate()
			{
				var scrollView = new ScrollView();
				var nameScope = new NameScope();
				NameScope.SetNameScope(scrollView, nameScope);

				var mainGrid = new Grid
				{
					Padding = new Thickness(15, 20, 15, 0),
					BackgroundColor = Color.White
				};

				// Row 0 gets its height from BranchHeight so the branch row can shrink when
				// branches are not used. Row 3 likewise follows MasterGroupHeight, while rows 1,
				// 2, 4 and 5 are fixed at 50.
				var branchRow = new RowDefinition();
				branchRow.SetBinding(RowDefinition.HeightProperty, new Binding("BranchHeight"));
				mainGrid.RowDefinitions.Add(branchRow);
				mainGrid.RowDefinitions.Add(new RowDefinition { Height = 50 });
				mainGrid.RowDefinitions.Add(new RowDefinition { Height = 50 });
				var masterGroupRow = new RowDefinition();
				masterGroupRow.SetBinding(RowDefinition.HeightProperty, new Binding("MasterGroupHeight"));
				mainGrid.RowDefinitions.Add(masterGroupRow);
				mainGrid.RowDefinitions.Add(new RowDefinition { Height = 50 });
				mainGrid.RowDefinitions.Add(new RowDefinition { Height = 50 });

				// Branches
				var branchGrid = new Grid();
				Grid.SetRow(branchGrid, 0);
				// EnableBranch hides both the wrapping grid and the autocomplete itself, since the
				// autocomplete is bound to the same flag.
				branchGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("EnableBranch"));
				var branchStack = new StackLayout();

				var autoComplete1 = new SfAutoComplete
				{
					MultiSelectMode = MultiSelectMode.None,
					TokensWrapMode = TokensWrapMode.Wrap,
					IsSelectedItemsVisibleInDropDown = false,
					DropDownItemHeight = 40,
					MaximumDropDownHeight = 150,
					Watermark = "Branches"
				};
				Register(nameScope, "autoComplete1", autoComplete1);
				autoComplete1.SetBinding(VisualElement.IsVisibleProperty, new Binding("EnableBranch"));
				autoComplete1.SetBinding(SfAutoComplete.DataSourceProperty, new Binding("BranchList"));
				autoComplete1.DisplayMemberPath = "Name";
				// With MultiSelectMode.None the selection is a single item, but both SelectedItem
				// and SelectedIndices are still pushed back two-way to the context.
				autoComplete1.SetBinding(SfAutoComplete.SelectedItemProperty, new Binding("SelectedBranch", BindingMode.TwoWay));
				autoComplete1.SetBinding(SfAutoComplete.SelectedIndicesProperty, new Binding("SelectedBranchIndices", BindingMode.TwoWay));
				autoComplete1.Style = (Style)GetResource("SfAutoCompleteStyle");
				autoComplete1.ItemTemplate = CreateNameItemTemplate();
				branchStack.Children.Add(autoComplete1);

				var branchError = new Label { FontSize = 12, TextColor = Color.Red };
				// The indexer path looks up the BranchId entry of ValidationErrors.
				// ValidPropertyConverter turns that entry into the label's visibility, and
				// FirstValidationErrorConverter turns it into the text shown.
				branchError.SetBinding(VisualElement.IsVisibleProperty, ValidPropertyBinding("SaleReturnReportParams.ValidationErrors[BranchId]"));
				branchError.Style = (Style)GetResource("AutoCompleteValidationStyle");
				branchError.SetBinding(Label.TextProperty, FirstErrorBinding("SaleReturnReportParams.ValidationErrors[BranchId]"));
				branchStack.Children.Add(branchError);

				branchGrid.Children.Add(branchStack);
				mainGrid.Children.Add(branchGrid);

				// Customer
				var customerGrid = new Grid();
				Grid.SetRow(customerGrid, 1);
				var customerStack = new StackLayout();

				var autoComplete = new SfAutoComplete
				{
					DropDownItemHeight = 40,
					MaximumDropDownHeight = 150,
					Watermark = "Customer",
					DisplayMemberPath = "Name"
				};
				Register(nameScope, "autoComplete", autoComplete);
				autoComplete.SetBinding(SfAutoComplete.DataSourceProperty, new Binding("CustomerList"));
				autoComplete.SetBinding(SfAutoComplete.SelectedItemProperty, new Binding("SelectedCustomer", BindingMode.TwoWay));
				autoComplete.Style = (Style)GetResource("SfAutoCompleteStyle");
				// The customer box raises two commands: CustomerChangeCommand when the selection
				// changes and CustomerValueCommand when the typed value changes.
				AddEventCommand(autoComplete, "CustomerChangeCommand", "SelectionChanged");
				AddEventCommand(autoComplete, "CustomerValueCommand", "ValueChanged");
				autoComplete.ItemTemplate = CreateNameItemTemplate();
				customerStack.Children.Add(autoComplete);

				var customerError = new Label { FontSize = 12, TextColor = Color.Red };
				customerError.SetBinding(VisualElement.IsVisibleProperty, ValidPropertyBinding("SaleReturnReportParams.ValidationErrors[CustomerId]"));
				customerError.Style = (Style)GetResource("AutoCompleteValidationStyle");
				customerError.SetBinding(Label.TextProperty, FirstErrorBinding("SaleReturnReportParams.ValidationErrors[CustomerId]"));
				customerStack.Children.Add(customerError);

				customerGrid.Children.Add(customerStack);
				mainGrid.Children.Add(customerGrid);

				// Date range
				var dateGrid = new Grid();
				Grid.SetRow(dateGrid, 2);
				var dateColumns = new Grid { RowSpacing = 0 };
				// Two star columns of equal weight (50 and 50) give the from and to pickers half
				// of the row each.
				dateColumns.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });
				dateColumns.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });

				var fromGrid = new Grid { VerticalOptions = LayoutOptions.Center };
				Grid.SetRow(fromGrid, 0);
				Grid.SetColumn(fromGrid, 0);
				var fromDate = new DatePicker { FontSize = 12 };
				// The converter runs in both directions of the two-way binding, converting between
				// the stored From value and the date the picker shows.
				fromDate.SetBinding(DatePicker.DateProperty, new Binding("SaleReturnReportParams.From", BindingMode.TwoWay, (IValueConverter)GetResource("UtcToLocalDateTimeConverter")));
				var fromLayout = new SfTextInputLayout { ErrorColor = Color.Red, Hint = "From Date" };
				fromLayout.SetBinding(SfTextInputLayout.ErrorTextProperty, FirstErrorBinding("SaleReturnReportParams.ValidationErrors[From]"));
				// HasError and ErrorText both read the same From entry, so the red outline and its
				// message come from a single source.
				fromLayout.SetBinding(SfTextInputLayout.HasErrorProperty, ValidPropertyBinding("SaleReturnReportParams.ValidationErrors[From]"));
				fromLayout.Style = (Style)GetResource("sftextInputLayoutStyle");
				fromLayout.InputView = fromDate;
				fromGrid.Children.Add(fromLayout);
				dateColumns.Children.Add(fromGrid);

				var toGrid = new Grid { VerticalOptions = LayoutOptions.Center };
				Grid.SetRow(toGrid, 0);
				Grid.SetColumn(toGrid, 1);
				var toDate = new DatePicker { FontSize = 12 };
				toDate.SetBinding(DatePicker.DateProperty, new Binding("SaleReturnReportParams.To", BindingMode.TwoWay, (IValueConverter)GetResource("UtcToLocalDateTimeConverter")));
				var toLayout = new SfTextInputLayout { ErrorColor = Color.Red, Hint = "To Date" };
				toLayout.SetBinding(SfTextInputLayout.ErrorTextProperty, FirstErrorBinding("SaleReturnReportParams.ValidationErrors[To]"));
				toLayout.SetBinding(SfTextInputLayout.HasErrorProperty, ValidPropertyBinding("SaleReturnReportParams.ValidationErrors[To]"));
				toLayout.Style = (Style)GetResource("sftextInputLayoutStyle");
				toLayout.InputView = toDate;
				toGrid.Children.Add(toLayout);
				dateColumns.Children.Add(toGrid);

				dateGrid.Children.Add(dateColumns);
				mainGrid.Children.Add(dateGrid);

				// Master group
				var masterGroupGrid = new Grid();
				Grid.SetRow(masterGroupGrid, 3);
				// The master group row is hidden through MasterGroupEnable on three levels: the
				// grid, the input layout and the combo box.
				masterGroupGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("MasterGroupEnable"));
				var masterGroupLayout = new SfTextInputLayout();
				masterGroupLayout.SetBinding(SfTextInputLayout.HintProperty, new Binding("MasterGroupCaption"));
				masterGroupLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("MasterGroupEnable"));
				masterGroupLayout.Style = (Style)GetResource("sftextInputLayoutStyle");
				var masterGroupComboBox = new SfComboBox();
				masterGroupComboBox.SetBinding(SfComboBox.DataSourceProperty, new Binding("MasterGroupsList"));
				masterGroupComboBox.DisplayMemberPath = "Name";
				masterGroupComboBox.SetBinding(VisualElement.IsVisibleProperty, new Binding("MasterGroupEnable"));
				masterGroupComboBox.SetBinding(SfComboBox.SelectedItemProperty, new Binding("SelectedMasterGroup", BindingMode.TwoWay));
				masterGroupComboBox.Style = (Style)GetResource("SfComboBoxStyle");
				AddEventCommand(masterGroupComboBox, "MasterGroupChangeCommand", "SelectionChanged");
				masterGroupLayout.InputView = masterGroupComboBox;
				masterGroupGrid.Children.Add(masterGroupLayout);

				var masterGroupError = new Label { FontSize = 12, TextColor = Color.Red };
				// This error label is driven by MasterGroupValidateToggle and
				// MasterGroupValidateLabel on the context, not by the ValidationErrors dictionary
				// used for the other fields.
				masterGroupError.SetBinding(VisualElement.IsVisibleProperty, new Binding("MasterGroupValidateToggle"));
				masterGroupError.SetBinding(Label.TextProperty, new Binding("MasterGroupValidateLabel"));
				masterGroupGrid.Children.Add(masterGroupError);
				mainGrid.Children.Add(masterGroupGrid);

				// Status
				var statusGrid = new Grid();
				Grid.SetRow(statusGrid, 4);
				var statusLayout = new SfTextInputLayout { Hint = "Status" };
				statusLayout.Style = (Style)GetResource("sftextInputLayoutStyle");
				// Status items are shown by their Description member, while the branch, customer
				// and master group lists use Name.
				var statusComboBox = new SfComboBox { DisplayMemberPath = "Description" };
				statusComboBox.SetBinding(SfComboBox.DataSourceProperty, new Binding("StatusList"));
				statusComboBox.SetBinding(SfComboBox.SelectedItemProperty, new Binding("SelectedStatus", BindingMode.TwoWay));
				statusComboBox.Style = (Style)GetResource("SfComboBoxStyle");
				AddEventCommand(statusComboBox, "StatusChangeCommand", "SelectionChanged");
				statusLayout.InputView = statusComboBox;
				statusGrid.Children.Add(statusLayout);
				mainGrid.Children.Add(statusGrid);

				// Void transactions
				var showVoidGrid = new Grid();
				Grid.SetRow(showVoidGrid, 5);
				var showVoidCheckBox = new SfCheckBox
				{
					CheckedColor = Color.FromHex("#40DCB2"),
					IsThreeState = false,
					Text = "Show Void Transactions"
				};
				Register(nameScope, "ShowVoidCheckBox", showVoidCheckBox);
				// The binding gives no mode, so the default binding mode of IsChecked applies. A
				// change in state also runs ShowVoidCommand through the StateChanged event.
				showVoidCheckBox.SetBinding(ToggleButton.IsCheckedProperty, new Binding("SaleReturnReportParams.ShowVoid"));
				AddEventCommand(showVoidCheckBox, "ShowVoidCommand", "StateChanged");
				showVoidGrid.Children.Add(showVoidCheckBox);
				mainGrid.Children.Add(showVoidGrid);

				scrollView.Content = mainGrid;
				return scrollView;
			}

			/// <summary>
			/// Builds a binding whose converter turns a ValidationErrors entry into a true or false
			/// value, used for visibility and HasError.
			/// </summary>
			private Binding ValidPropertyBinding(string path)
			{
				return new Binding(path, converter: (IValueConverter)GetResource("ValidPropertyConverter"));
			}

			/// <summary>
			/// Builds a binding whose converter turns a ValidationErrors entry into the message
			/// text to show.
			/// </summary>
			private Binding FirstErrorBinding(string path)
			{
				return new Binding(path, converter: (IValueConverter)GetResource("FirstValidationErrorConverter"));
			}

			/// <summary>
			/// Resolves a StaticResource the way XAML would: the page's resources first, then
			/// application resources. A key found nowhere throws KeyNotFoundException, so a
			/// misspelled key fails the whole template load rather than leaving a null style or
			/// converter.
			/// </summary>
			private object GetResource(string key)
			{
				// A root that is null or not a VisualElement skips the page lookup and falls
				// through to the application resources.
				if (root is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var resource))
					return resource;

				if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var applicationResource))
					return applicationResource;

				throw new KeyNotFoundException($"StaticResource not found for key {key}");
			}

			/// <summary>
			/// Adds the element to the form's name scope under the given name, and also uses that
			/// name as its StyleId only when no StyleId has been set yet.
			/// </summary>
			private static void Register(INameScope nameScope, string name, Element element)
			{
				nameScope.RegisterName(name, element);
				if (element.StyleId == null)
					element.StyleId = name;
			}

			/// <summary>
			/// Attaches a behavior that runs the command found at commandPath when the named event
			/// fires. The command is bound by path, while the event name is set as a fixed value.
			/// </summary>
			private static void AddEventCommand(VisualElement element, string commandPath, string eventName)
			{
				var behavior = new EventToCommandBehavior();
				behavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding(commandPath));
				behavior.SetValue(EventToCommandBehavior.EventNameProperty, eventName);
				element.Behaviors.Add(behavior);
			}
		}
	}
}
