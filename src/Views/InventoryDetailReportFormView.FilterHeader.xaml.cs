/*
 * Builds a data template whose header is a bold, medium-size "Filter" label inside a padded stack
 * layout.
 */
using LorroTix.Models;
using LorroTix.ViewModels;
using Xamarin.Forms;

namespace LorroTix.Views
{
    public partial class InventoryDetailReportFormView : ContentPage
    {
        private DataTemplate CreateFilterHeaderTemplate()
        {
            // The lambda runs each time the template is instantiated, so each header gets its own
            // label and layout instead of sharing one view.
            return new DataTemplate(() =>
            {
                var filterLabel = new Label
                {
                    Text = "Filter ",
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Start,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
                };

                // Padding insets the label 10 units from the left and top only.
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
