/*
 * Plain data holders for dashboard charts: ChartDataModel pairs a series name with a value, and
 * ARAgingModel pairs an aging bucket label with an amount.
 */
using Acr.UserDialogs;
using Syncfusion.ListView.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using System.Data.SqlTypes;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace LorroTix.ViewModels
{
    public class ChartDataModel : BaseModel
    {
        public string Name { get; set; }
        public decimal Value { get; set; }
    }
    public class ARAgingModel : BaseModel
    {
        public string Days { get; set; }
        /// <summary>
        /// Null marks a placeholder bucket with no amount.
        /// </summary>
        public decimal? Amount { get; set; }
    }
}
