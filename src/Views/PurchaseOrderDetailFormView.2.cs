/*
 * Builds the taxes section of the purchase order detail page in code and returns it. The section
 * has an entry row for choosing a tax and what it is applied on, with an Add button, and below it
 * a swipeable list of the taxes already on the detail. Every control binds by property name to the
 * page's binding context, which supplies the values, validation flags and commands. Selection
 * changes and swipes reach those commands through EventToCommandBehavior. Styles and the swipe
 * converter are looked up through FindResource, which checks the page's resources before the
 * application's.
 */
using Syncfusion.SfAutoComplete.XForms;
using Xamarin.Forms;
using Xamarin.Essentials;
using Syncfusion.XForms.Buttons;
using Syncfusion.ListView.XForms;
using LorroTix.Behaviors;
using LorroTix.Helpers;
using LorroTix.Models.ApplicationModel;
using LorroTix.Constants;
using LorroTix.ViewModels.PurchaseOrder;
using LorroTix.Localization;

namespace LorroTix.Views
{
    public partial class PurchaseOrderDetailFormView: ContentPage
    {
        /// <summary>
        /// Builds a new StackLayout on each call. The item and swipe templates are passed as method
        /// groups, so each DataTemplate calls its method whenever it needs a fresh view.
        /// </summary>
        private object LoadPurchaseTaxesTemplate()
        {
            var stack = new StackLayout
            {
                StyleId = "stack",
                Padding = new Thickness(20, 10, 5, 5),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical
            };

            #region Add tax row

            var taxGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 450
            };
            // The whole entry row, including the Add button, is hidden while ShowAddTaxes is
            // false.
            taxGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowAddTaxes", BindingMode.TwoWay));
            // Star widths share the row in proportion. At the requested width of 450, the columns
            // get 180, 180 and 90.
            taxGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) });
            taxGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) });
            taxGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });

            var taxStack = new StackLayout { Orientation = StackOrientation.Vertical };
            // Row and column are set as attached properties before the child is added, so the
            // plain Children.Add call places it by these values.
            Grid.SetRow(taxStack, 0);
            Grid.SetColumn(taxStack, 0);

            var taxComboBox = new SfAutoComplete { StyleId = "comboBox9" };
            taxComboBox.SetBinding(SfAutoComplete.DataSourceProperty, new Binding("TaxList", BindingMode.TwoWay));
            // The text box shows each item's Abbreviation property, so items in TaxList are
            // expected to have one.
            taxComboBox.DisplayMemberPath = "Abbreviation";
            taxComboBox.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowAddTaxes", BindingMode.TwoWay));
            taxComboBox.MaximumDropDownHeight = 150;
            // The chosen tax is written back to SelectedPurchaseTax. The behavior added below also
            // raises TaxSelectionCommand on SelectionChanged.
            taxComboBox.SetBinding(SfAutoComplete.SelectedItemProperty, new Binding("SelectedPurchaseTax", BindingMode.TwoWay));
            // The cast fails if the resource is not a Style. A key missing from both dictionaries
            // makes FindResource throw.
            taxComboBox.Style = (Style)FindResource("SfAutoCompleteStyle");
            taxComboBox.Watermark = "Tax";
            var taxSelectionBehavior = new EventToCommandBehavior();
            taxSelectionBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("TaxSelectionCommand"));
            taxSelectionBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "SelectionChanged");
            taxComboBox.Behaviors.Add(taxSelectionBehavior);
            taxComboBox.ItemTemplate = new DataTemplate(LoadTaxItemTemplate);
            taxStack.Children.Add(taxComboBox);

            var taxRequiredLabel = new Label
            {
                FontSize = 12,
                Text = "Tax is Required",
                TextColor = Color.Red
            };
            // The default one-way binding shows this red message while TaxLabelToggle is true.
            taxRequiredLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("TaxLabelToggle"));
            taxStack.Children.Add(taxRequiredLabel);
            taxGrid.Children.Add(taxStack);

            var appliedOnStack = new StackLayout { Orientation = StackOrientation.Vertical };
            Grid.SetRow(appliedOnStack, 0);
            Grid.SetColumn(appliedOnStack, 1);

            var appliedOnComboBox = new SfAutoComplete { StyleId = "comboBox8" };
            appliedOnComboBox.SetBinding(SfAutoComplete.DataSourceProperty, new Binding("TaxAppliedOnList", BindingMode.TwoWay));
            // Unlike the tax picker, this picker has no visibility binding of its own and relies
            // on the grid being hidden.
            appliedOnComboBox.DisplayMemberPath = "Description";
            appliedOnComboBox.MaximumDropDownHeight = 150;
            appliedOnComboBox.SetBinding(SfAutoComplete.SelectedItemProperty, new Binding("SelectedTaxAppliedOn", BindingMode.TwoWay));
            appliedOnComboBox.Style = (Style)FindResource("SfAutoCompleteStyle");
            appliedOnComboBox.Watermark = "Applied On";
            var appliedOnSelectionBehavior = new EventToCommandBehavior();
            appliedOnSelectionBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("AppliedOnSelectionCommand"));
            appliedOnSelectionBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "SelectionChanged");
            appliedOnComboBox.Behaviors.Add(appliedOnSelectionBehavior);
            appliedOnComboBox.ItemTemplate = new DataTemplate(LoadTaxAppliedOnItemTemplate);
            appliedOnStack.Children.Add(appliedOnComboBox);

            var appliedOnRequiredLabel = new Label
            {
                FontSize = 12,
                Text = "Applied on is Required",
                TextColor = Color.Red
            };
            // The message is shown from TaxAppliedLabelToggle, separately from the tax message.
            appliedOnRequiredLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("TaxAppliedLabelToggle"));
            appliedOnStack.Children.Add(appliedOnRequiredLabel);
            taxGrid.Children.Add(appliedOnStack);

            var taxButton = new SfButton { StyleId = "SfTaxButton" };
            Grid.SetRow(taxButton, 0);
            Grid.SetColumn(taxButton, 2);
            // The button adds the current selection through AddPurchaseTaxesCommand, which decides
            // for itself whether the required fields are filled.
            taxButton.SetBinding(SfButton.CommandProperty, new Binding("AddPurchaseTaxesCommand"));
            taxButton.HorizontalOptions = LayoutOptions.FillAndExpand;
            taxButton.Style = (Style)FindResource("SfTaxButton");
            taxButton.Text = "Add";
            taxButton.VerticalOptions = LayoutOptions.FillAndExpand;
            taxGrid.Children.Add(taxButton);

            stack.Children.Add(taxGrid);

            #endregion

            #region Taxes list

            // Sizes depend on the device idiom. Items are 110 tall on desktop and 100 elsewhere.
            // Swipes open 100 on phones with a 50 threshold, and 200 with a 100 threshold on other
            // idioms.
            var purchaseTaxesListView = new SfListView
            {
                StyleId = "purchaseTaxesListView",
                Margin = new Thickness(0, 20, 0, 0),
                AllowSwiping = true,
                BackgroundColor = Color.Transparent,
                IsStickyHeader = true,
                ItemSize = Device.Idiom == TargetIdiom.Desktop ? 110 : 100,
                SelectionMode = Syncfusion.ListView.XForms.SelectionMode.Multiple,
                SwipeOffset = Device.Idiom == TargetIdiom.Phone ? 100 : 200,
                SwipeThreshold = Device.Idiom == TargetIdiom.Phone ? 50 : 100
            };
            // The path goes through PurchaseOrderDetail, so the list stays empty until that object
            // and its Taxes collection exist.
            purchaseTaxesListView.SetBinding(SfListView.ItemsSourceProperty, new Binding("PurchaseOrderDetail.Taxes", BindingMode.TwoWay));

            var taxSwipeBehavior = new EventToCommandBehavior();
            taxSwipeBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("PurchaseTaxSwipeCommand"));
            // The converter turns the Swiping event arguments into the parameter passed to
            // PurchaseTaxSwipeCommand.
            taxSwipeBehavior.EventArgsConverter = (IValueConverter)FindResource("LocalSyncfusionListConverter");
            taxSwipeBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Swiping");
            purchaseTaxesListView.Behaviors.Add(taxSwipeBehavior);

            purchaseTaxesListView.ItemTemplate = new DataTemplate(LoadPurchaseTaxItemTemplate);
            // The left and right swipe templates build the content revealed under an item as it is
            // swiped each way.
            purchaseTaxesListView.LeftSwipeTemplate = new DataTemplate(LoadPurchaseTaxLeftSwipeTemplate);
            purchaseTaxesListView.RightSwipeTemplate = new DataTemplate(LoadPurchaseTaxRightSwipeTemplate);

            stack.Children.Add(purchaseTaxesListView);

            #endregion

            return stack;
        }

        /// <summary>
        /// Resolves a resource key from the page's own dictionary first, so page entries override
        /// application entries with the same key.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // Falls back to the application dictionary, whose indexer throws when the key is
            // absent there too.
            return Application.Current.Resources[key];
        }
    }
}
