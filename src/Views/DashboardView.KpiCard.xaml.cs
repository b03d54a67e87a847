/*
 * Builds in code the item template for a KPI card on the dashboard. Each card is a shadowed
 * SfCardView with two blocks: a left block showing an icon, the KPI type, a currency symbol and a
 * formatted amount, and a right block showing a comparison row (last KPI type, currency symbol,
 * last amount) above an arrow image. Every shown value is a binding resolved against the card's
 * binding context, attached inline through the Bind helper at the end of the class. No view
 * instance is shared between cards, because the template's factory creates a fresh tree on each
 * call.
 */
using Xamarin.Forms;
using LorroTix.Models;
using Syncfusion.XForms.Cards;

namespace LorroTix.Views
{
    public partial class DashboardView : ContentPage
    {
        /// <summary>
        /// Returns a template rather than views, so the consumer decides when and how often cards
        /// are built. Binding paths are plain strings resolved at runtime against each item, so
        /// renaming a model property without updating the matching path here leaves that label or
        /// image blank rather than failing at build time.
        /// </summary>
        public DataTemplate LoadDataTemplate()
        {
            // The factory lambda runs once per card the consumer creates, so each card gets its
            // own views and bindings. Any state put on these views is therefore per card.
            return new DataTemplate(() =>
            {               
                // The outer vertical stack inside the card holds the two blocks in order: first
                // the icon and main figures, then the comparison figures with the arrow.
                // Reordering its children changes which block renders on top.
                return new SfCardView
                {
                    Margin = new Thickness(4),
                    HasShadow = true,
                    ShadowColor = Color.Gray,                    
                    Content = new StackLayout
                    { 
                        Margin =  new Thickness(8),
                        Orientation = StackOrientation.Vertical,
                        VerticalOptions = LayoutOptions.StartAndExpand,
                        Children = {
                            new StackLayout
                            {                                 
                                // Left block: the icon, then a horizontal row pairing the KpiType
                                // label with a vertical stack of currency symbol and amount. The
                                // amount uses the format "{0:#,0}", which rounds to a whole number
                                // and inserts group separators. For example, 1234567.8 shows as
                                // 1,234,568 in a culture that groups with commas, and -1234.4
                                // shows as -1,234. The symbol and amount share the same grey color
                                // and bold 15-point font.
                                HorizontalOptions = LayoutOptions.StartAndExpand,
                                Orientation = StackOrientation.Vertical,
                                Children = 
                                { 
                                    Bind(new Image
                                    {                                 
                                        HeightRequest = 70,                                        
                                        HorizontalOptions = LayoutOptions.CenterAndExpand,                                                     
                                        VerticalOptions = LayoutOptions.CenterAndExpand,
                                        WidthRequest = 90,
                                    }, Image.SourceProperty, new Binding { Path = "Icon" }),
                                    new StackLayout
                                    {                  
                                        Orientation = StackOrientation.Horizontal,
                                        Children = 
                                        { 
                                            Bind(new Label
                                            {                                     
                                                FontAttributes = FontAttributes.Bold,
                                                FontSize = 14,
                                                HorizontalOptions = LayoutOptions.StartAndExpand,
                                                TextColor = Color.Black,
                                                VerticalOptions = LayoutOptions.StartAndExpand,
                                                VerticalTextAlignment = TextAlignment.Start
                                            }, Label.TextProperty, new Binding() { Path = "KpiType" }),
                                            new StackLayout
                                            { 
                                                Orientation = StackOrientation.Vertical,
                                                Children = 
                                                {                                            
                                                    Bind(new Label
                                                    {
                                                        FontAttributes = FontAttributes.Bold,
                                                        FontSize = 15,
                                                        MinimumWidthRequest = 30,
                                                        TextColor = new Color(0.6980392336845398, 0.6980392336845398, 0.6980392336845398, 1),
                                                        VerticalOptions = LayoutOptions.EndAndExpand,
                                                        VerticalTextAlignment = TextAlignment.End
                                                    }, Label.TextProperty, new Binding() { Path = "CurrencySymbol" }),
                                                    Bind(new Label
                                                    { 
                                                        FontAttributes = FontAttributes.Bold, 
                                                        FontSize = 15,
                                                        TextColor = new Color(0.6980392336845398,0.6980392336845398,0.6980392336845398,1),
                                                        VerticalOptions = LayoutOptions.EndAndExpand,
                                                        VerticalTextAlignment = TextAlignment.End
                                                    }, Label.TextProperty, new Binding() { StringFormat="{0:#,0}", Path = "Amount" })
                                                }
                                            }
                                        }
                                    }
                                }
                            },
                            new StackLayout
                            { 
                                HorizontalOptions = LayoutOptions.EndAndExpand,
                                Orientation = StackOrientation.Vertical,
                                VerticalOptions = LayoutOptions.StartAndExpand,
                                Children = 
                                {                                    
                                    new StackLayout{ 
                                        // Comparison row: the LastKpiType label sits beside a
                                        // right-aligned vertical stack holding the currency symbol
                                        // and LastAmount. LastAmount uses the same "{0:#,0}"
                                        // rounding and grouping as the main amount. The -3 top
                                        // margins on those two labels shift each one up three
                                        // units from its layout slot, tightening the stack. The
                                        // arrow image after this row uses a -2 top margin in the
                                        // same way, and it binds its source to Arrowpic.
                                        Orientation = StackOrientation.Horizontal,
                                        VerticalOptions = LayoutOptions.StartAndExpand,
                                        Children = 
                                        {
                                            Bind(new Label
                                            { 
                                                HorizontalTextAlignment = TextAlignment.End,
                                                Margin = new Thickness(0,0,0,0),
                                                FontSize = 11,
                                                TextColor = Color.Black,
                                                VerticalTextAlignment = TextAlignment.Start                                                
                                            }, Label.TextProperty, new Binding() { Path = "LastKpiType" }),
                                            new StackLayout
                                            { 
                                                HorizontalOptions = LayoutOptions.EndAndExpand,
                                                Orientation = StackOrientation.Vertical,
                                                Children = 
                                                {
                                                    Bind(new Label
                                                    {
                                                        HorizontalTextAlignment = TextAlignment.End,
                                                        Margin = new Thickness(0,-3,0,0),
                                                        FontSize = 11,
                                                        TextColor = Color.Black,
                                                        VerticalOptions = LayoutOptions.StartAndExpand                                                
                                                    }, Label.TextProperty, new Binding() { Path = "CurrencySymbol" }),
                                                    Bind(new Label
                                                    {
                                                        HorizontalTextAlignment = TextAlignment.End,
                                                        Margin = new Thickness(0,-3,0,0),
                                                        FontSize = 11,
                                                        TextColor = Color.Black,
                                                        VerticalOptions = LayoutOptions.StartAndExpand                                                
                                                    }, Label.TextProperty, new Binding { StringFormat="{0:#,0}",  Path = "LastAmount"})
                                                }
                                            }
                                        }
                                    },                                    
                                    Bind(new Image
                                    {                                 
                                        HeightRequest = 39,
                                        HorizontalOptions = LayoutOptions.EndAndExpand,                                
                                        Margin = new Thickness(0,-2,0,0),
                                        VerticalOptions = LayoutOptions.StartAndExpand,
                                        WidthRequest = 13,
                                    }, Image.SourceProperty, new Binding() { Path = "Arrowpic" })
                                }
                            }
                        }
                    }
                };
            });
        }

        /// <summary>
        /// Attaches a binding and hands back the same view, so a view can be created, configured
        /// and bound in one expression inside a Children collection initializer. The generic
        /// parameter keeps the concrete type (Label, Image) for the caller. The BindableObject
        /// constraint is what makes SetBinding available.
        /// </summary>
        private static TView Bind<TView>(TView view, BindableProperty property, BindingBase binding) where TView : BindableObject
        {
            // The bindings built above set only a path and an optional format, never a source.
            // Each one therefore reads from the view's BindingContext, which Xamarin.Forms passes
            // down from the card to all of its nested children. Because of this, every label and
            // image follows whichever item the card is bound to, and they update together when
            // that context changes.
            view.SetBinding(property, binding);
            // Returns the same instance it was given, not a copy, so the bound view is the one
            // placed in the layout.
            return view;
        }
    }
}
