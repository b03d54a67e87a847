/*
 * Builds the sale-taxes section of a sale return detail page in code. It lays out a row with a tax
 * picker, an "applied on" picker, red required-field labels and an Add button, and below that a
 * swipeable, multi-select list of the return's taxes. Each control binds by property or command
 * name to whatever binding context the tree inherits. Selection and swipe events are forwarded to
 * commands through EventToCommandBehavior. Styles and the swipe converter are looked up first in
 * the page's resources and then in the application's.
 */
using LorroTix.Behaviors;
using LorroTix.ViewModels.SaleReturn;
using Syncfusion.ListView.XForms;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleReturnDetailFormView : ContentPage
    {
        public SaleReturnDetailFormView ()
        {
            // InitializeComponent loads the XAML half of this page, so page resources exist only
            // after it runs.
            InitializeComponent ();
        }

        /// <summary>
        /// The object return type matches the Func&lt;object&gt; that DataTemplate takes, as with
        /// the loaders this method passes to new DataTemplate.
        /// </summary>
        private object LoadSaleTaxesTemplate()
        {
            var stack = new StackLayout
            {
                StyleId = "stack",
                Padding = new Thickness(20, 10, 5, 5),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical
            };

            // Each call attaches a fresh name scope to the root stack, so names registered below
            // resolve within this tree and don't clash with other instances.
            var nameScope = new NameScope();
            NameScope.SetNameScope(stack, nameScope);
            ((INameScope)nameScope).RegisterName("stack", stack);

            var taxGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 450
            };
            // The whole entry row follows ShowAddTaxes, which also hides comboBox8, since that
            // picker has no visibility binding of its own.
            taxGrid.SetBinding(VisualElement.IsVisibleProperty, "ShowAddTaxes", BindingMode.TwoWay);
            // Star widths 40/40/20 split the 450 request into roughly 180, 180 and 90 before
            // column spacing, giving the button half a picker's width.
            taxGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) });
            taxGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) });
            taxGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });

            var taxStack = new StackLayout { Orientation = StackOrientation.Vertical };
            Grid.SetRow(taxStack, 0);
            Grid.SetColumn(taxStack, 0);

            var comboBox9 = new SfAutoComplete
            {
                StyleId = "comboBox9",
                DisplayMemberPath = "Abbreviation",
                MaximumDropDownHeight = 150,
                Style = (Style)GetStaticResource("SfAutoCompleteStyle"),
                Watermark = "Tax"
            };
            ((INameScope)nameScope).RegisterName("comboBox9", comboBox9);
            // The picker lists TaxList items and shows each item's Abbreviation property.
            comboBox9.SetBinding(SfAutoComplete.DataSourceProperty, "TaxList", BindingMode.TwoWay);
            comboBox9.SetBinding(VisualElement.IsVisibleProperty, "ShowAddTaxes", BindingMode.TwoWay);
            // SelectedSaleTax receives the chosen tax two-way, and the behavior below also runs
            // TaxSelectionCommand on each SelectionChanged event.
            comboBox9.SetBinding(SfAutoComplete.SelectedItemProperty, "SelectedSaleTax", BindingMode.TwoWay);
            var taxSelectionBehavior = new EventToCommandBehavior();
            taxSelectionBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "TaxSelectionCommand");
            taxSelectionBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "SelectionChanged");
            comboBox9.Behaviors.Add(taxSelectionBehavior);
            comboBox9.ItemTemplate = new DataTemplate(LoadTaxItemTemplate);
            taxStack.Children.Add(comboBox9);

            var taxRequiredLabel = new Label
            {
                FontSize = 12,
                Text = "Tax is Required",
                TextColor = Color.Red
            };
            // This binding uses the default mode, so the view model's TaxLabelToggle alone decides
            // when the warning shows.
            taxRequiredLabel.SetBinding(VisualElement.IsVisibleProperty, "TaxLabelToggle");
            taxStack.Children.Add(taxRequiredLabel);
            taxGrid.Children.Add(taxStack);

            var appliedOnStack = new StackLayout { Orientation = StackOrientation.Vertical };
            Grid.SetRow(appliedOnStack, 0);
            Grid.SetColumn(appliedOnStack, 1);

            var comboBox8 = new SfAutoComplete
            {
                StyleId = "comboBox8",
                DisplayMemberPath = "Description",
                MaximumDropDownHeight = 150,
                Style = (Style)GetStaticResource("SfAutoCompleteStyle"),
                Watermark = "Applied On"
            };
            ((INameScope)nameScope).RegisterName("comboBox8", comboBox8);
            // Mirrors the tax picker: items come from TaxAppliedOnList, are shown by Description,
            // and are reported through SelectedTaxAppliedOn and AppliedOnSelectionCommand.
            comboBox8.SetBinding(SfAutoComplete.DataSourceProperty, "TaxAppliedOnList", BindingMode.TwoWay);
            comboBox8.SetBinding(SfAutoComplete.SelectedItemProperty, "SelectedTaxAppliedOn", BindingMode.TwoWay);
            var appliedOnSelectionBehavior = new EventToCommandBehavior();
            appliedOnSelectionBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "AppliedOnSelectionCommand");
            appliedOnSelectionBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "SelectionChanged");
            comboBox8.Behaviors.Add(appliedOnSelectionBehavior);
            comboBox8.ItemTemplate = new DataTemplate(LoadAppliedOnItemTemplate);
            appliedOnStack.Children.Add(comboBox8);

            var appliedOnRequiredLabel = new Label
            {
                FontSize = 12,
                Text = "Applied on is Required",
                TextColor = Color.Red
            };
            appliedOnRequiredLabel.SetBinding(VisualElement.IsVisibleProperty, "TaxAppliedLabelToggle");
            appliedOnStack.Children.Add(appliedOnRequiredLabel);
            taxGrid.Children.Add(appliedOnStack);

            var sfTaxButton = new SfButton
            {
                StyleId = "SfTaxButton",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Style = (Style)GetStaticResource("SfTaxButton"),
                Text = "Add",
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            ((INameScope)nameScope).RegisterName("SfTaxButton", sfTaxButton);
            Grid.SetRow(sfTaxButton, 0);
            Grid.SetColumn(sfTaxButton, 2);
            // Picking values only sets properties; nothing is added to the list until this button
            // runs AddSaleTaxesCommand.
            sfTaxButton.SetBinding(SfButton.CommandProperty, "AddSaleTaxesCommand");
            taxGrid.Children.Add(sfTaxButton);

            stack.Children.Add(taxGrid);

            var saleTaxesListView = new SfListView
            {
                StyleId = "saleTaxesListView",
                Margin = new Thickness(0, 20, 0, 0),
                AllowSwiping = true,
                BackgroundColor = Color.Transparent,
                IsStickyHeader = true,
                ItemSize = Device.Idiom == TargetIdiom.Desktop ? 110 : 100,
                SelectionMode = Syncfusion.ListView.XForms.SelectionMode.Multiple,
                SwipeOffset = Device.Idiom == TargetIdiom.Phone ? 100 : 200,
                SwipeThreshold = Device.Idiom == TargetIdiom.Phone ? 50 : 100
            };
            ((INameScope)nameScope).RegisterName("saleTaxesListView", saleTaxesListView);
            // The list shows the Taxes collection of the bound SaleReturnDetail.
            saleTaxesListView.SetBinding(SfListView.ItemsSourceProperty, "SaleReturnDetail.Taxes", BindingMode.TwoWay);

            var swipeBehavior = new EventToCommandBehavior();
            swipeBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "SaleTaxSwipeCommand");
            // Swiping event args pass through this converter before reaching SaleTaxSwipeCommand.
            // If the key exists in neither resource dictionary, the lookup throws instead of
            // returning null.
            swipeBehavior.EventArgsConverter = (IValueConverter)GetStaticResource("LocalSyncfusionListConverter");
            swipeBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Swiping");
            saleTaxesListView.Behaviors.Add(swipeBehavior);

            saleTaxesListView.ItemTemplate = new DataTemplate(LoadSaleTaxItemTemplate);

            // Both swipe templates are registered by name in the same scope as the controls above.
            var leftSwipeTemplate = new DataTemplate(LoadLeftSwipeTemplate);
            ((INameScope)nameScope).RegisterName("LeftSwipeTemplate", leftSwipeTemplate);
            saleTaxesListView.LeftSwipeTemplate = leftSwipeTemplate;

            var rightSwipeTemplate = new DataTemplate(LoadRightSwipeTemplate);
            ((INameScope)nameScope).RegisterName("RightSwipeTemplate", rightSwipeTemplate);
            saleTaxesListView.RightSwipeTemplate = rightSwipeTemplate;

            stack.Children.Add(saleTaxesListView);
            return stack;
        }

        /// <summary>
        /// A page-level entry wins over an application-level one with the same key. A key found in
        /// neither goes to the application dictionary indexer, which throws. A value of the wrong
        /// type fails at the caller's cast.
        /// </summary>
        private object GetStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
