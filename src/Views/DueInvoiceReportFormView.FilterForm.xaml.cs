/*
 * Builds the due invoice report's filter form in code as a scrolling grid. It has rows for a
 * branch picker, a customer picker, an as-of date picker and a master group combo box, and a fifth
 * row whose height depends on the platform. Every control binds by path to the page's
 * BindingContext, and control events reach view model commands through EventToCommandBehavior.
 * Styles and converters are looked up by key through FindResource, page first and then
 * application, so those keys must be registered before LoadFormTemplate runs or it throws.
 */
using System.Collections.Generic;
using Syncfusion.XForms.ComboBox;
using System.Runtime.CompilerServices;
using LorroTix.Behaviors;
using LorroTix.Models;
using LorroTix.ViewModels;
using LorroTix.ViewModels.Reports;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
	public partial class DueInvoiceReportFormView : ContentPage
	{
		private object LoadFormTemplate()
		{
			// Thickness order is left, top, right, bottom, so there are 15 units on each side, 20
			// on top and none at the bottom.
			var formGrid = new Grid
			{
				Padding = new Thickness(15, 20, 15, 0),
				BackgroundColor = Color.White
			};

			// The height is bound to BranchHeight, so the view model can collapse the row. Binding
			// IsVisible alone would hide the picker but still leave its row's space.
			var branchRow = new RowDefinition();
			branchRow.SetBinding(RowDefinition.HeightProperty, "BranchHeight");
			formGrid.RowDefinitions.Add(branchRow);
			formGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
			formGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
			var masterGroupRow = new RowDefinition();
			masterGroupRow.SetBinding(RowDefinition.HeightProperty, "MasterGroupHeight");
			formGrid.RowDefinitions.Add(masterGroupRow);
			// Rows with a fixed height take exactly 60 units, and this last row takes whatever
			// GetPlatformRowHeight returns.
			formGrid.RowDefinitions.Add(new RowDefinition { Height = GetPlatformRowHeight() });

			// Branches
			var branchGrid = new Grid();
			Grid.SetRow(branchGrid, 0);
			// Visibility is bound both on this wrapper grid and on the autocomplete inside it, so
			// both follow EnableBranch.
			branchGrid.SetBinding(VisualElement.IsVisibleProperty, "EnableBranch");
			var branchStack = new StackLayout();
			var branchAutoComplete = new SfAutoComplete
			{
				StyleId = "autoComplete1",
				MultiSelectMode = default(Syncfusion.SfAutoComplete.XForms.MultiSelectMode),
				TokensWrapMode = Syncfusion.SfAutoComplete.XForms.TokensWrapMode.Wrap,
				IsSelectedItemsVisibleInDropDown = false,
				DropDownItemHeight = 40,
				MaximumDropDownHeight = 150
			};
			branchAutoComplete.SetBinding(VisualElement.IsVisibleProperty, "EnableBranch");
			branchAutoComplete.SetBinding(SfAutoComplete.DataSourceProperty, "BranchList");
			branchAutoComplete.DisplayMemberPath = "Name";
			branchAutoComplete.SetBinding(SfAutoComplete.SelectedItemProperty, "SelectedBranch", BindingMode.TwoWay);
			// SelectedItem and SelectedIndices are both two-way, so a selection made in the view
			// model shows up in the control, and a selection made in the control flows back.
			branchAutoComplete.SetBinding(SfAutoComplete.SelectedIndicesProperty, "SelectedBranchIndices", BindingMode.TwoWay);
			branchAutoComplete.Style = (Style)FindResource("SfAutoCompleteStyle");
			branchAutoComplete.SetValue(SfAutoComplete.WatermarkProperty, "Branches");
			branchAutoComplete.SetValue(SfAutoComplete.ItemTemplateProperty, FirstNameItemTemplate);
			branchStack.Children.Add(branchAutoComplete);
			// The bracketed key indexes ValidationErrors, so this label only reflects errors
			// stored under BranchId.
			branchStack.Children.Add(CreateValidationLabel("DueInvoiceParams.ValidationErrors[BranchId]"));
			branchGrid.Children.Add(branchStack);
			formGrid.Children.Add(branchGrid);

			// Customer
			var customerGrid = new Grid();
			Grid.SetRow(customerGrid, 1);
			var customerStack = new StackLayout();
			var customerAutoComplete = new SfAutoComplete
			{
				StyleId = "autoComplete",
				DropDownItemHeight = 40,
				MaximumDropDownHeight = 150
			};
			customerAutoComplete.SetBinding(SfAutoComplete.DataSourceProperty, "CustomerList");
			customerAutoComplete.SetBinding(SfAutoComplete.SelectedItemProperty, "SelectedCustomer", BindingMode.TwoWay);
			customerAutoComplete.Style = (Style)FindResource("SfAutoCompleteStyle");
			customerAutoComplete.SetValue(SfAutoComplete.WatermarkProperty, "Customer");
			customerAutoComplete.SetValue(SfAutoComplete.DisplayMemberPathProperty, "Name");
			// The two events go to separate commands: SelectionChanged runs CustomerChangeCommand
			// and ValueChanged runs CustomerValueCommand.
			customerAutoComplete.Behaviors.Add(CreateCommandBehavior("SelectionChanged", "CustomerChangeCommand"));
			customerAutoComplete.Behaviors.Add(CreateCommandBehavior("ValueChanged", "CustomerValueCommand"));
			customerAutoComplete.SetValue(SfAutoComplete.ItemTemplateProperty, SecondNameItemTemplate);
			customerStack.Children.Add(customerAutoComplete);
			customerStack.Children.Add(CreateValidationLabel("DueInvoiceParams.ValidationErrors[CustomerId]"));
			customerGrid.Children.Add(customerStack);
			formGrid.Children.Add(customerGrid);

			// As of date
			var dateGrid = new Grid();
			Grid.SetRow(dateGrid, 2);
			var dateInputLayout = new SfTextInputLayout();
			dateInputLayout.SetValue(SfTextInputLayout.HintProperty, "As Of Date");
			dateInputLayout.Style = (Style)FindResource("sftextInputLayoutStyle");
			var asOfDatePicker = new DatePicker();
			// Because the binding is TwoWay, the converter runs in both directions: on the way
			// into the picker and again when a picked date is written back to AsOfDate.
			asOfDatePicker.SetBinding(DatePicker.DateProperty, new Binding("DueInvoiceParams.AsOfDate", BindingMode.TwoWay, (IValueConverter)FindResource("UtcToLocalDateTimeConverter")));
			asOfDatePicker.Style = (Style)FindResource("NullableDatePicker");
			dateInputLayout.SetValue(SfTextInputLayout.InputViewProperty, asOfDatePicker);
			dateGrid.Children.Add(dateInputLayout);
			formGrid.Children.Add(dateGrid);

			// Master group
			var masterGroupGrid = new Grid();
			Grid.SetRow(masterGroupGrid, 3);
			// This row also collapses through the MasterGroupHeight binding on its RowDefinition,
			// and MasterGroupEnable drives visibility on the grid, the input layout and the combo
			// box.
			masterGroupGrid.SetBinding(VisualElement.IsVisibleProperty, "MasterGroupEnable");
			var masterGroupInputLayout = new SfTextInputLayout();
			masterGroupInputLayout.SetBinding(SfTextInputLayout.HintProperty, "MasterGroupCaption");
			masterGroupInputLayout.SetBinding(VisualElement.IsVisibleProperty, "MasterGroupEnable");
			masterGroupInputLayout.Style = (Style)FindResource("sftextInputLayoutStyle");
			var masterGroupComboBox = new SfComboBox();
			masterGroupComboBox.SetBinding(SfComboBox.DataSourceProperty, "MasterGroupsList");
			masterGroupComboBox.DisplayMemberPath = "Name";
			masterGroupComboBox.SetBinding(VisualElement.IsVisibleProperty, "MasterGroupEnable");
			masterGroupComboBox.SetBinding(SfComboBox.SelectedItemProperty, "SelectedMasterGroup", BindingMode.TwoWay);
			masterGroupComboBox.Style = (Style)FindResource("SfComboBoxStyle");
			masterGroupComboBox.Behaviors.Add(CreateCommandBehavior("SelectionChanged", "MasterGroupChangeCommand"));
			masterGroupInputLayout.SetValue(SfTextInputLayout.InputViewProperty, masterGroupComboBox);
			masterGroupGrid.Children.Add(masterGroupInputLayout);
			// This label is built inline rather than through CreateValidationLabel. Its text and
			// visibility come from MasterGroupValidateLabel and MasterGroupValidateToggle instead
			// of ValidationErrors. No row is set on it or on the input layout, so both sit in the
			// same cell of masterGroupGrid.
			var masterGroupValidationLabel = new Label { FontSize = 12 };
			masterGroupValidationLabel.SetBinding(VisualElement.IsVisibleProperty, "MasterGroupValidateToggle");
			masterGroupValidationLabel.SetBinding(Label.TextProperty, "MasterGroupValidateLabel");
			masterGroupValidationLabel.TextColor = Color.Red;
			masterGroupGrid.Children.Add(masterGroupValidationLabel);
			formGrid.Children.Add(masterGroupGrid);

			// The grid is wrapped so the form can scroll when its rows are taller than the screen.
			return new ScrollView { Content = formGrid };
		}

		/// <summary>
		/// Binds the same error path twice: ValidPropertyConverter turns it into IsVisible, and
		/// FirstValidationErrorConverter turns it into the displayed text. The red TextColor is a
		/// local value, so it takes precedence over any colour the style sets.
		/// </summary>
		private Label CreateValidationLabel(string validationPath)
		{
			var label = new Label { FontSize = 12 };
			label.SetBinding(VisualElement.IsVisibleProperty, new Binding(validationPath, converter: (IValueConverter)FindResource("ValidPropertyConverter")));
			label.Style = (Style)FindResource("AutoCompleteValidationStyle");
			label.SetBinding(Label.TextProperty, new Binding(validationPath, converter: (IValueConverter)FindResource("FirstValidationErrorConverter")));
			label.TextColor = Color.Red;
			return label;
		}

		/// <summary>
		/// The command is bound by path and is resolved against the behavior's binding context,
		/// while the event name is a fixed string set through EventNameProperty.
		/// </summary>
		private static EventToCommandBehavior CreateCommandBehavior(string eventName, string commandPath)
		{
			var behavior = new EventToCommandBehavior();
			behavior.SetBinding(EventToCommandBehavior.CommandProperty, commandPath);
			behavior.SetValue(EventToCommandBehavior.EventNameProperty, eventName);
			return behavior;
		}

		/// <summary>
		/// Returns 55 units on Android and iOS and 75 on UWP. Any other platform gets the struct's
		/// default GridLength.
		/// </summary>
		private static GridLength GetPlatformRowHeight()
		{
			switch (Device.RuntimePlatform)
			{
				case Device.Android:
				case Device.iOS:
					return new GridLength(55);
				case Device.UWP:
					return new GridLength(75);
				default:
					return default(GridLength);
			}
		}

		/// <summary>
		/// A key defined on the page shadows the same key at application level. The
		/// null-conditional guard covers the case where no Application is running. Callers cast the
		/// result directly, so a resource of the wrong type fails at the cast rather than here.
		/// </summary>
		private object FindResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value;
			if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			throw new KeyNotFoundException($"StaticResource not found for key {key}");
		}
	}
}
