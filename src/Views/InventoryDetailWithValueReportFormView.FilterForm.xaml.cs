/*
 * Builds the report's filter form in code as a scrollable grid of rows, each holding one input
 * control whose values, lists and selections bind by path to the page's binding context. Combo-box
 * selection changes are forwarded to context commands through EventToCommandBehavior. Validation
 * messages come from InventoryDetailParams.ValidationErrors, indexed by property name and passed
 * through shared converter resources. Style and converter lookups go through GetResource, which
 * checks the page's resources before the application's.
 */
using System.Collections.Generic;

using LorroTix.Behaviors;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
	public partial class InventoryDetailWithValueReportFormView : ContentPage
	{
		/// <summary>
		/// Lays out rows 0 to 6 in a fixed order: branch, product category, warehouse, product,
		/// brand, as-of date, then stock value basis, each wrapped by AddFormRow into its own grid
		/// cell.
		/// </summary>
		private ScrollView CreateFilterFormContent ()
		{
			var formGrid = new Grid
			{
				BackgroundColor = Color.White,
				Padding = new Thickness (15, 20, 15, 0)
			};

			// Row 0's height comes from BranchHeight rather than a constant, so the context can
			// shrink the branch row when the branch picker is hidden.
			var branchRow = new RowDefinition ();
			branchRow.SetBinding (RowDefinition.HeightProperty, "BranchHeight");
			formGrid.RowDefinitions.Add (branchRow);
			// Rows 1 to 6 are fixed at 60 units each, one for each control placed below the branch
			// row.
			for (int row = 0; row < 6; row++)
				formGrid.RowDefinitions.Add (new RowDefinition { Height = 60 });

			// The last row is 55 units on Android and iOS and 75 on UWP.
			var bottomRowHeight = new OnPlatform<GridLength> ();
			bottomRowHeight.Platforms.Add (new On { Platform = new List<string> { Device.Android, Device.iOS }, Value = new GridLength (55) });
			bottomRowHeight.Platforms.Add (new On { Platform = new List<string> { Device.UWP }, Value = new GridLength (75) });
			formGrid.RowDefinitions.Add (new RowDefinition { Height = bottomRowHeight });

			// Branches
			var branchAutoComplete = new SfAutoComplete
			{
				StyleId = "autoComplete1",
				MultiSelectMode = MultiSelectMode.None,
				TokensWrapMode = TokensWrapMode.Wrap,
				IsSelectedItemsVisibleInDropDown = false,
				DropDownItemHeight = 40,
				MaximumDropDownHeight = 150,
				Style = (Style)GetResource ("SfAutoCompleteStyle"),
				Watermark = "Branches"
			};
			branchAutoComplete.SetBinding (VisualElement.IsVisibleProperty, "EnableBranch");
			branchAutoComplete.SetBinding (SfAutoComplete.DataSourceProperty, "BranchList");
			branchAutoComplete.DisplayMemberPath = "Name";
			// Both the single selected item and the selected indices are bound two-way, so the
			// context can set or read the branch either way.
			branchAutoComplete.SetBinding (SfAutoComplete.SelectedItemProperty, new Binding ("SelectedBranch", BindingMode.TwoWay));
			branchAutoComplete.SetBinding (SfAutoComplete.SelectedIndicesProperty, new Binding ("SelectedBranchIndices", BindingMode.TwoWay));

			// The indexer key is the literal text BranchId, the same key form BindValidationErrors
			// builds for the other fields.
			var branchErrorsPath = "InventoryDetailParams.ValidationErrors[BranchId]";
			var branchErrorLabel = new Label
			{
				FontSize = 12,
				Style = (Style)GetResource ("AutoCompleteValidationStyle"),
				TextColor = Color.Red
			};
			// Visibility and text read the same error entry; what each shows for an empty or
			// missing entry is decided by the two converter resources.
			branchErrorLabel.SetBinding (VisualElement.IsVisibleProperty, new Binding (branchErrorsPath, converter: (IValueConverter)GetResource ("ValidPropertyConverter")));
			branchErrorLabel.SetBinding (Label.TextProperty, new Binding (branchErrorsPath, converter: (IValueConverter)GetResource ("FirstValidationErrorConverter")));

			var branchSection = new StackLayout ();
			branchSection.Children.Add (branchAutoComplete);
			branchSection.Children.Add (branchErrorLabel);
			// The wrapper grid is kept so its visibility can also follow EnableBranch, hiding the
			// whole cell together with the picker.
			var branchRowGrid = AddFormRow (formGrid, branchSection, 0);
			branchRowGrid.SetBinding (VisualElement.IsVisibleProperty, "EnableBranch");

			// Product category
			var productCategoryComboBox = new SfComboBox
			{
				MaximumDropDownHeight = 150,
				DisplayMemberPath = "Name",
				Style = (Style)GetResource ("SfComboBoxStyle")
			};
			productCategoryComboBox.SetBinding (SfComboBox.DataSourceProperty, "ProductCategoryList");
			productCategoryComboBox.SetBinding (SfComboBox.SelectedItemProperty, new Binding ("SelectedProductCategory", BindingMode.TwoWay));
			AddSelectionChangedCommand (productCategoryComboBox, "ProductCategoryChangeCommand");
			var productCategoryLayout = new SfTextInputLayout
			{
				Hint = "Product category",
				Style = (Style)GetResource ("sftextInputLayoutStyle"),
				InputView = productCategoryComboBox
			};
			AddFormRow (formGrid, productCategoryLayout, 1);

			// Warehouse
			var warehouseComboBox = new SfComboBox
			{
				DisplayMemberPath = "Name",
				Style = (Style)GetResource ("SfComboBoxStyle")
			};
			warehouseComboBox.SetBinding (SfComboBox.DataSourceProperty, "WarehouseList");
			warehouseComboBox.SetBinding (SfComboBox.SelectedItemProperty, new Binding ("SelectedWarehouse", BindingMode.TwoWay));
			AddSelectionChangedCommand (warehouseComboBox, "WarehouseChangeCommand");
			var warehouseLayout = new SfTextInputLayout ();
			BindValidationErrors (warehouseLayout, "WarehouseId");
			warehouseLayout.Hint = "Warehouse";
			warehouseLayout.Style = (Style)GetResource ("sftextInputLayoutStyle");
			warehouseLayout.InputView = warehouseComboBox;
			AddFormRow (formGrid, warehouseLayout, 2);

			// Product
			var productComboBox = new SfComboBox
			{
				DisplayMemberPath = "Name",
				Style = (Style)GetResource ("SfComboBoxStyle")
			};
			productComboBox.SetBinding (SfComboBox.DataSourceProperty, "ProductList");
			productComboBox.SetBinding (SfComboBox.SelectedItemProperty, new Binding ("SelectedProduct", BindingMode.TwoWay));
			AddSelectionChangedCommand (productComboBox, "ProductChangeCommand");
			var productLayout = new SfTextInputLayout ();
			BindValidationErrors (productLayout, "ProductId");
			productLayout.Hint = "Product";
			productLayout.Style = (Style)GetResource ("sftextInputLayoutStyle");
			productLayout.InputView = productComboBox;
			AddFormRow (formGrid, productLayout, 3);

			// Brand
			var brandComboBox = new SfComboBox
			{
				DisplayMemberPath = "Name",
				Style = (Style)GetResource ("SfComboBoxStyle")
			};
			brandComboBox.SetBinding (SfComboBox.DataSourceProperty, "BrandList");
			brandComboBox.SetBinding (SfComboBox.SelectedItemProperty, new Binding ("SelectedBrand", BindingMode.TwoWay));
			AddSelectionChangedCommand (brandComboBox, "BrandChangeCommand");
			var brandLayout = new SfTextInputLayout ();
			BindValidationErrors (brandLayout, "BrandId");
			brandLayout.Hint = "Brand";
			brandLayout.Style = (Style)GetResource ("sftextInputLayoutStyle");
			brandLayout.InputView = brandComboBox;
			AddFormRow (formGrid, brandLayout, 4);

			// As of date
			var asOfDatePicker = new DatePicker
			{
				Style = (Style)GetResource ("NullableDatePicker")
			};
			// The date passes through UtcToLocalDateTimeConverter in both directions, because the
			// binding is two-way.
			asOfDatePicker.SetBinding (DatePicker.DateProperty, new Binding ("InventoryDetailParams.AsOfDate", BindingMode.TwoWay, (IValueConverter)GetResource ("UtcToLocalDateTimeConverter")));
			var asOfDateLayout = new SfTextInputLayout
			{
				Hint = "As Of Date",
				Style = (Style)GetResource ("sftextInputLayoutStyle"),
				InputView = asOfDatePicker
			};
			AddFormRow (formGrid, asOfDateLayout, 5);

			// Stock value basis
			var stockValueComboBox = new SfComboBox
			{
				MaximumDropDownHeight = 150,
				TextSize = 12,
				Style = (Style)GetResource ("SfComboBoxStyle")
			};
			// StockValueIndexNo is a position in the list set below: 0 is Average Cost, 1 Sale
			// Price, 2 Purchase Price, so reordering the list changes what each stored index
			// means.
			stockValueComboBox.SetBinding (SfComboBox.SelectedIndexProperty, "StockValueIndexNo");
			stockValueComboBox.SetValue (SfComboBox.ComboBoxSourceProperty, new List<string> { "Average Cost", "Sale Price", "Purchase Price" });
			AddSelectionChangedCommand (stockValueComboBox, "StockValueChangeCommand");
			var stockValueLayout = new SfTextInputLayout
			{
				Hint = "Stock Value On",
				Style = (Style)GetResource ("sftextInputLayoutStyle"),
				InputView = stockValueComboBox
			};
			AddFormRow (formGrid, stockValueLayout, 6);

			return new ScrollView { Content = formGrid };
		}

		/// <summary>
		/// Puts content in a new single-child grid assigned to the given row of formGrid and
		/// returns that wrapper so callers can bind properties on the whole cell.
		/// </summary>
		private static Grid AddFormRow (Grid formGrid, View content, int row)
		{
			var rowGrid = new Grid ();
			Grid.SetRow (rowGrid, row);
			rowGrid.Children.Add (content);
			formGrid.Children.Add (rowGrid);
			return rowGrid;
		}

		/// <summary>
		/// Builds the path InventoryDetailParams.ValidationErrors[propertyName], for example
		/// ValidationErrors[WarehouseId], and binds the layout's error text and error state to that
		/// entry through the shared converters.
		/// </summary>
		private void BindValidationErrors (SfTextInputLayout inputLayout, string propertyName)
		{
			var errorsPath = $"InventoryDetailParams.ValidationErrors[{propertyName}]";
			inputLayout.ErrorColor = Color.Red;
			inputLayout.SetBinding (SfTextInputLayout.ErrorTextProperty, new Binding (errorsPath, converter: (IValueConverter)GetResource ("FirstValidationErrorConverter")));
			inputLayout.SetBinding (SfTextInputLayout.HasErrorProperty, new Binding (errorsPath, converter: (IValueConverter)GetResource ("ValidPropertyConverter")));
		}

		/// <summary>
		/// Attaches a behavior that runs the command found at commandPath whenever the combo box
		/// raises SelectionChanged, so selection logic stays in the bound context rather than in
		/// event handlers here.
		/// </summary>
		private static void AddSelectionChangedCommand (SfComboBox comboBox, string commandPath)
		{
			var behavior = new EventToCommandBehavior ();
			behavior.SetBinding (EventToCommandBehavior.CommandProperty, commandPath);
			behavior.SetValue (EventToCommandBehavior.EventNameProperty, "SelectionChanged");
			comboBox.Behaviors.Add (behavior);
		}

		/// <summary>
		/// A key found in the page's own resources wins; otherwise the application dictionary's
		/// indexer is used, which throws if the key is absent there too.
		/// </summary>
		private object GetResource (string key)
		{
			if (Resources != null && Resources.TryGetValue (key, out var value))
				return value;
			return Application.Current.Resources[key];
		}
	}
}
