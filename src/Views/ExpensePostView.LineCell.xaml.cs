/*
 * Builds the list cell for one expense line in code. A ViewCell holds a framed grid split into a
 * left area and a right area. The left side shows the account name, the description and an
 * optional tax block. The right side shows the gross amount, the tax rate and a validation error
 * label. All values and visibility come from bindings against the cell's binding context, so one
 * template serves every row. Styles and converters are fetched by key through FindResource, so the
 * application resources must hold them before any cell is built.
 */
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LorroTix.Views
{
    public partial class ExpensePostView : ContentPage
    {
        private sealed partial class ExpenseLineTemplate
        {
            /// <summary>
            /// Creates a new, unshared control tree on each call. Every control is created first,
            /// then configured, and then nested from the innermost outward, with cell.View assigned
            /// last, so the cell only receives a fully built tree.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();
                var outerGrid = new Grid();
                var frame = new Frame();
                var grid = new Grid();
                var contentGrid = new Grid();
                var leftGrid = new Grid();
                var detailsStack = new StackLayout();
                var accountStack = new StackLayout();
                var accountLabel = new Label();
                var descriptionStack = new StackLayout();
                var description = new Label();
                var taxStack = new StackLayout();
                var taxAmountStack = new StackLayout();
                var taxAmountCaption = new Label();
                var taxAmountLabel = new Label();
                var rightGrid = new Grid();
                var amountStack = new StackLayout();
                var grossAmountStack = new StackLayout();
                var grossAmountLabel = new Label();
                var taxRateLabel = new Label();
                var errorLabel = new Label();

                // The name scope is attached to this cell alone, so the names "frame", "grid" and
                // "description" resolve within one row. Because a new scope is made on every call,
                // each row can register the same names without clashing.
                NameScope nameScope = new NameScope();
                NameScope.SetNameScope(cell, nameScope);
                ((INameScope)nameScope).RegisterName("frame", frame);
                // Any StyleId already set is kept, and the registered name is used only as a
                // fallback.
                if (frame.StyleId == null)
                {
                    frame.StyleId = "frame";
                }
                ((INameScope)nameScope).RegisterName("grid", grid);
                if (grid.StyleId == null)
                {
                    grid.StyleId = "grid";
                }
                ((INameScope)nameScope).RegisterName("description", description);
                if (description.StyleId == null)
                {
                    description.StyleId = "description";
                }

                outerGrid.Margin = new Thickness(0.0, 0.0, 0.0, 0.0);
                outerGrid.Padding = new Thickness(2.0);
                outerGrid.BackgroundColor = Color.Transparent;

                frame.Margin = new Thickness(1.0, 10.0, 1.0, 1.0);
                frame.Padding = new Thickness(1.0);
                frame.CornerRadius = 2f;
                // The shadow is turned off only when running on macOS and stays on for every other
                // platform.
                frame.HasShadow = Device.RuntimePlatform != Device.macOS;
                // TwoWay binding lets the row's outline colour follow the item's BorderColor and
                // write back to it.
                frame.SetBinding(Frame.OutlineColorProperty, new Binding("BorderColor", BindingMode.TwoWay));

                grid.Padding = new Thickness(10.0, 10.0, 10.0, 10.0);
                grid.RowSpacing = 0.0;
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                contentGrid.RowSpacing = 0.0;
                // The star weights split the width 70 to 30, so 300 units of free width give the
                // details column 210 and the amounts column 90.
                contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70, GridUnitType.Star) });
                contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30, GridUnitType.Star) });

                Grid.SetRow(leftGrid, 0);
                Grid.SetColumn(leftGrid, 0);
                // The details are centred vertically, while the right column below is pinned to
                // the top, so the amounts line up with the first line of a wrapped description.
                leftGrid.VerticalOptions = LayoutOptions.Center;
                leftGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                Grid.SetRow(detailsStack, 0);
                Grid.SetColumn(detailsStack, 0);
                detailsStack.Orientation = StackOrientation.Vertical;

                accountStack.Orientation = StackOrientation.Horizontal;
                accountLabel.LineBreakMode = LineBreakMode.WordWrap;
                accountLabel.Style = (Style)FindResource("HeadingLableFont");
                accountLabel.SetBinding(Label.TextProperty, new Binding("Account.Name"));
                accountStack.Children.Add(accountLabel);
                detailsStack.Children.Add(accountStack);

                descriptionStack.Orientation = StackOrientation.Horizontal;
                // The description label's visibility is driven by the same Description value
                // through its converter, so the label can be hidden while its text binding stays
                // in place.
                description.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("Description", converter: (IValueConverter)FindResource("StringNullOrEmptyBoolConverter")));
                description.LineBreakMode = LineBreakMode.WordWrap;
                description.Style = (Style)FindResource("LableFont");
                description.SetBinding(Label.TextProperty, new Binding("Description"));
                descriptionStack.Children.Add(description);
                detailsStack.Children.Add(descriptionStack);

                // One binding on the outer stack shows or hides the caption and the value
                // together, based on TaxAmount passed through its converter.
                taxStack.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("TaxAmount", converter: (IValueConverter)FindResource("IfDecimalValueExistConverter")));
                taxStack.Orientation = StackOrientation.Horizontal;
                taxStack.Spacing = 13.0;

                taxAmountStack.Orientation = StackOrientation.Vertical;

                taxAmountCaption.LineBreakMode = LineBreakMode.NoWrap;
                taxAmountCaption.Style = (Style)FindResource("LableFont");
                taxAmountCaption.Text = "Tax Amount";
                taxAmountCaption.TextColor = Color.Green;
                taxAmountStack.Children.Add(taxAmountCaption);

                taxAmountLabel.LineBreakMode = LineBreakMode.NoWrap;
                taxAmountLabel.Style = (Style)FindResource("LableFont");
                // The StringFormat is applied to the converter's output, so a converted 12.5
                // displays as "12.50". TwoWay lets edits flow back through DecimalConverter into
                // TaxAmount.
                taxAmountLabel.SetBinding(Label.TextProperty,
                    new Binding("TaxAmount", BindingMode.TwoWay, (IValueConverter)FindResource("DecimalConverter"), stringFormat: "{0:0.00}"));
                taxAmountStack.Children.Add(taxAmountLabel);

                taxStack.Children.Add(taxAmountStack);
                detailsStack.Children.Add(taxStack);
                leftGrid.Children.Add(detailsStack);
                contentGrid.Children.Add(leftGrid);

                Grid.SetRow(rightGrid, 0);
                Grid.SetColumn(rightGrid, 1);
                rightGrid.HorizontalOptions = LayoutOptions.End;
                rightGrid.VerticalOptions = LayoutOptions.Start;

                amountStack.Orientation = StackOrientation.Vertical;

                grossAmountStack.HorizontalOptions = LayoutOptions.EndAndExpand;
                grossAmountStack.Orientation = StackOrientation.Horizontal;
                grossAmountLabel.Style = (Style)FindResource("LableFont");
                // No StringFormat is given here, so the gross amount shows exactly the text
                // DecimalConverter produces.
                grossAmountLabel.SetBinding(Label.TextProperty,
                    new Binding("GrossAmount", converter: (IValueConverter)FindResource("DecimalConverter")));
                grossAmountStack.Children.Add(grossAmountLabel);
                amountStack.Children.Add(grossAmountStack);

                taxRateLabel.HorizontalOptions = LayoutOptions.EndAndExpand;
                // Visibility depends on TaxId, but the text reads Tax.Rate. For example, a rate of
                // 7 renders "+7.00% Tax" and a rate of 1234.5 renders "+1,234.50% Tax".
                taxRateLabel.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("TaxId", converter: (IValueConverter)FindResource("ValidObjectConverter")));
                taxRateLabel.Style = (Style)FindResource("LableFont");
                taxRateLabel.SetBinding(Label.TextProperty, new Binding("Tax.Rate", stringFormat: "+{0:#,0.00}% Tax"));
                // A colour set directly takes precedence over any TextColor from the LableFont
                // style applied above.
                taxRateLabel.TextColor = new Color(0.10196078568696976, 0.6313725709915161, 0.8392156958580017, 1.0);
                amountStack.Children.Add(taxRateLabel);

                // The label's text never changes. Only its visibility follows DisplayError.
                errorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("DisplayError", BindingMode.TwoWay));
                errorLabel.Style = (Style)FindResource("LableFont");
                errorLabel.Text = "Validation Error";
                errorLabel.TextColor = Color.Red;
                amountStack.Children.Add(errorLabel);

                // Assembly runs from the inside out: the amounts column, the content grid, the
                // padded grid, the frame, and finally the outer grid, which becomes the cell's
                // view.
                rightGrid.Children.Add(amountStack);
                contentGrid.Children.Add(rightGrid);
                grid.Children.Add(contentGrid);
                frame.Content = grid;
                outerGrid.Children.Add(frame);
                cell.View = outerGrid;
                return cell;
            }

            /// <summary>
            /// Looks only in Application.Current.Resources, not in page or element resources. If
            /// there is no current application or no resource dictionary, the lookup falls through
            /// to the exception below.
            /// </summary>
            private object FindResource(string key)
            {
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out object appValue))
                {
                    return appValue;
                }
                // A missing key is fatal here, so every style and converter named in the template
                // must exist in the application resources before the first cell is built.
                throw new KeyNotFoundException("StaticResource not found for key " + key);
            }
        }
    }
}
