/*
 * Builds the add-taxes section of the purchase invoice detail page in code, as a DataTemplate
 * whose content holds a tax picker, an applied-on picker, an Add button and a swipeable list of
 * the invoice's taxes. Each control binds by path to properties and commands of the binding
 * context that the template's content receives. Selection changes, adding and swiping are
 * therefore routed to commands rather than handled in this class. Styles and the swipe converter
 * come from FindResource, which prefers the page's resources and falls back to the application's,
 * while item and swipe templates are read from members of the partial class.
 */
namespace LorroTix.Views
{
    using Syncfusion.ListView.XForms;
    using Syncfusion.SfAutoComplete.XForms;
    using Syncfusion.XForms.Buttons;
    using Xamarin.Forms;
    using LorroTix.Behaviors;

    public partial class PurchaseInvoiceDetailFormView : ContentPage
    {
        /// <summary>
        /// The lambda runs each time the template is instantiated, so every use gets its own fresh
        /// control tree rather than sharing controls between instances.
        /// </summary>
        public DataTemplate AddTaxesData()
        {
            return new DataTemplate(() =>
            {
                var stack = new StackLayout
                {
                    StyleId = "stack",
                    Padding = new Thickness(20, 10, 5, 5),
                    BackgroundColor = Color.White,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Vertical,
                };

                // The three star columns below split the width 40:40:20, that is 2:2:1, so each
                // picker gets about two fifths of the row and the Add button one fifth.
                var RootView = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 0,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    WidthRequest = 450,
                };
                // Binding the grid's visibility to ShowAddTaxes hides the pickers, the validation
                // labels and the Add button together; the tax picker repeats the same binding on
                // its own.
                RootView.SetBinding(VisualElement.IsVisibleProperty, new Binding { Mode = BindingMode.TwoWay, Path = "ShowAddTaxes" });

                #region Add Columns
                RootView.ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = new GridLength(40, GridUnitType.Star),
                });
                RootView.ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = new GridLength(40, GridUnitType.Star),
                });
                RootView.ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = new GridLength(20, GridUnitType.Star),
                });
                #endregion

                #region 0, 0
                var taxStack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                };
                Grid.SetRow(taxStack, 0);
                Grid.SetColumn(taxStack, 0);

                var taxSelection = new SfAutoComplete
                {
                    StyleId = "comboBox9",
                };
                taxSelection.SetBinding(SfAutoComplete.DataSourceProperty, new Binding { Mode = BindingMode.TwoWay, Path = "TaxList" });
                // The pickers differ here: DisplayMemberPath makes tax items show their
                // Abbreviation property as text, while the applied-on picker sets no display path.
                taxSelection.SetValue(SfAutoComplete.DisplayMemberPathProperty, "Abbreviation");
                taxSelection.SetBinding(VisualElement.IsVisibleProperty, new Binding { Mode = BindingMode.TwoWay, Path = "ShowAddTaxes" });
                taxSelection.SetValue(SfAutoComplete.MaximumDropDownHeightProperty, 150);
                // The two-way binding on SelectedItem writes the user's choice back to
                // SelectedPurchaseTax, which is what the Add command can then read.
                taxSelection.SetBinding(SfAutoComplete.SelectedItemProperty, new Binding { Mode = BindingMode.TwoWay, Path = "SelectedPurchaseTax" });
                taxSelection.Style = (Style)FindResource("SfAutoCompleteStyle");
                taxSelection.SetValue(SfAutoComplete.WatermarkProperty, "Tax");

                // Forwards the picker's SelectionChanged event to TaxSelectionCommand. No
                // EventArgsConverter is set here, unlike the list's swipe behavior further down.
                var taxBehavior = new EventToCommandBehavior();
                taxBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding { Path = "TaxSelectionCommand" });
                taxBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "SelectionChanged");
                taxSelection.Behaviors.Add(taxBehavior);

                taxSelection.SetValue(SfAutoComplete.ItemTemplateProperty, TaxItemTemplate);
                taxStack.Children.Add(taxSelection);

                var taxRequiredLabel = new Label
                {
                    FontSize = 12,
                    Text = "Tax is Required",
                    TextColor = Color.Red,
                };
                // The red label shows only while TaxLabelToggle is true, so showing or clearing
                // this validation message is driven entirely by the bound data.
                taxRequiredLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding { Path = "TaxLabelToggle" });
                taxStack.Children.Add(taxRequiredLabel);

                RootView.Children.Add(taxStack);
                #endregion

                #region 0, 1
                var appliedOnStack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                };
                Grid.SetRow(appliedOnStack, 0);
                Grid.SetColumn(appliedOnStack, 1);

                var appliedOnSelection = new SfAutoComplete
                {
                    StyleId = "comboBox8",
                };
                appliedOnSelection.SetBinding(SfAutoComplete.DataSourceProperty, new Binding { Mode = BindingMode.TwoWay, Path = "TaxAppliedOnList" });
                appliedOnSelection.SetValue(SfAutoComplete.MaximumDropDownHeightProperty, 150);
                // The chosen item lands in SelectedTaxAppliedOn; the applied-on required label
                // below follows TaxAppliedLabelToggle the same way the tax label follows its own
                // flag.
                appliedOnSelection.SetBinding(SfAutoComplete.SelectedItemProperty, new Binding { Mode = BindingMode.TwoWay, Path = "SelectedTaxAppliedOn" });
                appliedOnSelection.Style = (Style)FindResource("SfAutoCompleteStyle");
                appliedOnSelection.SetValue(SfAutoComplete.WatermarkProperty, "Applied On");

                var appliedOnBehavior = new EventToCommandBehavior();
                appliedOnBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding { Path = "AppliedOnSelectionCommand" });
                appliedOnBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "SelectionChanged");
                appliedOnSelection.Behaviors.Add(appliedOnBehavior);

                appliedOnSelection.SetValue(SfAutoComplete.ItemTemplateProperty, TaxAppliedOnItemTemplate);
                appliedOnStack.Children.Add(appliedOnSelection);

                var appliedOnRequiredLabel = new Label
                {
                    FontSize = 12,
                    Text = "Applied on is Required",
                    TextColor = Color.Red,
                };
                appliedOnRequiredLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding { Path = "TaxAppliedLabelToggle" });
                appliedOnStack.Children.Add(appliedOnRequiredLabel);

                RootView.Children.Add(appliedOnStack);
                #endregion

                #region 0, 2
                var addTaxesBtn = new SfButton
                {
                    StyleId = "SfTaxButton",
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                };
                Grid.SetRow(addTaxesBtn, 0);
                Grid.SetColumn(addTaxesBtn, 2);
                // The button holds no click logic itself; pressing it only runs
                // AddPurchaseTaxesCommand from the binding context.
                addTaxesBtn.SetBinding(SfButton.CommandProperty, new Binding { Path = "AddPurchaseTaxesCommand" });
                addTaxesBtn.Style = (Style)FindResource("SfTaxButton");
                addTaxesBtn.Text = "Add";
                addTaxesBtn.VerticalOptions = LayoutOptions.FillAndExpand;

                RootView.Children.Add(addTaxesBtn);
                #endregion

                stack.Children.Add(RootView);

                // Sizes depend on the device idiom. On a tablet, for example, ItemSize is 100
                // because it is not Desktop, while SwipeOffset is 200 and SwipeThreshold is 100
                // because it is not Phone.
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
                    SwipeThreshold = Device.Idiom == TargetIdiom.Phone ? 50 : 100,
                };
                // The nested path resolves Taxes on the PurchaseInvoiceDetail property, so the
                // list follows whatever collection that object exposes.
                purchaseTaxesListView.SetBinding(SfListView.ItemsSourceProperty, new Binding { Mode = BindingMode.TwoWay, Path = "PurchaseInvoiceDetail.Taxes" });

                var swipeBehavior = new EventToCommandBehavior();
                swipeBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding { Path = "PurchaseTaxSwipeCommand" });
                // The converter turns the Swiping event args into the command parameter; the cast
                // throws if the resource found under this key is not an IValueConverter.
                swipeBehavior.EventArgsConverter = (IValueConverter)FindResource("LocalSyncfusionListConverter");
                swipeBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Swiping");
                purchaseTaxesListView.Behaviors.Add(swipeBehavior);

                // The item template and both swipe templates are assigned after the swipe
                // behavior, and swiping is already enabled by AllowSwiping above.
                purchaseTaxesListView.ItemTemplate = PurchaseTaxItemTemplate;
                purchaseTaxesListView.LeftSwipeTemplate = PurchaseTaxLeftSwipeTemplate;
                purchaseTaxesListView.RightSwipeTemplate = PurchaseTaxRightSwipeTemplate;

                stack.Children.Add(purchaseTaxesListView);
                return stack;
            });
        }

        /// <summary>
        /// Looks up the page's own Resources first, guarding against a null dictionary, so a
        /// page-level key wins over an application-level one with the same name. Otherwise it falls
        /// back to the application dictionary's indexer.
        /// </summary>
        object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }
    }
}
