/*
 * Builds, in code, the filter panel for the account ledger report: a six-row grid holding a branch
 * multi-select, an account picker, a contact combo box, from and to date pickers, a
 * void-transactions checkbox and a master-group combo box, all wrapped in a scroll view. Every
 * control binds by path to the inherited BindingContext, so the panel holds no data of its own.
 * Selections flow two-way into view-model properties, and selection or state events are forwarded
 * to commands through EventToCommandBehavior. Validation text comes from
 * AccountLedgerReportParams.ValidationErrors, keyed by field name, and is shaped by converters
 * fetched through GetStaticResource.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfAutoComplete.XForms;
using LorroTix.Models;
using LorroTix.Behaviors;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.TextInputLayout;
using Syncfusion.XForms.ComboBox;

namespace LorroTix.Views.Reports.AccountLedgerReport
{
	public partial class AccountLedgerReport
	{
		/// <summary>
		/// Checks the page's own Resources first, so a page-level entry overrides an
		/// application-wide one with the same key; the null check covers a page that defines no
		/// resources before falling back to Application.Current.Resources.
		/// </summary>
		private object GetStaticResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value;
			return Application.Current.Resources[key];
		}

		/// <summary>
		/// Each section gets a wrapper Grid placed in one row of filterGrid, so a row index set
		/// with Grid.SetRow must match the order in which the RowDefinitions are added below.
		/// </summary>
		private View LoadFilterTemplate()
		{
			var filterGrid = new Grid
			{
				Padding = new Thickness(15, 20, 15, 0),
				BackgroundColor = Color.White
			};

			// The branch row's height is bound to BranchHeight, so the view model can size or
			// collapse the row itself, separately from EnableBranch hiding the row's content.
			var branchRow = new RowDefinition();
			branchRow.SetBinding(RowDefinition.HeightProperty, "BranchHeight");
			filterGrid.RowDefinitions.Add(branchRow);
			// Rows 1 to 4 hold the account, contact, dates and void checkbox at a fixed 60 units
			// each; row 5, the master group, is bound to MasterGroupHeight like row 0.
			filterGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
			filterGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
			filterGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
			filterGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
			var masterGroupRow = new RowDefinition();
			masterGroupRow.SetBinding(RowDefinition.HeightProperty, "MasterGroupHeight");
			filterGrid.RowDefinitions.Add(masterGroupRow);

			// Branches
			var branchGrid = new Grid();
			Grid.SetRow(branchGrid, 0);
			branchGrid.SetBinding(VisualElement.IsVisibleProperty, "EnableBranch");
			var branchStack = new StackLayout();

			// Token mode shows each chosen branch as a chip that wraps onto new lines, and already
			// selected branches are left out of the drop-down list.
			var autoComplete1 = new SfAutoComplete
			{
				MultiSelectMode = MultiSelectMode.Token,
				TokensWrapMode = TokensWrapMode.Wrap,
				IsSelectedItemsVisibleInDropDown = false,
				DropDownItemHeight = 40,
				MaximumDropDownHeight = 150,
				Style = (Style)GetStaticResource("SfAutoCompleteStyle"),
				Watermark = "Branches",
				ItemTemplate = CreateNameItemTemplate()
			};
			autoComplete1.SetBinding(VisualElement.IsVisibleProperty, "EnableBranch");
			autoComplete1.SetBinding(SfAutoComplete.DataSourceProperty, "BranchList");
			autoComplete1.DisplayMemberPath = "Name";
			// Both SelectedItem and SelectedIndices are bound two-way, so the view model receives
			// the chosen branch objects and also their positions in BranchList.
			autoComplete1.SetBinding(SfAutoComplete.SelectedItemProperty, "SelectedBranch", BindingMode.TwoWay);
			autoComplete1.SetBinding(SfAutoComplete.SelectedIndicesProperty, "SelectedBranchIndices", BindingMode.TwoWay);
			branchStack.Children.Add(autoComplete1);

			var branchErrorLabel = new Label
			{
				FontSize = 12,
				Style = (Style)GetStaticResource("AutoCompleteValidationStyle"),
				TextColor = Color.Red
			};
			// The indexer path looks up the "BranchId" entry of ValidationErrors;
			// ValidPropertyConverter turns that entry into the label's visibility, and
			// FirstValidationErrorConverter turns it into the label's text.
			branchErrorLabel.SetBinding(VisualElement.IsVisibleProperty, "AccountLedgerReportParams.ValidationErrors[BranchId]",
				converter: (IValueConverter)GetStaticResource("ValidPropertyConverter"));
			branchErrorLabel.SetBinding(Label.TextProperty, "AccountLedgerReportParams.ValidationErrors[BranchId]",
				converter: (IValueConverter)GetStaticResource("FirstValidationErrorConverter"));
			branchStack.Children.Add(branchErrorLabel);

			branchGrid.Children.Add(branchStack);
			filterGrid.Children.Add(branchGrid);

			// Account
			var accountGrid = new Grid();
			Grid.SetRow(accountGrid, 1);
			var accountStack = new StackLayout();

			var autoCompleteLableFont = new SfAutoComplete
			{
				DropDownItemHeight = 50,
				MaximumDropDownHeight = 150,
				Style = (Style)GetStaticResource("SfAutoCompleteStyle"),
				Watermark = "Account",
				DisplayMemberPath = "Name",
				ItemTemplate = CreateNameItemTemplate()
			};
			autoCompleteLableFont.SetBinding(SfAutoComplete.DataSourceProperty, "AccountList");
			autoCompleteLableFont.SetBinding(SfAutoComplete.SelectedItemProperty, "SelectedAccount", BindingMode.TwoWay);
			// The command is bound from the view model, while the event name is a fixed value, so
			// every SelectionChanged event on the account picker runs AccountChangeCommand.
			var accountChangeBehavior = new EventToCommandBehavior();
			accountChangeBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "AccountChangeCommand");
			accountChangeBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "SelectionChanged");
			autoCompleteLableFont.Behaviors.Add(accountChangeBehavior);
			accountStack.Children.Add(autoCompleteLableFont);

			var accountErrorLabel = new Label
			{
				FontSize = 12,
				Style = (Style)GetStaticResource("AutoCompleteValidationStyle"),
				TextColor = Color.Red
			};
			accountErrorLabel.SetBinding(VisualElement.IsVisibleProperty, "AccountLedgerReportParams.ValidationErrors[AccountId]",
				converter: (IValueConverter)GetStaticResource("ValidPropertyConverter"));
			accountErrorLabel.SetBinding(Label.TextProperty, "AccountLedgerReportParams.ValidationErrors[AccountId]",
				converter: (IValueConverter)GetStaticResource("FirstValidationErrorConverter"));
			accountStack.Children.Add(accountErrorLabel);

			accountGrid.Children.Add(accountStack);
			filterGrid.Children.Add(accountGrid);

			// Contact
			var contactGrid = new Grid();
			Grid.SetRow(contactGrid, 2);
			// The combo box becomes the InputView of an SfTextInputLayout, so the layout supplies
			// the "Contact" hint and styling; this row has no validation message.
			var contactInputLayout = new SfTextInputLayout
			{
				Hint = "Contact",
				Style = (Style)GetStaticResource("sftextInputLayoutStyle")
			};
			var comboBox3 = new SfComboBox
			{
				MaximumDropDownHeight = 150,
				DisplayMemberPath = "Name",
				Style = (Style)GetStaticResource("SfComboBoxStyle")
			};
			comboBox3.SetBinding(SfComboBox.DataSourceProperty, "ContactList");
			comboBox3.SetBinding(SfComboBox.SelectedItemProperty, "SelectedContact", BindingMode.TwoWay);
			var contactChangeBehavior = new EventToCommandBehavior();
			contactChangeBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "ContactChangeCommand");
			contactChangeBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "SelectionChanged");
			comboBox3.Behaviors.Add(contactChangeBehavior);
			contactInputLayout.InputView = comboBox3;
			contactGrid.Children.Add(contactInputLayout);
			filterGrid.Children.Add(contactGrid);

			// Dates
			var datesGrid = new Grid();
			Grid.SetRow(datesGrid, 3);
			var datesInnerGrid = new Grid { RowSpacing = 0 };
			// Two columns with equal star weights of 50 each take half the row apiece, placing
			// From Date at column 0 and To Date at column 1 side by side.
			datesInnerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });
			datesInnerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });

			var fromGrid = new Grid { VerticalOptions = LayoutOptions.Center };
			Grid.SetRow(fromGrid, 0);
			Grid.SetColumn(fromGrid, 0);
			var fromInputLayout = new SfTextInputLayout
			{
				ErrorColor = Color.Red,
				Hint = "From Date",
				Style = (Style)GetStaticResource("sftextInputLayoutStyle")
			};
			// The date fields show errors through the input layout's own ErrorText and HasError,
			// drawn in ErrorColor, instead of through a separate label as the branch and account
			// fields do.
			fromInputLayout.SetBinding(SfTextInputLayout.ErrorTextProperty, "AccountLedgerReportParams.ValidationErrors[From]",
				converter: (IValueConverter)GetStaticResource("FirstValidationErrorConverter"));
			fromInputLayout.SetBinding(SfTextInputLayout.HasErrorProperty, "AccountLedgerReportParams.ValidationErrors[From]",
				converter: (IValueConverter)GetStaticResource("ValidPropertyConverter"));
			var fromDatePicker = new DatePicker { FontSize = 12 };
			// The converter sits between AccountLedgerReportParams.From and the picker in both
			// directions of the two-way binding, so what the picker displays and what it writes
			// back both pass through UtcToLocalDateTimeConverter.
			fromDatePicker.SetBinding(DatePicker.DateProperty, "AccountLedgerReportParams.From", BindingMode.TwoWay,
				(IValueConverter)GetStaticResource("UtcToLocalDateTimeConverter"));
			fromInputLayout.InputView = fromDatePicker;
			fromGrid.Children.Add(fromInputLayout);
			datesInnerGrid.Children.Add(fromGrid);

			var toGrid = new Grid { VerticalOptions = LayoutOptions.Center };
			Grid.SetRow(toGrid, 0);
			Grid.SetColumn(toGrid, 1);
			var toInputLayout = new SfTextInputLayout
			{
				ErrorColor = Color.Red,
				Hint = "To Date",
				Style = (Style)GetStaticResource("sftextInputLayoutStyle")
			};
			toInputLayout.SetBinding(SfTextInputLayout.ErrorTextProperty, "AccountLedgerReportParams.ValidationErrors[To]",
				converter: (IValueConverter)GetStaticResource("FirstValidationErrorConverter"));
			toInputLayout.SetBinding(SfTextInputLayout.HasErrorProperty, "AccountLedgerReportParams.ValidationErrors[To]",
				converter: (IValueConverter)GetStaticResource("ValidPropertyConverter"));
			var toDatePicker = new DatePicker { FontSize = 12 };
			// Mirrors the From picker, binding AccountLedgerReportParams.To through the same
			// converter and reporting errors under the "To" key.
			toDatePicker.SetBinding(DatePicker.DateProperty, "AccountLedgerReportParams.To", BindingMode.TwoWay,
				(IValueConverter)GetStaticResource("UtcToLocalDateTimeConverter"));
			toInputLayout.InputView = toDatePicker;
			toGrid.Children.Add(toInputLayout);
			datesInnerGrid.Children.Add(toGrid);

			datesGrid.Children.Add(datesInnerGrid);
			filterGrid.Children.Add(datesGrid);

			// Void transactions
			var showVoidGrid = new Grid();
			Grid.SetRow(showVoidGrid, 4);
			// IsThreeState is false, so the box moves only between checked and unchecked.
			var showVoidCheckBox = new SfCheckBox
			{
				CheckedColor = Color.FromHex("#40DCB2"),
				IsThreeState = false,
				Text = "Show Void Transactions"
			};
			showVoidCheckBox.SetBinding(SfCheckBox.IsCheckedProperty, "AccountLedgerReportParams.ShowVoid");
			var showVoidBehavior = new EventToCommandBehavior();
			showVoidBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "ShowVoidCommand");
			// Each StateChanged event on the checkbox runs ShowVoidCommand, in addition to the
			// IsChecked binding to ShowVoid.
			showVoidBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "StateChanged");
			showVoidCheckBox.Behaviors.Add(showVoidBehavior);
			showVoidGrid.Children.Add(showVoidCheckBox);
			filterGrid.Children.Add(showVoidGrid);

			// Master group
			var masterGroupGrid = new Grid();
			Grid.SetRow(masterGroupGrid, 5);
			// MasterGroupEnable is bound on the wrapper grid, the input layout and the combo box
			// alike, so all three show or hide together.
			masterGroupGrid.SetBinding(VisualElement.IsVisibleProperty, "MasterGroupEnable");
			var masterGroupInputLayout = new SfTextInputLayout
			{
				Style = (Style)GetStaticResource("sftextInputLayoutStyle")
			};
			// The hint text is bound to MasterGroupCaption, so the view model sets this field's
			// label.
			masterGroupInputLayout.SetBinding(SfTextInputLayout.HintProperty, "MasterGroupCaption");
			masterGroupInputLayout.SetBinding(VisualElement.IsVisibleProperty, "MasterGroupEnable");
			var masterGroupComboBox = new SfComboBox
			{
				Style = (Style)GetStaticResource("SfComboBoxStyle")
			};
			masterGroupComboBox.SetBinding(SfComboBox.DataSourceProperty, "MasterGroupsList");
			masterGroupComboBox.DisplayMemberPath = "Name";
			masterGroupComboBox.SetBinding(VisualElement.IsVisibleProperty, "MasterGroupEnable");
			masterGroupComboBox.SetBinding(SfComboBox.SelectedItemProperty, "SelectedMasterGroup", BindingMode.TwoWay);
			var masterGroupChangeBehavior = new EventToCommandBehavior();
			masterGroupChangeBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "MasterGroupChangeCommand");
			masterGroupChangeBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "SelectionChanged");
			masterGroupComboBox.Behaviors.Add(masterGroupChangeBehavior);
			masterGroupInputLayout.InputView = masterGroupComboBox;
			masterGroupGrid.Children.Add(masterGroupInputLayout);

			var masterGroupErrorLabel = new Label
			{
				FontSize = 12,
				TextColor = Color.Red
			};
			// The master-group error uses its own view-model properties, MasterGroupValidateToggle
			// and MasterGroupValidateLabel, not ValidationErrors; having no row set, the label
			// shares the wrapper grid's single cell with the input layout.
			masterGroupErrorLabel.SetBinding(VisualElement.IsVisibleProperty, "MasterGroupValidateToggle");
			masterGroupErrorLabel.SetBinding(Label.TextProperty, "MasterGroupValidateLabel");
			masterGroupGrid.Children.Add(masterGroupErrorLabel);
			filterGrid.Children.Add(masterGroupGrid);

			// Wrapping the grid in a ScrollView lets the rows be scrolled when their combined
			// height exceeds the space given to the panel.
			return new ScrollView { Content = filterGrid };
		}
	}
}
