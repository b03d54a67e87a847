/*
 * Builds, in code, the content of a sale line's taxes popup. A top row holds a tax picker, an
 * applied-on picker and an Add button, and below it is a swipeable list of the line's applied
 * taxes. Each control binds by property name to the page's binding context, and
 * EventToCommandBehavior turns selection changes and swipes into commands there. Styles and the
 * swipe converter are resolved through FindStaticResource. The finished stack gets its own name
 * scope, and the list is also kept in a field.
 */
using Syncfusion.ListView.XForms;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.Buttons;
using LorroTix.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LorroTix.Views
{
	public partial class SaleQuotationDetailFormView : ContentPage
	{
		/// <summary>
		/// Returns the root StackLayout typed as object; every control below ends up inside it.
		/// </summary>
		private object LoadSaleTaxesTemplate()
		{
			var stack = new StackLayout
			{
				StyleId = "stack",
				Padding = new Thickness(20.0, 10.0, 5.0, 5.0),
				BackgroundColor = Color.White,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Vertical
			};

			var taxComboBox = new SfAutoComplete
			{
				StyleId = "comboBox9",
				DisplayMemberPath = "Abbreviation",
				MaximumDropDownHeight = 150,
				Style = FindStaticResource<Style>("SfAutoCompleteStyle"),
				Watermark = "Tax"
			};
			taxComboBox.SetBinding(SfAutoComplete.DataSourceProperty, "TaxList", BindingMode.TwoWay);
			// Shares the ShowAddTaxes flag with the grid bound below, so the picker and its row
			// hide together.
			taxComboBox.SetBinding(VisualElement.IsVisibleProperty, "ShowAddTaxes", BindingMode.TwoWay);
			taxComboBox.SetBinding(SfAutoComplete.SelectedItemProperty, "SelectedSaleTax", BindingMode.TwoWay);
			var taxSelectionBehavior = new EventToCommandBehavior();
			taxSelectionBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "TaxSelectionCommand");
			// The event is named by a string, so it has to match SfAutoComplete's SelectionChanged
			// event name exactly for TaxSelectionCommand to run.
			taxSelectionBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "SelectionChanged");
			taxComboBox.Behaviors.Add(taxSelectionBehavior);

			var taxRequiredLabel = new Label
			{
				FontSize = 12,
				Text = "Tax is Required",
				TextColor = Color.Red
			};
			// The red hint shows only while TaxLabelToggle is true; the same pattern repeats for
			// the applied-on hint.
			taxRequiredLabel.SetBinding(VisualElement.IsVisibleProperty, "TaxLabelToggle");

			var taxStack = new StackLayout { Orientation = StackOrientation.Vertical };
			// The grid reads these attached row and column values when the stack is added to it
			// later, so they are set first.
			Grid.SetRow(taxStack, 0);
			Grid.SetColumn(taxStack, 0);
			taxStack.Children.Add(taxComboBox);
			taxStack.Children.Add(taxRequiredLabel);

			var appliedOnComboBox = new SfAutoComplete
			{
				StyleId = "comboBox8",
				DisplayMemberPath = "Description",
				MaximumDropDownHeight = 150,
				Style = FindStaticResource<Style>("SfAutoCompleteStyle"),
				Watermark = "Applied On"
			};
			appliedOnComboBox.SetBinding(SfAutoComplete.DataSourceProperty, "TaxAppliedOnList", BindingMode.TwoWay);
			appliedOnComboBox.SetBinding(SfAutoComplete.SelectedItemProperty, "SelectedTaxAppliedOn", BindingMode.TwoWay);
			var appliedOnSelectionBehavior = new EventToCommandBehavior();
			appliedOnSelectionBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "AppliedOnSelectionCommand");
			appliedOnSelectionBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "SelectionChanged");
			appliedOnComboBox.Behaviors.Add(appliedOnSelectionBehavior);

			var appliedOnRequiredLabel = new Label
			{
				FontSize = 12,
				Text = "Applied on is Required",
				TextColor = Color.Red
			};
			appliedOnRequiredLabel.SetBinding(VisualElement.IsVisibleProperty, "TaxAppliedLabelToggle");

			var appliedOnStack = new StackLayout { Orientation = StackOrientation.Vertical };
			Grid.SetRow(appliedOnStack, 0);
			Grid.SetColumn(appliedOnStack, 1);
			appliedOnStack.Children.Add(appliedOnComboBox);
			appliedOnStack.Children.Add(appliedOnRequiredLabel);

			var taxButton = new SfButton
			{
				StyleId = "SfTaxButton",
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Style = FindStaticResource<Style>("SfTaxButton"),
				Text = "Add",
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			Grid.SetRow(taxButton, 0);
			Grid.SetColumn(taxButton, 2);
			taxButton.SetBinding(SfButton.CommandProperty, "AddSaleTaxesCommand");

			var grid = new Grid
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				RowSpacing = 0,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			grid.SetBinding(VisualElement.IsVisibleProperty, "ShowAddTaxes", BindingMode.TwoWay);
			// Star widths split the grid in a 40:40:20 ratio, so 500 units of width becomes 200,
			// 200 and 100 for tax, applied-on and the button.
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });
			grid.Children.Add(taxStack);
			grid.Children.Add(appliedOnStack);
			grid.Children.Add(taxButton);
			stack.Children.Add(grid);

			// A swipe to the right shows the sort tile (TaxSortSwipe piece), one to the left the
			// delete tile (TaxDeleteSwipe piece).
			var leftSwipeTemplate = CreateSaleTaxSortTemplate();
			var rightSwipeTemplate = CreateSaleTaxItemTemplate();

			// On a phone the swipe offset is 100 and the threshold 50; on other idioms they are
			// 200 and 100, so the threshold is half the offset in both cases. Rows are 110 high on
			// desktop and 100 elsewhere.
			saleTaxesListView = new SfListView
			{
				StyleId = "saleTaxesListView",
				Margin = new Thickness(0.0, 20.0, 0.0, 0.0),
				AllowSwiping = true,
				BackgroundColor = Color.Transparent,
				IsStickyHeader = true,
				ItemSize = Device.Idiom == TargetIdiom.Desktop ? 110 : 100,
				SelectionMode = Syncfusion.ListView.XForms.SelectionMode.Multiple,
				SwipeOffset = Device.Idiom == TargetIdiom.Phone ? 100 : 200,
				SwipeThreshold = Device.Idiom == TargetIdiom.Phone ? 50 : 100,
				ItemTemplate = CreateAppliedTaxTemplate(),
				LeftSwipeTemplate = leftSwipeTemplate,
				RightSwipeTemplate = rightSwipeTemplate
			};
			// The nested path is re-read when the context raises a change for SaleQuotationDetail,
			// not only for Taxes.
			saleTaxesListView.SetBinding(SfListView.ItemsSourceProperty, "SaleQuotationDetail.Taxes", BindingMode.TwoWay);
			var swipeBehavior = new EventToCommandBehavior();
			swipeBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "SaleTaxSwipeCommand");
			// The converter is looked up once, while the content is built, and a missing key makes
			// the build fail rather than the swipe.
			swipeBehavior.EventArgsConverter = FindStaticResource<IValueConverter>("LocalSyncfusionListConverter");
			swipeBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Swiping");
			saleTaxesListView.Behaviors.Add(swipeBehavior);
			stack.Children.Add(saleTaxesListView);

			// A fresh scope is created on each call, so names from an earlier build do not clash
			// with these registrations. Each name must still be unique within this scope.
			INameScope nameScope = new NameScope();
			NameScope.SetNameScope(stack, nameScope);
			nameScope.RegisterName("stack", stack);
			nameScope.RegisterName("comboBox9", taxComboBox);
			nameScope.RegisterName("comboBox8", appliedOnComboBox);
			nameScope.RegisterName("SfTaxButton", taxButton);
			nameScope.RegisterName("saleTaxesListView", saleTaxesListView);
			nameScope.RegisterName("LeftSwipeTemplate", leftSwipeTemplate);
			nameScope.RegisterName("RightSwipeTemplate", rightSwipeTemplate);

			return stack;
		}

		/// <summary>The line's taxes list, set as the popup's content is built; the swipe tiles
		/// (TaxSortSwipe, TaxDeleteSwipe pieces) take their commands from its binding context.</summary>
		private SfListView saleTaxesListView;

		/// <summary>
		/// The page's own Resources are checked first and win over an application resource with the
		/// same key. The cast to T throws if the stored value has another type.
		/// </summary>
		private T FindStaticResource<T>(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var value))
			{
				return (T)value;
			}

			// This is the fallback when the page lacks the key. The dictionary indexer throws if
			// the application resources lack it too.
			return (T)Application.Current.Resources[key];
		}
	}
}
