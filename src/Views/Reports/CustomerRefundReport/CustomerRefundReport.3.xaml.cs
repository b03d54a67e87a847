/*
 * Builds the refund report page at runtime: it loads this page's XAML markup into the current
 * instance, then looks up the named page, button, data grid, pager and popup elements and stores
 * them in fields for the code-behind.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views.Reports.CustomerRefundReport
{
    public partial class CustomerRefundReport : ContentPage
    {
        #region Constructor
        private void __InitComponentRuntime()
        {
            // Must run before the lookups below, because the names they search for exist only
            // after the markup has been loaded into this page.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(CustomerRefundReport));
            CustomerRefundReportForm = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ContentPage>(this, "CustomerRefundReportForm");
            fullScreenPopupButton = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Syncfusion.XForms.Buttons.SfButton>(this, "fullScreenPopupButton");
            dataGrid = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Syncfusion.SfDataGrid.XForms.SfDataGrid>(this, "dataGrid");
            dataPager = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Syncfusion.SfDataGrid.XForms.DataPager.SfDataPager>(this, "dataPager");
            FullScreenDialog = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Syncfusion.XForms.PopupLayout.SfPopupLayout>(this, "FullScreenDialog");
        }
        #endregion

        #region Templates
        #endregion
    }
}
