/*
 * Supplies the customer ledger page's grid styling and a filter header template: a DataGridStyle
 * subclass that shades alternating rows light gray, and a property that builds a padded layout
 * holding a bold "Filter" label.
 */
using LorroTix.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.XForms.PopupLayout;
using Refit;
using LorroTix.Views.Reports;

namespace LorroTix.Views.Reports.CustomerLedger
{
    public partial class CustomerLedgerReportFormView : ContentPage
    {
        public class CustomStyle : DataGridStyle
        {
            public CustomStyle() { }
            /// <summary>
            /// Only the alternating row colour is overridden; every other grid colour comes from
            /// the DataGridStyle base.
            /// </summary>
            public override Color GetAlternatingRowBackgroundColor()
            {
                return Color.LightGray;
            }
        }

        /// <summary>
        /// Each get creates a new DataTemplate, and its factory lambda builds a fresh label and
        /// layout every time the template is inflated.
        /// </summary>
        private DataTemplate FilterHeaderTemplate
        {
            get
            {
                return new DataTemplate(() =>
                {
                    var headerLabel = new Label
                    {
                        FontAttributes = FontAttributes.Bold,
                        FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                        HorizontalTextAlignment = TextAlignment.Start,
                        Text = "Filter",
                        VerticalTextAlignment = TextAlignment.Center
                    };
                    // Padding leaves 10 units on the left and top and none on the right or bottom.
                    var headerLayout = new StackLayout
                    {
                        Padding = new Thickness(10, 10, 0, 0)
                    };
                    headerLayout.Children.Add(headerLabel);
                    return headerLayout;
                });
            }
        }
    }
}
