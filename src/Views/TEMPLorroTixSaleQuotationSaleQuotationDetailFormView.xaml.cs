/*
 * Edits a sale quotation in a data form whose product combo box lists only the product linked to
 * that quotation. When the form is bound to a quotation, the linked product is loaded from local
 * data and shown as the combo's single item. Double-tapping the combo loads all stored products
 * into a picker shown in the page's popup resource. Picking one replaces the combo item, writes
 * its Id into the quotation and closes the popup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Syncfusion.XForms.Border;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SaleQuotationDetailFormView : ContentPage
	{
		public SaleQuotationDetailFormView()
		{
            InitializeComponent();
            // Runs on every binding context change; any context that is not a quotation is
            // ignored.
            this.dataForm.BindingContextChanged += async (s, e) =>
            {
                var object1 = this.dataForm.BindingContext as Models.SaleQuotation;
                if (object1 == null)
                    return;
                // Loads the related product through the Product selector; if none is found, the
                // combo keeps whatever data source it already had.
                var product= await Helpers.LocalData.LoadTableByRelationFuncAsync<Models.SaleQuotation, Models.Product>(object1, x => x.Product);
                if (product !=null)
                {
                    nameEntry.DataSource = new List<Models.Product>() { product };
                }
            };
        }

        async void Handle_DoubleTapped(object sender, Syncfusion.SfComboBox.XForms.ComboBoxDoubleTappedEventArgs e)
        {
            var object1 = this.dataForm.BindingContext as Models.SaleQuotation;
            if (object1 == null)
                return;
            
            // The full product table feeds the picker, while the combo itself only ever holds the
            // chosen product.
            var products = await Helpers.LocalData.LoadTableAsync<Models.Product>();
            if (products != null)
            {
                var dialog = new DorleFenMobile.Views.FindlistPageNullDetailFormView(products);

                // Each tap builds a new picker and handler; setting both the combo item and
                // Product_Id keeps the displayed product and the model's key in step.
                dialog.OnDone += (s, args) =>
                {
                    this.nameEntry.DataSource = new List<Models.Product>() { dialog.Entity };
                    object1.Product_Id = dialog.Entity.Id;
                    (this.Resources["PagePopup"] as SplendidSandbox.MobileShare.PagePopup).IsOpen = false;
                };
                (this.Resources["PagePopup"] as SplendidSandbox.MobileShare.PagePopup).LayoutContent = dialog.Content;
                (this.Resources["PagePopup"] as SplendidSandbox.MobileShare.PagePopup).IsOpen = true;
            }


        }

        void Handle_ParentChanging(object sender, Xamarin.Forms.ParentChangingEventArgs e)
        {

        }

        private DataTemplate CreateNameItemTemplate()
        {
            return CreateItemTemplate("Name");
        }

        private DataTemplate CreateDescriptionItemTemplate()
        {
            return CreateItemTemplate("Description");
        }

        /// <summary>
        /// For example, "Name" gives rows whose label text binds to each item's Name property,
        /// indented 10 units inside a horizontal stack.
        /// </summary>
        private static DataTemplate CreateItemTemplate(string path)
        {
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    Margin = new Thickness(10, 0, 0, 0),
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 500
                };
                label.SetBinding(Label.TextProperty, path);

                return new StackLayout
                {
                    Padding = new Thickness(2, 0, 0, 2),
                    Orientation = StackOrientation.Horizontal,
                    Children = { label }
                };
            });
        }
    }
}
