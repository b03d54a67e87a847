/*
 * Builds in code the view tree for one data template of ProductFormView. The tree is a vertical
 * stack with a row for picking a purchase tax, picking what it is applied on, and an Add button,
 * followed by a swipeable list of the product's purchase taxes. Every control binds by property
 * path to whatever binding context the stack inherits, and user actions reach view-model commands
 * through EventToCommandBehavior or the button's Command. Nested loaders receive root and a chain
 * of ancestor objects so that their own templates can resolve resources the same way this one
 * does.
 */
using Syncfusion.XForms.ComboBox;
using LorroTix.ViewModels;
using LorroTix.DB;
using System;
using LorroTix.Cell_Templetes;
using System.Collections.Generic;
using System.Timers;
using LorroTix.Services;
using LorroTix.Behaviors;
using Syncfusion.ListView.XForms;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;

namespace LorroTix.Views
{
    public partial class ProductFormView
    {
        private sealed partial class co
        {
            /// <summary>
            /// Each call builds a fresh, independent tree and returns its root stack. The
            /// parentValues field must already be assigned, because both local helpers read it.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // Puts the given ancestors first, nearest first, and the inherited chain after
                // them. For example, six ancestors plus a three-item parentValues give a nine-item
                // array: indices 0–5 hold the new ancestors and 6–8 hold the inherited ones.
                object[] WithParents(params object[] ancestors)
                {
                    var values = new object[ancestors.Length + parentValues.Length];
                    ancestors.CopyTo(values, 0);
                    parentValues.CopyTo(values, ancestors.Length);
                    return values;
                }

                // Walks the inherited chain in order and returns the value from the first
                // VisualElement whose Resources contains the key. Only when none matches does it
                // fall back to the application-wide dictionary. Elements created in this method
                // are not searched.
                object FindResource(string key)
                {
                    foreach (var parent in parentValues)
                    {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                            return value;
                    }
                    return Application.Current.Resources[key];
                }

                var stack = new StackLayout
                {
                    Padding = new Thickness(20, 10, 5, 5),
                    BackgroundColor = Color.White,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Vertical,
                    StyleId = "stack"
                };
                // A new name scope per call lets repeated instances of this template register the
                // same names ("comboBox9", "SfTaxButton" and so on) without clashing.
                Xamarin.Forms.Internals.INameScope nameScope = new Xamarin.Forms.Internals.NameScope();
                Xamarin.Forms.Internals.NameScope.SetNameScope(stack, nameScope);
                nameScope.RegisterName("stack", stack);

                var taxGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 0,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    WidthRequest = 450
                };
                taxGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowAddTaxes", BindingMode.TwoWay));
                // Star widths 40/40/20 split the requested 450 units roughly into 180, 180 and 90
                // before column spacing is taken out.
                taxGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) });
                taxGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) });
                taxGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });

                // Tax selection
                var taxColumn = new Grid { VerticalOptions = LayoutOptions.StartAndExpand };
                Grid.SetRow(taxColumn, 0);
                Grid.SetColumn(taxColumn, 0);
                var taxStack = new StackLayout { Orientation = StackOrientation.Vertical };

                // Items are shown by their Abbreviation property, and the user's pick is written
                // back two-way to SelectedPurchaseTax.
                var comboBox9 = new SfAutoComplete
                {
                    DisplayMemberPath = "Abbreviation",
                    MaximumDropDownHeight = 150,
                    Style = (Style)FindResource("SfAutoCompleteStyle"),
                    Watermark = "Tax",
                    StyleId = "comboBox9"
                };
                nameScope.RegisterName("comboBox9", comboBox9);
                comboBox9.SetBinding(SfAutoComplete.DataSourceProperty, new Binding("TaxList", BindingMode.TwoWay));
                comboBox9.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowAddTaxes", BindingMode.TwoWay));
                comboBox9.SetBinding(SfAutoComplete.SelectedItemProperty, new Binding("SelectedPurchaseTax", BindingMode.TwoWay));

                // Forwards the combo box's SelectionChanged event to PurchaseTaxSelectionCommand
                // on the binding context.
                var taxSelectionBehavior = new EventToCommandBehavior();
                taxSelectionBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("PurchaseTaxSelectionCommand"));
                taxSelectionBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "SelectionChanged");
                comboBox9.Behaviors.Add(taxSelectionBehavior);

                // The item template's factory reads taxItemLoader.parentValues when it runs. For
                // that reason the chain is assigned right after the DataTemplate exists, so it can
                // head the chain, and before the template is handed to comboBox9.
                var taxItemLoader = new cp { root = root };
                var taxItemTemplate = new DataTemplate(taxItemLoader.LoadDataTemplate);
                // The chain runs from the nearest ancestor outward, so FindResource inside the
                // item template checks the template, then the combo box, then the surrounding
                // layouts up to stack, then this template's own ancestors.
                taxItemLoader.parentValues = WithParents(taxItemTemplate, comboBox9, taxStack, taxColumn, taxGrid, stack);
                comboBox9.ItemTemplate = taxItemTemplate;
                taxStack.Children.Add(comboBox9);

                var taxRequiredLabel = new Label
                {
                    FontSize = 12,
                    Text = "Tax is Required",
                    TextColor = Color.Red
                };
                // Shown while TaxLabelToggle is true. The binding uses the default mode, unlike
                // the two-way bindings on the combo boxes.
                taxRequiredLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("TaxLabelToggle"));
                taxStack.Children.Add(taxRequiredLabel);

                taxColumn.Children.Add(taxStack);
                taxGrid.Children.Add(taxColumn);

                // Applied on selection
                var appliedOnColumn = new Grid { VerticalOptions = LayoutOptions.Start };
                Grid.SetRow(appliedOnColumn, 0);
                Grid.SetColumn(appliedOnColumn, 1);
                var appliedOnStack = new StackLayout { Orientation = StackOrientation.Vertical };

                // This combo box mirrors the tax picker, but it lists TaxAppliedOnList by
                // Description and stores the choice in SelectedTaxAppliedOn. It carries no
                // visibility binding of its own and relies on taxGrid's.
                var comboBox8 = new SfAutoComplete
                {
                    DisplayMemberPath = "Description",
                    MaximumDropDownHeight = 150,
                    Style = (Style)FindResource("SfAutoCompleteStyle"),
                    Watermark = "Applied On",
                    StyleId = "comboBox8"
                };
                nameScope.RegisterName("comboBox8", comboBox8);
                comboBox8.SetBinding(SfAutoComplete.DataSourceProperty, new Binding("TaxAppliedOnList", BindingMode.TwoWay));
                comboBox8.SetBinding(SfAutoComplete.SelectedItemProperty, new Binding("SelectedTaxAppliedOn", BindingMode.TwoWay));

                var appliedOnSelectionBehavior = new EventToCommandBehavior();
                appliedOnSelectionBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("AppliedOnSelectionCommand"));
                appliedOnSelectionBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "SelectionChanged");
                comboBox8.Behaviors.Add(appliedOnSelectionBehavior);

                // The chain matches the tax picker's except for the column and stack in between,
                // so resource lookup follows this column's own ancestors.
                var appliedOnItemLoader = new cq { root = root };
                var appliedOnItemTemplate = new DataTemplate(appliedOnItemLoader.LoadDataTemplate);
                appliedOnItemLoader.parentValues = WithParents(appliedOnItemTemplate, comboBox8, appliedOnStack, appliedOnColumn, taxGrid, stack);
                comboBox8.ItemTemplate = appliedOnItemTemplate;
                appliedOnStack.Children.Add(comboBox8);

                var appliedOnRequiredLabel = new Label
                {
                    FontSize = 12,
                    Text = "Applied on is Required",
                    TextColor = Color.Red
                };
                // Shown while TaxAppliedLabelToggle is true.
                appliedOnRequiredLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("TaxAppliedLabelToggle"));
                appliedOnStack.Children.Add(appliedOnRequiredLabel);

                appliedOnColumn.Children.Add(appliedOnStack);
                taxGrid.Children.Add(appliedOnColumn);

                // Add button
                var buttonColumn = new Grid
                {
                    Margin = new Thickness(15, 10, 0, 0),
                    VerticalOptions = LayoutOptions.Start
                };
                Grid.SetRow(buttonColumn, 0);
                // Column 2 is the narrow 20-star column, and the left margin of 15 separates the
                // button from the applied-on picker.
                Grid.SetColumn(buttonColumn, 2);

                var SfTaxButton = new SfButton
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Style = (Style)FindResource("SfTaxButton"),
                    Text = "Add",
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    StyleId = "SfTaxButton"
                };
                nameScope.RegisterName("SfTaxButton", SfTaxButton);
                // AddPurchaseTaxesCommand is bound without a parameter, so the command must act on
                // the selections already pushed into SelectedPurchaseTax and SelectedTaxAppliedOn.
                SfTaxButton.SetBinding(SfButton.CommandProperty, new Binding("AddPurchaseTaxesCommand"));
                buttonColumn.Children.Add(SfTaxButton);
                taxGrid.Children.Add(buttonColumn);

                stack.Children.Add(taxGrid);

                // Added purchase taxes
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
                    StyleId = "purchaseTaxesListView"
                };
                nameScope.RegisterName("purchaseTaxesListView", purchaseTaxesListView);
                // Lists whatever collection sits at Product.PurchaseTaxes on the binding context.
                purchaseTaxesListView.SetBinding(SfListView.ItemsSourceProperty, new Binding("Product.PurchaseTaxes", BindingMode.TwoWay));

                var swipeBehavior = new EventToCommandBehavior();
                swipeBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("PurchaseTaxSwipeCommand"));
                // The converter from resources turns the Swiping event arguments into the value
                // passed to PurchaseTaxSwipeCommand. It must be an IValueConverter or the cast
                // fails.
                swipeBehavior.EventArgsConverter = (IValueConverter)FindResource("LocalSyncfusionListConverter");
                swipeBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Swiping");
                purchaseTaxesListView.Behaviors.Add(swipeBehavior);

                var itemLoader = new cr { root = root };
                var itemTemplate = new DataTemplate(itemLoader.LoadDataTemplate);
                // The list is a direct child of stack, so its item and swipe templates get a
                // shorter chain: template, list, stack, then the inherited ancestors.
                itemLoader.parentValues = WithParents(itemTemplate, purchaseTaxesListView, stack);
                purchaseTaxesListView.ItemTemplate = itemTemplate;

                var leftSwipeLoader = new cs { root = root };
                var LeftSwipeTemplate = new DataTemplate(leftSwipeLoader.LoadDataTemplate);
                leftSwipeLoader.parentValues = WithParents(LeftSwipeTemplate, purchaseTaxesListView, stack);
                // Registering the swipe templates in this instance's name scope makes them
                // findable by name alongside the controls.
                nameScope.RegisterName("LeftSwipeTemplate", LeftSwipeTemplate);
                purchaseTaxesListView.LeftSwipeTemplate = LeftSwipeTemplate;

                var rightSwipeLoader = new ct { root = root };
                var RightSwipeTemplate = new DataTemplate(rightSwipeLoader.LoadDataTemplate);
                rightSwipeLoader.parentValues = WithParents(RightSwipeTemplate, purchaseTaxesListView, stack);
                nameScope.RegisterName("RightSwipeTemplate", RightSwipeTemplate);
                purchaseTaxesListView.RightSwipeTemplate = RightSwipeTemplate;

                stack.Children.Add(purchaseTaxesListView);
                // The returned stack carries the name scope, so names registered above resolve
                // from it.
                return stack;
            }
        }
    }
}
