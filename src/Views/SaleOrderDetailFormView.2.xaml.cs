/*
 * Builds, in code, the row template for a list on the sale order detail page. Each row is a
 * horizontal stack with two labels: the bound item's Name in large black text, then its Code in
 * smaller text aligned to the end.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using LorroTix.Models;
using LorroTix.ViewModels;
using Syncfusion.ListView.XForms;


namespace LorroTix.Views
{
    public partial class SaleOrderDetailFormView : ContentPage
    {
        private sealed class NameCodeItemTemplate : DataTemplate
        {
            public NameCodeItemTemplate()
            {
                // LoadTemplate runs each time a row view is created, so every row gets fresh
                // labels bound to its own BindingContext.
                base.LoadTemplate = delegate
                {
                    StackLayout stackLayout = new StackLayout();
                    // Each row gets its own name scope, so no names are shared between rows.
                    NameScope.SetNameScope(stackLayout, new NameScope());
                    stackLayout.Padding = new Thickness(2L, 0L, 0L, 2L);
                    stackLayout.Orientation = StackOrientation.Horizontal;
                    Label label = new Label();
                    label.Margin = new Thickness(10L, 0L, 0L, 0L);
                    label.FontSize = (double)new FontSizeConverter().ConvertFromInvariantString("18");
                    label.SetBinding(Label.TextProperty, new Binding("Name"));
                    label.TextColor = Color.Black;
                    label.VerticalOptions = LayoutOptions.Center;
                    // The name label asks for 600 units of width, against 500 for the code label.
                    label.WidthRequest = 600.0;
                    stackLayout.Children.Add(label);
                    Label label2 = new Label();
                    label2.Margin = new Thickness(0L, 0L, 10L, 0L);
                    label2.FontSize = (double)new FontSizeConverter().ConvertFromInvariantString("14");
                    label2.SetBinding(Label.TextProperty, new Binding("Code"));
                    // "End" becomes TextAlignment.End, so the code text sits at the label's end
                    // edge.
                    label2.HorizontalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("End");
                    label2.VerticalOptions = LayoutOptions.Center;
                    label2.WidthRequest = 500.0;
                    stackLayout.Children.Add(label2);
                    return stackLayout;
                };
            }
        }
    }
}
