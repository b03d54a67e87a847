/*
 * Code-behind for a XAML-compiled page; construction only loads its declared layout.
 */
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VendorPaymentDetailFormView : ContentPage
    {
        public VendorPaymentDetailFormView()
        {
            // Named XAML elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
