/*
 * Code-behind for a Xamarin.Forms page: the constructor builds the XAML layout, then gives the
 * taxes popup its header and content templates, with the page passed to the header template.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Resources;

using Syncfusion.SfAutoComplete.XForms;
using SelectionChangedEventArgs = Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleQuotationDetailFormView : ContentPage
    {
        public SaleQuotationDetailFormView ()
        {
            // Must run first, since it creates the named elements from the XAML;
            // saleTaxesPopupLayout is unset before this call.
            InitializeComponent ();
            // The taxes popup: its title from the Designer piece, its tax pickers and the line's
            // taxes from LoadSaleTaxesTemplate (TaxesPopupContent piece).
            saleTaxesPopupLayout.PopupView.HeaderTemplate = new DataTemplate (new TaxesPopupTitleTemplate { root = this }.LoadDataTemplate);
            // DataTemplate calls LoadSaleTaxesTemplate each time it creates the popup content, not
            // once here.
            saleTaxesPopupLayout.PopupView.ContentTemplate = new DataTemplate (LoadSaleTaxesTemplate);
        }

        private void AutoCompleteLableFont_SelectionChanging(object sender, SelectionChangingEventArgs e)
        {

        }

        private void AutoCompleteLableFont_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
    }
}
