using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views.Reports.CustomerRefundReport
{
    public partial class CustomerRefundReport : ContentPage
    {
        #region Constructor
        /// <summary>
        /// Loads this page's markup at runtime, then fills each named field from it.
        /// </summary>
        private void __InitComponentRuntime()
        {
            // Must run before the lookups, because the names exist in the page's name scope only
            // after loading.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(CustomerRefundReport));
            // A name absent from the markup leaves its field null instead of failing here.
            CustomerRefundReportForm = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ContentPage>(this, "CustomerRefundReportForm");
            fullScreenPopupButton = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Syncfusion.XForms.Buttons.SfButton>(this, "fullScreenPopupButton");
            dataGrid = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Syncfusion.SfDataGrid.XForms.SfDataGrid>(this, "dataGrid");
            dataPager = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Syncfusion.SfDataGrid.XForms.DataPager.SfDataPager>(this, "dataPager");
            FullScreenDialog = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Syncfusion.XForms.PopupLayout.SfPopupLayout>(this, "FullScreenDialog");
        }
        #endregion

        #region Templates
        private static DataTemplate CreateFilterHeaderTemplate()
        {
            // The factory runs for each header it builds, so no two headers share one view.
            return new DataTemplate(() =>
            {
                // Only the left and top edges are inset by 10.
                var headerLayout = new StackLayout
                {
                    Padding = new Thickness(10, 10, 0, 0)
                };
                headerLayout.Children.Add(new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    HorizontalTextAlignment = TextAlignment.Start,
                    Text = "Filter",
                    VerticalTextAlignment = TextAlignment.Center
                });
                return headerLayout;
            });
        }
        #endregion
    }
}
