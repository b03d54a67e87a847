/*
 * Builds the customer refund report's filter form in code and returns it as a scroll view. The
 * form is a six-row grid: branch and customer auto-completes, a from/to date pair, a master group
 * combo box, a status combo box and a show-void check box. Controls bind to property paths on
 * whatever binding context the returned view inherits, and control events reach commands through
 * EventToCommandBehavior. Small helpers build the validation labels, date fields, event behaviors
 * and item template. Every style and converter is fetched by key through GetResource, which checks
 * the page's resources before the application's.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.TextInputLayout;

using LorroTix.Behaviors;
using LorroTix.ViewModels;


namespace LorroTix.Views.Reports.CustomerRefundReport
{
	public partial class CustomerRefundReport : ContentPage
	{
		/// <summary>
		/// Each call builds a new control tree and keeps no field for it, so the three controls
		/// registered in the scroll view's name scope can be looked up by name from the returned
		/// view.
		/// </summary>
		private object LoadFilterTemplate()
		{
			var branchAutoComplete = new SfAutoComplete
			{
				MultiSelectMode = MultiSelectMode.None,
				TokensWrapMode = TokensWrapMode.Wrap,
				IsSelectedItemsVisibleInDropDown = false,
				DropDownItemHeight = 40,
				MaximumDropDownHeight = 150,
				Style = (Style)GetResource("SfAutoCompleteStyle"),
				Watermark = "Branches",
				ItemTemplate = CreateNameItemTemplate(),
				StyleId = "autoComplete1"
			};
			// The same EnableBranch flag also hides the wrapping grid. Row 0's height comes only
			// from BranchHeight, so a hidden branch box leaves its space unless that height
			// changes too.
			branchAutoComplete.SetBinding(VisualElement.IsVisibleProperty, "EnableBranch");
			branchAutoComplete.SetBinding(SfAutoComplete.DataSourceProperty, "BranchList");
			branchAutoComplete.DisplayMemberPath = "Name";
			// Both the selected item and the selected indices are bound two-way, although
			// MultiSelectMode is None.
			branchAutoComplete.SetBinding(SfAutoComplete.SelectedItemProperty, "SelectedBranch", BindingMode.TwoWay);
			branchAutoComplete.SetBinding(SfAutoComplete.SelectedIndicesProperty, "SelectedBranchIndices", BindingMode.TwoWay);

			var branchLayout = new StackLayout();
			branchLayout.Children.Add(branchAutoComplete);
			// The indexer key in the path picks this field's entry out of the ValidationErrors
			// collection; the customer and date fields use the same pattern with their own keys.
			branchLayout.Children.Add(CreateValidationLabel("CustomerRefundReportParams.ValidationErrors[BranchId]"));

			var branchGrid = new Grid();
			// The attached row index decides placement in mainGrid, so rows 0 to 5 here must match
			// the order of the row definitions added below.
			Grid.SetRow(branchGrid, 0);
			branchGrid.SetBinding(VisualElement.IsVisibleProperty, "EnableBranch");
			branchGrid.Children.Add(branchLayout);

			var customerAutoComplete = new SfAutoComplete
			{
				DropDownItemHeight = 40,
				MaximumDropDownHeight = 150,
				Style = (Style)GetResource("SfAutoCompleteStyle"),
				Watermark = "Customer",
				DisplayMemberPath = "Name",
				StyleId = "autoComplete"
			};
			customerAutoComplete.SetBinding(SfAutoComplete.DataSourceProperty, "CustomerList");
			customerAutoComplete.SetBinding(SfAutoComplete.SelectedItemProperty, "SelectedCustomer", BindingMode.TwoWay);
			// SelectionChanged fires CustomerChangeCommand when an item is picked, and
			// ValueChanged fires CustomerValueCommand as the typed text changes.
			AddEventCommand(customerAutoComplete, "SelectionChanged", "CustomerChangeCommand");
			AddEventCommand(customerAutoComplete, "ValueChanged", "CustomerValueCommand");
			customerAutoComplete.ItemTemplate = CreateNameItemTemplate();

			var customerLayout = new StackLayout();
			customerLayout.Children.Add(customerAutoComplete);
			customerLayout.Children.Add(CreateValidationLabel("CustomerRefundReportParams.ValidationErrors[CustomerId]"));

			var customerGrid = new Grid();
			Grid.SetRow(customerGrid, 1);
			customerGrid.Children.Add(customerLayout);

			var datesGrid = new Grid { RowSpacing = 0 };
			// Two equal star widths (50 and 50) split the row in half, giving From Date column 0
			// and To Date column 1.
			datesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });
			datesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });
			datesGrid.Children.Add(CreateDateField(0, "From Date", "CustomerRefundReportParams.From", "CustomerRefundReportParams.ValidationErrors[From]"));
			datesGrid.Children.Add(CreateDateField(1, "To Date", "CustomerRefundReportParams.To", "CustomerRefundReportParams.ValidationErrors[To]"));

			var datesOuterGrid = new Grid();
			Grid.SetRow(datesOuterGrid, 2);
			datesOuterGrid.Children.Add(datesGrid);

			var masterGroupComboBox = new SfComboBox
			{
				Style = (Style)GetResource("SfComboBoxStyle")
			};
			masterGroupComboBox.SetBinding(SfComboBox.DataSourceProperty, "MasterGroupsList");
			masterGroupComboBox.DisplayMemberPath = "Name";
			// MasterGroupEnable drives visibility at three levels: the combo box, its input layout
			// and the row grid. The row height is bound separately to MasterGroupHeight.
			masterGroupComboBox.SetBinding(VisualElement.IsVisibleProperty, "MasterGroupEnable");
			masterGroupComboBox.SetBinding(SfComboBox.SelectedItemProperty, "SelectedMasterGroup", BindingMode.TwoWay);
			AddEventCommand(masterGroupComboBox, "SelectionChanged", "MasterGroupChangeCommand");

			var masterGroupInputLayout = new SfTextInputLayout
			{
				Style = (Style)GetResource("sftextInputLayoutStyle")
			};
			masterGroupInputLayout.SetBinding(SfTextInputLayout.HintProperty, "MasterGroupCaption");
			masterGroupInputLayout.SetBinding(VisualElement.IsVisibleProperty, "MasterGroupEnable");
			masterGroupInputLayout.InputView = masterGroupComboBox;

			// Unlike the other fields, this label does not read from ValidationErrors through
			// converters. It takes its visibility and text straight from MasterGroupValidateToggle
			// and MasterGroupValidateLabel.
			var masterGroupValidationLabel = new Label
			{
				FontSize = 12,
				TextColor = Color.Red
			};
			masterGroupValidationLabel.SetBinding(VisualElement.IsVisibleProperty, "MasterGroupValidateToggle");
			masterGroupValidationLabel.SetBinding(Label.TextProperty, "MasterGroupValidateLabel");

			var masterGroupGrid = new Grid();
			Grid.SetRow(masterGroupGrid, 3);
			masterGroupGrid.SetBinding(VisualElement.IsVisibleProperty, "MasterGroupEnable");
			masterGroupGrid.Children.Add(masterGroupInputLayout);
			masterGroupGrid.Children.Add(masterGroupValidationLabel);

			var statusComboBox = new SfComboBox
			{
				DisplayMemberPath = "Description",
				Style = (Style)GetResource("SfComboBoxStyle")
			};
			statusComboBox.SetBinding(SfComboBox.DataSourceProperty, "StatusList");
			statusComboBox.SetBinding(SfComboBox.SelectedItemProperty, "SelectedStatus", BindingMode.TwoWay);
			AddEventCommand(statusComboBox, "SelectionChanged", "StatusChangeCommand");

			var statusInputLayout = new SfTextInputLayout
			{
				Hint = "Status",
				Style = (Style)GetResource("sftextInputLayoutStyle"),
				InputView = statusComboBox
			};

			var statusGrid = new Grid();
			Grid.SetRow(statusGrid, 4);
			statusGrid.Children.Add(statusInputLayout);

			// With IsThreeState false the box has only checked and unchecked states. StateChanged
			// is forwarded to ShowVoidCommand alongside the ShowVoid binding.
			var showVoidCheckBox = new SfCheckBox
			{
				CheckedColor = Color.FromHex("#40DCB2"),
				IsThreeState = false,
				Text = "Show Void Transactions",
				StyleId = "ShowVoidCheckBox"
			};
			showVoidCheckBox.SetBinding(SfCheckBox.IsCheckedProperty, "CustomerRefundReportParams.ShowVoid");
			AddEventCommand(showVoidCheckBox, "StateChanged", "ShowVoidCommand");

			var showVoidGrid = new Grid();
			Grid.SetRow(showVoidGrid, 5);
			showVoidGrid.Children.Add(showVoidCheckBox);

			// The padding is 15 on the left and right, 20 on top and 0 at the bottom.
			var mainGrid = new Grid
			{
				Padding = new Thickness(15, 20, 15, 0),
				BackgroundColor = Color.White
			};
			// The row heights are: 0 bound to BranchHeight, 1 fixed at 50 for the customer, 2
			// fixed at 50 for the dates, 3 bound to MasterGroupHeight, 4 fixed at 50 for the
			// status and 5 fixed at 30 for the check box.
			var branchRow = new RowDefinition();
			branchRow.SetBinding(RowDefinition.HeightProperty, "BranchHeight");
			mainGrid.RowDefinitions.Add(branchRow);
			mainGrid.RowDefinitions.Add(new RowDefinition { Height = 50 });
			mainGrid.RowDefinitions.Add(new RowDefinition { Height = 50 });
			var masterGroupRow = new RowDefinition();
			masterGroupRow.SetBinding(RowDefinition.HeightProperty, "MasterGroupHeight");
			mainGrid.RowDefinitions.Add(masterGroupRow);
			mainGrid.RowDefinitions.Add(new RowDefinition { Height = 50 });
			mainGrid.RowDefinitions.Add(new RowDefinition { Height = 30 });

			// Adding order does not set the row; each child's earlier Grid.SetRow call does.
			mainGrid.Children.Add(branchGrid);
			mainGrid.Children.Add(customerGrid);
			mainGrid.Children.Add(datesOuterGrid);
			mainGrid.Children.Add(masterGroupGrid);
			mainGrid.Children.Add(statusGrid);
			mainGrid.Children.Add(showVoidGrid);

			var scrollView = new ScrollView();
			// The registered names repeat the StyleId values set above. The master group and
			// status combo boxes are not registered.
			INameScope nameScope = new NameScope();
			NameScope.SetNameScope(scrollView, nameScope);
			nameScope.RegisterName("autoComplete1", branchAutoComplete);
			nameScope.RegisterName("autoComplete", customerAutoComplete);
			nameScope.RegisterName("ShowVoidCheckBox", showVoidCheckBox);

			scrollView.Content = mainGrid;
			return scrollView;
		}

		/// <summary>
		/// Binds the same error path twice, through two converters fetched by key:
		/// ValidPropertyConverter drives visibility and FirstValidationErrorConverter drives the
		/// text.
		/// </summary>
		private Label CreateValidationLabel(string errorPath)
		{
			var label = new Label
			{
				FontSize = 12,
				Style = (Style)GetResource("AutoCompleteValidationStyle"),
				TextColor = Color.Red
			};
			label.SetBinding(VisualElement.IsVisibleProperty, errorPath, converter: (IValueConverter)GetResource("ValidPropertyConverter"));
			label.SetBinding(Label.TextProperty, errorPath, converter: (IValueConverter)GetResource("FirstValidationErrorConverter"));
			return label;
		}

		/// <summary>
		/// Returns a grid placed in row 0 and the given column of the two-column dates grid, so the
		/// column argument must be 0 or 1 there.
		/// </summary>
		private Grid CreateDateField(int column, string hint, string datePath, string errorPath)
		{
			var datePicker = new DatePicker
			{
				FontSize = 12
			};
			// Because the binding is two-way, the converter works in both directions: Convert when
			// the view-model date is shown, and ConvertBack when the user picks a date.
			datePicker.SetBinding(DatePicker.DateProperty, datePath, BindingMode.TwoWay, (IValueConverter)GetResource("UtcToLocalDateTimeConverter"));

			var inputLayout = new SfTextInputLayout
			{
				ErrorColor = Color.Red,
				Hint = hint,
				Style = (Style)GetResource("sftextInputLayoutStyle"),
				InputView = datePicker
			};
			// ErrorText and HasError read the same error path as the validation labels, through
			// the same two converters.
			inputLayout.SetBinding(SfTextInputLayout.ErrorTextProperty, errorPath, converter: (IValueConverter)GetResource("FirstValidationErrorConverter"));
			inputLayout.SetBinding(SfTextInputLayout.HasErrorProperty, errorPath, converter: (IValueConverter)GetResource("ValidPropertyConverter"));

			var grid = new Grid
			{
				VerticalOptions = LayoutOptions.Center
			};
			Grid.SetRow(grid, 0);
			Grid.SetColumn(grid, column);
			grid.Children.Add(inputLayout);
			return grid;
		}

		/// <summary>
		/// Only the command is bound, so it is resolved against the behavior's binding context. The
		/// event name is set once as a fixed value.
		/// </summary>
		private static void AddEventCommand(VisualElement element, string eventName, string commandPath)
		{
			var behavior = new EventToCommandBehavior();
			behavior.SetBinding(EventToCommandBehavior.CommandProperty, commandPath);
			behavior.SetValue(EventToCommandBehavior.EventNameProperty, eventName);
			element.Behaviors.Add(behavior);
		}

		/// <summary>
		/// Item template of the branch and customer lists: one row with the item's Name.
		/// </summary>
		private static DataTemplate CreateNameItemTemplate()
		{
			// The factory lambda runs for each realized item, so every dropdown row gets its own
			// label bound to that item's Name.
			return new DataTemplate(() =>
			{
				var nameLabel = new Label
				{
					Margin = new Thickness(10, 0, 0, 0),
					FontSize = 18,
					TextColor = Color.Black,
					VerticalOptions = LayoutOptions.Center,
					WidthRequest = 500
				};
				nameLabel.SetBinding(Label.TextProperty, "Name");

				return new StackLayout
				{
					Padding = new Thickness(2, 0, 0, 2),
					Orientation = StackOrientation.Horizontal,
					Children = { nameLabel }
				};
			});
		}

		/// <summary>
		/// A key found in the page's Resources wins over the application-wide one. Otherwise the
		/// application dictionary's indexer is used, and a key missing there too raises an
		/// exception. The caller's cast fails if the resource has another type.
		/// </summary>
		private object GetResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value;
			return Application.Current.Resources[key];
		}
	}
}
