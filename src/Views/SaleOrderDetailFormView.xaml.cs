/*
 * Code-behind for a sale order detail page built from compiled XAML; the constructor loads the
 * markup and then gives the taxes popup its header template.
 */
using Autofac;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleOrderDetailFormView : ContentPage
    {
        public SaleOrderDetailFormView()
        {
            // Must run first, because it creates saleTaxesPopupLayout from the XAML; reaching the
            // popup before this would find the field still null.
            InitializeComponent();
            // The taxes popup's title (TaxesPopupHeader piece); its content is the tax section in the XAML.
            saleTaxesPopupLayout.PopupView.HeaderTemplate = CreateTaxesPopupHeaderTemplate();
        }
        private void AutoCompleteLableFont_SelectionChanging(object sender, Syncfusion.SfAutoComplete.XForms.SelectionChangingEventArgs e)
        {
        }

        private void AutoCompleteLableFont_SelectionChanged(object sender, Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs e)
        {

        }
    }
}
