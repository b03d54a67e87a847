/*
 * Builds in code a data template for the dashboard page: a vertical stack of two centered black
 * labels, one bound to an item's Name and one to its Amount.
 */
using Xamarin.Forms;
using Syncfusion.SfChart.XForms;
using Syncfusion.SfDataGrid.XForms;

namespace LorroTix.Views
{
    public partial class DashboardView : ContentPage
    {
        #region DataTemplates
        DataTemplate LoadDataTemplate()
        {
            // The factory lambda runs for each templated item, so every item gets its own layout
            // and labels.
            return new DataTemplate(() =>
            {
                StackLayout mainLayout = new StackLayout()
                {
                    Orientation = StackOrientation.Vertical,
                };
                Label name = new Label()
                {
                    FontSize = 12,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                 
                    TextColor = Color.Black
                };
                name.SetBinding(Label.TextProperty, "Name");
                Label soh = new Label()
                {
                    FontSize = 12,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    TextColor = Color.Black
                };
                // The format groups thousands and rounds away decimals, so 12345.6 shows as
                // 12,346, with the separator set by the culture.
                soh.SetBinding(Label.TextProperty, new Binding("Amount", stringFormat: "{0:#,0}"));
                mainLayout.Children.Add(name);
                mainLayout.Children.Add(soh);
                return mainLayout;
            });
        }
        #endregion
    }
}
