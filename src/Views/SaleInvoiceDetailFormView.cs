/*
 * Builds in code the tax entry area of the sale invoice detail form. It has a three-column grid
 * holding a tax picker, an "applied on" picker and an Add button, with the list of taxes already
 * on the invoice below it. The controls reach the binding context only through bindings and
 * commands. Picked values flow into SelectedSaleTax and SelectedTaxAppliedOn,
 * EventToCommandBehavior turns selection changes and swipes into commands, and the button runs
 * AddSaleTaxesCommand. Styles and the swipe converter are looked up in root's resources first,
 * then in the application's.
 */
using LorroTix.Behaviors;
using Syncfusion.ListView.XForms;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LorroTix.Views {
    
    
    /// <summary>
    /// SaleInvoiceDetailFormView
    /// </summary>
    public partial class SaleInvoiceDetailFormView : Xamarin.Forms.ContentPage {
        
        /// <summary>
        /// Builds the tax entry area: tax and "applied on" pickers, the add button and the list of taxes.
        /// </summary>
        private sealed partial class TaxStackTemplate {
            
            /// <summary>
            /// Each call builds a new stack with its own name scope, so a template can call this
            /// once per instance without names from different instances colliding.
            /// </summary>
            internal object LoadDataTemplate() {
                var stack = new StackLayout {
                    Padding = new Thickness(20, 10, 5, 5),
                    BackgroundColor = Color.White,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Vertical
                };

                // Attaching the scope to the outer stack lets the names registered below be
                // resolved from anywhere inside this subtree.
                var nameScope = new NameScope();
                NameScope.SetNameScope(stack, nameScope);

                // Registers an item by name and, for an element with no StyleId yet, reuses the
                // name as its StyleId; a StyleId that is already set is left alone.
                void RegisterName(string name, object item) {
                    ((INameScope)nameScope).RegisterName(name, item);
                    // The DataTemplates registered further down are not Elements, so for them only
                    // the name is recorded.
                    if (item is Element element && element.StyleId == null) {
                        element.StyleId = name;
                    }
                }

                RegisterName("stack", stack);

                var taxItemAddGrid = new Grid {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 0,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    WidthRequest = 450
                };
                // False hides the whole add row, including the Add button; the tax picker also
                // binds to the same flag directly.
                taxItemAddGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowAddTaxes", BindingMode.TwoWay));
                // Star widths 40, 40 and 20 share the width 2:2:1, so with the 450 width request
                // the pickers get about 180 each and the button about 90, before column spacing.
                taxItemAddGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) });
                taxItemAddGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) });
                taxItemAddGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });

                // Tax picker
                var taxStack = new StackLayout { Orientation = StackOrientation.Vertical };
                Grid.SetRow(taxStack, 0);
                Grid.SetColumn(taxStack, 0);

                var comboBox9 = new SfAutoComplete();
                RegisterName("comboBox9", comboBox9);
                // The tax items are shown by their Abbreviation property.
                comboBox9.SetBinding(SfAutoComplete.DataSourceProperty, new Binding("TaxList", BindingMode.TwoWay));
                comboBox9.SetValue(SfAutoComplete.DisplayMemberPathProperty, "Abbreviation");
                comboBox9.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowAddTaxes", BindingMode.TwoWay));
                comboBox9.SetValue(SfAutoComplete.MaximumDropDownHeightProperty, 150);
                // The two-way binding writes the chosen tax into SelectedSaleTax, while the
                // behavior below also fires TaxSelectionCommand on each SelectionChanged event.
                comboBox9.SetBinding(SfAutoComplete.SelectedItemProperty, new Binding("SelectedSaleTax", BindingMode.TwoWay));
                comboBox9.Style = (Style)FindResource("SfAutoCompleteStyle");
                comboBox9.SetValue(SfAutoComplete.WatermarkProperty, "Tax");

                var taxSelectionBehavior = new EventToCommandBehavior();
                taxSelectionBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("TaxSelectionCommand"));
                // The event is found by this string, so it must match the event's name on
                // SfAutoComplete exactly.
                taxSelectionBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "SelectionChanged");
                comboBox9.Behaviors.Add(taxSelectionBehavior);

                // The item template gets the same root, so its resource lookups resolve against
                // the same page.
                comboBox9.SetValue(SfAutoComplete.ItemTemplateProperty, new DataTemplate(new TaxItemTemplate { root = root }.LoadDataTemplate));
                taxStack.Children.Add(comboBox9);

                var taxRequiredLabel = new Label {
                    FontSize = 12,
                    Text = "Tax is Required",
                    TextColor = Color.Red
                };
                // The binding has no mode set, so the label only follows TaxLabelToggle and never
                // writes back to it.
                taxRequiredLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("TaxLabelToggle"));
                taxStack.Children.Add(taxRequiredLabel);
                taxItemAddGrid.Children.Add(taxStack);

                // "Applied on" picker
                var appliedOnStack = new StackLayout { Orientation = StackOrientation.Vertical };
                Grid.SetRow(appliedOnStack, 0);
                Grid.SetColumn(appliedOnStack, 1);

                var comboBox8 = new SfAutoComplete();
                RegisterName("comboBox8", comboBox8);
                // Unlike the tax picker, this one has no visibility binding of its own and
                // disappears only when the whole grid is hidden.
                comboBox8.SetBinding(SfAutoComplete.DataSourceProperty, new Binding("TaxAppliedOnList", BindingMode.TwoWay));
                comboBox8.SetValue(SfAutoComplete.DisplayMemberPathProperty, "Description");
                comboBox8.SetValue(SfAutoComplete.MaximumDropDownHeightProperty, 150);
                comboBox8.SetBinding(SfAutoComplete.SelectedItemProperty, new Binding("SelectedTaxAppliedOn", BindingMode.TwoWay));
                comboBox8.Style = (Style)FindResource("SfAutoCompleteStyle");
                comboBox8.SetValue(SfAutoComplete.WatermarkProperty, "Applied On");

                var appliedOnSelectionBehavior = new EventToCommandBehavior();
                appliedOnSelectionBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("AppliedOnSelectionCommand"));
                appliedOnSelectionBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "SelectionChanged");
                comboBox8.Behaviors.Add(appliedOnSelectionBehavior);

                comboBox8.SetValue(SfAutoComplete.ItemTemplateProperty, new DataTemplate(new TaxAppliedOnItemTemplate { root = root }.LoadDataTemplate));
                appliedOnStack.Children.Add(comboBox8);

                var appliedOnRequiredLabel = new Label {
                    FontSize = 12,
                    Text = "Applied on is Required",
                    TextColor = Color.Red
                };
                appliedOnRequiredLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("TaxAppliedLabelToggle"));
                appliedOnStack.Children.Add(appliedOnRequiredLabel);
                taxItemAddGrid.Children.Add(appliedOnStack);

                // Add button
                var sfTaxButton = new SfButton();
                RegisterName("SfTaxButton", sfTaxButton);
                Grid.SetRow(sfTaxButton, 0);
                Grid.SetColumn(sfTaxButton, 2);
                // The button carries no command parameter, so the command has to work from the
                // view model's own selection state.
                sfTaxButton.SetBinding(SfButton.CommandProperty, new Binding("AddSaleTaxesCommand"));
                sfTaxButton.HorizontalOptions = LayoutOptions.FillAndExpand;
                sfTaxButton.Style = (Style)FindResource("SfTaxButton");
                sfTaxButton.SetValue(SfButton.TextProperty, "Add");
                sfTaxButton.VerticalOptions = LayoutOptions.FillAndExpand;
                taxItemAddGrid.Children.Add(sfTaxButton);

                stack.Children.Add(taxItemAddGrid);

                // Taxes already added
                var saleTaxesListView = new SfListView();
                RegisterName("saleTaxesListView", saleTaxesListView);
                saleTaxesListView.Margin = new Thickness(0, 20, 0, 0);
                saleTaxesListView.SetValue(SfListView.AllowSwipingProperty, true);
                saleTaxesListView.BackgroundColor = Color.Transparent;
                saleTaxesListView.SetValue(SfListView.IsStickyHeaderProperty, true);
                // Each row is 110 tall on desktop and 100 on phones and tablets.
                saleTaxesListView.ItemSize = Device.Idiom == TargetIdiom.Desktop ? 110 : 100;
                // Binds through SaleInvoiceDetail, so the list shows the Taxes collection of
                // whichever detail object is currently bound.
                saleTaxesListView.SetBinding(SfListView.ItemsSourceProperty, new Binding("SaleInvoiceDetail.Taxes", BindingMode.TwoWay));
                saleTaxesListView.SetValue(SfListView.SelectionModeProperty, Syncfusion.ListView.XForms.SelectionMode.Multiple);
                // On a phone a swipe opens 100 wide and commits once it passes 50; on other idioms
                // these are 200 and 100, so the threshold is always half the offset.
                saleTaxesListView.SwipeOffset = Device.Idiom == TargetIdiom.Phone ? 100 : 200;
                saleTaxesListView.SwipeThreshold = Device.Idiom == TargetIdiom.Phone ? 50 : 100;

                var swipeBehavior = new EventToCommandBehavior();
                swipeBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("SaleTaxSwipeCommand"));
                // The converter reshapes the Swiping event arguments into what SaleTaxSwipeCommand
                // receives as its parameter.
                swipeBehavior.EventArgsConverter = (IValueConverter)FindResource("LocalSyncfusionListConverter");
                swipeBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Swiping");
                saleTaxesListView.Behaviors.Add(swipeBehavior);

                saleTaxesListView.SetValue(SfListView.ItemTemplateProperty, new DataTemplate(new SaleTaxItemTemplate { root = root }.LoadDataTemplate));

                // Left and right swipes show separate templates, so the actions revealed depend on
                // the swipe direction.
                var leftSwipeTemplate = new DataTemplate(new LeftSwipeItemTemplate { root = root }.LoadDataTemplate);
                RegisterName("LeftSwipeTemplate", leftSwipeTemplate);
                saleTaxesListView.SetValue(SfListView.LeftSwipeTemplateProperty, leftSwipeTemplate);

                var rightSwipeTemplate = new DataTemplate(new RightSwipeItemTemplate { root = root }.LoadDataTemplate);
                RegisterName("RightSwipeTemplate", rightSwipeTemplate);
                saleTaxesListView.SetValue(SfListView.RightSwipeTemplateProperty, rightSwipeTemplate);

                stack.Children.Add(saleTaxesListView);
                // The method returns object so it fits the DataTemplate factory delegate used to
                // construct this template.
                return stack;
            }

            /// <summary>
            /// Keys defined on root override application-wide keys of the same name.
            /// </summary>
            private object FindResource(string key) {
                // A null root, or root without resources, goes straight to the application
                // dictionary.
                if (root?.Resources != null && root.Resources.TryGetValue(key, out var value)) {
                    return value;
                }
                // If the key is in neither dictionary, this indexer throws KeyNotFoundException
                // instead of returning null.
                return Application.Current.Resources[key];
            }
        }
    }
}
