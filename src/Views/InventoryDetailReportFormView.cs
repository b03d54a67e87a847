/*
 * Builds in code a scrollable form of report options for inventory detail: a white grid holding a
 * multi-select branch picker, combo boxes for product category, warehouse and product, and an
 * as-of date picker. Each control binds by path to whatever binding context the tree receives, so
 * selections flow two-way into properties such as SelectedBranch and
 * InventoryDetailParams.AsOfDate. Validation errors keyed by BranchId, WarehouseId and ProductId
 * drive red error text. Styles and converters come through FindResource, which reads the page held
 * in root before application resources, so root should be set before LoadDataTemplate runs.
 */
namespace LorroTix.Views
{
	using System.Collections.Generic;
	using LorroTix.Behaviors;
	using Xamarin.Forms;
	using Xamarin.Forms.Internals;
	using Syncfusion.SfAutoComplete.XForms;
	using Syncfusion.XForms.ComboBox;
	using Syncfusion.XForms.TextInputLayout;

	public partial class InventoryDetailReportFormView : global::Xamarin.Forms.ContentPage
	{
		private sealed partial class ReportFormTemplate
		{
			// The page, whose resources FindResource looks in first.
			internal object root;

			/// <summary>
			/// Builds a new control tree on every call and returns its ScrollView typed as object.
			/// Nothing is cached, so each call yields separate controls and a separate name scope.
			/// </summary>
			internal object LoadDataTemplate()
			{
				var scrollView = new ScrollView();
				// The name scope is attached to the scroll view, so "autoComplete1" can be looked
				// up by name only within this one tree.
				var nameScope = new NameScope();
				NameScope.SetNameScope(scrollView, nameScope);

				var formGrid = new Grid
				{
					BackgroundColor = Color.White,
					Padding = new Thickness(15, 20, 15, 0)
				};

				var branchRow = new RowDefinition();
				// The first row's height follows BranchHeight on the binding context, so the view
				// model can shrink the row while EnableBranch hides its content.
				branchRow.SetBinding(RowDefinition.HeightProperty, new Binding("BranchHeight"));
				formGrid.RowDefinitions.Add(branchRow);
				formGrid.RowDefinitions.Add(new RowDefinition { Height = 60 });
				formGrid.RowDefinitions.Add(new RowDefinition { Height = 60 });
				formGrid.RowDefinitions.Add(new RowDefinition { Height = 60 });
				formGrid.RowDefinitions.Add(new RowDefinition { Height = 60 });
				// Sets the last row to 55 on Android and iOS, and to the string "75" for UWP
				// through an added platform entry.
				var lastRowHeight = new OnPlatform<GridLength> { Android = 55, iOS = 55 };
				lastRowHeight.Platforms.Add(new On { Platform = new List<string> { "UWP" }, Value = "75" });
				formGrid.RowDefinitions.Add(new RowDefinition { Height = lastRowHeight });

				// Branch selection
				var branchGrid = new Grid();
				Grid.SetRow(branchGrid, 0);
				// Visibility comes from EnableBranch on both the containing grid and the
				// autocomplete itself.
				branchGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("EnableBranch"));
				var branchStack = new StackLayout();

				var branchAutoComplete = new Syncfusion.SfAutoComplete.XForms.SfAutoComplete();
				((INameScope)nameScope).RegisterName("autoComplete1", branchAutoComplete);
				branchAutoComplete.StyleId = "autoComplete1";
				branchAutoComplete.SetBinding(VisualElement.IsVisibleProperty, new Binding("EnableBranch"));
				branchAutoComplete.SetBinding(Syncfusion.SfAutoComplete.XForms.SfAutoComplete.DataSourceProperty, new Binding("BranchList"));
				branchAutoComplete.DisplayMemberPath = "Name";
				// Token mode lets several branches be chosen and shows them as wrapping tokens,
				// and chosen items drop out of the list. With 40-high items and a 150 cap, about
				// 3.75 rows show before the list scrolls.
				branchAutoComplete.SetValue(Syncfusion.SfAutoComplete.XForms.SfAutoComplete.MultiSelectModeProperty, MultiSelectMode.Token);
				branchAutoComplete.SetValue(Syncfusion.SfAutoComplete.XForms.SfAutoComplete.TokensWrapModeProperty, TokensWrapMode.Wrap);
				branchAutoComplete.SetValue(Syncfusion.SfAutoComplete.XForms.SfAutoComplete.IsSelectedItemsVisibleInDropDownProperty, false);
				branchAutoComplete.SetValue(Syncfusion.SfAutoComplete.XForms.SfAutoComplete.DropDownItemHeightProperty, 40d);
				branchAutoComplete.SetValue(Syncfusion.SfAutoComplete.XForms.SfAutoComplete.MaximumDropDownHeightProperty, 150);
				// Both the selected item and the selected indices bind two-way, so the view model
				// sees choices in either form.
				branchAutoComplete.SetBinding(Syncfusion.SfAutoComplete.XForms.SfAutoComplete.SelectedItemProperty, new Binding("SelectedBranch", BindingMode.TwoWay));
				branchAutoComplete.SetBinding(Syncfusion.SfAutoComplete.XForms.SfAutoComplete.SelectedIndicesProperty, new Binding("SelectedBranchIndices", BindingMode.TwoWay));
				// When the key is found nowhere, FindResource returns null, the "as" cast stays
				// null, and the control keeps no style.
				branchAutoComplete.Style = FindResource("SfAutoCompleteStyle") as Style;
				branchAutoComplete.SetValue(Syncfusion.SfAutoComplete.XForms.SfAutoComplete.WatermarkProperty, "Branches");
				branchAutoComplete.SetValue(Syncfusion.SfAutoComplete.XForms.SfAutoComplete.ItemTemplateProperty, CreateNameItemTemplate());
				branchStack.Children.Add(branchAutoComplete);

				var branchErrorLabel = new Label();
				branchErrorLabel.FontSize = 12;
				// The branch error label uses one validation entry twice. ValidPropertyConverter
				// decides whether the label shows, and FirstValidationErrorConverter supplies its
				// text. The indexer path uses BranchId as the key into ValidationErrors.
				branchErrorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("InventoryDetailParams.ValidationErrors[BranchId]", converter: FindResource("ValidPropertyConverter") as IValueConverter));
				branchErrorLabel.Style = FindResource("AutoCompleteValidationStyle") as Style;
				branchErrorLabel.SetBinding(Label.TextProperty, new Binding("InventoryDetailParams.ValidationErrors[BranchId]", converter: FindResource("FirstValidationErrorConverter") as IValueConverter));
				// A locally set TextColor takes precedence over any color the style sets.
				branchErrorLabel.TextColor = Color.Red;
				branchStack.Children.Add(branchErrorLabel);

				branchGrid.Children.Add(branchStack);
				formGrid.Children.Add(branchGrid);

				// Product category
				var categoryGrid = new Grid();
				Grid.SetRow(categoryGrid, 1);
				// Unlike the warehouse and product fields, the category field has no validation
				// binding, so it never shows error text.
				var categoryLayout = new SfTextInputLayout();
				categoryLayout.SetValue(SfTextInputLayout.HintProperty, "Product category");
				categoryLayout.Style = FindResource("sftextInputLayoutStyle") as Style;
				var categoryComboBox = new SfComboBox();
				categoryComboBox.SetBinding(SfComboBox.DataSourceProperty, new Binding("ProductCategoryList"));
				// Only the category list caps its dropdown height at 150.
				categoryComboBox.SetValue(SfComboBox.MaximumDropDownHeightProperty, 150);
				categoryComboBox.SetValue(SfComboBox.DisplayMemberPathProperty, "Name");
				categoryComboBox.SetBinding(SfComboBox.SelectedItemProperty, new Binding("SelectedProductCategory", BindingMode.TwoWay));
				categoryComboBox.Style = FindResource("SfComboBoxStyle") as Style;
				// Each selection change runs ProductCategoryChangeCommand, resolved from the combo
				// box's binding context.
				categoryComboBox.Behaviors.Add(CreateSelectionChangedBehavior("ProductCategoryChangeCommand"));
				categoryLayout.SetValue(SfTextInputLayout.InputViewProperty, categoryComboBox);
				categoryGrid.Children.Add(categoryLayout);
				formGrid.Children.Add(categoryGrid);

				// Warehouse
				var warehouseGrid = new Grid();
				Grid.SetRow(warehouseGrid, 2);
				var warehouseLayout = new SfTextInputLayout();
				warehouseLayout.SetValue(SfTextInputLayout.ErrorColorProperty, Color.Red);
				// HasError and ErrorText read the same WarehouseId entry, so the red error state
				// and its message change together.
				warehouseLayout.SetBinding(SfTextInputLayout.ErrorTextProperty, new Binding("InventoryDetailParams.ValidationErrors[WarehouseId]", converter: FindResource("FirstValidationErrorConverter") as IValueConverter));
				warehouseLayout.SetBinding(SfTextInputLayout.HasErrorProperty, new Binding("InventoryDetailParams.ValidationErrors[WarehouseId]", converter: FindResource("ValidPropertyConverter") as IValueConverter));
				warehouseLayout.SetValue(SfTextInputLayout.HintProperty, "Warehouse");
				warehouseLayout.Style = FindResource("sftextInputLayoutStyle") as Style;
				var warehouseComboBox = new SfComboBox();
				warehouseComboBox.SetBinding(SfComboBox.DataSourceProperty, new Binding("WarehouseList"));
				warehouseComboBox.SetValue(SfComboBox.DisplayMemberPathProperty, "Name");
				warehouseComboBox.SetBinding(SfComboBox.SelectedItemProperty, new Binding("SelectedWarehouse", BindingMode.TwoWay));
				warehouseComboBox.Style = FindResource("SfComboBoxStyle") as Style;
				warehouseComboBox.Behaviors.Add(CreateSelectionChangedBehavior("WarehouseChangeCommand"));
				warehouseLayout.SetValue(SfTextInputLayout.InputViewProperty, warehouseComboBox);
				warehouseGrid.Children.Add(warehouseLayout);
				formGrid.Children.Add(warehouseGrid);

				// Product
				var productGrid = new Grid();
				Grid.SetRow(productGrid, 3);
				var productLayout = new SfTextInputLayout();
				productLayout.SetValue(SfTextInputLayout.ErrorColorProperty, Color.Red);
				// The product field repeats the warehouse error pattern, keyed by ProductId.
				productLayout.SetBinding(SfTextInputLayout.ErrorTextProperty, new Binding("InventoryDetailParams.ValidationErrors[ProductId]", converter: FindResource("FirstValidationErrorConverter") as IValueConverter));
				productLayout.SetBinding(SfTextInputLayout.HasErrorProperty, new Binding("InventoryDetailParams.ValidationErrors[ProductId]", converter: FindResource("ValidPropertyConverter") as IValueConverter));
				productLayout.SetValue(SfTextInputLayout.HintProperty, "Product");
				productLayout.Style = FindResource("sftextInputLayoutStyle") as Style;
				var productComboBox = new SfComboBox();
				productComboBox.SetBinding(SfComboBox.DataSourceProperty, new Binding("ProductList"));
				productComboBox.SetValue(SfComboBox.DisplayMemberPathProperty, "Name");
				productComboBox.SetBinding(SfComboBox.SelectedItemProperty, new Binding("SelectedProduct", BindingMode.TwoWay));
				productComboBox.Style = FindResource("SfComboBoxStyle") as Style;
				// ProductChangeCommand runs on each product selection change.
				productComboBox.Behaviors.Add(CreateSelectionChangedBehavior("ProductChangeCommand"));
				productLayout.SetValue(SfTextInputLayout.InputViewProperty, productComboBox);
				productGrid.Children.Add(productLayout);
				formGrid.Children.Add(productGrid);

				// As of date
				var dateGrid = new Grid();
				Grid.SetRow(dateGrid, 4);
				var dateLayout = new SfTextInputLayout();
				dateLayout.SetValue(SfTextInputLayout.HintProperty, "As Of Date");
				dateLayout.Style = FindResource("sftextInputLayoutStyle") as Style;
				var asOfDatePicker = new DatePicker();
				// The date binds two-way through UtcToLocalDateTimeConverter, so the converter
				// applies both when the stored value is shown and when a picked date is written
				// back.
				asOfDatePicker.SetBinding(DatePicker.DateProperty, new Binding("InventoryDetailParams.AsOfDate", BindingMode.TwoWay, FindResource("UtcToLocalDateTimeConverter") as IValueConverter));
				asOfDatePicker.Style = FindResource("NullableDatePicker") as Style;
				dateLayout.SetValue(SfTextInputLayout.InputViewProperty, asOfDatePicker);
				dateGrid.Children.Add(dateLayout);
				formGrid.Children.Add(dateGrid);

				// The grid is the scroll view's only content, so the whole form scrolls as one
				// block.
				scrollView.Content = formGrid;
				return scrollView;
			}

			/// <summary>
			/// Makes a new behavior on each call that maps the SelectionChanged event to the
			/// command found at commandPath.
			/// </summary>
			private static EventToCommandBehavior CreateSelectionChangedBehavior(string commandPath)
			{
				var behavior = new EventToCommandBehavior();
				behavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding(commandPath));
				behavior.SetValue(EventToCommandBehavior.EventNameProperty, "SelectionChanged");
				return behavior;
			}

			/// <summary>
			/// Looks up the page's own Resources first and then Application.Current.Resources. A
			/// key present in both resolves to the page's value. Returns null when neither has the
			/// key, or when root is not a VisualElement.
			/// </summary>
			private object FindResource(string key)
			{
				object value;
				var rootElement = root as VisualElement;
				if (rootElement?.Resources != null && rootElement.Resources.TryGetValue(key, out value))
					return value;
				// The null-conditional checks let this fall through to null when there is no
				// current application or it has no resources.
				if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
					return value;
				return null;
			}
		}
	}
}
