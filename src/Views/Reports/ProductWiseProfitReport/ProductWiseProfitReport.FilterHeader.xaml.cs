/*
 * Builds a reusable template for a filter header: a bold, medium-size "Filter" label inside a
 * padded stack, part of the ProductWiseProfitReport page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views.Reports.ProductWiseProfitReport
{
    public partial class ProductWiseProfitReport : ContentPage
    {
        private static DataTemplate CreateFilterHeaderTemplate()
        {
            // The factory runs each time the template is created, so each header gets its own new
            // Label and StackLayout instead of sharing one view.
            return new DataTemplate(() =>
            {
                var filterLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    HorizontalTextAlignment = TextAlignment.Start,
                    Text = "Filter",
                    VerticalTextAlignment = TextAlignment.Center
                };

                // Thickness order is left, top, right, bottom, so this indents the label 10 from
                // the left and top only.
                var headerLayout = new StackLayout
                {
                    Padding = new Thickness(10, 10, 0, 0)
                };
                headerLayout.Children.Add(filterLabel);

                return headerLayout;
            });
        }
    }
}
