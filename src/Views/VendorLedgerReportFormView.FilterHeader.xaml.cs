/*
 * Loads this page's XAML at runtime and binds its named elements, among them a full-screen popup,
 * its button, a data grid and a pager, to fields, and supplies a filter header template of a bold
 * "Filter" label.
 */
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.SfDataGrid.XForms.DataPager;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    public partial class VendorLedgerReportFormView : ContentPage
    {
        void __InitComponentRuntime ()
        {
            // Must run before the lookups below, since the named elements exist only once the XAML
            // is loaded.
            this.LoadFromXaml (typeof(VendorLedgerReportFormView));
            VendorLedgerReportForm = this.FindByName<VendorLedgerReportFormView>("VendorLedgerReportForm");
            fullScreenPopupButton = this.FindByName<Syncfusion.XForms.Buttons.SfButton>("fullScreenPopupButton");
            dataGrid = this.FindByName<SfDataGrid>("dataGrid");
            dataPager = this.FindByName<SfDataPager>("dataPager");
            FullScreenDialog = this.FindByName<SfPopupLayout>("FullScreenDialog");
        }

        private static DataTemplate CreateFilterHeaderTemplate()
        {
            // The factory runs each time the template is used, so every header gets its own
            // StackLayout and Label.
            return new DataTemplate(() =>
            {
                // Insets the label 10 units from the left and top only.
                var layout = new StackLayout
                {
                    Padding = new Thickness(10, 10, 0, 0)
                };
                layout.Children.Add(new Label
                {
                    Text = "Filter",
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Start,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
                });
                return layout;
            });
        }
    }
}
