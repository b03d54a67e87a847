/*
 * Sets up the purchase invoice form page around its view model: the constructor links page and
 * view model both ways, adds the save and submit toolbar items on Android, and relabels the save
 * button when the view model is a template. Detail-grid gestures go to the view model's handlers,
 * with swiping wired only for existing invoices.
 */
using LorroTix.ApplicationConfigurationServices;
using LorroTix.Behaviors;
using LorroTix.Services;
using LorroTix.ViewModels;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.PopupLayout;
using System;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PurchaseInvoiceViewModel = LorroTix.ViewModels.PurchaseInvoiceFormViewModel;

namespace LorroTix.Views
{
    public partial class PurchaseInvoiceFormView : ContentPage
    {
        /// <summary>
        /// Holds the view model under its IDocumentOrTransactionView interface and is assigned
        /// once, in the constructor.
        /// </summary>
        IDocumentOrTransactionView parentPageModel = null;

        public IServiceProvider ServiceProvider { get; }

        public ApplicationDataServices applicationDataServices { get; }

        public PurchaseInvoiceFormView(PurchaseInvoiceViewModel paymentInvoiceFormViewModel)
        {
            InitializeComponent();
            if (Device.RuntimePlatform == Device.Android)
            {
                this.ToolbarItems.Add(this.SaveButton); this.ToolbarItems.Add(this.SubmitButton);
            }

            Title = TalsaRen.GetTableName("POS.PURCHASE_INVOICES");
            parentPageModel = paymentInvoiceFormViewModel;

            // From here on the page and the view model reference each other.
            paymentInvoiceFormViewModel.MasterPage = this;
            this.BindingContext = paymentInvoiceFormViewModel;

            if (paymentInvoiceFormViewModel.IsTemplate == true)
            {
                this.SaveButton.IconImageSource = "TemplateIcon.png";
                SaveButton.Text = "template";
            }

            // Existing invoices get swipe and double-tap handling, while new ones get only double
            // tap.
            if (paymentInvoiceFormViewModel.IsNew == false)
            {
                this.detailGrid.SwipeEnded += paymentInvoiceFormViewModel.Grid_SwipeEnded;
                this.detailGrid.GridDoubleTapped += paymentInvoiceFormViewModel.Grid_DoubleTapped;
            }
            else
            {
                this.detailGrid.GridDoubleTapped += paymentInvoiceFormViewModel.Grid_DoubleTapped;
            }
        }

        private Label CreateCaptionLabel(string text)
        {
            return new Label
            {
                LineBreakMode = LineBreakMode.NoWrap,
                Style = FindResource("LableFont") as Style,
                Text = text,
                TextColor = Color.Green
            };
        }


    }
}
