/*
 * Builds a page whose constructor loads the XAML-defined controls and then gives the taxes popup a
 * header template built in code.
 */
using Syncfusion.XForms.ComboBox;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.SfMaskedEdit.XForms;
using Syncfusion.XForms.PopupLayout;
using Syncfusion.ListView.XForms;
using LorroTix.Models;
using LorroTix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.XForms.TextInputLayout;
using Syncfusion.XForms.Buttons;
using Syncfusion.SfDataGrid.XForms;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleReturnDetailFormView : ContentPage
    {
        public SaleReturnDetailFormView()
        {
            // Must come first, since it creates saleTaxesPopupLayout from the XAML; setting the
            // header before this would hit a null field.
            InitializeComponent();
            // The taxes popup's title (TaxesPopupHeader piece); its content is the tax section in the XAML.
            saleTaxesPopupLayout.PopupView.HeaderTemplate = CreateTaxesPopupHeaderTemplate();
        }
    }
}
