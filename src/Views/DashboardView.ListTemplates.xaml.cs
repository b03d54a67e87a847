/*
 * Builds four list templates for the dashboard page: two bold header labels reading "Name" and
 * "Amount", and two item layouts that bind each row's Name together with either its Value or its
 * Amount. Each factory returns a DataTemplate whose lambda runs every time the template is
 * instantiated, so each row or header gets its own new controls. The header templates carry no
 * bindings. The item templates stack two labels vertically and show the number with digit
 * grouping. Warning 1591, which flags missing XML doc comments on visible members, is switched off
 * here and restored at the end.
 */
#pragma warning disable 1591

namespace LorroTix.Views {
    
    
    public partial class DashboardView : global::Xamarin.Forms.ContentPage {
        
        /// <summary>
        /// Header cell for the name column: a 14-point bold black label on a transparent
        /// background, centred vertically, with FillAndExpand so it takes the spare width of its
        /// row.
        /// </summary>
        private global::Xamarin.Forms.DataTemplate CreateNameHeaderTemplate() {
            return new global::Xamarin.Forms.DataTemplate(() => {
                global::Xamarin.Forms.Label @__that = new global::Xamarin.Forms.Label();
                // Each created root gets a fresh NameScope, so names registered inside one
                // instance cannot clash with another instance of the same template.
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(@__that, new global::Xamarin.Forms.Internals.NameScope());
                @__that.BackgroundColor = global::Xamarin.Forms.Color.Transparent;
                // The converters parse the same strings a XAML attribute would, giving
                // FontAttributes.Bold and a font size of 14.0.
                @__that.FontAttributes = ((global::Xamarin.Forms.FontAttributes)(new global::Xamarin.Forms.FontAttributesConverter().ConvertFromInvariantString("Bold")));
                @__that.FontSize = ((double)(new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("14")));
                @__that.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                @__that.Text = "Name";
                @__that.TextColor = global::Xamarin.Forms.Color.Black;
                @__that.VerticalOptions = global::Xamarin.Forms.LayoutOptions.CenterAndExpand;
                @__that.VerticalTextAlignment = ((global::Xamarin.Forms.TextAlignment)(new global::Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center")));
                return @__that;
            });
        }
        
        /// <summary>
        /// Matches the name header in font, colour and vertical centring, but EndAndExpand pushes
        /// this label to the trailing edge of the available space.
        /// </summary>
        private global::Xamarin.Forms.DataTemplate CreateAmountHeaderTemplate() {
            return new global::Xamarin.Forms.DataTemplate(() => {
                global::Xamarin.Forms.Label @__that = new global::Xamarin.Forms.Label();
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(@__that, new global::Xamarin.Forms.Internals.NameScope());
                @__that.BackgroundColor = global::Xamarin.Forms.Color.Transparent;
                @__that.FontAttributes = ((global::Xamarin.Forms.FontAttributes)(new global::Xamarin.Forms.FontAttributesConverter().ConvertFromInvariantString("Bold")));
                @__that.FontSize = ((double)(new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("14")));
                @__that.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.EndAndExpand;
                @__that.Text = "Amount";
                @__that.TextColor = global::Xamarin.Forms.Color.Black;
                @__that.VerticalOptions = global::Xamarin.Forms.LayoutOptions.CenterAndExpand;
                @__that.VerticalTextAlignment = ((global::Xamarin.Forms.TextAlignment)(new global::Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center")));
                return @__that;
            });
        }
        
        /// <summary>
        /// Row layout with two 12-point labels stacked vertically and centred horizontally: the
        /// item's Name on top and its formatted Value below.
        /// </summary>
        private global::Xamarin.Forms.DataTemplate CreateNameValueItemTemplate() {
            return new global::Xamarin.Forms.DataTemplate(() => {
                global::Xamarin.Forms.StackLayout @__that = new global::Xamarin.Forms.StackLayout();
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(@__that, new global::Xamarin.Forms.Internals.NameScope());
                @__that.Orientation = global::Xamarin.Forms.StackOrientation.Vertical;
                global::Xamarin.Forms.Label nameLabel;
                (@__that.Children).Add((nameLabel = new global::Xamarin.Forms.Label() {
                    FontSize = ((double)(new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("12"))),
                    HorizontalOptions = global::Xamarin.Forms.LayoutOptions.CenterAndExpand,
                }));
                // A Binding with no Source resolves Path against the BindingContext of the created
                // row, which is the list item it displays.
                nameLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding() {
                    Path = "Name",
                });
                nameLabel.TextColor = global::Xamarin.Forms.Color.Black;
                global::Xamarin.Forms.Label valueLabel;
                (@__that.Children).Add((valueLabel = new global::Xamarin.Forms.Label() {
                    FontSize = ((double)(new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("12"))),
                    HorizontalOptions = global::Xamarin.Forms.LayoutOptions.CenterAndExpand,
                }));
                valueLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding() {
                    // The ",0" inside "#,0" turns on group separators and rounds to a whole
                    // number: 1234567 shows as "1,234,567" under a comma culture, 12.6 shows as
                    // "13", and 0 shows as "0". The separator follows the current culture.
                    StringFormat = "{0:#,0}",
                    Path = "Value",
                });
                valueLabel.TextColor = global::Xamarin.Forms.Color.Black;
                return @__that;
            });
        }
        
        /// <summary>
        /// Smaller variant of the Name/Value row: 10-point labels, both aligned to the end, with
        /// the second label bound to Amount instead of Value.
        /// </summary>
        private global::Xamarin.Forms.DataTemplate CreateNameAmountItemTemplate() {
            return new global::Xamarin.Forms.DataTemplate(() => {
                global::Xamarin.Forms.StackLayout @__that = new global::Xamarin.Forms.StackLayout();
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(@__that, new global::Xamarin.Forms.Internals.NameScope());
                @__that.Orientation = global::Xamarin.Forms.StackOrientation.Vertical;
                global::Xamarin.Forms.Label nameLabel;
                (@__that.Children).Add((nameLabel = new global::Xamarin.Forms.Label() {
                    // The 65-unit left margin on the name label keeps it at least that far from
                    // the leading edge while EndAndExpand pushes it toward the trailing side.
                    FontSize = ((double)(new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("10"))),
                    HorizontalOptions = global::Xamarin.Forms.LayoutOptions.EndAndExpand,
                    Margin = new global::Xamarin.Forms.Thickness(65, 0, 0, 0),
                }));
                nameLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding() {
                    Path = "Name",
                });
                nameLabel.TextColor = global::Xamarin.Forms.Color.Black;
                global::Xamarin.Forms.Label amountLabel;
                (@__that.Children).Add((amountLabel = new global::Xamarin.Forms.Label() {
                    FontSize = ((double)(new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("10"))),
                    HorizontalOptions = global::Xamarin.Forms.LayoutOptions.EndAndExpand,
                }));
                // Uses the same grouping format as the Value row, so an Amount of 2500 shows as
                // "2,500".
                amountLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding() {
                    StringFormat = "{0:#,0}",
                    Path = "Amount",
                });
                amountLabel.TextColor = global::Xamarin.Forms.Color.Black;
                return @__that;
            });
        }
    }
}

#pragma warning restore 1591
