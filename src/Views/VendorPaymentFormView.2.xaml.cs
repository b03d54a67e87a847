using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LorroTix.Helpers.Extensions;
using LorroTix.Helpers;
using Syncfusion.SfDataGrid.XForms;
using LorroTix.Helpers.Utils;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VendorPaymentFormView : ContentPage
    {
    }
}
