/*
 * Partial Xamarin.Forms page whose constructor builds the layout declared in its paired XAML.
 */
using Xamarin.Forms;
using Syncfusion.XForms.ComboBox;
using Syncfusion.SfAutoComplete.XForms;
using LorroTix.ViewModels;
using LorroTix.Models;

namespace LorroTix.Views
{
    public partial class CustomerPaymentDetailPostView : ContentPage
    {
        public CustomerPaymentDetailPostView()
        {
            // Elements named in the XAML are only assigned once this call has run.
            InitializeComponent();
        }
    }
}
