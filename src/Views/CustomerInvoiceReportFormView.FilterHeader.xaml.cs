/*
 * Builds a padded stack holding one bold, medium-size "Filter " label, as a header view for the
 * page.
 */
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    public partial class CustomerInvoiceReportFormView : ContentPage
    {
        private static View CreateFilterHeader()
        {
            // Thickness runs left, top, right, bottom, so only the left and top are inset by 10.
            var headerLayout = new StackLayout
            {
                Padding = new Thickness(10, 10, 0, 0)
            };
            headerLayout.Children.Add(new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Start,
                Text = "Filter ",
                VerticalTextAlignment = TextAlignment.Start
            });
            // Each call builds and returns a new layout instance.
            return headerLayout;
        }
    }
}
