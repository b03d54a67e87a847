/*
 * Builds, in code, the filter form of the customer invoice report: a scroll view around a five-row
 * grid holding branch and customer auto-completes, a pair of date pickers, a status combo box and
 * a master group combo box. LoadDataTemplate creates every element, names the two auto-completes
 * in a fresh name scope, and binds each control to properties of whatever binding context the
 * returned tree inherits. That context supplies lists, selections, visibility flags, row heights,
 * captions and validation errors. Styles and converters come through FindResource, which searches
 * the page held in root before application resources, so root should be set before loading.
 * Selection and value changes go to view model commands through EventToCommandBehavior, with no
 * event handlers here.
 */
#pragma warning disable CS1591

using System.Collections.Generic;
using System.Linq;
using LorroTix.Behaviors;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LorroTix.Views {

	public partial class CustomerInvoiceReportFormView : ContentPage {

		private sealed partial class FilterFormTemplate
		{
			// The page, whose resources FindResource looks in first.
			internal object root;

			/// <summary>
			/// Returns the finished ScrollView typed as object. None of the bindings names a
			/// Source, so all of them resolve against the binding context that reaches the tree. A
			/// style or converter key missing from both resource levels makes FindResource throw,
			/// so building the template fails with KeyNotFoundException and returns nothing
			/// partial.
			/// </summary>
			internal object LoadDataTemplate()
			{
				ScrollView scrollView = new ScrollView();
				Grid formGrid = new Grid();

				Grid branchGrid = new Grid();
				StackLayout branchStack = new StackLayout();
				SfAutoComplete branchAutoComplete = new SfAutoComplete();
				DataTemplate branchItemTemplate = CreateIndentedNameItemTemplate();
				Label branchErrorLabel = new Label();

				Grid customerGrid = new Grid();
				StackLayout customerStack = new StackLayout();
				SfAutoComplete customerAutoComplete = new SfAutoComplete();
				DataTemplate customerItemTemplate = CreateNameItemTemplate();
				Label customerErrorLabel = new Label();

				// The scope is attached to the scroll view, the root of this tree, so the two
				// names resolve within this template. StyleId is also set to the same string on
				// each control.
				NameScope nameScope = new NameScope();
				NameScope.SetNameScope(scrollView, nameScope);
				((INameScope)nameScope).RegisterName("autoComplete1", branchAutoComplete);
				branchAutoComplete.StyleId = "autoComplete1";
				((INameScope)nameScope).RegisterName("autoComplete", customerAutoComplete);
				customerAutoComplete.StyleId = "autoComplete";

				formGrid.Padding = new Thickness(15, 20, 15, 20);
				formGrid.BackgroundColor = Color.White;

				// Rows 0 and 4 take their heights from BranchHeight and MasterGroupHeight, so the
				// view model sizes or collapses them. Rows 1 to 3 are equal Star rows sharing what
				// is left; with 300 units left, each gets 100.
				RowDefinition branchRow = new RowDefinition();
				branchRow.SetBinding(RowDefinition.HeightProperty, new Binding("BranchHeight"));
				formGrid.RowDefinitions.Add(branchRow);
				formGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
				formGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
				formGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
				RowDefinition masterGroupRow = new RowDefinition();
				masterGroupRow.SetBinding(RowDefinition.HeightProperty, new Binding("MasterGroupHeight"));
				formGrid.RowDefinitions.Add(masterGroupRow);

				// Branch
				branchGrid.SetValue(Grid.RowProperty, 0);
				// The grid and the auto-complete inside it both follow EnableBranch. Hiding them
				// does not change row 0's height, which still comes from BranchHeight.
				branchGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("EnableBranch"));
				branchAutoComplete.SetBinding(VisualElement.IsVisibleProperty, new Binding("EnableBranch"));
				branchAutoComplete.SetBinding(SfAutoComplete.DataSourceProperty, new Binding("BranchList"));
				branchAutoComplete.DisplayMemberPath = "Name";
				// Single-select mode without token wrapping, so one branch is chosen. Both
				// SelectedItem and SelectedIndices are bound two-way below, giving the view model
				// two views of the same choice.
				branchAutoComplete.SetValue(SfAutoComplete.MultiSelectModeProperty, MultiSelectMode.None);
				branchAutoComplete.SetValue(SfAutoComplete.TokensWrapModeProperty, TokensWrapMode.None);
				branchAutoComplete.SetValue(SfAutoComplete.IsSelectedItemsVisibleInDropDownProperty, false);
				branchAutoComplete.SetValue(SfAutoComplete.DropDownItemHeightProperty, 40d);
				// With 40-unit items and a 150-unit cap, 3.75 items fit before the drop-down
				// scrolls.
				branchAutoComplete.SetValue(SfAutoComplete.MaximumDropDownHeightProperty, 150);
				branchAutoComplete.SetBinding(SfAutoComplete.SelectedItemProperty, new Binding("SelectedBranch", BindingMode.TwoWay));
				branchAutoComplete.SetBinding(SfAutoComplete.SelectedIndicesProperty, new Binding("SelectedBranchIndices", BindingMode.TwoWay));
				// The style is assigned after the IsVisible and DataSource bindings. Values set
				// directly on the control, like the bindings and DisplayMemberPath, take
				// precedence over setters in the style.
				branchAutoComplete.Style = (Style)FindResource("SfAutoCompleteStyle");
				branchAutoComplete.SetValue(SfAutoComplete.WatermarkProperty, "Branches");
				branchAutoComplete.SetValue(SfAutoComplete.ItemTemplateProperty, branchItemTemplate);
				branchStack.Children.Add(branchAutoComplete);

				branchErrorLabel.FontSize = 12;
				// The indexer path passes BranchId as the key into ValidationErrors. Visibility
				// and text read the same entry through two different converters, so the label
				// shows and updates as that entry changes.
				branchErrorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("CustomerInvoiceParams.ValidationErrors[BranchId]", converter: (IValueConverter)FindResource("ValidPropertyConverter")));
				branchErrorLabel.Style = (Style)FindResource("AutoCompleteValidationStyle");
				branchErrorLabel.SetBinding(Label.TextProperty, new Binding("CustomerInvoiceParams.ValidationErrors[BranchId]", converter: (IValueConverter)FindResource("FirstValidationErrorConverter")));
				// TextColor is set after the style, and as a local value it wins over any colour
				// the style sets.
				branchErrorLabel.TextColor = Color.Red;
				branchStack.Children.Add(branchErrorLabel);
				branchGrid.Children.Add(branchStack);
				formGrid.Children.Add(branchGrid);

				// Customer
				customerGrid.SetValue(Grid.RowProperty, 1);
				// Unlike the branch control, the customer auto-complete has no visibility binding
				// and no explicit select mode, so it shows in every case and keeps the control's
				// default mode.
				customerAutoComplete.SetBinding(SfAutoComplete.DataSourceProperty, new Binding("CustomerList"));
				customerAutoComplete.SetValue(SfAutoComplete.DropDownItemHeightProperty, 40d);
				customerAutoComplete.SetValue(SfAutoComplete.MaximumDropDownHeightProperty, 150);
				customerAutoComplete.SetBinding(SfAutoComplete.SelectedItemProperty, new Binding("SelectedCustomer", BindingMode.TwoWay));
				customerAutoComplete.Style = (Style)FindResource("SfAutoCompleteStyle");
				customerAutoComplete.SetValue(SfAutoComplete.WatermarkProperty, "Customer");
				customerAutoComplete.SetValue(SfAutoComplete.DisplayMemberPathProperty, "Name");
				// Selection changes and value changes go to separate commands,
				// CustomerChangeCommand and CustomerValueCommand, so the view model can respond to
				// each on its own.
				EventToCommandBehavior customerChangeBehavior = new EventToCommandBehavior();
				customerChangeBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("CustomerChangeCommand"));
				customerChangeBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "SelectionChanged");
				customerAutoComplete.Behaviors.Add(customerChangeBehavior);
				EventToCommandBehavior customerValueBehavior = new EventToCommandBehavior();
				customerValueBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("CustomerValueCommand"));
				customerValueBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "ValueChanged");
				customerAutoComplete.Behaviors.Add(customerValueBehavior);
				customerAutoComplete.SetValue(SfAutoComplete.ItemTemplateProperty, customerItemTemplate);
				customerStack.Children.Add(customerAutoComplete);

				customerErrorLabel.FontSize = 12;
				// Same pattern as the branch error label, keyed by CustomerId.
				customerErrorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("CustomerInvoiceParams.ValidationErrors[CustomerId]", converter: (IValueConverter)FindResource("ValidPropertyConverter")));
				customerErrorLabel.Style = (Style)FindResource("AutoCompleteValidationStyle");
				customerErrorLabel.SetBinding(Label.TextProperty, new Binding("CustomerInvoiceParams.ValidationErrors[CustomerId]", converter: (IValueConverter)FindResource("FirstValidationErrorConverter")));
				customerErrorLabel.TextColor = Color.Red;
				customerStack.Children.Add(customerErrorLabel);
				customerGrid.Children.Add(customerStack);
				formGrid.Children.Add(customerGrid);

				// Date range
				Grid datesGrid = new Grid();
				datesGrid.SetValue(Grid.RowProperty, 2);
				// Two 50-star columns split the width evenly; 300 units gives 150 per date field.
				Grid datesInnerGrid = new Grid();
				datesInnerGrid.RowSpacing = 0;
				datesInnerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });
				datesInnerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });

				Grid fromDateGrid = new Grid();
				fromDateGrid.SetValue(Grid.RowProperty, 0);
				fromDateGrid.SetValue(Grid.ColumnProperty, 0);
				fromDateGrid.VerticalOptions = LayoutOptions.Center;
				SfTextInputLayout fromDateLayout = new SfTextInputLayout();
				fromDateLayout.SetValue(SfTextInputLayout.ErrorColorProperty, Color.Red);
				// Unlike the auto-completes, the date fields show errors through the input
				// layout's own ErrorText and HasError rather than a separate label. Both read the
				// entry for From.
				fromDateLayout.SetBinding(SfTextInputLayout.ErrorTextProperty, new Binding("CustomerInvoiceParams.ValidationErrors[From]", converter: (IValueConverter)FindResource("FirstValidationErrorConverter")));
				fromDateLayout.SetBinding(SfTextInputLayout.HasErrorProperty, new Binding("CustomerInvoiceParams.ValidationErrors[From]", converter: (IValueConverter)FindResource("ValidPropertyConverter")));
				fromDateLayout.SetValue(SfTextInputLayout.HintProperty, "From Date");
				fromDateLayout.Style = (Style)FindResource("sftextInputLayoutStyle");
				DatePicker fromDatePicker = new DatePicker();
				// The same converter applies in both directions of the two-way binding, so the
				// stored value and the shown date pass through it on read and write.
				fromDatePicker.SetBinding(DatePicker.DateProperty, new Binding("CustomerInvoiceParams.From", BindingMode.TwoWay, (IValueConverter)FindResource("UtcToLocalDateTimeConverter")));
				fromDatePicker.FontSize = 12;
				fromDateLayout.SetValue(SfTextInputLayout.InputViewProperty, fromDatePicker);
				fromDateGrid.Children.Add(fromDateLayout);
				datesInnerGrid.Children.Add(fromDateGrid);

				Grid toDateGrid = new Grid();
				toDateGrid.SetValue(Grid.RowProperty, 0);
				toDateGrid.SetValue(Grid.ColumnProperty, 1);
				toDateGrid.VerticalOptions = LayoutOptions.Center;
				SfTextInputLayout toDateLayout = new SfTextInputLayout();
				toDateLayout.SetValue(SfTextInputLayout.ErrorColorProperty, Color.Red);
				// Mirrors the From field, reading the validation entry for To.
				toDateLayout.SetBinding(SfTextInputLayout.ErrorTextProperty, new Binding("CustomerInvoiceParams.ValidationErrors[To]", converter: (IValueConverter)FindResource("FirstValidationErrorConverter")));
				toDateLayout.SetBinding(SfTextInputLayout.HasErrorProperty, new Binding("CustomerInvoiceParams.ValidationErrors[To]", converter: (IValueConverter)FindResource("ValidPropertyConverter")));
				toDateLayout.SetValue(SfTextInputLayout.HintProperty, "To Date");
				toDateLayout.Style = (Style)FindResource("sftextInputLayoutStyle");
				DatePicker toDatePicker = new DatePicker();
				// Bound like the From picker, to CustomerInvoiceParams.To through the same
				// converter.
				toDatePicker.SetBinding(DatePicker.DateProperty, new Binding("CustomerInvoiceParams.To", BindingMode.TwoWay, (IValueConverter)FindResource("UtcToLocalDateTimeConverter")));
				toDatePicker.FontSize = 12;
				toDateLayout.SetValue(SfTextInputLayout.InputViewProperty, toDatePicker);
				toDateGrid.Children.Add(toDateLayout);
				datesInnerGrid.Children.Add(toDateGrid);
				datesGrid.Children.Add(datesInnerGrid);
				formGrid.Children.Add(datesGrid);

				// Status
				Grid statusGrid = new Grid();
				// The status row has no validation binding; its only feedback to the view model is
				// the selected item and StatusChangeCommand.
				statusGrid.SetValue(Grid.RowProperty, 3);
				SfTextInputLayout statusLayout = new SfTextInputLayout();
				statusLayout.SetValue(SfTextInputLayout.HintProperty, "Status");
				statusLayout.Style = (Style)FindResource("sftextInputLayoutStyle");
				SfComboBox statusComboBox = new SfComboBox();
				// Items are shown by their Description member, unlike the other pickers, which
				// show Name.
				statusComboBox.SetBinding(SfComboBox.DataSourceProperty, new Binding("StatusList"));
				statusComboBox.SetValue(SfComboBox.DisplayMemberPathProperty, "Description");
				statusComboBox.SetBinding(SfComboBox.SelectedItemProperty, new Binding("SelectedStatus", BindingMode.TwoWay));
				statusComboBox.Style = (Style)FindResource("SfComboBoxStyle");
				EventToCommandBehavior statusChangeBehavior = new EventToCommandBehavior();
				statusChangeBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("StatusChangeCommand"));
				statusChangeBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "SelectionChanged");
				statusComboBox.Behaviors.Add(statusChangeBehavior);
				statusLayout.SetValue(SfTextInputLayout.InputViewProperty, statusComboBox);
				statusGrid.Children.Add(statusLayout);
				formGrid.Children.Add(statusGrid);

				// Master group
				Grid masterGroupGrid = new Grid();
				masterGroupGrid.SetValue(Grid.RowProperty, 4);
				// MasterGroupEnable drives visibility on the grid, the input layout and the combo
				// box alike. The row's height still comes only from MasterGroupHeight.
				masterGroupGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("MasterGroupEnable"));
				SfTextInputLayout masterGroupLayout = new SfTextInputLayout();
				// The hint is bound rather than fixed, so the view model decides the field's
				// caption through MasterGroupCaption.
				masterGroupLayout.SetBinding(SfTextInputLayout.HintProperty, new Binding("MasterGroupCaption"));
				masterGroupLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("MasterGroupEnable"));
				masterGroupLayout.Style = (Style)FindResource("sftextInputLayoutStyle");
				SfComboBox masterGroupComboBox = new SfComboBox();
				masterGroupComboBox.SetBinding(SfComboBox.DataSourceProperty, new Binding("MasterGroupsList"));
				masterGroupComboBox.DisplayMemberPath = "Name";
				masterGroupComboBox.SetBinding(VisualElement.IsVisibleProperty, new Binding("MasterGroupEnable"));
				masterGroupComboBox.SetBinding(SfComboBox.SelectedItemProperty, new Binding("SelectedMasterGroup", BindingMode.TwoWay));
				masterGroupComboBox.Style = (Style)FindResource("SfComboBoxStyle");
				EventToCommandBehavior masterGroupChangeBehavior = new EventToCommandBehavior();
				// Selection changes go to MasterGroupChangeCommand.
				masterGroupChangeBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("MasterGroupChangeCommand"));
				masterGroupChangeBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "SelectionChanged");
				masterGroupComboBox.Behaviors.Add(masterGroupChangeBehavior);
				masterGroupLayout.SetValue(SfTextInputLayout.InputViewProperty, masterGroupComboBox);
				masterGroupGrid.Children.Add(masterGroupLayout);
				// This error label reads MasterGroupValidateToggle and MasterGroupValidateLabel
				// instead of ValidationErrors, so the view model sets master group errors
				// directly. It sits in the same row and column of masterGroupGrid as the input
				// layout.
				Label masterGroupErrorLabel = new Label();
				masterGroupErrorLabel.FontSize = 12;
				masterGroupErrorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("MasterGroupValidateToggle"));
				masterGroupErrorLabel.SetBinding(Label.TextProperty, new Binding("MasterGroupValidateLabel"));
				masterGroupErrorLabel.TextColor = Color.Red;
				masterGroupGrid.Children.Add(masterGroupErrorLabel);
				formGrid.Children.Add(masterGroupGrid);

				// Only the form grid goes inside the scroll view, so all five rows scroll as one
				// when they are taller than the screen.
				scrollView.Content = formGrid;
				return scrollView;
			}

			/// <summary>
			/// Resolves a resource the way StaticResource would: it looks in the page's resources
			/// first, so a key defined there shadows the same key further out, then falls back to
			/// application resources. A key found nowhere throws rather than
			/// returning null, so a misspelled key fails when the template loads, not later as a
			/// missing style or converter.
			/// </summary>
			private object FindResource(string key)
			{
				// root is an object, so a null root or one that is not a VisualElement skips the
				// page lookup without error and leaves only the application level.
				if (root is VisualElement element && element.Resources.TryGetValue(key, out object value))
					return value;
				// Application.Current can be null when no application object exists. The lookup
				// then falls through to the exception.
				if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out object appValue))
					return appValue;
				throw new KeyNotFoundException("StaticResource not found for key " + key);
			}
		}
	}
}
