/*
 * Builds this page's view at runtime from its XAML and binds the named controls (a button, a data
 * grid, a pager and a popup layout) to fields. It also supplies a data template that draws a bold
 * "Filter " caption inside a padded stack layout.
 */
using ImageCircle.Forms.Plugin.Abstractions;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    public partial class CustomerDeliveryReportFormView : ContentPage
    {
        #region init form Component
        /// <summary>
        /// this method will initialize the form Component 
        /// which is written in xaml
        /// </summary>
        private void __InitComponentRuntime()
        {
            // Parsing the XAML must come first, because the lookups below search the name scope
            // this call fills.
            this.LoadFromXaml(typeof(CustomerDeliveryReportFormView));

            this.CustomerDeliveryReportForm = NameScopeExtensions.FindByName<ContentPage>(this, "CustomerDeliveryReportForm");
            this.fullScreenPopupButton = NameScopeExtensions.FindByName<Syncfusion.XForms.Buttons.SfButton>(this, "fullScreenPopupButton");
            this.dataGrid = NameScopeExtensions.FindByName<Syncfusion.SfDataGrid.XForms.SfDataGrid>(this, "dataGrid");
            this.dataPager = NameScopeExtensions.FindByName<Syncfusion.SfDataGrid.XForms.DataPager.SfDataPager>(this, "dataPager");
            this.FullScreenDialog = NameScopeExtensions.FindByName<Syncfusion.XForms.PopupLayout.SfPopupLayout>(this, "FullScreenDialog");

        }
        #endregion

        #region filter header template
        /// <summary>
        /// this method will create the template of the filter header
        /// </summary>
        private DataTemplate CreateFilterHeaderTemplate()
        {
            // The lambda is a factory, so it runs on each use of the template and every header
            // gets its own layout and label.
            return new DataTemplate(() =>
            {
                // Only the left and top edges get 10 units of padding.
                var headerLayout = new StackLayout
                {
                    Padding = new Thickness(10, 10, 0, 0)
                };

                var headerLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    HorizontalTextAlignment = TextAlignment.Start,
                    Text = "Filter ",
                    VerticalTextAlignment = TextAlignment.Center
                };

                headerLayout.Children.Add(headerLabel);
                return headerLayout;
            });
        }
        #endregion
    }

}
