/*
 * Builds the purchase invoice detail page from its XAML and gives the purchase taxes popup a
 * header built in code.
 */
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.TextInputLayout;
using Syncfusion.XForms.Buttons;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    /// <summary>
    /// Purchase Invoice Detail Form View
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchaseInvoiceDetailFormView : ContentPage
    {
        public PurchaseInvoiceDetailFormView()
        {
            // Must run first because it creates purchaseTaxesPopupLayout from the XAML, and the
            // next line would otherwise dereference null.
            InitializeComponent();
            // DataTemplate calls LoadDataTemplate each time the header is created.
            purchaseTaxesPopupLayout.PopupView.HeaderTemplate = new DataTemplate(LoadDataTemplate);
        }
    }
}
