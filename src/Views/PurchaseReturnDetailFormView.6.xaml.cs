/*
 * Builds in code the add-taxes section of a purchase return detail page. It has a row with two
 * autocomplete pickers and an Add button, and below it a swipeable list of the taxes already
 * added. Each control gets its data, selection, visibility and command from bindings, so the
 * BindingContext must expose those property names. Selection changes and swipes reach commands
 * through EventToCommandBehavior. Controls are registered by name in a scope set on the root
 * stack, and styles and converters come from LookupResource.
 */
using Syncfusion.ListView.XForms;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ComboBox;
using LorroTix.Behaviors;
using LorroTix.Models;
using LorroTix.Services.Abstractions;
using LorroTix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PurchaseReturnDetailFormView : ContentPage
	{
		public PurchaseReturnDetailFormView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Each call creates a new tree with its own NameScope, so building it more than once never
		/// registers the same name twice in one scope.
		/// </summary>
		private object LoadAddTaxesTemplate()
		{
			Xamarin.Forms.Internals.INameScope nameScope = new Xamarin.Forms.Internals.NameScope();

			var stack = new StackLayout
			{
				Padding = new Thickness(20, 10, 5, 5),
				BackgroundColor = Color.White,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Vertical
			};
			// Attaching the scope to the root makes the names registered below belong to this tree
			// rather than to the page's own scope.
			Xamarin.Forms.Internals.NameScope.SetNameScope(stack, nameScope);
			RegisterElement(nameScope, "stack", stack);

			var taxGrid = new Grid
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				RowSpacing = 0,
				VerticalOptions = LayoutOptions.FillAndExpand,
				WidthRequest = 450
			};
			// This hides the whole entry row while ShowAddTaxes is false, and the tax picker also
			// binds it separately.
			taxGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowAddTaxes", BindingMode.TwoWay));
			// The star weights split the 450 requested width in a 40:40:20 ratio. That is about
			// 180 for each picker and 90 for the button, before any column spacing.
			taxGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) });
			taxGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) });
			taxGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });

			// Tax selection
			var taxStack = new StackLayout { Orientation = StackOrientation.Vertical };
			Grid.SetRow(taxStack, 0);
			Grid.SetColumn(taxStack, 0);

			var comboBox9 = new SfAutoComplete
			{
				DisplayMemberPath = "Abbreviation",
				MaximumDropDownHeight = 150,
				Style = (Style)LookupResource("SfAutoCompleteStyle"),
				Watermark = "Tax",
				ItemTemplate = new DataTemplate(LoadTaxItemTemplate)
			};
			RegisterElement(nameScope, "comboBox9", comboBox9);
			comboBox9.SetBinding(SfAutoComplete.DataSourceProperty, new Binding("TaxList", BindingMode.TwoWay));
			comboBox9.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowAddTaxes", BindingMode.TwoWay));
			// The two-way binding keeps SelectedPurchaseTax in step with the picker, and lets the
			// view model clear or preset the choice.
			comboBox9.SetBinding(SfAutoComplete.SelectedItemProperty, new Binding("SelectedPurchaseTax", BindingMode.TwoWay));

			var taxSelectionBehavior = new EventToCommandBehavior();
			taxSelectionBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("TaxSelectionCommand"));
			// The event name is passed as a string, so it must match the SfAutoComplete event
			// exactly for TaxSelectionCommand to be wired.
			taxSelectionBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "SelectionChanged");
			comboBox9.Behaviors.Add(taxSelectionBehavior);
			taxStack.Children.Add(comboBox9);

			var taxRequiredLabel = new Label
			{
				FontSize = 12,
				Text = "Tax is Required",
				TextColor = Color.Red
			};
			// The validation text stays hidden until the view model sets TaxLabelToggle.
			taxRequiredLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("TaxLabelToggle"));
			taxStack.Children.Add(taxRequiredLabel);
			taxGrid.Children.Add(taxStack);

			// Applied on selection
			var appliedOnStack = new StackLayout { Orientation = StackOrientation.Vertical };
			Grid.SetRow(appliedOnStack, 0);
			Grid.SetColumn(appliedOnStack, 1);

			var comboBox8 = new SfAutoComplete
			{
				DisplayMemberPath = "Description",
				MaximumDropDownHeight = 150,
				Style = (Style)LookupResource("SfAutoCompleteStyle"),
				Watermark = "Applied On",
				ItemTemplate = new DataTemplate(LoadTaxAppliedOnItemTemplate)
			};
			RegisterElement(nameScope, "comboBox8", comboBox8);
			comboBox8.SetBinding(SfAutoComplete.DataSourceProperty, new Binding("TaxAppliedOnList", BindingMode.TwoWay));
			comboBox8.SetBinding(SfAutoComplete.SelectedItemProperty, new Binding("SelectedTaxAppliedOn", BindingMode.TwoWay));

			var appliedOnSelectionBehavior = new EventToCommandBehavior();
			appliedOnSelectionBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("AppliedOnSelectionCommand"));
			appliedOnSelectionBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "SelectionChanged");
			comboBox8.Behaviors.Add(appliedOnSelectionBehavior);
			appliedOnStack.Children.Add(comboBox8);

			var appliedOnRequiredLabel = new Label
			{
				FontSize = 12,
				Text = "Applied on is Required",
				TextColor = Color.Red
			};
			appliedOnRequiredLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("TaxAppliedLabelToggle"));
			appliedOnStack.Children.Add(appliedOnRequiredLabel);
			taxGrid.Children.Add(appliedOnStack);

			// Add button
			var sfTaxButton = new SfButton
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Style = (Style)LookupResource("SfTaxButton"),
				Text = "Add",
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			RegisterElement(nameScope, "SfTaxButton", sfTaxButton);
			Grid.SetRow(sfTaxButton, 0);
			Grid.SetColumn(sfTaxButton, 2);
			// The button has no click handler, so adding a tax depends entirely on
			// AddPurchaseTaxesCommand.
			sfTaxButton.SetBinding(SfButton.CommandProperty, new Binding("AddPurchaseTaxesCommand"));
			taxGrid.Children.Add(sfTaxButton);

			stack.Children.Add(taxGrid);

			// Added taxes
			var leftSwipeTemplate = new DataTemplate(LoadLeftSwipeTemplate);
			var rightSwipeTemplate = new DataTemplate(LoadRightSwipeTemplate);
			// The swipe templates are registered by name in the same scope as the controls.
			nameScope.RegisterName("LeftSwipeTemplate", leftSwipeTemplate);
			nameScope.RegisterName("RightSwipeTemplate", rightSwipeTemplate);

			var purchaseTaxesListView = new SfListView
			{
				Margin = new Thickness(0, 20, 0, 0),
				AllowSwiping = true,
				BackgroundColor = Color.Transparent,
				IsStickyHeader = true,
				ItemSize = Device.Idiom == TargetIdiom.Desktop ? 110 : 100,
				SelectionMode = Syncfusion.ListView.XForms.SelectionMode.Multiple,
				SwipeOffset = Device.Idiom == TargetIdiom.Phone ? 100 : 200,
				SwipeThreshold = Device.Idiom == TargetIdiom.Phone ? 50 : 100,
				ItemTemplate = new DataTemplate(LoadPurchaseTaxItemTemplate),
				LeftSwipeTemplate = leftSwipeTemplate,
				RightSwipeTemplate = rightSwipeTemplate
			};
			RegisterElement(nameScope, "purchaseTaxesListView", purchaseTaxesListView);
			purchaseTaxesListView.SetBinding(SfListView.ItemsSourceProperty, new Binding("PurchaseReturnDetail.Taxes", BindingMode.TwoWay));

			var taxSwipeBehavior = new EventToCommandBehavior
			{
				EventArgsConverter = (IValueConverter)LookupResource("LocalSyncfusionListConverter")
			};
			taxSwipeBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("PurchaseTaxSwipeCommand"));
			taxSwipeBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Swiping");
			purchaseTaxesListView.Behaviors.Add(taxSwipeBehavior);

			stack.Children.Add(purchaseTaxesListView);

			return stack;
		}

		/// <summary>
		/// Registers the element for name lookup and copies the name into StyleId only when none is
		/// set, so an explicit StyleId survives.
		/// </summary>
		private static void RegisterElement(Xamarin.Forms.Internals.INameScope nameScope, string name, Element element)
		{
			nameScope.RegisterName(name, element);
			if (element.StyleId == null)
			{
				element.StyleId = name;
			}
		}

		/// <summary>
		/// A missing key falls through to the application dictionary. Its indexer does not return
		/// null, so a key absent from both dictionaries fails there.
		/// </summary>
		private object LookupResource(string key)
		{
			// The page's dictionary is checked first, so a page-level entry overrides an
			// application entry with the same key.
			if (Resources != null && Resources.TryGetValue(key, out var value))
			{
				return value;
			}
			return Application.Current.Resources[key];
		}
	}
}
