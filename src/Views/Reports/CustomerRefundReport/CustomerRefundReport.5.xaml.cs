using Xamarin.Forms;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.SfAutoComplete.XForms;
using LorroTix.ViewModels.ReportsViewModels.DemoviewModel;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using static DorleFen.ViewModels.Customers.CustomerHomeViewModel;
using DorleFen.ViewModels.Customers;
using LorroTix.Data;
using Syncfusion.XForms.ComboBox;
using static LorroTix.Views.Customers.NewCustomer;
using LorroTix.Views.Customers;
using Xamarin.Essentials;
using LorroTix.ViewModels;
using static LorroTix.JobManager.JobManager;
using LorroTix.Services;
using Syncfusion.XForms.Buttons;
using LorroTix.Models.Leases;
using LorroTix.Views.Reports.CustomerRefundReport;

namespace LorroTix.Views.Reports.CustomerRefundReport
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerRefundReport : ContentPage
    {
    }

    /// <summary>
    /// Only the alternating row shade is overridden; every other grid color comes from
    /// DataGridStyle's defaults.
    /// </summary>
    public class GridStyle : DataGridStyle
    {
        public GridStyle()
        {
        }

        /// <summary>
        /// Alternate rows get a fixed light gray whatever the theme; all other rows keep the base
        /// style's background.
        /// </summary>
        public override Color GetAlternatingRowBackgroundColor() => Color.LightGray;
    }
}
