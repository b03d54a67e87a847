/*
 * Builds the content of a tax-entry section as a view tree, used as a DataTemplate body. The tree
 * is a grid holding a tax autocomplete with a required-tax label and an "Add" button, shown only
 * when ShowAddTaxes is true, followed by a swipeable multi-select list bound to
 * ExpenseDetail.Taxes. Each nested template gets its own loader, and that loader receives a parent
 * chain from WithParentValues and the shared root. Resource lookups through FindResource walk the
 * same chain, so parentValues must be set before LoadDataTemplate runs.
 */
using System;
using System.Collections.Generic;
using LorroTix.Behaviors;
using Syncfusion.ListView.XForms;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LorroTix.Views
{
    public partial class ExpenseDetailPostView : ContentPage
    {
        private sealed partial class bn
        {
            /// <summary>
            /// Every call builds a fresh, independent tree, so each templated instance owns its own
            /// controls; bindings resolve against the BindingContext the returned stack inherits.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var stack = new StackLayout();
                var comboBox9 = new SfAutoComplete();
                var sfTaxButton = new SfButton();
                var accountTaxesListView = new SfListView();

                // Each loader's parentValues and root are filled in further down, before its
                // template is attached. DataTemplate only invokes the loader's LoadDataTemplate
                // when content is actually created.
                var taxItemLoader = new bo();
                var taxItemTemplate = new DataTemplate(taxItemLoader.LoadDataTemplate);
                var accountTaxItemLoader = new bp();
                var accountTaxItemTemplate = new DataTemplate(accountTaxItemLoader.LoadDataTemplate);
                var leftSwipeLoader = new bq();
                var leftSwipeTemplate = new DataTemplate(leftSwipeLoader.LoadDataTemplate);
                var rightSwipeLoader = new br();
                var rightSwipeTemplate = new DataTemplate(rightSwipeLoader.LoadDataTemplate);

                // A name scope attached to stack lets names such as "SfTaxButton" resolve within
                // this template instance only; StyleId repeats each registered name on the
                // element.
                INameScope nameScope = new NameScope();
                NameScope.SetNameScope(stack, nameScope);
                nameScope.RegisterName("stack", stack);
                stack.StyleId = "stack";
                nameScope.RegisterName("comboBox9", comboBox9);
                comboBox9.StyleId = "comboBox9";
                nameScope.RegisterName("SfTaxButton", sfTaxButton);
                sfTaxButton.StyleId = "SfTaxButton";
                nameScope.RegisterName("accountTaxesListView", accountTaxesListView);
                accountTaxesListView.StyleId = "accountTaxesListView";
                // The swipe templates are registered by name too, so they can be found through
                // this scope like the controls.
                nameScope.RegisterName("LeftSwipeTemplate", leftSwipeTemplate);
                nameScope.RegisterName("RightSwipeTemplate", rightSwipeTemplate);

                stack.Padding = new Thickness(20, 10, 5, 5);
                stack.BackgroundColor = Color.White;
                stack.HorizontalOptions = LayoutOptions.FillAndExpand;
                stack.Orientation = StackOrientation.Vertical;

                var taxGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 0,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                taxGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowAddTaxes", BindingMode.TwoWay));
                // The star widths 80 and 20 split the grid 4:1; for example, a 500-unit-wide grid
                // gives 400 to the autocomplete column and 100 to the button column.
                taxGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80, GridUnitType.Star) });
                taxGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });

                var taxStack = new StackLayout { Orientation = StackOrientation.Vertical };

                // These row and column values sit on comboBox9, but comboBox9 goes into taxStack,
                // and taxStack is what joins the grid; taxStack takes the default row 0 and column
                // 0.
                Grid.SetRow(comboBox9, 0);
                Grid.SetColumn(comboBox9, 0);
                comboBox9.SetBinding(SfAutoComplete.DataSourceProperty, new Binding("TaxList", BindingMode.TwoWay));
                comboBox9.SetValue(SfAutoComplete.DisplayMemberPathProperty, "Abbreviation");
                comboBox9.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowAddTaxes", BindingMode.TwoWay));
                comboBox9.SetValue(SfAutoComplete.MaximumDropDownHeightProperty, 150);
                comboBox9.SetBinding(SfAutoComplete.SelectedItemProperty, new Binding("SelectedAccountTax", BindingMode.TwoWay));
                // FindResource throws KeyNotFoundException when no parent or application
                // dictionary holds the key, so this style has to be defined somewhere along that
                // chain.
                comboBox9.Style = (Style)FindResource("SfAutoCompleteStyle");
                comboBox9.SetValue(SfAutoComplete.WatermarkProperty, "Tax");

                // The behavior forwards the autocomplete's SelectionChanged event to the bound
                // TaxSelectionCommand.
                var taxSelectionBehavior = new EventToCommandBehavior();
                taxSelectionBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("TaxSelectionCommand"));
                taxSelectionBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "SelectionChanged");
                comboBox9.Behaviors.Add(taxSelectionBehavior);

                // The chain is listed from the template outward through each enclosing element,
                // then this loader's own parents. FindResource in the nested loader therefore
                // checks the nearest dictionaries first.
                taxItemLoader.parentValues = WithParentValues(taxItemTemplate, comboBox9, taxStack, taxGrid, stack);
                taxItemLoader.root = root;
                comboBox9.SetValue(SfAutoComplete.ItemTemplateProperty, taxItemTemplate);
                taxStack.Children.Add(comboBox9);

                var taxRequiredLabel = new Label
                {
                    FontSize = 12,
                    Text = "Tax is Required",
                    TextColor = Color.Red
                };
                // This one-way binding controls the validation message's visibility separately
                // from the autocomplete's TwoWay visibility.
                taxRequiredLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("TaxLabelToggle"));
                taxStack.Children.Add(taxRequiredLabel);
                taxGrid.Children.Add(taxStack);

                Grid.SetRow(sfTaxButton, 0);
                Grid.SetColumn(sfTaxButton, 1);
                sfTaxButton.SetBinding(SfButton.CommandProperty, new Binding("AddAccountTaxesCommand"));
                sfTaxButton.HorizontalOptions = LayoutOptions.FillAndExpand;
                sfTaxButton.Style = (Style)FindResource("SfTaxButton");
                sfTaxButton.SetValue(SfButton.TextProperty, "Add");
                sfTaxButton.VerticalOptions = LayoutOptions.FillAndExpand;
                taxGrid.Children.Add(sfTaxButton);
                stack.Children.Add(taxGrid);

                accountTaxesListView.Margin = new Thickness(0, 20, 0, 0);
                accountTaxesListView.AllowSwiping = true;
                accountTaxesListView.BackgroundColor = Color.Transparent;
                accountTaxesListView.IsStickyHeader = true;
                // Rows are 110 units tall on desktop and 100 on any other idiom.
                accountTaxesListView.ItemSize = Device.Idiom == TargetIdiom.Desktop ? 110d : 100d;
                accountTaxesListView.SetBinding(SfListView.ItemsSourceProperty, new Binding("ExpenseDetail.Taxes", BindingMode.TwoWay));
                accountTaxesListView.SelectionMode = Syncfusion.ListView.XForms.SelectionMode.Multiple;
                // The swipe offset is 100 on phone and 200 elsewhere. In both cases the threshold
                // is half of the offset.
                accountTaxesListView.SwipeOffset = Device.Idiom == TargetIdiom.Phone ? 100d : 200d;
                accountTaxesListView.SwipeThreshold = Device.Idiom == TargetIdiom.Phone ? 50d : 100d;

                var swipeBehavior = new EventToCommandBehavior();
                swipeBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("AccountTaxSwipeCommand"));
                // The Swiping event args pass through this converter before they reach
                // AccountTaxSwipeCommand.
                swipeBehavior.EventArgsConverter = (IValueConverter)FindResource("LocalSyncfusionListConverter");
                swipeBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Swiping");
                accountTaxesListView.Behaviors.Add(swipeBehavior);

                // The list sits directly in stack, so its item chain is shorter than the
                // autocomplete's and does not include taxGrid or taxStack.
                accountTaxItemLoader.parentValues = WithParentValues(accountTaxItemTemplate, accountTaxesListView, stack);
                accountTaxItemLoader.root = root;
                accountTaxesListView.ItemTemplate = accountTaxItemTemplate;

                leftSwipeLoader.parentValues = WithParentValues(leftSwipeTemplate, accountTaxesListView, stack);
                leftSwipeLoader.root = root;
                accountTaxesListView.LeftSwipeTemplate = leftSwipeTemplate;

                rightSwipeLoader.parentValues = WithParentValues(rightSwipeTemplate, accountTaxesListView, stack);
                rightSwipeLoader.root = root;
                accountTaxesListView.RightSwipeTemplate = rightSwipeTemplate;

                stack.Children.Add(accountTaxesListView);
                return stack;
            }

            private object[] WithParentValues(params object[] values)
            {
                // The new array holds the given values first and then the inherited parents. For
                // example, 3 values and 4 parents give 7 slots: values in 0–2 and parents in 3–6.
                var result = new object[values.Length + parentValues.Length];
                Array.Copy(values, 0, result, 0, values.Length);
                Array.Copy(parentValues, 0, result, values.Length, parentValues.Length);
                return result;
            }

            private object FindResource(string key)
            {
                // The first match wins, so nearer dictionaries shadow outer ones. Entries that are
                // not VisualElements, such as DataTemplates, are skipped.
                foreach (var parent in parentValues)
                {
                    var element = parent as VisualElement;
                    object value;
                    if (element != null && element.Resources != null && element.Resources.TryGetValue(key, out value))
                        return value;
                }

                object applicationValue;
                // The application-level dictionary is the last place checked, after the whole
                // parent chain.
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out applicationValue))
                    return applicationValue;

                // A missing key is reported by throwing instead of returning null, so the failure
                // surfaces when the template content is created.
                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
    }
}
