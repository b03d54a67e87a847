/*
 * Builds the row that shows a payment's totals. One line shows the amount in the selected foreign
 * currency, and a silver separator sits under it; both appear only when ShowExchangeRate is true.
 * A second line always shows the PKR total. Both amount labels get their text through a
 * DecimalFormatBehavior. That behavior is bound two-way through a DecimalConverter, which
 * LoadDataTemplate fetches with FindResource before the cell exists, so the converter must already
 * be in the resources.
 */
using LorroTix.Behaviors;
using System.Collections.Generic;
using Xamarin.Forms;

namespace LorroTix.Views
{
    public partial class CustomerPaymentPostView : ContentPage
    {
        private sealed partial class al
        {
            /// <summary>
            /// Returns a new ViewCell each time it is called. None of the bindings set a Source, so
            /// every path resolves against the BindingContext the cell is given.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var foreignCurrencyLabel = new Label
                {
                    FontSize = 12,
                    TextColor = Color.Green
                };
                // The currency code fills the format placeholder, so a Code of "USD" yields "Total
                // Amount (USD):".
                foreignCurrencyLabel.SetBinding(Label.TextProperty, new Binding("SelectedCurrency.Code", stringFormat: "Total Amount ({0}):"));

                var foreignAmountBehavior = new DecimalFormatBehavior();
                // The behavior's TextProperty is bound two-way through the converter, so edits can
                // flow back to CustomerPayment.TotalAmountInForgienCurrency. If the
                // "DecimalConverter" key is absent, FindResource throws here and no cell is built.
                foreignAmountBehavior.SetBinding(DecimalFormatBehavior.TextProperty, new Binding("CustomerPayment.TotalAmountInForgienCurrency", BindingMode.TwoWay, (IValueConverter)FindResource("DecimalConverter")));

                var exchangeRateTotal = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = {
                        foreignCurrencyLabel,
                        new Label {
                            FontSize = 12,
                            HorizontalOptions = LayoutOptions.End,
                            TextColor = Color.Black,
                            Behaviors = { foreignAmountBehavior }
                        }
                    }
                };
                // The foreign-amount row and the separator below are both bound to
                // ShowExchangeRate, so they show and hide together, while the PKR row has no
                // visibility binding.
                exchangeRateTotal.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowExchangeRate"));

                var separator = new BoxView
                {
                    HeightRequest = 1,
                    WidthRequest = 85,
                    Color = Color.Silver,
                    HorizontalOptions = LayoutOptions.End
                };
                // The 85-unit width with End alignment keeps the line under the right-aligned
                // amount.
                separator.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowExchangeRate"));

                var amountBehavior = new DecimalFormatBehavior();
                // Same converter lookup as the foreign amount, bound two-way to
                // CustomerPayment.TotalAmount.
                amountBehavior.SetBinding(DecimalFormatBehavior.TextProperty, new Binding("CustomerPayment.TotalAmount", BindingMode.TwoWay, (IValueConverter)FindResource("DecimalConverter")));

                var totals = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Children =
                    {
                        exchangeRateTotal,
                        new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            Children = { separator }
                        },
                        new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            Children = {
                                new Label {
                                    FontSize = 12,
                                    Text = "Total Amount (PKR):",
                                    TextColor = Color.Green
                                },
                                new Label {
                                    FontSize = 12,
                                    HorizontalOptions = LayoutOptions.End,
                                    TextColor = Color.Black,
                                    Behaviors = { amountBehavior }
                                }
                            }
                        }
                    }
                };
                // Puts the totals stack in row 0 and column 0, the single star-sized cell of the
                // inner grid it is added to below.
                Grid.SetRow(totals, 0);
                Grid.SetColumn(totals, 0);

                return new ViewCell
                {
                    View = new Grid
                    {
                        Margin = new Thickness(0, 13, 0, 0),
                        BackgroundColor = Color.FromHex("F0F0F0"),
                        Children =
                        {
                            new Frame
                            {
                                Margin = new Thickness(1), Padding = new Thickness(1), CornerRadius = 2, HasShadow = false, HorizontalOptions = LayoutOptions.FillAndExpand,
                                Content = new Grid
                                {
                                    Padding = new Thickness(10, 10, 10, 10),
                                    BackgroundColor = Color.Transparent,
                                    HorizontalOptions = LayoutOptions.EndAndExpand,
                                    VerticalOptions = LayoutOptions.EndAndExpand,
                                    RowDefinitions = { new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") } },
                                    ColumnDefinitions = { new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") } },
                                    Children = { totals }
                                }
                            }
                        }
                    }
                };
            }

            /// <summary>
            /// Looks in the parentValues entries first, in their order, then in application
            /// resources. The first match wins, so an earlier entry overrides the same key in later
            /// ones or in the application.
            /// </summary>
            private object FindResource(string key)
            {
                // A null parentValues is not an error; the lookup falls through to the application
                // resources.
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        // Entries that are not a VisualElement, or that have no Resources, are
                        // skipped rather than stopping the search.
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                            return value;
                    }
                }
                // Application.Current can be null, in which case the null-conditional sends the
                // lookup straight to the throw.
                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var applicationValue))
                    return applicationValue;
                // Failing loudly here surfaces a missing resource key at cell creation instead of
                // leaving a label with no converter.
                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
    }
}
