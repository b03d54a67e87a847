/*
 * Sets up a Xamarin.Forms report page. Its constructor loads the compiled XAML layout, then adds
 * six Syncfusion grid columns in code. Each column is bound through MappingName to a property of
 * the grid's row items. A DataGridStyle subclass returns a fixed light gray for alternating rows.
 */
using ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LorroTix.Controls;
using LorroTix.Models;
using LorroTix.ViewModels.Reports.SaleOrderReport;
using Syncfusion.SfDataGrid.XForms;
using Autofac;
using LorroTix.Common;
using LorroTix.Services;

namespace LorroTix.Views.Reports.SaleOrderReport
{ 
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleOrderReport : ContentPage
    { 
        public SaleOrderReport()
        {
            // This must run first, because it creates DataGridSaleOrderReport from the XAML;
            // before it the field is null.
            InitializeComponent();

            // Add appends, so these columns appear in this order after any declared in XAML. Each
            // MappingName must match a row property name exactly.
            DataGridSaleOrderReport.Columns.Add(new GridSwitchColumn()
            {
                MappingName = "DelayDelivery",
                HeaderText = "Delay Delivery",
                HeaderCaptionTextAlignment = Xamarin.Forms.TextAlignment.Start,
                TextAlignment = TextAlignment.Center,
                VerticalContentAlignment = TextAlignment.Center,
            });

                // Shows the boolean Close value as a check box.
                DataGridSaleOrderReport.Columns.Add(new GridCheckBoxColumn()
                {
                    MappingName = "Close",
                    HeaderText = "Close",
                    HeaderCaptionTextAlignment = Xamarin.Forms.TextAlignment.Start
                });

            DataGridSaleOrderReport.Columns.Add(new GridNumericColumn()
            {
                MappingName = "OrderNumber",
                HeaderText = "Order No.",
                HeaderCaptionTextAlignment = Xamarin.Forms.TextAlignment.Start
            });

            DataGridSaleOrderReport.Columns.Add(new GridTextColumn()
            {
                MappingName = "Name",
                HeaderText = "Name",
                HeaderCaptionTextAlignment = Xamarin.Forms.TextAlignment.Start
            });

            DataGridSaleOrderReport.Columns.Add(new GridTextColumn()
            {
                MappingName = "SalesStage",
                HeaderText = "Sales Stage",
                HeaderCaptionTextAlignment = Xamarin.Forms.TextAlignment.Start
            });

            // DateEntered is shown through a date column, so the property should hold a date
            // value.
            DataGridSaleOrderReport.Columns.Add(new GridDateColumn()
            {
                MappingName = "DateEntered",
                HeaderText = "Date Entered",
                HeaderCaptionTextAlignment = Xamarin.Forms.TextAlignment.Start,
            });
        }
    }

    public class CustomStyle : DataGridStyle
    {
        public CustomStyle()
        {
            
        }

        /// <summary>
        /// Returns the same color for every alternating row, whatever the grid's other style
        /// settings are.
        /// </summary>
        public override Xamarin.Forms.Color GetAlternatingRowBackgroundColor()
        {
            return Xamarin.Forms.Color.LightGray;
        }
    }
}
