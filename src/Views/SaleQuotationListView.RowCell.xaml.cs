/*
 * Builds, in code, the cell for one row of the sale quotation list. The cell is a light grey
 * padded grid around a frame, and the frame holds a two-column grid: customer name, date and
 * expiry date on the left, and number, currency, net amount and status on the right. Two helpers
 * serve the builder. FindResource resolves styles and converters by key, checking the page's
 * resources before the application's. WithBinding attaches a binding and returns the same object,
 * so it can sit inside a collection initializer. Each data label binds by property path against
 * the cell's binding context, so values appear only once that context is an item exposing those
 * paths.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using LorroTix.Behaviors;

namespace LorroTix.Views
{
    public partial class SaleQuotationListView : ContentPage
    {
        /// <summary>
        /// Resolves a resource by key for the builder below. The page dictionary is consulted
        /// first, so a page-level style or converter with the same key as an application-level one
        /// wins. The result is untyped, so callers cast it. A direct (Style) cast throws if the
        /// object is not a Style. The 'as IValueConverter' casts used for converters produce null
        /// instead, which leaves that binding with no converter.
        /// </summary>
        private object FindResource(string key)
        {
            // The null check on Resources comes before TryGetValue, so a page with no dictionary
            // falls straight through to the application lookup instead of dereferencing null.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // Reached only when the page did not supply the key; the application-wide dictionary
            // is read through its indexer.
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Sets a binding and returns the same target, so a control can be created, bound and added
        /// in one expression inside the nested Children and Behaviors initializers. Because T is
        /// the target's own type, the value returned stays a Label or a DecimalFormatBehavior. It
        /// is therefore accepted where a View or a Behavior is expected without a cast.
        /// </summary>
        private static T WithBinding<T>(T target, BindableProperty property, BindingBase binding) where T : BindableObject
        {
            // The path in the binding is resolved against the target's binding context when one is
            // present, not when this call runs.
            target.SetBinding(property, binding);
            return target;
        }

        /// <summary>
        /// Expression-bodied, so each call constructs a new, independent cell tree and repeats
        /// every resource lookup; no control is shared between calls. The return type is object,
        /// but the value is always a ViewCell whose View is the outer grid. From the outside in,
        /// the nesting is: a grey grid with 1-unit margin and 2-unit padding, a frame, a 10-unit
        /// padded grid with one star row, and the two-column grid holding the left and right
        /// blocks.
        /// </summary>
        private object LoadDataTemplate() => new ViewCell
        {
            View = new Grid
            {
                Margin = new Thickness(1),
                Padding = new Thickness(2),
                BackgroundColor = Color.FromRgb(240, 240, 240),
                Children =
                {
                    new Frame
                    {
                        // StyleId is set only on this frame and on the grid directly inside it.
                        // The shadow is on for every platform except iOS and macOS: on Android
                        // HasShadow is true, on iOS it is false. The white outline sits against
                        // the grey of the outer grid.
                        StyleId = "frame",
                        Margin = new Thickness(1),
                        Padding = new Thickness(1),
                        CornerRadius = 2,
                        HasShadow = Device.RuntimePlatform != Device.iOS && Device.RuntimePlatform != Device.macOS,
                        OutlineColor = Color.White,

                        Content = new Grid
                        {
                            StyleId = "grid",
                            Padding = new Thickness(10, 10, 10, 10),
                            RowSpacing = 0,
                            RowDefinitions =
                            {
                                new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                            },
                            Children =
                            {
                                new Grid
                                {
                                    // Star widths share the available width in the ratio 60:40, so
                                    // 300 units between the two columns gives 180 to the left and
                                    // 120 to the right. Children use the {view, left, top}
                                    // initializer form, which calls the grid's Add(view, column,
                                    // row). The left block therefore lands in column 0, row 0, and
                                    // the right block in column 1, row 0.
                                    RowSpacing = 0,
                                    ColumnDefinitions =
                                    {
                                        new ColumnDefinition { Width = new GridLength(60, GridUnitType.Star) },
                                        new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) },
                                    },
                                    Children =
                                    {
                                        {
                                            new Grid
                                            {
                                                // The left block is centred vertically in its row,
                                                // so when the right column is taller the name and
                                                // dates sit in the middle of the row rather than at
                                                // its top.
                                                VerticalOptions = LayoutOptions.Center,
                                                RowDefinitions =
                                                {
                                                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                                                },
                                                Children =
                                                {
                                                    {
                                                        new StackLayout
                                                        {
                                                            // Three lines run top to bottom: the customer name,
                                                            // the Date pair and the Expiry Date pair. Each line
                                                            // is its own StackLayout styled by the
                                                            // StackLayoutStart resource.
                                                            Orientation = StackOrientation.Vertical,
                                                            VerticalOptions = LayoutOptions.FillAndExpand,
                                                            Children =
                                                            {
                                                                new StackLayout
                                                                {
                                                                    // Customer.Name is a nested path: the label shows
                                                                    // the Name of the item's Customer object, using the
                                                                    // heading font style rather than the plain one used
                                                                    // by the date lines.
                                                                    Style = (Style)FindResource("StackLayoutStart"),
                                                                    Children =
                                                                    {
                                                                        WithBinding(new Label
                                                                        {
                                                                            Style = (Style)FindResource("HeadingLableFont"),
                                                                            TextColor = Color.Black,
                                                                        }, Label.TextProperty, new Binding("Customer.Name"))
                                                                    },
                                                                },
                                                                new StackLayout
                                                                {
                                                                    Style = (Style)FindResource("StackLayoutStart"),
                                                                    Children =
                                                                    {
                                                                        new Label
                                                                        {
                                                                            // Both captions, this one and Expiry Date, request
                                                                            // the same minimum width of 140. The value label
                                                                            // passes Date through the
                                                                            // UtcToLocalDateTimeConverter resource first, then
                                                                            // applies the format string to the converter's
                                                                            // result. The text is a two-digit day, a two-digit
                                                                            // month and a four-digit year separated by hyphens.
                                                                            MinimumWidthRequest = 140,
                                                                            Style = (Style)FindResource("LableFont"),
                                                                            Text = "Date:",
                                                                            TextColor = Color.Green,
                                                                        },
                                                                        WithBinding(new Label
                                                                        {
                                                                            Style = (Style)FindResource("LableFont"),
                                                                            TextColor = Color.Black,
                                                                        }, Label.TextProperty, new Binding("Date", stringFormat: "{0:dd-MM-yyyy}", converter: FindResource("UtcToLocalDateTimeConverter") as IValueConverter))
                                                                    },
                                                                },
                                                                new StackLayout
                                                                {
                                                                    Style = (Style)FindResource("StackLayoutStart"),
                                                                    Children =
                                                                    {
                                                                        new Label
                                                                        {
                                                                            // Uses the same caption width and the same
                                                                            // converter-then-format chain as the Date line,
                                                                            // applied to ExpiryDate. The format string is
                                                                            // written out separately here, so changing one
                                                                            // line's format leaves the other as it is.
                                                                            MinimumWidthRequest = 140,
                                                                            Style = (Style)FindResource("LableFont"),
                                                                            Text = "Expiry Date:",
                                                                            TextColor = Color.Green,
                                                                        },
                                                                        WithBinding(new Label
                                                                        {
                                                                            Style = (Style)FindResource("LableFont"),
                                                                            TextColor = Color.Black,
                                                                        }, Label.TextProperty, new Binding("ExpiryDate", stringFormat: "{0:dd-MM-yyyy}", converter: FindResource("UtcToLocalDateTimeConverter") as IValueConverter))
                                                                    }
                                                                }
                                                            }
                                                        }, 0, 0
                                                    }
                                                }
                                            }, 0, 0
                                        },
                                        // Column 2
                                        {
                                            new Grid
                                            {
                                                // The right block is aligned to the end of column 1
                                                // and the top of the row, so it takes only the width
                                                // its labels need and sits against the trailing
                                                // edge.
                                                HorizontalOptions = LayoutOptions.End,
                                                VerticalOptions = LayoutOptions.Start,
                                                Children =
                                                {
                                                    new StackLayout
                                                    {
                                                        // From top to bottom come the quotation number, a
                                                        // line pairing currency with net amount, and the
                                                        // MyStatus value in orange-red, bound with no
                                                        // converter.
                                                        Orientation = StackOrientation.Vertical,
                                                        Children =
                                                        {
                                                            new StackLayout
                                                            {
                                                                // The 5 units of top padding apply to the number
                                                                // line only. In the next line, the currency label
                                                                // shows Currency through the LocalCurrencyConverter
                                                                // resource, 3 units from the amount label. The
                                                                // amount label has no Text binding of its own.
                                                                // NetAmount reaches it through the DecimalConverter
                                                                // and the bound TextProperty of its
                                                                // DecimalFormatBehavior.
                                                                Padding = new Thickness(0, 5, 0, 0),
                                                                Style = (Style)FindResource("StackLayoutEnd"),
                                                                Children =
                                                                {
                                                                    WithBinding(new Label
                                                                    {
                                                                        Style = (Style)FindResource("LableFont"),
                                                                        TextColor = Color.Black,
                                                                    }, Label.TextProperty, new Binding("Number"))
                                                                }
                                                            },
                                                            new StackLayout
                                                            {
                                                                Style = (Style)FindResource("StackLayoutEnd"),
                                                                Spacing = 3,
                                                                Children =
                                                                {
                                                                    WithBinding(new Label
                                                                    {
                                                                        Style = (Style)FindResource("HeadingLableFont"),
                                                                        TextColor = Color.Black,
                                                                    }, Label.TextProperty, new Binding("Currency", converter: FindResource("LocalCurrencyConverter") as IValueConverter)),
                                                                    new Label
                                                                    {
                                                                        Style = (Style)FindResource("HeadingLableFont"),
                                                                        TextColor = Color.Black,
                                                                        Behaviors =
                                                                        {
                                                                            WithBinding(new DecimalFormatBehavior(), DecimalFormatBehavior.TextProperty, new Binding("NetAmount", converter: FindResource("DecimalConverter") as IValueConverter))
                                                                        },
                                                                    },
                                                                }
                                                            },
                                                            new StackLayout
                                                            {
                                                                Style = (Style)FindResource("StackLayoutEnd"),
                                                                Children =
                                                                {
                                                                    WithBinding(new Label
                                                                    {
                                                                        Style = (Style)FindResource("LableFont"),
                                                                        TextColor = Color.OrangeRed,
                                                                    }, Label.TextProperty, new Binding("MyStatus"))
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }, 1, 0
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        };
	}
}
