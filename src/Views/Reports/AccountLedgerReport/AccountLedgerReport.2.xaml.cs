using LorroTix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Plugin.Media;
using Syncfusion.SfDataGrid.XForms;
using Acr.UserDialogs;
using Syncfusion.XForms.PopupLayout;
using Newtonsoft.Json;
using LorroTix;
using LorroTix.Models;
using LorroTix.Utils;
using LorroTix.ViewModels.Reports.AccountLedgerReport;

namespace LorroTix.Views.Reports.AccountLedgerReport
{
    /// <summary>
    /// Class for AccountLedgerReport Page
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountLedgerReport : ContentPage
    {
    }
}
