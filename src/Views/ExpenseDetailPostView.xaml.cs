/*
 * Code-behind for an expense detail page whose XAML is compiled at build time; it also builds in
 * code the content of a taxes popup. That content has a tax picker and an Add button above a
 * swipeable list of the line's taxes. Each part is bound by name to properties and commands of the
 * binding context, so selecting, adding and deleting run through commands and not through handlers
 * here. The list is kept in a field so it can still be reached after the content is built.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfAutoComplete.XForms;
using LorroTix.Models;
using Syncfusion.XForms.PopupLayout;
using LorroTix.ViewModels;
using LorroTix.Services;
using Xamarin.Forms.Extended;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.MaskedEdit;
using Syncfusion.Licensing;
using Syncfusion.XForms.Buttons;
using LorroTix.Behaviors;
using Syncfusion.XForms.TextInputLayout;
using Syncfusion.ListView.XForms;


namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExpenseDetailPostView : ContentPage
    {
        public ExpenseDetailPostView()
        {
            // Loads the page's XAML and creates its named elements, so it must run before anything
            // uses them.
            InitializeComponent();
        }

        /// <summary>
        /// Set on each run of LoadTaxContentTemplate, so it holds the list from the latest call.
        /// </summary>
        private SfListView accountTaxesListView;

        /// <summary>
        /// The taxes popup: pick a tax and add it to the line, and the line's taxes, each swiped
        /// right to delete it.
        /// </summary>
        private View LoadTaxContentTemplate()
        {
            var stack = new StackLayout
            {
                Padding = new Thickness(20, 10, 5, 5),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var taxGrid = new Grid();
            // The picker row shows or hides with ShowAddTaxes on the binding context.
            taxGrid.SetBinding(IsVisibleProperty, new Binding("ShowAddTaxes", BindingMode.TwoWay));
            // Star widths split the row in proportion: the picker column gets 80/(80+20) = 80% of
            // the width and the Add button gets the other 20%.
            taxGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80, GridUnitType.Star) });
            taxGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });
            var taxStack = new StackLayout();
            var taxAutoComplete = new SfAutoComplete
            {
                DisplayMemberPath = "Abbreviation",
                MaximumDropDownHeight = 150,
                Style = FindResource<Style>("SfAutoCompleteStyle"),
                Watermark = "Tax"
            };
            taxAutoComplete.SetBinding(SfAutoComplete.DataSourceProperty, new Binding("TaxList", BindingMode.TwoWay));
            taxAutoComplete.SetBinding(SfAutoComplete.SelectedItemProperty, new Binding("SelectedAccountTax", BindingMode.TwoWay));
            var taxSelectionBehavior = new EventToCommandBehavior();
            taxSelectionBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("TaxSelectionCommand"));
            // Raising the picker's SelectionChanged event runs TaxSelectionCommand.
            taxSelectionBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "SelectionChanged");
            taxAutoComplete.Behaviors.Add(taxSelectionBehavior);
            taxStack.Children.Add(taxAutoComplete);
            var taxRequiredLabel = new Label { FontSize = 12, Text = "Tax is Required", TextColor = Color.Red };
            // The red "Tax is Required" message is visible only while TaxLabelToggle is true.
            taxRequiredLabel.SetBinding(IsVisibleProperty, new Binding("TaxLabelToggle"));
            taxStack.Children.Add(taxRequiredLabel);
            taxGrid.Children.Add(taxStack, 0, 0);
            var addButton = new SfButton { Text = "Add", Style = FindResource<Style>("SfTaxButton") };
            // This code does not read the picked tax; the binding context gets it through the
            // two-way SelectedAccountTax binding before AddAccountTaxesCommand runs.
            addButton.SetBinding(SfButton.CommandProperty, new Binding("AddAccountTaxesCommand"));
            taxGrid.Children.Add(addButton, 1, 0);
            stack.Children.Add(taxGrid);

            // Rows are 110 high on desktop and 100 elsewhere. A swipe opens 100 on phones and
            // commits at 50, and on other idioms it opens 200 and commits at 100, so the threshold
            // is half the offset on every idiom. A right swipe shows the template from
            // CreateAccountTaxDeleteTemplate.
            accountTaxesListView = new SfListView
            {
                Margin = new Thickness(0, 20, 0, 0),
                AllowSwiping = true,
                ItemSize = Device.Idiom == TargetIdiom.Desktop ? 110 : 100,
                SwipeOffset = Device.Idiom == TargetIdiom.Phone ? 100 : 200,
                SwipeThreshold = Device.Idiom == TargetIdiom.Phone ? 50 : 100,
                RightSwipeTemplate = CreateAccountTaxDeleteTemplate(),
                ItemTemplate = new DataTemplate(() =>
                {
                    var taxLayout = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(10) };
                    var abbreviationLabel = new Label();
                    // A nested path, which reads the Abbreviation of each item's Tax.
                    abbreviationLabel.SetBinding(Label.TextProperty, new Binding("Tax.Abbreviation"));
                    taxLayout.Children.Add(abbreviationLabel);
                    var rateLabel = new Label();
                    // The rate shows in parentheses with digit grouping and up to two decimals:
                    // 8.25 gives "(8.25%)", 5 gives "(5%)", and 1234.5 gives "(1,234.5%)".
                    rateLabel.SetBinding(Label.TextProperty, new Binding("TaxRate", stringFormat: "({0:#,0.##}%)"));
                    taxLayout.Children.Add(rateLabel);
                    return taxLayout;
                })
            };
            // Rows come from the Taxes collection of the binding context's ExpenseDetail.
            accountTaxesListView.SetBinding(SfListView.ItemsSourceProperty, new Binding("ExpenseDetail.Taxes", BindingMode.TwoWay));
            // The behavior gets the LocalSyncfusionListConverter resource for the arguments of the
            // Swiping event before AccountTaxSwipeCommand runs.
            var swipeBehavior = new EventToCommandBehavior { EventArgsConverter = FindResource<IValueConverter>("LocalSyncfusionListConverter") };
            swipeBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("AccountTaxSwipeCommand"));
            swipeBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Swiping");
            accountTaxesListView.Behaviors.Add(swipeBehavior);
            stack.Children.Add(accountTaxesListView);
            return stack;
        }
    }
}
