/*
 * Builds a data template whose content is a bold, medium-sized "Filter" label inside a stack
 * layout inset from the top-left.
 */
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.XForms.PopupLayout;

namespace LorroTix.Views.Reports.CustomerLedger
{
    public partial class ConsolidatedLedgerReportFormView : ContentPage
    {
        private static DataTemplate CreateFilterHeaderTemplate()
        {
            // The factory runs each time the template is instantiated, so every header gets its
            // own label and layout.
            return new DataTemplate(() =>
            {
                var filterLabel = new Label
                {
                    Text = "Filter",
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Start,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
                };

                // Thickness order is left, top, right, bottom, so only the left and top get 10
                // units of padding.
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
